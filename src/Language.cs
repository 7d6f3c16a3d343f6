/*
 * Holds one JSON string table, shared by every caller, and returns localized text for a key. The
 * first lookup loads the system language's file. LoadTextFile reads a TextAsset from Resources
 * under "Lang/", swaps in the new table and records loadedLanguage. NextLanguage switches between
 * English and Polish and then raises toUpdateEvent, so subscribed components such as Localizer and
 * ImageLocalizer read their values again.
 */
using System;
using WyrmTale;
using UnityEngine;

public static class Language
{

    /// <summary>
    /// Fired with a null sender and null args; components add themselves in OnEnable and remove
    /// themselves in OnDisable.
    /// </summary>
    public static EventHandler toUpdateEvent;
  
    private static JSON languageTable;

    public static string MISSING_STRING = "MISSING_STRING";

    private static int langIndex = 0;

    /// <summary>
    /// This is the requested language, not the file that was read: loading French reads the English
    /// file but stores French here.
    /// </summary>
    public static SystemLanguage loadedLanguage = Application.systemLanguage;

    public static string GetString(string key)
    {
        // The table loads lazily, from the system language, on the first lookup.
        if (languageTable == null)
        {
            LoadTextFile();
        }
      
        // An empty lookup result counts as missing, so key "play" yields "MISSING_STRING - play".
        if (languageTable.ToString(key) == string.Empty)
        {
            return MISSING_STRING + " - " + key;
        }
               
        return languageTable.ToString(key);
    }

    public static string [] GetStringArray(string key)
    {
        if (languageTable == null)
        {
            LoadTextFile();
        }

        if (languageTable.ToString(key) == string.Empty)
        {
            return new string [] {MISSING_STRING + " - " + key};
        }
        
        return languageTable.ToArray<string>(key);
    }

    public static bool IsStringAvailable(string key)
    {
        if(languageTable == null)
        {
            LoadTextFile();
        }

        if (languageTable.ToString(key) == string.Empty)
        {
            return false;
        }

        return true;
    }

    private static void LoadTextFile()
    {
        LoadTextFile(Application.systemLanguage);
    }

    public static void LoadTextFile(SystemLanguage lang)
    {
        JSON newLanguageTable = new JSON();
        TextAsset languageFile = Resources.Load("Lang/" + GetFileName(lang)) as TextAsset;

        newLanguageTable.serialized = languageFile.text;
        // The shared table is replaced only after the new text has been assigned.
        languageTable = newLanguageTable;
        loadedLanguage = lang;
        
    }
    /// <summary>
    /// Toggles between two languages by parity: starting from 0, NextLanguage(1) gives 1, which
    /// loads Polish; another step gives 2, English.
    /// </summary>
    public static void NextLanguage(int nb)
    {
        // The index only accumulates, so a negative step also works: from 0, NextLanguage(-1)
        // gives -1, and -1 % 2 is -1 in C#, so Polish loads.
        langIndex += nb;

        if (langIndex % 2 == 0)
        {
            LoadTextFile(SystemLanguage.English);
        }
        else
        {
            LoadTextFile(SystemLanguage.Polish);
        }

        FireUpdateLocalizationEvent();
    }

    private static string GetFileName(SystemLanguage lang)
    {			
		// Only Polish gets its own file; any other language reads the English file.
		if(lang == SystemLanguage.Polish) {
			return "Polish";
		}
		
		if(lang == SystemLanguage.English) {
			return "English";
		}

        return "English";
    }

    public static void FireUpdateLocalizationEvent()
    {
        // The delegate is null when nothing is subscribed.
        if (toUpdateEvent != null)
        {
            toUpdateEvent(null, null); //Fires the Update Localization Event
        }
    }
}
