using UnityEngine;
using WyrmTale;
using System.Collections.Generic;

/// <summary>
/// Holds hue, saturation and brightness per named child and loads or saves them as theme JSON.
/// </summary>
public class GuiStyleScript : MonoBehaviour {

	// the dictionaries hides the use of Vector3, which is the storage type for each adjuastable element here
	// x : hue adjustment, -infinity < x < infinity
	// y : saturation, 0 < y < 1
	// z : brightness, 0 < z < 1
	private Dictionary<string, Vector3> adjustments;

	// used to quickly load a theme if set in the preferences
	public string styleName;

	private List<string> adjustableElementsList;

	/// <summary>
	/// Constructor runs on Unity's side, so it only fills plain fields and touches no scene
	/// objects.
	/// </summary>
	public GuiStyleScript()
	{	
		adjustments = new Dictionary<string, Vector3>();

		styleName = "default";

		List<string> elements = new List<string>();
		elements.Add("main_hud");
		elements.Add("cards_hud");
		
		elements.Add("button_decor");
		elements.Add("deck_restore_decor");

		elements.Add("button_base");
		
		elements.Add("button_glow");
		elements.Add("deck_holder");
		elements.Add("holder1");
		elements.Add("holder2");
		elements.Add("holder3");
		elements.Add("deck_holder_decor");
		elements.Add("holder_decor");
		elements.Add("bonus_holder_decor");
		elements.Add("cards_shadow");
		elements.Add("wold_cards_shadow_2");
		elements.Add("shuffle");
		elements.Add("undo");
		elements.Add("pause");
		elements.Add("deck_restore");
		elements.Add("gradient");
		elements.Add("flare");
		elements.Add("button_undo_inactive");
		elements.Add("deck_restore_inactive");
		elements.Add("button_shuffle_inactive");
		elements.Add("add_button_base");
		
		elements.Add("buy_panel");
		elements.Add("powerup_button");
		
		adjustableElementsList = elements;
	}

	static GameObject guiStylePrefab = null;

	// Use this for initialization
	void Start ()
	{
        // Each listed element starts neutral, then values are taken from the children actually
        // present.
        foreach(string elementName in adjustableElementsList)
		{
			adjustments[elementName] = new Vector3(0.0f, 0.5f, 0.5f);
		}

		_updateAdjustmentValues();
	}
	
	// Update is called once per frame
	void Update ()
	{
        // check if the game keeper has been initialized and if so then apply the style specified in the game prefs
        GameKeeper gk = GameKeeper.Instance;
        // The theme from GameKeeper is applied once, on the first frame it exists.
        if (gk != null && !styleApplied)
        {
            // get the gui style that should be active
            string currentTheme = gk.GuiStyle;

            // if it is not the default style then load the style
            if (currentTheme != "default")
            {
                styleName = currentTheme;
                Load(currentTheme);
            }

            styleApplied = true;
        }

		// style save keys
		if(Input.GetKeyDown(KeyCode.G))
		{
			Save();
			Load(styleName);
		}		
	}
	
	/// <summary>
	/// Resources are tried first; the file under Assets is read only when that gives nothing, and a
	/// read failure leaves settings unchanged.
	/// </summary>
	private void Load(string styleName)
	{		
		this.styleName = styleName;
		
		/// try to load the file from the resources directory
		string serializedData = string.Empty;
		TextAsset textAsset = Resources.Load<TextAsset>("Themes/gui/" + styleName);
		if(textAsset != null)
		{
			serializedData = textAsset.text;
		}
		
		// if the resources directory load failed then load the file form the assets directory
		if(serializedData == string.Empty)
		{		
			try
			{
				serializedData = System.IO.File.ReadAllText("Assets\\Resources\\Themes\\gui\\" + styleName + ".txt");
			}
			catch(System.Exception)
			{
				return;
			}
		}
		
		JSON file = new JSON();
		file.serialized = serializedData;
		
		Vector3 hsb = new Vector3();
		foreach(string element in adjustableElementsList)
		{
			JSON elementData = file.ToJSON(element);
			// check if the element has anything stored in the data file, this is to prevent
			// crashes after the data -> adjustable elemnts has been changed
			if(elementData != null && elementData.fields.Count > 0)
			{
				// read the data
				float.TryParse(elementData["h"].ToString(), out hsb.x);
				float.TryParse(elementData["s"].ToString(), out hsb.y);
				float.TryParse(elementData["b"].ToString(), out hsb.z);
				
				// adjust the dictionary entry
				adjustments[element] = hsb;
			}
		}
		
		// apply the changes
		int size = transform.childCount;
		for(int i = 0; i < size; ++i)
		{
			Transform child = transform.GetChild(i);
			HSBAdjustmentScript hsbAdjustment = child.GetComponent<HSBAdjustmentScript>();
			if(hsbAdjustment)
			{
                // Every child with HSBAdjustmentScript needs an entry named after it, or the
                // lookup throws.
                Vector3 values = adjustments[child.name];
                hsbAdjustment.HueShift = values.x;
				hsbAdjustment.Saturation = values.y;
				hsbAdjustment.Brigthness = values.z;
                hsbAdjustment.ApplyColorCorrection();
			}
        }
	}
	
	// saves the current element settings
	private void Save()
	{
		// update the dicitonary elemnts to the current adjustment values
		_updateAdjustmentValues();
		
		// wrap settings in a json object; element <-> convertible container
		JSON data = new JSON();
		
		// store the adjusted elements in the json object
		foreach(string element in adjustableElementsList)
		{
			// Values are stored as strings, which Load parses back with float.TryParse.
			JSON elementData = new JSON();
			elementData["h"] = adjustments[element].x.ToString();
			elementData["s"] = adjustments[element].y.ToString();
			elementData["b"] = adjustments[element].z.ToString();
			data[element] = elementData;
		}
		
		// serialize it
		string serializedData;
		try
		{
			serializedData = JsonFormatter.PrettyPrint(data.serialized);
			
			// write to a file
			SaveFile.Save("Assets\\Resources\\Themes\\gui\\" + styleName + ".txt", serializedData);
		}
		catch(System.Exception e)
		{
            Dbg.LogError("Failed to save GUI style: " + e.Message, null);
        }
	}

    private bool styleApplied;
	
	// update the dictionary entries to the dynamically updated hsb components
	private void _updateAdjustmentValues()
	{
		// retrieve hsb components
		int size = transform.childCount;
		Vector3 hsb;
		for(int i = 0; i < size; ++i)
		{
			Transform child = transform.GetChild(i);
			HSBAdjustmentScript hsbAdjustment = child.GetComponent<HSBAdjustmentScript>();
			if(hsbAdjustment)
			{
				hsb.x = hsbAdjustment.HueShift;
				hsb.y = hsbAdjustment.Saturation;
				hsb.z = hsbAdjustment.Brigthness;
				adjustments[child.name] = hsb;
			}
		}
	}
}
