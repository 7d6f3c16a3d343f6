/*
 * Drives the table-progress indicator shown on the end-of-table screen and in the pause menu: a
 * row of dots, one per table of the current LevelPack, plus the table and pack summary texts. Init
 * caches the child objects once, and SetIndicator or ShowInPauseMenu then set the table text and
 * grow the dot row through _buildDots, marking earlier tables as won. On the end-of-table path the
 * dots appear one after another and a FlyingDot flies to the current table's dot, and
 * ShowCurrentTableScore then shows the score. After the pack's last table,
 * ShowAllTablesCompletedText replaces the table text and ShowStarsSummaryText shows a word chosen
 * by the pack's star count.
 */
using UnityEngine;
using UnityEngine.UI;

public class LvlIndicator : MonoBehaviour, ILoadedPrefab
{
    //       LINKS

    GameObject tableSummary;
    GameObject packSummary;
    GameObject dotsPanel;
    LevelPack lvlPack;
    bool currentLevelCleared;
    /// <summary>
    /// Set by Init once the child lookups are cached; later Init calls return at once, so the first
    /// lookup is the one kept.
    /// </summary>
    bool init;
    // Used only on the end-of-table screen.
    Text tableScore;
    /// <summary>
    /// Set only by the skipAnim event and never cleared here, so once set, later score displays on
    /// this object skip the count-up.
    /// </summary>
    bool skipped;

