/*
 * Keeps the running score for a match game. A bonus meter sets a points multiplier, and points and
 * coins are given for pairs, perfect matches, powerups, quick plays, rank sequences and table or
 * deck clears, with per-event totals, counts and coins. OnPair and OnPowerup drive each scoring
 * turn: they bump the meter, award each bonus that applies, and queue its text in bonusAward, then
 * float the texts on screen through _getNextScoreTextPosition and _showScoreText and clear the
 * queue. Coins go straight to Inventory.Instance. Update must be called each frame for the meter
 * to drain.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Score
{
    /// <summary>
    /// Coins given per event; the sequence amount is multiplied by the sequence level.
    /// </summary>
    protected struct Coins
    {
        public const int PerfectMatch = 3;
        public const int PerSequenceLevel = 1;
        public const int Powerup = 1;
        public const int SpeedBonus = 2;
        public const int TableClear = 10;
        public const int DeckClear = 15;
        public const int FullSequence = 250;
    }

    /// <summary>
    /// Points per event; only Pair is scaled by Multiplier. SpeedBonusTime is the longest span in
    /// seconds that three scoring events in a row may cover and still earn a speed bonus.
    /// </summary>
    protected struct Event
    {
        public const int Pair = 50;
        public const int PerfectMatch = 200;
        public const int PowerupCard = 150;
        public const int SpeedBonus = 250;
        public const int SequenceBonus = 100;
        public const int FullSequence = 1000;
        public const int TableClear = 1000;
        public const int DeckClear = 1500;
        public const float SpeedBonusTime = 3.0f;
    }

    /// <summary>
    /// Bump is added per pair or powerup. The meter falls by 1 over FallSpeed seconds, so one bump
    /// of 0.12 lasts about 4.2 seconds.
    /// </summary>
    private struct Meter
    {
        public const float Bump = 0.12f;
        public const float FallSpeed = 35.0f;
    }

    /// <summary>
    /// Writing this field directly skips the clamp and the Multiplier update done by BonusMeter.
    /// </summary>
    public float bonusMeter;

    protected Dictionary<string, int> eventScores;
    protected Dictionary<string, int> eventCounts;
    protected Dictionary<string, int> eventCoins;

    public List<Vector3> VisibleScoreTextPosition;

    /// <summary>
    /// dx and dy are the step between stacked bonus texts, mx and my are the screen spot for the
    /// next text, and dxCalculate asks for the step to be worked out again after a new pair text.
    /// </summary>
    private float dx;
    private float dy;
    private bool dxCalculate;
    private float mx;
    private float my;

    /// <summary>
    /// Times of the last three scoring events, filled in order by speedBonusIndex.
    /// </summary>
    private float[] speedBonusTime;
    private int speedBonusIndex;

    /// <summary>
    /// Rank of the last paired card, the length of the current run, and its ranks as text for
    /// reporting.
    /// </summary>
    private int previousRank;
    private int sequenceCount;
    private string currentSequence;

    /// <summary>
    /// Bonus texts queued during one OnPair or OnPowerup call and cleared at its end.
    /// </summary>
    private List<BonusText> bonusAward;

    public Score()
    {
        eventScores = new Dictionary<string, int>
        {
            { "Pair", 0 },
            { "PerfectMatch", 0 },
            { "PowerupCard", 0 },
            { "SpeedBonus", 0 },
            { "SequenceBonus", 0 },
            { "FullSequence", 0 },
            { "TableClear", 0 },
            { "DeckClear", 0 }
        };

        eventCounts = new Dictionary<string, int>
        {
            { "Pair", 0 },
            { "PerfectMatch", 0 },
            { "PowerupCard", 0 },
            { "SpeedBonus", 0 },
            { "SequenceBonus", 0 },
            { "FullSequence", 0 },
            { "TableClear", 0 },
            { "DeckClear", 0 }
        };

        eventCoins = new Dictionary<string, int>
        {
            { "Pair", 0 },
            { "PerfectMatch", 0 },
            { "PowerupCard", 0 },
            { "SpeedBonus", 0 },
            { "SequenceBonus", 0 },
            { "FullSequence", 0 },
            { "TableClear", 0 },
            { "DeckClear", 0 }
        };

        VisibleScoreTextPosition = new List<Vector3>();

        dxCalculate = true;
        speedBonusTime = new float[3];
        currentSequence = String.Empty;

        bonusAward = new List<BonusText>();

        // Reset score and power.
        Total = 0;
        BonusMeter = 0.0f;
        Multiplier = 1;
    }

    public StateSnapshot GetState()
    {
        StateSnapshot state = new StateSnapshot();

        state.Total = this.Total;
        // The event score dictionary is copied, so later scoring leaves the snapshot as it was
        // taken. Event counts, coins, the meter and the multiplier are not part of the snapshot.
        state.EventScores = new Dictionary<string, int>(this.EventScores);
        state.PreviousRank = this.previousRank;
        state.SequenceCount = this.sequenceCount;
        state.CurrentSequence = this.currentSequence;
        state.SpeedBonusTime[0] = this.speedBonusTime[0];
        state.SpeedBonusTime[1] = this.speedBonusTime[1];
        state.SpeedBonusTime[2] = this.speedBonusTime[2];
        state.SpeedBonusIndex = this.speedBonusIndex;

        return state;
    }

    public void RestoreState(StateSnapshot state)
    {
        Total = state.Total;
        // Copies the snapshot's dictionary, so later scoring does not change the snapshot and it
        // can be restored again.
        eventScores = new Dictionary<string, int>(state.EventScores);
        previousRank = state.PreviousRank;
        sequenceCount = state.SequenceCount;
        currentSequence = state.CurrentSequence;
        speedBonusTime[0] = state.SpeedBonusTime[0];
        speedBonusTime[1] = state.SpeedBonusTime[1];
        speedBonusTime[2] = state.SpeedBonusTime[2];
        speedBonusIndex = state.SpeedBonusIndex;
    }

    public class StateSnapshot
    {
        public int Total;
        public Dictionary<string, int> EventScores;
        public int PreviousRank;
        public int SequenceCount;
        internal string CurrentSequence;
        /// <summary>
        /// Allocated here so GetState can write the three times into it.
        /// </summary>
        public float[] SpeedBonusTime = new float[3];
        public int SpeedBonusIndex;
    }

    public float BonusMeter
    {
        get
        {
            return bonusMeter;
        }
        set
        {
            bonusMeter = Mathf.Clamp(value, 0.0f, 1.0f);

            // Above 0.9 the multiplier is 6; otherwise it is floor(1 + 5 * meter), e.g. 0.36 gives
            // 2 and 0.9 gives 5.
            if (BonusMeter > 0.9f)
            {
                Multiplier = 6;
            }
            else
            {
                Multiplier = (int)Mathf.Floor((1 + (5 * BonusMeter)));
            }
        }
    }

    // Gets the current score multiplier.
    public int Multiplier { get; set; }

    // Returns the score of each scoring event.
    public Dictionary<string, int> EventScores
    {
        get
        {
            return eventScores;
        }
    }

    // Returns the count of each scoring event.
    public Dictionary<string, int> EventCounts
    {
        get
        {
            return eventCounts;
        }
    }

    // Returns the coins earned by each scoring event.
    public Dictionary<string, int> EventCoins
    {
        get
        {
            return eventCoins;
        }
    }

    // Returns the total score.
    public int Total { get; set; }

    public Vector3 _getNextScoreTextPosition(Vector3 cardPos, bool isBonus)
    {
        Vector3 screenCardPos = Camera.main.WorldToScreenPoint(cardPos);

        if (!isBonus)
        {
            mx = screenCardPos.x;
            my = screenCardPos.y;
            // Resetting the flag makes the next bonus text work out a fresh step from this spot.
            dxCalculate = true;

            // The pair text sits at least 35% of the way up the screen, then 70 pixels above the
            // card, or 40 below it once it is in the top fifth.
            if (my < Screen.height * 0.35f)
            {
                my = Screen.height * 0.35f;
            }
            if (my < Screen.height * 0.8f)
            {
                my = my + 70.0f;
            }
            else
            {
                my = my - 40.0f;
            }

            return Camera.main.ScreenToWorldPoint(new Vector3(mx, my, 10.0f));
        }
        else
        {
            // Example on a 1000 by 800 screen after a pair text at (200, 470): x is raised to 300,
            // y drops to 310, dx is +130 and dy is -120, so the bonus texts go at (300, 310),
            // (430, 430) and (560, 550), moving toward the centre.
            if (dxCalculate)
            {
                if (mx < Screen.width * 0.3f)
                {
                    mx = Screen.width * 0.3f;
                }

                if (mx > Screen.width * 0.8f)
                {
                    mx = Screen.width * 0.8f;
                }

                my = my - Screen.height * 0.2f;

                if (mx < Screen.width * 0.5f)
                {
                    dx = Screen.width * 0.13f;
                }
                else
                {
                    dx = -Screen.width * 0.13f;
                }
                if (my > Screen.height * 0.5f)
                {
                    dy = Screen.height * 0.15f;
                }
                else
                {
                    dy = -Screen.height * 0.15f;
                }

                dxCalculate = false;
            }

            Vector3 screenPos = Camera.main.ScreenToWorldPoint(new Vector3(mx, my, 10.0f));

            // The step is applied after the position is taken, so each call returns the spot for
            // this text and readies the next one.
            mx = mx + dx;
            my = my - dy;

            return screenPos;
        }
    }

    public void Update()
    {
        // Subtracting Time.deltaTime / 35 each frame drains a full meter in 35 seconds.
        BonusMeter = Mathf.Max(0.0f, BonusMeter - (Time.deltaTime / Meter.FallSpeed));
    }

    public void OnPowerup(Card powerupCard)
    {
        // Update our meter.
        _bumpBonusMeter();

        // Score a points for doing the powerup.
        _scoredPowerup();

        // Powerups also feed the speed-bonus timing, so they can complete a run of three quick
        // events.
        if (_isSpeedBonus())
        {
            _scoredSpeedBonus();
        }

        // The bonus is shown at the powerup card and cleared, so the next pair does not show it.
        for (int i = 0; i < bonusAward.Count; i++)
        {
            _showScoreText(bonusAward[i].text, bonusAward[i].score, _getNextScoreTextPosition(powerupCard.transform.position, true), true);
        }
        bonusAward.Clear();
    }

    /// <summary>
    /// Shows a pair text and four bonus texts with fixed point values without changing any totals
    /// or coins.
    /// </summary>
    public void FakeScore(Vector3 pos)
    {
        _showScoreText("+", Event.Pair, _getNextScoreTextPosition(pos, false));
        _showScoreText(Language.GetString("bonus_perfect_match") + "!", Event.PerfectMatch, _getNextScoreTextPosition(pos, true), true);
        _showScoreText(Language.GetString("bonus_speed") + "!", Event.SpeedBonus, _getNextScoreTextPosition(pos, true), true);
        _showScoreText(Language.GetString("bonus_full_sequence") + "!", Event.FullSequence, _getNextScoreTextPosition(pos, true), true);
        _showScoreText(Language.GetString("bonus_table_clear") + "!", Event.TableClear, _getNextScoreTextPosition(pos, true), true);
    }

    public void OnPair(Card first, Card second)
    {
        // The meter is bumped before the pair is scored, so this pair gets its own raise: a meter
        // of 0.3 becomes 0.42, and the pair scores 50 * 3 = 150.
        SoundController.Instance.PlaySound(Sounds.SCORE_ADD);
        // Update our meter.
        _bumpBonusMeter();

        // Score a pair.
        int scored = _scoredPair();

        // Check whether we matched suits and ranks.
        if (_isPerfectMatch(first, second))
        {
            scored += _scoredPerfectMatch();
        }

        // Check whether it was fast enough to earn a speed bonus.
        if (_isSpeedBonus())
        {
            scored += _scoredSpeedBonus();
        }

        // Check whether we did a series.
        if (_isSequence(first.Rank))
        {
            scored += _scoredSequence();
        }

        // Check whether the table is now clear.
        int numOnTable = GameKeeper.Instance.CountCardsOnTable();
        int numInHolders = GameKeeper.Instance.CountCardsInHolders();

        // A deck clear needs a non-challenge level with no cards on the table or in holders;
        // otherwise an empty table alone gives a table clear. Both never pay on the same pair.
        if (!GameKeeper.Instance.IsCurrentLevelChallenge && numOnTable == 0 && numInHolders == 0)
        {
            scored += _scoredDeckClear();
        }
        else if (numOnTable == 0)
        {
            scored += _scoredTableClear();
        }

        // Finally, display the number of points got.
        _showScoreText("+", scored, _getNextScoreTextPosition(first.gameObject.transform.position, false));

        // Show all the bonuses that got awarded.
        for (int i = 0; i < bonusAward.Count; i++)
        {
            // Bonus texts fan out from the selected card, while the pair text above starts from
            // the first card.
            _showScoreText(bonusAward[i].text, bonusAward[i].score, _getNextScoreTextPosition(GameKeeper.Instance.SelectedCard.transform.position, true), true);
        }

        bonusAward.Clear();
    }

    private void _bumpBonusMeter()
    {
        BonusMeter += Meter.Bump;
    }

    private int _scoredPair()
    {

        SoundController.Instance.PlaySound(Sounds.CARD_MATCH);

        int points = Event.Pair * Multiplier;

        Total += points;

        eventScores["Pair"] += points;
        eventCounts["Pair"]++;

        return points;
    }

    private struct BonusText
    {
        public string text;
        public int score;
    }

    private bool _isPerfectMatch(Card first, Card second)
    {
        return (first.Suit == second.Suit && first.Rank == second.Rank);
    }

    private int _scoredPerfectMatch()
    {
        Inventory.Instance.AddItem(Item.COINS, Coins.PerfectMatch);

        // Score a point for this.
        Total += Event.PerfectMatch;
        eventScores["PerfectMatch"] += Event.PerfectMatch;
        eventCounts["PerfectMatch"]++;
        eventCoins["PerfectMatch"] += Coins.PerfectMatch;

        bonusAward.Add(new BonusText()
        {
            text = Language.GetString("bonus_perfect_match") + "!",
            score = Event.PerfectMatch
        });

        return Event.PerfectMatch;
    }

    private bool _isPowerup(Card powerupCard)
    {
        return powerupCard.Powerup != EPowerup.None;
    }

    private void _scoredPowerup()
    {
        // Award the player with a coin.
        Inventory.Instance.AddItem(Item.COINS, Coins.Powerup);

        // Score a point for this.
        Total += Event.PowerupCard;
        eventScores["PowerupCard"] += Event.PowerupCard;
        eventCounts["PowerupCard"]++;
        eventCoins["PowerupCard"] += Coins.Powerup;
    }

    private bool _isSpeedBonus()
    {
        // shift the array.
        if (speedBonusIndex > 2)
        {
            speedBonusTime[0] = speedBonusTime[1];
            speedBonusTime[1] = speedBonusTime[2];
            speedBonusIndex = 2;
        }

        // Example: events at 1.0, 2.0 and 3.5 seconds fill slots 0 to 2 with a span of 2.5, so the
        // bonus is given and the slots start again from 0. With 1.0, 2.0 and 5.0 the span is 4,
        // the index moves to 3, and the next event shifts the times down one slot before it is
        // stored.
        speedBonusTime[speedBonusIndex] = Time.timeSinceLevelLoad;

        if (speedBonusIndex == 2)
        {
            float totalTime = (speedBonusTime[2] - speedBonusTime[0]);

            if (totalTime <= Event.SpeedBonusTime)
            {
                speedBonusIndex = 0;
                return true;
            }
        }

        // Nope.
        speedBonusIndex++;
        return false;
    }

    private int _scoredSpeedBonus()
    {
        // Award the player with coins.
        Inventory.Instance.AddItem(Item.COINS, Coins.SpeedBonus);

        // Check for the next speed bonus too.
        speedBonusIndex = 0;

        // Score a point for this.
        Total += Event.SpeedBonus;
        eventScores["SpeedBonus"] += Event.SpeedBonus;
        eventCounts["SpeedBonus"]++;
        eventCoins["SpeedBonus"] += Coins.SpeedBonus;

        // Display something.
        bonusAward.Add(new BonusText()
        {
            text = Language.GetString("bonus_speed") + "!",
            score = Event.SpeedBonus
        });

        return Event.SpeedBonus;
    }

    private bool _isSequence(Card.ERank rank)
    {
        // While no run has started, the card starts one and earns nothing.
        if (sequenceCount == 0)
        {
            sequenceCount++;
            previousRank = (int)rank;
            currentSequence = rank.ToString();
            return false;
        }

        int current = (int)rank;
        // Ranks 1 to 13 wrap, so a 1 continues the run after a 13, and a 13 continues it after a
        // 1; a run may go up or down.
        int before = _wrapRange(previousRank - 1, 1, 13);
        int after = _wrapRange(previousRank + 1, 1, 13);

        previousRank = current;

        if (current == before || current == after)
        {
            sequenceCount++;
            return true;
        }

        // BreakSequence sets the count to 1, so the breaking card starts a new run with its rank.
        BreakSequence();
        currentSequence = rank.ToString();

        return false;
    }

    public void BreakSequence()
    {
        currentSequence += "; ";

        if (sequenceCount > 1)
        {
            Ixrarex.Instance.ReportSequence(currentSequence);
        }

        currentSequence = String.Empty;

        // Setting the count to 1 rather than 0 means the next card is still compared with
        // previousRank instead of starting a run without a check.
        sequenceCount = 1;
    }

    private int _scoredSequence()
    {
        int sequenceLevel = sequenceCount - 1; // The first card in the sequence doesn't count. 

        //base score value
        int score = sequenceLevel * Event.SequenceBonus;

        // The run text becomes comma-separated ranks, ending with the selected card's rank.
        if (currentSequence != String.Empty)
        {
            currentSequence += ",";
        }

        currentSequence += GameKeeper.Instance.SelectedCard.Rank.ToString();

        // Check for a full deck.
        if (sequenceCount % 13 == 0)
        {
            // Every 13th card in a run pays the full-sequence bonus in place of the level bonus,
            // e.g. the 13th card gives 1000 points and 250 coins instead of 1200 points.
            return _scoredFullSequence();
        }
        else
        {
            // Increase the total and event scores.
            Total += score;
            // Sequence points are not scaled by Multiplier; the third card of a run is level 2 and
            // gives 200 points, 2 coins and a text formatted with 3.
            int coins = Coins.PerSequenceLevel * sequenceLevel;

            eventScores["SequenceBonus"] += score;
            eventCounts["SequenceBonus"]++;
            eventCoins["SequenceBonus"] += coins;
            Inventory.Instance.AddItem(Item.COINS, coins);
            // Display the text.

            bonusAward.Add(new BonusText()
            {
                text = string.Format(Language.GetString("bonus_sequence") + "!", sequenceLevel + 1),
                score = score
            });
        }

        return score;
    }

    private int _scoredFullSequence()
    {
        Total += Event.FullSequence;
        eventScores["FullSequence"] += Event.FullSequence;
        eventCounts["FullSequence"]++;
        eventCoins["FullSequence"] += Coins.FullSequence;
        Inventory.Instance.AddItem(Item.COINS, Coins.FullSequence);
        // Display the text.
        bonusAward.Add(new BonusText()
        {
            text = Language.GetString("bonus_full_sequence") + "!",
            score = Event.FullSequence
        });

        return Event.FullSequence;
    }

    private int _wrapRange(int kX, int kLowerBound, int kUpperBound)
    {
        int range_size = kUpperBound - kLowerBound + 1;

        if (kX < kLowerBound)
        {
            // Lifts kX by whole ranges until it is at or above the lower bound, e.g. 0 in 1..13
            // becomes 13, which the modulo keeps at 13, while 14 maps to 1.
            kX += range_size * ((kLowerBound - kX) / range_size + 1);
        }

        return kLowerBound + (kX - kLowerBound) % range_size;
    }

    private int _scoredTableClear()
    {
        // Set by both table and deck clears and not reset anywhere in this class.
        ScoredBonusCoins = true;
        Total += Event.TableClear;
        eventScores["TableClear"] += Event.TableClear;
        eventCounts["TableClear"]++;
        eventCoins["TableClear"] += Coins.TableClear;
        Inventory.Instance.AddItem(Item.COINS, Coins.TableClear);
        // Display the text.
        bonusAward.Add(new BonusText()
        {
            text = Language.GetString("bonus_table_clear") + "!",
            score = Event.TableClear
        });

        return Event.TableClear;
    }

    private int _scoredDeckClear()
    {
        ScoredBonusCoins = true;
        Total += Event.DeckClear;
        eventScores["DeckClear"] += Event.DeckClear;
        eventCounts["DeckClear"]++;
        eventCoins["DeckClear"] += Coins.DeckClear;
        Inventory.Instance.AddItem(Item.COINS, Coins.DeckClear);

        // Display the text.
        bonusAward.Add(new BonusText()
        {
            text = Language.GetString("bonus_deck_clear") + "!",
            score = Event.DeckClear
        });

        return Event.DeckClear;
    }

    private void _showScoreText(string text, int score, Vector3 pos, bool bonus = false)
    {
        if (bonus)
        {
            SoundController.Instance.PlaySound(Sounds.INGAME_BONUS);
        }

        // The position is recorded on GameKeeper's Score, not through this instance's field.
        GameKeeper.Instance.Score.VisibleScoreTextPosition.Add(pos);

        GameObject scoreTextObj = SpawnPool.GetNextObject(GameKeeper.Instance.ScoreTextInSpawnPool);
        ScoreTextEffect textEffect = scoreTextObj.GetComponent<ScoreTextEffect>();

        textEffect.SetText(text, score, bonus);
        scoreTextObj.transform.position = pos;

    }

    public bool ScoredBonusCoins { get; set;}
}
