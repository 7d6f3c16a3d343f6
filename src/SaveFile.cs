using System.IO;

/// <summary>
/// Writes a text file for the editor tools, making its folder first.
/// </summary>
public static class SaveFile
{
    public static void Save(string path, string text)
    {
        path = path.Replace('\\', '/');
        string folder = Path.GetDirectoryName(path);
        if (folder != string.Empty)
        {
            Directory.CreateDirectory(folder);
        }
        File.WriteAllText(path, text);
    }
}
