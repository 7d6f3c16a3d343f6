using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks a Polish or default sprite from the language Language loaded, and re-applies it when the
/// language update event fires.
/// </summary>
public class ImageLocalizer : MonoBehaviour
{

	public Sprite defaultLang;
    public Sprite pl;

    void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable so disabled objects do not receive
        // updates.
        Language.toUpdateEvent += new System.EventHandler(LocalizationUpdate);
    }

    void OnDisable()
    {
        Language.toUpdateEvent -= new System.EventHandler(LocalizationUpdate);
    }

    void Start()
    {
         Localize();
    }

    void Localize()
    {
        Image imgComponent = gameObject.GetComponent<Image>();

        switch(Language.loadedLanguage)
        {
            case SystemLanguage.Polish:
                imgComponent.sprite = pl;
                break;
            default:
                imgComponent.sprite = defaultLang;
                break;
        }
    }

    private void LocalizationUpdate(object sender, System.EventArgs e)
    {
        Localize();
    }
}