    //       METHODS

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the handler attached only while
        // the object is enabled.
        SessionData.Instance.skipAnim += _OnEventFired;
    }

    void OnDisable()
    {
        SessionData.Instance.skipAnim -= _OnEventFired;
    }

    void _OnEventFired(object sender, System.EventArgs e)
    {
        skipped = true;
    }

    /// <summary>
    /// The PrefabLoader's call, on the end-of-table screen: the children are looked up as in Init,
    /// the dots come in and the FlyingDot child flies to the dot of the table just played, then
    /// calls ShowCurrentTableScore. The pause menu calls the public Init, which only looks up.
    /// </summary>
    void ILoadedPrefab.Init()
    {
        Init();
        // tableScore is looked up only on this path, so ShowCurrentTableScore depends on it having
        // run; after the public Init alone the field is still null.
        tableScore = gameObject.transform.FindChild("TableScoreText").gameObject.GetComponent<Text>();
        tableScore.text = string.Empty;

        LevelPack pack = SessionData.Instance.CurrentLevelPack;
        int cardsLeft = GameKeeper.Instance.CountCardsOnTable();
        // A table counts as won only when no cards are left; the same count chooses TABLE CLEARED
        // or TABLE COMPLETED in _setTableText.
        SetIndicator(pack, cardsLeft == 0, cardsLeft);

        SoundController.Instance.PlaySound(Sounds.CONGRATULATIONS_DIVIDER, 1);
        for (int i = 0; i < pack.LevelsCount; i++)
        {
            // The argument grows by 0.1 per dot, so with five tables the dots get 0, 0.1, 0.2, 0.3
            // and 0.4.
            dotsPanel.transform.GetChild(i).gameObject.GetComponent<TableIndicatorDot>().Show(0.1f * i);
        }

        int current = pack.CurrentLevel - 1;
        FlyingDot flyingDot = GetComponentInChildren<FlyingDot>();
        flyingDot.ShowDot(_currentTableState(pack));
        // The target is the world position of the current table's dot, e.g. CurrentLevel 3 targets
        // child 2; skipped is passed on to the flying dot.
        flyingDot.StartFly(dotsPanel.transform.GetChild(current).position, current, skipped);
    }

    /// <summary>
    /// Marks the dot of the table just played with its result and shows the table's score, counted
    /// up unless the animation is skipped.
    /// </summary>
    public void ShowCurrentTableScore(bool skipAnim)
    {
        LevelPack pack = SessionData.Instance.CurrentLevelPack;
        dotsPanel.transform.GetChild(pack.CurrentLevel - 1).gameObject.GetComponent<TableIndicatorDot>()
            .SetCurrentLevelState(_currentTableState(pack));

        int score = GameKeeper.Instance.Score.Total;
        // Either a skip passed by the caller or an earlier skipAnim event shows the final score
        // immediately.
        if (skipAnim || skipped)
        {
            tableScore.text = "TABLE SCORE: " + score;
        }
        else
        {
            // val runs from 0 to score over one second and is rounded on each update, so a value
            // of 249.6 shows as 250.
            LeanTween.value(tableScore.gameObject, 0, score, 1f).setOnUpdate((float val) =>
            {
                tableScore.text = "TABLE SCORE: " + Mathf.RoundToInt(val);
            });
        }
    }

    /// <summary>
    /// Shrinks the table text away, making room for the pack summary after the last table.
    /// </summary>
    public void HideTableSummaryText()
    {
        // Init is called first because this can run before any other setup has cached
        // tableSummary.
        Init();
        LeanTween.value(tableSummary, 1, 0, 0.5f)
        .setOnUpdate((float scale) =>
        {
            tableSummary.GetComponent<RectTransform>().localScale = new Vector3(scale, scale);
        })
        .setOnComplete(() =>
        {
            tableSummary.SetActive(false);
        });
    }

    /// <summary>
    /// The result of the table just played, as GameKeeper stored it in the pack's Score.
    /// </summary>
    TableIndicatorDot.TableState _currentTableState(LevelPack pack)
    {
        int current = pack.CurrentLevel - 1;
        // A missing Score array, or a CurrentLevel of 0 (index -1) or beyond the array, falls back
        // to Normal.
        if (pack.Score == null || current < 0 || current >= pack.Score.Length)
        {
            return TableIndicatorDot.TableState.Normal;
        }
        return TableIndicatorDot.StateForResult(pack.Score[current]);
    }

    public void ShowInPauseMenu()
    {
        Init();
        // Gives text such as "Table 2/5" for the second of five tables.
        tableSummary.GetComponent<Text>().text = "Table " + SessionData.Instance.CurrentLevelPack.CurrentLevel
            + "/" + SessionData.Instance.CurrentLevelPack.LevelsCount;

        _buildDots(SessionData.Instance.CurrentLevelPack);
        for (int i = 0; i < dotsPanel.transform.childCount; i++)
        {
            RectTransform dot = dotsPanel.transform.GetChild(i).gameObject.GetComponent<RectTransform>();
            // Every dot's z is zeroed and its scale reset to 1, and its Animator removed, so the
            // pause menu shows the dots in place without their entry animation.
            dot.anchoredPosition3D = new Vector3(dot.anchoredPosition3D.x, dot.anchoredPosition3D.y, 0);
            dot.localScale = new Vector3(1, 1, 1);
            Destroy(dotsPanel.transform.GetChild(i).gameObject.GetComponent<Animator>());
        }
    }

    public void Init()
    {
        if(!init)
        {
            tableSummary = gameObject.transform.FindChild("TableSummaryText").gameObject;
            // PackSummaryText is looked up only when there are more than two children; otherwise
            // packSummary stays null.
            if (gameObject.transform.childCount > 2)
            {
                packSummary = gameObject.transform.FindChild("PackSummaryText").gameObject;
            }
            dotsPanel = gameObject.transform.FindChild("DotsPanel").gameObject;

            init = true;
        }
    }

    public void ShowIndicators()
    {
        SoundController.Instance.PlaySound(Sounds.CONGRATULATIONS_DIVIDER, 1);

        // lvlPack is set only by SetIndicator, so before that call only the sound plays.
        if (lvlPack != null)
        {
            for (int i = 0; i < lvlPack.LevelsCount; i++)
            {
                dotsPanel.transform.GetChild(i).gameObject.GetComponent<TableIndicatorDot>().Show(0.1f * i);
            }

            // CurrentLevel is 1-based, so the dot for the table just finished is at CurrentLevel -
            // 1; it shows won or, for a lost table, red.
            dotsPanel.transform.GetChild(lvlPack.CurrentLevel - 1).gameObject.GetComponent<TableIndicatorDot>()
                .SetCurrentLevelState(currentLevelCleared ? TableIndicatorDot.TableState.Win : TableIndicatorDot.TableState.Red);
        }
    }

    public void ShowAllTablesCompletedText()
    {
        // This runs only after the pack's last table, when CurrentLevel equals LevelsCount.
        if(SessionData.Instance.CurrentLevelPack.CurrentLevel == SessionData.Instance.CurrentLevelPack.LevelsCount)
        {
            // The Animator is turned off while the text is scaled by code, and
            // ShowStarsSummaryText turns it back on.
            GetComponent<Animator>().enabled = false;
            // The text shrinks from 1 to 0 in 0.5 seconds, changes, then grows back in another 0.5
            // seconds.
            LeanTween.value(tableSummary, 1, 0, 0.5f)
            .setOnUpdate((float scale) =>
            {
                tableSummary.GetComponent<RectTransform>().localScale = new Vector3(scale, scale);
            })
            .setOnComplete(() =>
            {
                tableSummary.GetComponent<Text>().text = "ALL TABLES COMPLETED";
                _tableSummaryTextScaleUp();
            });
            
            
        }
    }

    void _tableSummaryTextScaleUp()
    {
        LeanTween.value(tableSummary, 0, 1, 0.5f)
                .setOnUpdate((float scale) =>
                {
                    tableSummary.GetComponent<RectTransform>().localScale = new Vector3(scale, scale);
                });
    }

    public void ShowStarsSummaryText()
    {
        if(SessionData.Instance.CurrentLevelPack.CurrentLevel == SessionData.Instance.CurrentLevelPack.LevelsCount)
        {
            GetComponent<Animator>().enabled = true;
            packSummary.SetActive(true);
            _setPackTextSummary(SessionData.Instance.CurrentLevelPack.Stars);
            GetComponent<Animator>().SetTrigger("packSummary");
        }

    }

    public void SetIndicator(LevelPack pack, bool isCurrentLvlWon, int cardsOnTable)
    {

        if(!init)
        {
            Init();
        }

        _setTableText(cardsOnTable);
        _buildDots(pack);


        lvlPack = pack;

        // currentLevelCleared is what ShowIndicators marks the current table's dot by.
        currentLevelCleared = isCurrentLvlWon;
    }

    void _setPackTextSummary(int stars)
    {
        // Star counts 0 to 3 each get a word; any other value shows ERROR.
        switch (stars)
        {
            case 0:
                packSummary.GetComponent<Text>().text = "TRY AGAIN";
                break;
            case 1:
                packSummary.GetComponent<Text>().text = "GREAT";
                break;
            case 2:
                packSummary.GetComponent<Text>().text = "AMAZING";
                break;
            case 3:
                packSummary.GetComponent<Text>().text = "AWESOME";
                break;
            default:
                packSummary.GetComponent<Text>().text = "ERROR";
                break;
        }
    }

    void _setTableText(int cardsLeft)
    {
        // Zero or a negative count both give the cleared text.
        if(cardsLeft <= 0)
        {
            tableSummary.GetComponent<Text>().text = "TABLE CLEARED!";
        }
        else
        {
            tableSummary.GetComponent<Text>().text = "TABLE COMPLETED";
        }
        
    }

    void _buildDots(LevelPack pack)
    {
        // Dots are only ever added, never removed, so a row built for a larger pack keeps its
        // extra dots.
        while (dotsPanel.transform.childCount < pack.LevelsCount)
        {
            GameObject dot = Instantiate(Resources.Load<GameObject>("CongratulationScreen/Dot"));

            dot.transform.SetParent(dotsPanel.transform);
            dot.gameObject.SetActive(true);
        }

        // Tables before the current one are set to Win; for CurrentLevel 3 that is dots 0 and 1,
        // and the current dot is set separately.
        for (int i = 0; i < pack.CurrentLevel - 1; i++)
        {
            dotsPanel.transform.GetChild(i).gameObject.GetComponent<TableIndicatorDot>().SetState(TableIndicatorDot.TableState.Win);
        }
    }

}
