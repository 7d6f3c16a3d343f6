/*
 * Loads a theme's sprites from Resources under Themes/<name>/ and manages the decorative detail
 * objects and background placed in the editor, all parented under one "Theme" GameObject.
 * ChangeTheme maps the name, counts detail sprites and, if there are any, re-skins every object
 * tagged ThemeDetail and the background. NextDetail or GetDetail sets currentId and spawns a
 * sprite object for it. AddDetailToTable then records that id with the object's position and
 * rotation, keyed by its transform's instance id, so that RemoveDetail can find the record again.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditorThemeLoader
{
    /// <summary>
    /// Holds the mapped folder name, not the raw argument to ChangeTheme; every Resources path
    /// below is built from it.
    /// </summary>
    public string CurrentTheme
    {
        get;
        set;
    }

    /// <summary>
    /// Detail number last chosen; valid ids run from 1 to detailsCount, and 0 means none has been
    /// chosen since the last ChangeTheme.
    /// </summary>
    private int currentId;
    private GameObject background;
    private List<ThemeDetail> details = new List<ThemeDetail>();
    private GameObject parentObject;
    private int detailsCount;
    /// <summary>
    /// Links a placed object's transform instance id to its record in details, so a hit collider
    /// can be traced back to the record it must remove.
    /// </summary>
    private Dictionary<int, ThemeDetail> objectAssignedToDetail = new Dictionary<int, ThemeDetail>();
	/// <summary>
	/// Depth for the next detail added from the palette; it starts at 100, in front of the
	/// background at 110, and drops by 0.01 per added detail.
	/// </summary>
	private float currentZIndex = 100.0f;

    public EditorThemeLoader()
    {
        parentObject = new GameObject("Theme");
        parentObject.transform.position = Vector3.zero;
    }

    private string _convertThemeName(string themeName)
    {
        // An empty string becomes "default" and any name not listed passes through unchanged.
        switch (themeName)
        {
            case "malachit": themeName = "malachite"; break;
            case "clubs": themeName = "trunk"; break;
            case "diamonds": themeName = "ice"; break;
            case "spades": themeName = "purple"; break;
            case "hearts": themeName = "tarot"; break;
            case "": themeName = "default"; break;
            default: break;
        }

        return themeName;
    }

    public bool ChangeTheme(string theme)
    {
        CurrentTheme = _convertThemeName(theme);

        currentId = 0;
        detailsCount = Resources.LoadAll<Sprite>("Themes/" + CurrentTheme + "/details/").Length;

        // With no detail sprites the call returns false; CurrentTheme has already changed, but
        // nothing is reloaded.
        if (detailsCount == 0)
        {
            return false;
        }

        _reloadResources();
        return true;
    }

	public List<ThemeDetail> GetThemeDetails()
    {
        return details;
    }

    public GameObject NextDetail(int valueToAdd)
    {
        // Steps by valueToAdd and wraps once at either end rather than taking a modulo: with 5
        // details, 5+1 gives 1, 1-1 gives 5, and 4+3 (7) also gives 1.
        currentId += valueToAdd;

        if (currentId < 1)
            currentId = detailsCount;
        if (currentId > detailsCount)
            currentId = 1;

        return _getDetail();
    }

    public void RemoveDetail(Collider2D[] colliders)
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            // Only the first collider that is tagged ThemeDetail and whose record is still in
            // details gets removed, and then the loop stops. Each tagged object must have been
            // registered by AddDetailToTable, or the dictionary lookup throws.
            if (colliders[i].gameObject.tag == "ThemeDetail")
            {
                if (details.Remove(objectAssignedToDetail[colliders[i].gameObject.transform.GetInstanceID()]))
                {
                    objectAssignedToDetail.Remove(colliders[i].gameObject.transform.GetInstanceID());
                    Object.Destroy(colliders[i].gameObject);
                    break;
                }
            }
        }
    }

	public void DestroyBackground()
	{
		Object.Destroy (background);
		background = null;
	}

	public void ClearAll()
	{
		GameObject[] goToFind = GameObject.FindGameObjectsWithTag ("ThemeDetail");

		foreach (var go in goToFind) 
		{
			// The sprite is unloaded before its object is destroyed; the background is left alone
			// and has its own DestroyBackground.
			Resources.UnloadAsset(go.GetComponent<SpriteRenderer>().sprite);
			Object.Destroy (go);
		}

		objectAssignedToDetail.Clear ();
		details.Clear ();
	}

    private void _unloadAsset()
    {
    }

    public GameObject GetDetail(int id)
    {
        currentId = id;

        return _getDetail();
    }

    private GameObject _getDetail()
    {
        Sprite sprite = _loadDetailResource(CurrentTheme, currentId);

        if (sprite != null)
        {
            // The object is named with its two-digit id (7 becomes "07"), the same text that
            // _reloadDetails puts after bkg_detail_ to find the matching sprite in another theme.
            GameObject tmp = new GameObject(currentId.ToString("00"));
            tmp.tag = "ThemeDetail";

            var renderer = tmp.AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;

            tmp.isStatic = true;

            tmp.transform.SetParent(parentObject.transform);
            
            return tmp;
        }
        else
        {
            return null;
        }
    }

	public void AddDetailToTable(GameObject go, bool fromEditor = false)
	{
		if (fromEditor)
		{
			go.transform.position = new Vector3 (go.transform.position.x, go.transform.position.y, go.transform.position.z);
			currentZIndex = go.transform.position.z;
			// Editor objects keep their own depth, which becomes the base for the next one, and
			// get a BoxCollider2D so RemoveDetail can hit them.
			go.AddComponent<BoxCollider2D> ();
		}
		else
		{
			// Palette objects get the running depth: the first at 100, then 99.99, 99.98 and so
			// on.
			go.transform.position = new Vector3 (go.transform.position.x, go.transform.position.y, currentZIndex);
		}


		// The record takes the id set by the last NextDetail or GetDetail call; registering the
		// same object twice makes Dictionary.Add throw.
		ThemeDetail detail = new ThemeDetail { Id = this.currentId, Position = go.transform.position, Rotation = go.transform.localRotation };

		details.Add(detail);
		objectAssignedToDetail.Add(go.transform.GetInstanceID(), detail);

		currentZIndex -= 0.01f;
	}

    private void _reloadResources()
    {
        _reloadDetails();
        _loadBackground();
    }

    private void _reloadDetails()
    {
        GameObject[] goToReload = GameObject.FindGameObjectsWithTag("ThemeDetail");

        for (int i = 0; i < goToReload.Length; i++)
        {
            goToReload[i].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(
                string.Format("Themes/{0}/details/bkg_detail_{1}", CurrentTheme, goToReload[i].gameObject.name));
        }
    }

    private void _loadBackground()
    {
        Sprite sprite = Resources.Load<Sprite>(string.Format("Themes/{0}/bkg", CurrentTheme));

        // The background is created once at depth 110 and afterwards only re-skinned; after
        // DestroyBackground, the next theme load creates it anew.
        if (background == null)
        {
            background = new GameObject("Background");
			background.AddComponent<SpriteRenderer>().sprite = sprite;
			background.transform.position = new Vector3(0, 0, 110.0f);
			background.transform.SetParent(parentObject.transform);

			
        }
        else
        {
            background.GetComponent<SpriteRenderer>().sprite = sprite;
        }
    }

    private Sprite _loadDetailResource(string theme, int detailId)
    {
        return Resources.Load<Sprite>(string.Format("Themes/{0}/details/bkg_detail_{1}", theme, detailId.ToString("00")));
    }

    private GameObject _loadCardRevers(string style)
    {
        if (style.EndsWith("Phone"))
        {
            return Resources.Load<GameObject>(string.Format("Themes/{0}/rev/CardsRevPhone", CurrentTheme));
        }

        return Resources.Load<GameObject>(string.Format("Themes/{0}/rev/CardsRev", CurrentTheme));
    }

    public Sprite GetCardRevers(string style)
    {
        var cards = _loadCardRevers(style);
        var revers = cards.GetComponent<CardsThemeRev>().Revers;
        // Random.Range with int arguments excludes the upper bound, so any index from 0 to
        // Length-1 can come out.
        return revers[Random.Range(0, revers.Length)];
    }
}
