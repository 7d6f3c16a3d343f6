using UnityEngine;
using UnityEngine.UI;

public class InfoBubbleScript : MonoBehaviour
{	
	public Image BubbleIcon;
	public Text BubbleTitle, BubbleDescription;

	// Use this for initialization
	void Start ()
	{
	
	}

    // Update is called once per frame
    void Update ()
	{
	
	}

	/// <summary>
	/// Fills icon, title and description straight from the arguments.
	/// </summary>
	public void Setup(Sprite icon, string title, string desc)
	{
		BubbleIcon.sprite = icon;
		BubbleTitle.text = title;
		BubbleDescription.text = desc;
	}
}
