/*
 * Pops up a text box. Awake shrinks the first child to zero. ShowText sets the text and scales the
 * box up to full size. On the first tap after one second, Update reports the tutorial step done.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBox : MonoBehaviour
{
    private GameObject GUIHolder;

    private bool close = false;

    private float startLife;
    private float lifeTime = 1f;
    void Awake()
    {
        GUIHolder = gameObject.transform.GetChild(0).gameObject;
        GUIHolder.gameObject.transform.localScale =  new Vector3(0f,0f,1f);
       
    }

    public void ShowText(string text, bool tapToClose =true)
    {
        startLife = Time.time;

        if (!tapToClose)
        {
            // When tapToClose is false, this disables the Collider2D that Update passes to the tap
            // check.
            gameObject.GetComponent<Collider2D>().enabled = false;
        }

        Vector3 scale = GUIHolder.gameObject.transform.localScale;
        LeanTween.value(GUIHolder.gameObject, 0f, 1f, .6f).setOnUpdate((float val) =>
        {          
            {
                scale.x = val;
                scale.y = val;
                GUIHolder.gameObject.transform.localScale = scale;
            }
        }).setEase(LeanTweenType.easeOutBack);

        _setText(text);

    }

    private void _setText(string text)
    {
        GUIHolder.transform.FindChild("Text").GetComponent<Text>().text = text;
    }

    void Update()
    {
        if(InputHelper.IsTouchAction(GetComponent<Collider2D>()))
        {
            // If the box was shown at 10.0 s, taps before 11.0 s are ignored. The close flag makes
            // StepDone fire only once.
            if (!close && startLife + lifeTime < Time.time)
            {
                close = true;
                Tutorial.Instance.StepDone(string.Empty);
            }
        }
    }

    private void _destroy()
    {
        Destroy(gameObject);
    }

}
