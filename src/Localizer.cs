/*
 * Sets the Text on the same GameObject to Language's string for LocalizationKey at Start, and
 * again each time Language raises its update event while this component is enabled.
 */
using UnityEngine;
using System;
using UnityEngine.UI;



public class Localizer : MonoBehaviour
{
	public string LocalizationKey;

    void OnEnable()
    {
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
        Text textComponent = gameObject.GetComponent<Text>();
        
        // An unknown key shows the missing-string marker followed by the key.
        textComponent.text = Language.GetString(LocalizationKey);
        
	}

    private void LocalizationUpdate(object sender, System.EventArgs e)
    {
        Localize();
    }
}
