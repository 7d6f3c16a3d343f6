/*
 * Shows the level's bonus breakdown. Init builds a list of the non-zero event scores and schedules
 * Animator "Next" triggers two seconds apart. ChangeText, called from outside, then puts the next
 * list entry on screen and resizes its box. On the last level of a pack, the panel is also told to
 * hide once the entries have been shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BonusPanel : MonoBehaviour, ILoadedPrefab
{
    public Text TextObject;
    public Text TotalScoreObject;

    private int index;

    private List<string> textToShow = new List<string>();

    public void Init()
    {

        this.TotalScoreObject.text = "TABLE SCORE: "+ GameKeeper.Instance.Score.Total;
        foreach (var eventScore in GameKeeper.Instance.Score.EventScores)
        {
            if (eventScore.Value != 0)
            {
                // "Pair" entries go to the end, while every other score is pushed to the front, so
                // non-Pair scores appear in reverse enumeration order.
                if (eventScore.Key == "Pair")
                {
                    textToShow.Add(eventScore.Key + " : " + eventScore.Value);
                }
                else
                {
                    textToShow.Insert(0, eventScore.Key + " : " + eventScore.Value);
                }
            }
        }
        if (textToShow.Count <= 0) textToShow.Add("No bonus collected.");
        _changeTextPanelSize();
        // Schedules Count - 1 triggers at 0, 2, 4 seconds and so on. With three entries, triggers
        // fire at 0 and 2 seconds; with one entry, none fire.
        for (int j = 0; j < textToShow.Count - 1; j++)
        {
            Invoke("_changeText", j * 2f);
        }
        if (SessionData.Instance.CurrentLevelPack.CurrentLevel == SessionData.Instance.CurrentLevelPack.LevelsCount)
        {
            Invoke("_hidePanel", (textToShow.Count - 1) * 2f);
        }
    }

    private void _hidePanel()
    {
        gameObject.GetComponent<Animator>().SetTrigger("Hide");
    }
    public void ShowStarPack()
    {
        GameObject pack = GameObject.Instantiate(Resources.Load<GameObject>("CongratulationScreen/PackStars"));
        pack.transform.SetParent(gameObject.transform.parent.transform);
    }

    private void _showTotalScore()
    {
        gameObject.GetComponent<Animator>().SetTrigger("Total");
    }

    private void _changeText()
    {
        gameObject.GetComponent<Animator>().SetTrigger("Next");
    }

    public void ChangeText()
    {
        // index is not bounds-checked, so a call made after every entry has been shown throws.
        TextObject.text = textToShow[index];
        _changeTextPanelSize();
        index++;
    }

    public void PlaySound()
    {
        SoundController.Instance.PlaySound(Sounds.CONGRATULATIONS_LINE, 1F);
    }

    private void _changeTextPanelSize()
    {
        // Width follows the rendered text plus 100 units of padding; height is fixed at 70.
        TextObject.GetComponent<RectTransform>().sizeDelta = new Vector2(TextObject.preferredWidth + 100, 70);
    }
}
