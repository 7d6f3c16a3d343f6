using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The pack's score bar, in the pause menu and on the end-of-table screen (prefab
/// "TotalScoreBar2", with an Animator, which StarsPack2 switches off).
/// Children: child 0 is the bar, holding "Fill" (scaled in x from 0 to 1 as the pack's score
/// goes to the third star's score), "ScoreText" (Text) and the star marks "Star1", "Star2",
/// "Star3", placed along the bar.
/// </summary>
public class TotalScoreBar : MonoBehaviour, ILoadedPrefab
{
	private Transform bar;
	private Transform fill;
	private Text scoreText;
	private Transform[] starMarks;

	/// <summary>
	/// End-of-table screen: the bar fills from the pack's score before this table to its score
	/// now. GameKeeper has added the table's score to the pack's TotalScore by then.
	/// </summary>
	public void Init()
	{
		_findChildren();
		LevelPack pack = SessionData.Instance.CurrentLevelPack;
		int total = pack.TotalScore;
		int before = Mathf.Max(0, total - GameKeeper.Instance.Score.Total);
		_showScore(before);
		LeanTween.value(gameObject, before, total, 1f).setDelay(0.5f).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) =>
		{
			_showScore(Mathf.RoundToInt(val));
		});
	}

	/// <summary>
	/// Pause menu: the pack's score so far, this table's running score included, shown at once
	/// (time is stopped there).
	/// </summary>
	public void ShowInPauseMenu()
	{
		_findChildren();
		int total = SessionData.Instance.CurrentLevelPack.TotalScore;
		if (GameKeeper.Instance)
		{
			total += GameKeeper.Instance.Score.Total;
		}
		_showScore(total);
	}

	/// <summary>
	/// World positions of the marks of the stars the pack's score has reached, first star first.
	/// </summary>
	public List<Vector3> GetStars()
	{
		_findChildren();
		LevelPack pack = SessionData.Instance.CurrentLevelPack;
		List<Vector3> stars = new List<Vector3>();
		for (int i = 0; i < starMarks.Length; i++)
		{
			if (pack.TotalScore >= _starScore(pack, i + 1))
			{
				stars.Add(starMarks[i].position);
			}
		}
		return stars;
	}

	/// <summary>
	/// World positions of the three star marks, first star first.
	/// </summary>
	public List<Vector3> GetStarsPos()
	{
		_findChildren();
		List<Vector3> positions = new List<Vector3>();
		for (int i = 0; i < starMarks.Length; i++)
		{
			positions.Add(starMarks[i].position);
		}
		return positions;
	}

	private void _findChildren()
	{
		if (bar != null)
		{
			return;
		}
		bar = transform.GetChild(0);
		fill = bar.FindChild("Fill");
		scoreText = bar.FindChild("ScoreText").GetComponent<Text>();
		starMarks = new Transform[]
		{
			bar.FindChild("Star1"),
			bar.FindChild("Star2"),
			bar.FindChild("Star3")
		};
	}

	private void _showScore(int score)
	{
		scoreText.text = score.ToString();
		LevelPack pack = SessionData.Instance.CurrentLevelPack;
		int full = _starScore(pack, 3);
		float part = full > 0 ? Mathf.Clamp01((float)score / full) : 1f;
		Vector3 scale = fill.localScale;
		scale.x = part;
		fill.localScale = scale;
	}

	/// <summary>
	/// The pack's score for a star (1 to 3): the pack's own override, else the size-based default.
	/// </summary>
	private int _starScore(LevelPack pack, int star)
	{
		bool bigPack = pack.LevelsCount > 3;
		switch (star)
		{
			case 1:
				return pack.FirstStarOverride != 0 ? pack.FirstStarOverride :
					(bigPack ? LevelPackConfig.BIG_PACK_FIRST_STAR : LevelPackConfig.SMALL_PACK_FIRST_STAR);
			case 2:
				return pack.SecondStarOverride != 0 ? pack.SecondStarOverride :
					(bigPack ? LevelPackConfig.BIG_PACK_SECOND_STAR : LevelPackConfig.SMALL_PACK_SECOND_STAR);
			default:
				return pack.ThirdStarOverride != 0 ? pack.ThirdStarOverride :
					(bigPack ? LevelPackConfig.BIG_PACK_THIRD_STAR : LevelPackConfig.SMALL_PACK_THIRD_STAR);
		}
	}
}
