/*
 * Reads the saved player profiles from the app's persistent User/Player folder, collects the name
 * stored in each, and offers them as on-screen buttons along with a field for creating a new one.
 * Choosing or creating a profile sets profileToLoad, restores the session, keeps this object alive
 * and loads the LevelPack scene. Start loads that scene on every path, and the buttons only draw
 * once _showProfiles has set its flag.
 */
using UnityEngine;
using System.IO;

using WyrmTale;

public class ProfileSwitch : MonoBehaviour
{
    private bool showProfiles = false;
    private bool showNewProfile = false;
    private string PLAYER_PATH;
    private string[] filesPaths;
    private string[] namesToDisplay;

    /// <summary>
    /// Read once when the component is created, so later screen size changes do not move the
    /// buttons.
    /// </summary>
    private float screenW = Screen.width;
    private float screenH = Screen.height;

    public string profileToLoad = "save.txt";
    private string stringToEdit = "name";

    void Awake()
    {
        PLAYER_PATH = Application.persistentDataPath+"/User/Player/";
    }

	
	// Use this for initialization
	void Start () {
        
        // PLAYER_PATH ends with a slash, so Directory here is the Player folder itself.
        FileInfo dir = new FileInfo(PLAYER_PATH);

        // if the player folder does not exist the game creates a new profile.
        if(!dir.Directory.Exists) {
            Application.LoadLevel("LevelPack");
        }
        else {
            // load available profiles
            filesPaths = Directory.GetFiles(PLAYER_PATH,"*.txt");
            namesToDisplay = new string[filesPaths.Length];
            
            if(filesPaths.Length == 0)
            {
                Application.LoadLevel("LevelPack");
            }

            for(int i = 0; i < filesPaths.Length; i++) {

                FileInfo fileInfo = new FileInfo(filesPaths[i]);

                StreamReader reader = fileInfo.OpenText();
                string playerData = reader.ReadToEnd();
                reader.Close();
                
                JSON data = new JSON();
                // Each file is expected to hold a player object with a name once it is decrypted
                // and decompressed.
                data.serialized = Garnodex.GameController.DecryptAndDecompressData(playerData);
                namesToDisplay[i] = data.ToJSON("player").ToString("name");
            }
            Application.LoadLevel("LevelPack");
        }


	}

    void _showProfiles()
    {
        showProfiles = true;
    }


    void OnGUI(){
        
        if(showProfiles)
        {
                     
            for(int i = 0; filesPaths != null && i < filesPaths.Length; i++)
            {
                // Buttons stack down from the top-left corner, 60 pixels apart.
                if(GUI.Button(new Rect(0,0+60*i,240,60), namesToDisplay[i])) {
                    FileInfo fileInfo = new FileInfo(filesPaths[i]);
                    // Only the file name is kept, not the folder.
                    profileToLoad = fileInfo.Name;
                    // GameController reads and writes the file named by profileToLoad.
                    SessionData.Instance.RestoreGameState();
                    // Keeps this object, and so profileToLoad, alive into the next scene.
                    DontDestroyOnLoad(gameObject);
                    Application.LoadLevel("LevelPack");
                }
            }
            
            if(!showNewProfile)
            {
                if(GUI.Button(new Rect(screenW/2-120,screenH/2-30,240,60), "New Profile")) {
                    showNewProfile = true;
                }   
            }
            else
            {
                // Input is capped at 25 characters.
                stringToEdit = GUI.TextField(new Rect(screenW/2-200,screenH/2-30,200,60),stringToEdit, 25);
                
                if(GUI.Button(new Rect(screenW/2,screenH/2-30,240,60), "Create")) {
                    showNewProfile = true;
                    profileToLoad = stringToEdit+".txt";                                        
                    SessionData.Instance.RestoreGameState();
                    DontDestroyOnLoad(gameObject);
                    Application.LoadLevel("LevelPack");
                }
            }
        }
    }
}
