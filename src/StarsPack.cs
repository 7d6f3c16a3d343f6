/*
 * Runs the star part of the end-of-pack screen. On Start it lights the slots for stars already
 * loaded, finds the sibling level indicator and score bar, and starts the all-tables-completed
 * text. After 1.5 seconds it flies one new star from each score-bar position into the next slot,
 * then asks the indicator for the pack summary text: 1.75 seconds later if any star flew, 0.75
 * seconds if none did.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarsPack : MonoBehaviour
{

    LvlIndicator lvlIndicator;
    TotalScoreBar scoreBar;

    GameObject starPrefab;

    void Start()
    {
        _checkActivatedStars();

        // Both siblings are found by their clone names under the same parent, so they must exist
        // before Start runs.
        lvlIndicator = transform.parent.gameObject.transform.FindChild("LevelsIndicator(Clone)").gameObject.GetComponent<LvlIndicator>();
        scoreBar = transform.parent.gameObject.transform.FindChild("TotalScoreBar(Clone)").gameObject.GetComponent<TotalScoreBar>();

        Invoke("_getStars", 1.5f);

        lvlIndicator.ShowAllTablesCompletedText();
    }

    void _checkActivatedStars()
    {
        // The first StarsLoaded slots get their Gained child shown.
        for (int i = 0; i < SessionData.Instance.CurrentLevelPack.StarsLoaded; i++)
        {
            gameObject.transform.GetChild(i).FindChild("Gained").gameObject.SetActive(true);
        }
    }

    void _getStars()
    {
        List<Vector3> starsPos = new List<Vector3>();

        starsPos.AddRange(scoreBar.GetStars());

        if (starsPos.Count > 0)
        {
            SoundController.Instance.PlaySound(Sounds.STAR_START_FLY, 1);
            Invoke("_playStarOnPlaceSound", 1.75f);
            Invoke("_showSummaryText", 1.75f);
        }
        else
        {
            Invoke("_showSummaryText", 0.75f);
        }
            
        // Star i flies to slot child i, so GetStars must not return more positions than there are
        // slots.
        for (int i = 0; i < starsPos.Count; i++)
        {
            _loadStar(starsPos[i]).GetComponent<FlyingStar>().StartFly(gameObject.transform.GetChild(i)
                .GetComponent<RectTransform>().position, i, false);
        }
    }

    void _playStarOnPlaceSound()
    {
        SoundController.Instance.PlaySound(Sounds.STAR_ON_PLACE, 1);
    }

    void _showSummaryText()
    {
        lvlIndicator.ShowStarsSummaryText();
    }

    GameObject _loadStar(Vector3 pos)
    {
        GameObject star =  Instantiate(Resources.Load<GameObject>("CongratulationScreen/FullStar"), pos, new Quaternion());

        // The child is scaled down to 0.312 in x and y and placed on the start position.
        star.transform.GetChild(0).transform.localScale = new Vector3(0.312f, 0.312f, 1);
        star.transform.GetChild(0).gameObject.GetComponent<RectTransform>().position = pos;

        return star;
    }
}
