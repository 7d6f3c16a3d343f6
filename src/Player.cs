/*
 * Holds one player's profile in static properties and moves it to and from a JSON object. The
 * static constructor fills in a default name and a random id; Restore overwrites them from saved
 * data, and Save writes them back along with tutorial progress from Tutorial.Instance and the
 * completed blockade ids.
 */
using System;
using System.Collections.Generic;
using System.Text;

using WyrmTale;

public class Player
{

	/// <summary>
	/// Static field initializers run before the static constructor body, so this generator is ready
	/// when the constructor builds the id.
	/// </summary>
	private static Random random = new Random((int) System.DateTime.Now.Ticks);
    
	public Player()
	{
	}
	
    /// <summary>
    /// MusicVolume and SoundVolume are not set here and start at 0.
    /// </summary>
    static Player() {
		Player.Name = "AndroidPlayer";
		Player.Uuid = _getRandomUserId();
		IsPlayerRestored = false;
    }

    public static string Name
    {
        get;
        set;
    }

    public static string Uuid
    {
        get;
        set;
    }
    
    public static float MusicVolume
    {
        get;
        set;
    }

    public static float SoundVolume
    {
        get;
        set;
    }

    // Flag that indicates if member variables are restored from file or still have default values
    public static bool IsPlayerRestored
    {
        get;
        set;
    }
    
    // List of done tutorial steps
    public static List<string> RestoredTutorialSteps;

    // List of going throw chapter blockade 
    public static List<int> RestoredChaptersBlockadeCompleted = new List<int>();
    public static void Restore(JSON data)
    {
        if(data == null)
        {
            // something wrong with data
            return;
        }
        
		// Nothing is restored, and IsPlayerRestored stays false, unless the data has a name; the
		// uuid is then read without its own check.
		if(data["name"] != null) {
           
			Name = data["name"] as string;
			Uuid = data["uuid"] as string;

            
			// Use threshold of 20% to prevent slider rounding errors
			if (data.fields.ContainsKey("musicVolume"))
			{
				float musicVolume = data.ToFloat("musicVolume");
                // Values above 0.2 become 1 and the rest become 0, e.g. 0.15 turns the music off
                // and 0.5 turns it on.
                musicVolume = musicVolume > 0.2f  ? 1.0f : 0.0f;
				MusicVolume = musicVolume;
			}
			if (data.fields.ContainsKey("soundVolume"))
			{
				float soundVolume = data.ToFloat("soundVolume");
                soundVolume = soundVolume > 0.2f  ? 1.0f : 0.0f;
				SoundVolume = soundVolume;
			}

            // Restore list of done tutorial steps

            if(data.fields.ContainsKey("tutorial"))
            {
                JSON tutorial = data.ToJSON("tutorial");
                // When the key is absent, the list keeps its earlier value, which is null until
                // first restored.
                RestoredTutorialSteps = new List<string>(tutorial.ToArray<string>("stepsDone"));
            }
  
            if (data.fields.ContainsKey("blockadeCompleted"))
            {
                JSON blockadeCompleted = data.ToJSON("blockadeCompleted");
                RestoredChaptersBlockadeCompleted = new List<int>(blockadeCompleted.ToArray<int>("id"));
            }
			
            IsPlayerRestored = true;

		}
	}

    public  static void Save(JSON data)
    {
        data["name"] = Name;
		data["uuid"] = Uuid;
		data["musicVolume"] = MusicVolume;
		data["soundVolume"] = SoundVolume;
        JSON tutorial = new JSON();

        Tutorial.Instance.SaveProgress(tutorial);
        data["tutorial"] = tutorial;
        
        JSON blockadeCompleted = new JSON();
        // Stored under the same id key that Restore reads back.
        blockadeCompleted["id"] = RestoredChaptersBlockadeCompleted.ToArray();
        data["blockadeCompleted"] = blockadeCompleted;     

    }
    
    private static string _randomString(int size)
    {
        StringBuilder builder = new StringBuilder();
        char ch;
        for (int i = 0; i < size; i++)
        {
            // 26 * NextDouble() + 65 floors to 65..90, the codes of 'A' to 'Z'.
            ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
            builder.Append(ch);
        }
        return builder.ToString();
    }
	
    private static string _getRandomUserId()
    {
        // We generate a random id
        return _randomString(4)+"-"+_randomString(4)+"-"+_randomString(4)+"-"+_randomString(4);
    }
}
