/*
 * Controls the congratulation banner's children. It hides the main text and decoration when cards
 * remain, and swaps MainText for MainText_old with a shrink-then-bounce animation.
 */
using UnityEngine;

public class CongratulationsText : MonoBehaviour
{
    public void SetCongratulationsText(int cardsLeftOnTable)
    {
        if (cardsLeftOnTable > 0)
        {
            gameObject.transform.FindChild("MainText").gameObject.SetActive(false);
            gameObject.transform.FindChild("Decor").gameObject.SetActive(false);
        }
    }

    public void ChangeText()
    {
        // The Animator is switched off first so that it stops driving these objects while the
        // tweens set their scale.
        GetComponent<Animator>().enabled = false;
        GameObject mainText = gameObject.transform.FindChild("MainText").gameObject;
        Vector3 scale = mainText.transform.localScale;
        LeanTween.value(mainText, 1, 0, 0.5f).setOnUpdate((float val) =>
        {
            scale.x = val;
            scale.y = val;
            mainText.transform.localScale = scale;
        }).setEase(LeanTweenType.easeOutCubic);
        GameObject mainTextNew = gameObject.transform.FindChild("MainText_old").gameObject;
        mainTextNew.SetActive(true);
        Vector3 scale1 = mainText.transform.localScale;
        // Starts 0.5 seconds in, when the shrink ends. It is registered on mainText, so cancelling
        // that object's tweens stops both.
        LeanTween.value(mainText, 0, 1, 0.75f).setOnUpdate((float val) =>
        {
            scale1.x = val;
            scale1.y = val;
            mainTextNew.transform.localScale = scale1;
        }).setEase(LeanTweenType.easeOutBounce).setDelay(0.5f);
    }
}
