/*
 * Animates one reward star. StartFly scales, spins and flies the first child to a target along a
 * spline, then plays a blink whose kind depends on whether the star's number is within the pack's
 * loaded stars. A skipAnim event from SessionData, subscribed only while the star is enabled,
 * cancels the flight and snaps the star to its final state.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyingStar : MonoBehaviour
{
    public Image blinkRect;

    private Vector3 targetPos;
    /// <summary>
    /// 1.75 equals the flight tweens' 0.75-second delay plus their 1-second duration, so blinks
    /// start as the star lands.
    /// </summary>
    private float blinkDelay = 1.75f;

    private int blinkIndex;

    void OnEnable()
    {
        SessionData.Instance.skipAnim += _OnEventFired;
    }

    void OnDisable()
    {
        SessionData.Instance.skipAnim -= _OnEventFired;
    }

    void _OnEventFired(object sender, System.EventArgs e)
    {
        _skipAnim();
    }
    private void _skipAnim()
    {
        // The root, the first child and blinkRect are the three objects these tweens are
        // registered on, so these calls stop all of them.
        LeanTween.cancel(this.gameObject);
        LeanTween.cancel(this.gameObject.transform.GetChild(0).gameObject);
        LeanTween.cancel(this.blinkRect.gameObject);

        this.gameObject.transform.GetChild(0).transform.localScale = new Vector3(1, 1, 1);
        this.gameObject.transform.GetChild(0).gameObject.transform.position = this.targetPos;
        this.gameObject.transform.GetChild(0).GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, 360);
        // With the delay at 0, the blink starts index * 0.125 seconds after the skip.
        this.blinkDelay = 0;

        _starBlink(blinkIndex);

    }
    public void StartFly(Vector3 target, int index, bool skipAnim = false)
    {
        this.targetPos = target;
        blinkIndex = index;

        if (skipAnim)
        {
            _skipAnim();
        }
        else
        {
            _starScaleUp(0.75F);
            _starMove(target, index, 0.75F);
            _starRotation(index, 0.75F);
            _starBlink(index);
        }
    }

    private void _starScaleUp(float delay)
    {
        LeanTween.value(this.gameObject, 0.312f, 1, 1F).setOnUpdate((val) =>
        {
            this.gameObject.transform.GetChild(0).transform.localScale = new Vector3(val, val, 1);
        }).setDelay(delay);
    }
    private void _starRotation(int index, float delay)
    {
        float angle = 360;
        // Even indices turn -360 degrees and odd ones +360, so neighbouring stars spin in opposite
        // directions.
        if (index % 2 == 0)
        {
            angle *= -1;
        }

        LeanTween.value(this.gameObject.transform.GetChild(0).gameObject, 0, angle, 1).setOnUpdate((val) =>
        {
            this.gameObject.transform.GetChild(0).GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, val);
        }).setDelay(delay);
    }
    private void _starMove(Vector3 target, int index, float delay)
    {
        // A unit direction in the screen plane, pointing from the target back toward the star's
        // starting position.
        Vector3 finalDir = this.gameObject.transform.GetChild(0).GetComponent<RectTransform>().position - target;
        finalDir.z = 0;
        finalDir.Normalize();

        float randAngle1 = UnityEngine.Random.Range(-35,35);
        float randAngle2 = UnityEngine.Random.Range(-90,-120);

        Vector3 startControlDir = Quaternion.Euler(0, 0, randAngle1) * finalDir;
        Vector3 endControlDir = Quaternion.Euler(0, 0, randAngle2) * finalDir;

        // LeanTween treats the first and last points as control points. The star travels from its
        // current position to target, and the two randomly rotated directions set how the path
        // bends.
        Vector3[] pos = new[]
                        {
                        startControlDir * 15F,
                        this.gameObject.transform.GetChild(0).GetComponent<RectTransform>().position,
                        target,
                        endControlDir * 15F
                    };

        LeanTween.moveSpline(this.gameObject.transform.GetChild(0).gameObject, pos, 1).setDelay(delay);
    }
    private void _starBlink(int index)
    {
        // A star whose number exceeds StarsLoaded slides blinkRect to (120, -100); the others
        // pulse the star's scale to 0.9 and back. Index 2 waits 1.75 + 0.25 = 2 seconds.
        if (index + 1 > SessionData.Instance.CurrentLevelPack.StarsLoaded)
        {
            var pos = this.blinkRect.GetComponent<RectTransform>().transform.localPosition;

            Vector3 finalPos = new Vector3(120, -100, 0);

            LeanTween.value(this.blinkRect.gameObject, pos, finalPos, 0.3f).setOnUpdate((Vector3 val) =>
            {
                this.blinkRect.GetComponent<RectTransform>().localPosition = val;
            }).setDelay(blinkDelay + (0.125f * index));
        }
        else
        {
            LeanTween.value(this.blinkRect.gameObject, 1, 0.9f, 0.5f).setOnUpdate((val) =>
            {
                this.gameObject.transform.GetChild(0).transform.localScale = new Vector3(val, val, 1);
            }).setDelay(blinkDelay + (0.125f * index)).setLoopPingPong(1).setEase(LeanTweenType.easeInElastic);
        }

    }
}
