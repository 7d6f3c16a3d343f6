/*
 * Each frame, checks for a touch on this object's 2D collider and then asks the wildcard box to
 * hide.
 */
using UnityEngine;

public class WildcardBoxDarkenScript : MonoBehaviour
{
    Collider2D area;
    public WildcardBoxScript wildcardBoxScript;

    void Start ()
    {
        // Cached once here, because Update passes it to InputHelper every frame.
        area = GetComponent<Collider2D>();   
    }

    void Update ()
    {
        if(InputHelper.IsTouchAction(area))
        {
            wildcardBoxScript.HideBox(gameObject.GetComponent<RectTransform>());
        }
    }
}
