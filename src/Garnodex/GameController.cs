using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using WyrmTale;

namespace Garnodex
{
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Saves carry this number as "version"; RestoreGame migrates when the loaded number
        /// differs.
        /// </summary>
        public const int APP_VERSION = 8;
        public const int SAVE_VERSION = 8;

        // input field for the player name input
        public InputField NameInputField;
        private bool saveRequest = false;

        // path for where the save file is stored
        public static string PLAYER_PATH;

        // name of the save file: the profile chosen in ProfileSwitch, beside it (save.txt until another is chosen)
        private string fileName { get { return "/" + GetComponent<ProfileSwitch>().profileToLoad; } }

        // player password for decrypting the save file
        private static byte[] password = new byte[] {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        // whether or not the game plays sound
        public bool IsSound { get; set; }

        // whether or not the game plays music
        public bool IsMusic { get; set; }

        // singleton instance of the game controller
        public static GameController Instance { get; private set; }

        // use this for initialization
        private void Awake()
        {
            // Every logged exception is written to crashlog.txt before _crash quits the game.
            Application.logMessageReceived += LogCallback;

            // Set before the singleton check so every copy sees the same path.
            PLAYER_PATH = Application.persistentDataPath + "/User/Player/";
            
            if(Instance == null)
            {
                DontDestroyOnLoad(gameObject);

                Instance = this;

                // Restoring may call SaveGame, which starts a coroutine on this object, so
                // Instance must be set first.
                _initializeGame();

                // set these to true for now
                IsSound = true;
                IsMusic = true;
            }
            else if(Instance != this)
            {
                // if there is an instace here already we need to destroy this one        
                DestroyObject(gameObject);
            }
        }

        private void LogCallback(string condition, string stacktrace, LogType type)
        {
            if(type == LogType.Exception)
            {
                StringBuilder sb = new StringBuilder(condition.Length + stacktrace.Length + 10);

                sb.AppendLine(condition);
                sb.AppendLine(stacktrace);

                _checkedWriteFile("crashlog.txt", sb.ToString());

                _crash();
            }
        }

        private void _crash()
        {
            Application.Quit();
        }

        // initialize all the needed settings for the game
        private void _initializeGame()
        {
            // set the default sound and music setting
            Player.SoundVolume = 1;
            Player.MusicVolume = 0.7f;

            // restore the game
             RestoreGame();
        }

        /// <summary>
        /// Output layout before Base64: the key start index as UTF-16 text plus ';', then the
        /// compressed bytes XORed with the key.
        /// </summary>
        public static string EncryptAndCompressData(string data)
        {
            // compress data
            byte[] compressed = CLZF2.Compress(Encoding.UTF8.GetBytes(data.ToCharArray()));

            // pad with password index
            int index = UnityEngine.Random.Range(0, password.Length);
            // For example index 7 gives "7;", two chars, so the header is 4 bytes.
            string encode = index + ";";
            // BlockCopy copies raw char memory, two bytes per char.
            int strSize = encode.Length * 2; // char takes 2 bytes
            int dataSize = compressed.Length;

            byte[] outputArray = new byte[strSize + dataSize];
            Buffer.BlockCopy(encode.ToCharArray(), 0, outputArray, 0, strSize);
            Buffer.BlockCopy(compressed, 0, outputArray, strSize, dataSize);

            // encrypt
            for (int i = 0; i < dataSize; i++)
            {
                // The key is walked cyclically from the random start index, so equal saves differ
                // in bytes.
                int passwordIdx = (index + i) % password.Length;
                outputArray[i + strSize] = (byte) (outputArray[i + strSize] ^ password[passwordIdx]);
            }

            return Convert.ToBase64String(outputArray);
        }

        /// <summary>
        /// Reverses EncryptAndCompressData; it must read the same header layout.
        /// </summary>
        public static string DecryptAndDecompressData(string data)
        {
            byte[] decoded = Convert.FromBase64String(data);

            // The header is scanned in at most 10 chars; the index digits plus ';' must fit in
            // that.
            const int MAX_LEN = 10;
            char[] dst = new char[MAX_LEN];
            // Copies 20 bytes, so input shorter than 20 decoded bytes throws here.
            Buffer.BlockCopy(decoded, 0, dst, 0, dst.Length * 2);

            int idx = 0;
            while (idx < MAX_LEN)
            {
                if (dst[idx] == ';')
                {
                    break;
                }


                ++idx;
            }

            string passwordIdx = new string(dst, 0, idx);
            int num;
            // If parsing fails, num stays 0 and decryption starts at key index 0.
            Int32.TryParse(passwordIdx, out num);

            // Two bytes per char, plus one char for the ';'.
            int headerSize = (passwordIdx.Length + 1) * 2;
            int dataSize = decoded.Length - headerSize;
            // decrypt
            for (int i = 0; i < dataSize; ++i)
            {
                int passwordIndex = (num + i) % password.Length;
                decoded[i + headerSize] = (byte) ( decoded[i + headerSize] ^ password[passwordIndex]);
            }

            byte[] payload = new byte[dataSize];
            Buffer.BlockCopy(decoded, headerSize, payload, 0, dataSize);

            byte[] unpacked = CLZF2.Decompress(payload);

            return Encoding.UTF8.GetString(unpacked);
        }

        /// <summary>
        /// Several calls within one frame collapse into a single save at frame end.
        /// </summary>
        public void SaveGame()
        {
            if(!saveRequest)
            {
                StartCoroutine(_save());
                saveRequest = true;
            }
        }

        private IEnumerator _save()
        {
            // Waiting lets every state change of this frame land before it is written.
            yield return new WaitForEndOfFrame();

            // create the save json
            JSON save = new JSON();

            // save the version number
            save["version"] = APP_VERSION;

            // save the data store
            DataStore.Save(save);

            // save the current level
            JSON packs = new JSON();
            SessionData.Instance.SaveLvlPacks(packs);
            save["lvlPacks"] = packs;

            // save the inventory
            JSON inventory = new JSON();
            Inventory.Instance.Save(inventory);
            save["inventory"] = inventory;

            // save pack that will be visually unlocked
            save["visualUnlockPack"] = SessionData.Instance.UnlockedPackUuid;

            // create a player object
            JSON player = new JSON();
            Player.Save(player);
            save["player"] = player;

            // save the data
            // Cleared before writing, so a write that throws does not drop every later save.
            saveRequest = false;
            _checkedWriteFile(PLAYER_PATH + fileName, EncryptAndCompressData(save.serialized), true);
        }

        // restores the game with the given save string
        public void RestoreGame()
        {
            string playerFilePath = PLAYER_PATH + fileName;
            if(File.Exists(playerFilePath))
            {
                // Stays APP_VERSION if reading fails, so no migration runs.
                int loadedVersion = APP_VERSION;
                JSON save = new JSON();
                try
                {
                    var content = File.ReadAllText(playerFilePath);
                    var decompressedJson = DecryptAndDecompressData(content);

                    save.serialized = decompressedJson;

                    loadedVersion = save.ToInt("version");

                    // load the datastore
                    DataStore.Load(save);

                    SessionData.Instance.Load(save);

                    // restore the inventory
                    Inventory.Instance.Restore(save.ToJSON("inventory"));

                    // restore the player
                    Player.Restore(save.ToJSON("player"));
                }
                catch(Exception)
                {
                    // Any failure in reading, decoding or loading falls back to the backup or a
                    // fresh profile, which migrates (or needs no migration) on its own.
                    loadedVersion = APP_VERSION;
                    _recreateProfileFile();
                }

                // Runs only when this file loaded; the fallback path has set the version back.
                if (loadedVersion != APP_VERSION)
                {
                    _migrateLoadedData(loadedVersion);
                }

            }
            else
            {
                // if the file doesn't exist then we need to create one for the player
                _createNewProfile();
            }
        }

        /// <summary>
        /// Deletes the current save; if a .bak exists it is promoted and loading retried, otherwise
        /// a new profile is made.
        /// </summary>
        private void _recreateProfileFile()
        {
            // if the file doesn't exist then we need to create one for the player
            FileInfo pFileInfo = new FileInfo(PLAYER_PATH + fileName);
            pFileInfo.Delete();

            FileInfo profileBackupInfo = new FileInfo(PLAYER_PATH + fileName + ".bak");
            if (profileBackupInfo.Exists == true)
            {
                File.Move(PLAYER_PATH + fileName + ".bak", PLAYER_PATH + fileName);
                // A failing backup is deleted on this retry and, with no .bak left, a new profile
                // follows.
                RestoreGame();
            }
            else
            {
                _createNewProfile();
            }
        }

        // writes a file after checking to confirm that a previous version doesn't exist
        // if one does it deletes it and writes the new one
        private void _checkedWriteFile(string filePath, string contents, bool backupIfExists = false)
        {
            // get a file info
            FileInfo file = new FileInfo(filePath);

            // check to see if the file exists
            if(file.Exists)
            {
                // The backup path is built from PLAYER_PATH and the file name, so it only matches
                // files inside PLAYER_PATH.
                if (backupIfExists == true)
                {
                    FileInfo backup = new FileInfo(PLAYER_PATH + file.Name + ".bak");
                    if( backup.Exists )
                    {
                        backup.Delete();
                    }
                    try
                    {
                        File.Move(PLAYER_PATH + file.Name, PLAYER_PATH + file.Name + ".bak");
                    }
                    catch(Exception e)
                    {
                        Dbg.LogError("Failed to move save as backup " + e.ToString(), null);
                        // If the move fails the old file is deleted so the write below starts
                        // fresh.
                        file.Delete();
                    }
                }
                else
                {
                    // delete it
                    file.Delete();
                }
            }
            else if (file.Directory != null && file.Directory.Exists == false)
            {
                // Only reached when the file is absent; its folder is created first.
                Directory.CreateDirectory(file.Directory.FullName);
            }

            // ASCII is enough because the contents are Base64 text.
            using (StreamWriter writer = new StreamWriter(file.FullName, false, System.Text.Encoding.ASCII))
            {
                writer.Write(contents);
            }        
        }

        // creates a new profile
        private void _createNewProfile()
        {
            /**
             * 1. initialize inventory with goods
             * 2. Setup player name
             */
            // A profile made after another one was played starts without that one's goods and packs.
            Inventory.Instance.Items.Clear();
            SessionData.Instance.LoadedPacks.Clear();
            SessionData.Instance.LevelPacks.Clear();
            Inventory.Instance.SuppressSaveOnStateChange = true;
            {
                Inventory.Instance.AddItem(Item.COINS, 1000);

                Inventory.Instance.AddItem(EPowerup.DeckRestore, 3);
                Inventory.Instance.AddItem(EPowerup.Shuffle, 3);
                Inventory.Instance.AddItem(EPowerup.Undo, 3);

                // Grants one of every wildcard in the enum range except WildcardK.
                for (EPowerup p = EPowerup.Wildcard2; p <= EPowerup.WildcardA; ++p)
                {
                    if (p == EPowerup.WildcardK)
                    {
                        continue;
                    }
                    Inventory.Instance.AddItem(p, 1);
                }
            }
            Inventory.Instance.SuppressSaveOnStateChange = false;


            Player.Name = "player";

            // save the game
            SaveGame();
        }

        // displays the player input
        private void _showPlayerInputField()
        {
            this.gameObject.transform.FindChild("InputName").gameObject.SetActive(true);
        }

        // called when the player clicks the submit button on the input field
        public void EnterPlayerName()
        {
            string text = NameInputField.text.Trim();
            if(text != string.Empty &&
                text != "\n")
            {                
                // save the name
                Player.Name = text;

                // save the game
                SaveGame();

                // and hide the field
                this.gameObject.transform.FindChild("InputName").gameObject.SetActive(false);
                // This exact name also enables the DevMode component.
                if(text == "OGCHTR")
                {
                    this.gameObject.GetComponent<DevMode>().enabled = true;
                }
            }
            else
            {
                _showPlayerInputField();
            }
        }

        /// <summary>
        /// Steps one version at a time; versions with no matching step are only counted past.
        /// </summary>
        private void _migrateLoadedData(int loadedVersion)
        {
            while (loadedVersion < APP_VERSION)
            {
                if (loadedVersion == 6)
                {
                    _updateStateToVersion7();
                }
                else if (loadedVersion == 7)
                {
                    _updateStateToVersion8();
                }

                loadedVersion++;
            }
        }

        /// <summary>
        /// Sets the inventory to fixed amounts rather than adding to what the player had.
        /// </summary>
        private void _updateStateToVersion7()
        {
            Inventory.Instance.Items[Item.COINS] = 1000;
            Inventory.Instance.Items[EPowerup.DeckRestore.ToString()] = 3;
            Inventory.Instance.Items[EPowerup.Shuffle.ToString()] = 3;
            Inventory.Instance.Items[EPowerup.Undo.ToString()] = 3;
            Inventory.Instance.Items[EPowerup.Joker.ToString()] = 1;
            Inventory.Instance.Items[EPowerup.BonusHolder.ToString()] = 0;

            for (EPowerup p = EPowerup.Wildcard2; p <= EPowerup.WildcardA; ++p)
            {
                Inventory.Instance.Items[p.ToString()] = 1;
            }

            DataStore.Get.SetDate("last_session", System.DateTime.Now);
            DataStore.Get.SetInt("consecutive_days", 1);
        }

        private void _updateStateToVersion8()
        {
            _updateStateToVersion7();
        }
    }
}
