/*
 * Maps each text style to a font resource path set in the inspector and loads each font once, on
 * first request. The first manager to wake becomes the shared instance and survives scene loads,
 * while later copies destroy themselves; when Instance wakes it early, Unity's own later Awake
 * then does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextMeshStyleManager : MonoBehaviour
{
	public enum TextMeshStyle
	{
		Default,
		DefaultBold,
		Button,
		ListElement,
		GUI,
		WindowTitle
	}
	
	public string PathDefault = string.Empty;
	public string PathDefaultBold = string.Empty;
	
	public string PathGUI = string.Empty;
	
	public string PathButton = string.Empty;
	
	public string PathListElement = string.Empty;
	
	public string PathWindowTitle = string.Empty;

	private static TextMeshStyleManager instance;
	
	private Dictionary<TextMeshStyle, string> paths = new Dictionary<TextMeshStyle, string>();
	private Dictionary<TextMeshStyle, Font> fonts = new Dictionary<TextMeshStyle, Font>();
	
	void Awake()
	{
		// The null guard keeps BindPaths to one run; a second run would throw, since
		// Dictionary.Add rejects duplicate keys.
		if(instance == null)
		{			
			instance = this;
		
			BindPaths();
		
			DontDestroyOnLoad(this);
		}
		else if(this != instance)
		{
			Destroy(gameObject);
		}
	}
	
	public static TextMeshStyleManager Instance
	{
		get
		{
			if(instance == null)
			{
				// Read before the manager's own Awake ran: the scene's manager sets itself up now.
				FindObjectOfType<TextMeshStyleManager>().Awake();
			}
			
			return instance;
		}
	}
	
	public Font GetFont(TextMeshStyle style)
	{
		if(!fonts.ContainsKey(style))
		{
			// A path that loads nothing, or loads a non-Font, caches null, so later calls return
			// null without retrying.
			fonts.Add(style, Resources.Load(paths[style]) as Font);
		}
		
		return fonts[style];
	}
	
	/// <summary>
	/// Copies the inspector values as they are at Awake.
	/// </summary>
	private void BindPaths()
	{
		paths.Add(TextMeshStyle.Default, PathDefault);
		paths.Add(TextMeshStyle.DefaultBold, PathDefaultBold);
		paths.Add(TextMeshStyle.Button, PathButton);
		paths.Add(TextMeshStyle.ListElement, PathListElement);
		paths.Add(TextMeshStyle.GUI, PathGUI);
		paths.Add(TextMeshStyle.WindowTitle, PathWindowTitle);
	}
}
