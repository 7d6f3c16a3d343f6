/*
 * Shows a pointer built from an "Arrow" or a "Circle" child, each holding an Image and a Glow.
 * Awake hides both. Each Point call cancels earlier tweens, hides the other pointer, points the
 * image and glow fields at the chosen pointer's children, and places it with an offset. It then
 * grows the pointer, fades it in and pulses it. Finally it spins the circle or wobbles the arrow.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PointingArrow : MonoBehaviour
{
    Image image;
    Image glow;

    void Awake()
    {
        // Only the arrow image's alpha is zeroed here; both pointers start at zero scale, so
        // neither shows before the first Point.
        image = gameObject.transform.FindChild("Arrow").transform.FindChild("Image").GetComponent<Image>();
        glow = gameObject.transform.FindChild("Arrow").transform.FindChild("Glow").GetComponent<Image>();

        Color c = image.color;
        c.a = 0f;
        image.color = c;

        gameObject.transform.FindChild("Arrow").transform.localScale = new Vector3(0f, 0f, 1f);
        gameObject.transform.FindChild("Circle").transform.localScale = new Vector3(0f, 0f, 1f);
    }

    public void Point(Vector3 position, float rotation, bool circle = false, float scaleValue = 1f)
    {
        GameObject pointerObject = null;
        float x, y;

        // Tweens of an earlier call, the looping ones too, are stopped before new ones start.
        LeanTween.cancel(image.gameObject);
        LeanTween.cancel(glow.gameObject);
        LeanTween.cancel(gameObject.transform.FindChild("Arrow").gameObject);
        LeanTween.cancel(gameObject.transform.FindChild("Circle").gameObject);

        if (circle)
        {
            pointerObject = gameObject.transform.FindChild("Circle").gameObject;

            _zeroAlpha(gameObject.transform.FindChild("Arrow").transform.FindChild("Image").GetComponent<Image>());
            _zeroAlpha(image = gameObject.transform.FindChild("Arrow").transform.FindChild("Glow").GetComponent<Image>());

            image = gameObject.transform.FindChild("Circle").transform.FindChild("Image").GetComponent<Image>();
            glow = gameObject.transform.FindChild("Circle").transform.FindChild("Glow").GetComponent<Image>();
        }
        else
        {
            pointerObject = gameObject.transform.FindChild("Arrow").gameObject;

            _zeroAlpha(gameObject.transform.FindChild("Circle").transform.FindChild("Image").GetComponent<Image>());
            _zeroAlpha(gameObject.transform.FindChild("Circle").transform.FindChild("Glow").GetComponent<Image>());                                    

            image = gameObject.transform.FindChild("Arrow").transform.FindChild("Image").GetComponent<Image>();
            glow = gameObject.transform.FindChild("Arrow").transform.FindChild("Glow").GetComponent<Image>();
        }

        // The circle sits exactly on position. The arrow moves 1 unit up and 1 unit sideways,
        // against the sign of rotation: -45 gives x=+1, and 30 or 0 gives x=-1.
        x = 0;
        y = 0;

        if(!circle)
        {
            ++y;
            if(rotation < 0)
            {
                x = 1;
            }
            else
            {
                x = -1;
            }
        }


        // Only x and y move; the pointer keeps its own z.
        gameObject.transform.position = new Vector3(position.x + x, position.y + y, gameObject.transform.position.z);
        gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f,0f,rotation));

        // The three scale tweens below capture and write this one Vector3; its z comes from the
        // chosen pointer.
        Vector3 scale = pointerObject.transform.localScale;

        // The pointer grows from 0 to scaleValue in 0.5 s.
        LeanTween.value(pointerObject, 0f, scaleValue, .5f).setOnUpdate((float val) =>
        {
            scale.x = val;
            scale.y = val;

            pointerObject.transform.localScale = scale;
        }).setEase(LeanTweenType.easeOutQuint);

        // The alpha goes from 0 to 1 on both image and glow, so the glow takes the image's RGB.
        Color toColor = image.color;

        LeanTween.value(image.gameObject, 0f, 1f, .5f).setOnUpdate((float val) =>
        {
            toColor.a = val;
            image.color = toColor;
            glow.color = toColor;
        });

        // After 0.5 s, image and glow pulse between scaleValue and scaleValue - 0.1, for example 1
        // to 0.9. These tweens sit on image and glow, so the next Point's cancel stops them.
        LeanTween.value(image.gameObject, scaleValue, scaleValue -.1f, 1f).setOnUpdate((float val) =>
        {
            scale.x = val;
            scale.y = val;

            image.gameObject.transform.localScale = scale;
        }).setLoopType(LeanTweenType.pingPong).setLoopPingPong().setDelay(.5f);

        LeanTween.value(glow.gameObject, scaleValue, scaleValue - .1f, 1f).setOnUpdate((float val) =>
        {
            scale.x = val;
            scale.y = val;

            glow.gameObject.transform.localScale = scale;
        }).setLoopType(LeanTweenType.pingPong).setLoopPingPong().setDelay(.5f);

        if (circle)
        {

            Vector3 rot = Vector3.zero;

            // The circle's world rotation is set directly, 0 to 360 degrees over 15 s, from a zero
            // vector.
            LeanTween.value(pointerObject, 0f, 360f, 15f).setOnUpdate((float val) =>
            {
                rot.z = val;
                pointerObject.transform.rotation = Quaternion.Euler(rot);
            }).setLoopType(LeanTweenType.linear);
        }
        else
        {
            Vector3 rot = Vector3.zero;

            // The arrow swings 1 degree either side of its current world z, 3 s each way.
            LeanTween.value(pointerObject, pointerObject.transform.rotation.eulerAngles.z - 1, pointerObject.transform.rotation.eulerAngles.z + 1f, 3f).setOnUpdate((float val) =>
            {
                rot.z = val;
                pointerObject.transform.rotation = Quaternion.Euler(rot);
            }).setLoopPingPong();
        }
    }

    /// <summary>
    /// Only alpha changes; the colour's RGB is kept.
    /// </summary>
    private void _zeroAlpha(Image image)
    {
        Color c =  image.color;
        c.a = 0;
        image.color = c;
    }
}
