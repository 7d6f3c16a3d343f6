using UnityEngine;

/// <summary>
/// One table's dot in the level indicator (prefab "CongratulationScreen/Dot").
/// Children: child 0 is the dot body, holding the faces "Normal" (not played), "Red", "Blue" and
/// "On" (green), whose child 0 is the gold wreath; the same layout FlyingDot shows.
/// </summary>
public class TableIndicatorDot : MonoBehaviour
{
	/// <summary>
	/// A table's result: Normal before it is played, then Red, Blue, Win (green) or Wreath (gold)
	/// by the score reached, as LevelPack.GetTableResult ranks it from 0 to 3.
	/// </summary>
	public enum TableState
	{
		Normal,
		Red,
		Blue,
		Win,
		Wreath
	}

	/// <summary>
	/// The dot for a table result of 0 to 3 (LevelPack.Score).
	/// </summary>
	public static TableState StateForResult(int result)
	{
		switch (result)
		{
			case 0:
				return TableState.Red;
			case 1:
				return TableState.Blue;
			case 2:
				return TableState.Win;
			case 3:
				return TableState.Wreath;
		}
		return TableState.Normal;
	}

	/// <summary>
	/// Pops the dot in from nothing after delay seconds.
	/// </summary>
	public void Show(float delay)
	{
		transform.localScale = Vector3.zero;
		LeanTween.scale(gameObject, Vector3.one, 0.3f).setDelay(delay).setEase(LeanTweenType.easeOutBack);
	}

	public void SetState(TableState state)
	{
		Transform body = transform.GetChild(0);
		body.FindChild("Normal").gameObject.SetActive(state == TableState.Normal);
		body.FindChild("Red").gameObject.SetActive(state == TableState.Red);
		body.FindChild("Blue").gameObject.SetActive(state == TableState.Blue);
		GameObject on = body.FindChild("On").gameObject;
		on.SetActive(state == TableState.Win || state == TableState.Wreath);
		on.transform.GetChild(0).gameObject.SetActive(state == TableState.Wreath);
	}

	/// <summary>
	/// Sets the dot of the table just played, with a pulse that marks it among the others.
	/// </summary>
	public void SetCurrentLevelState(TableState state)
	{
		SetState(state);
		Transform body = transform.GetChild(0);
		LeanTween.scale(body.gameObject, Vector3.one * 1.4f, 0.25f).setLoopPingPong(1).setEase(LeanTweenType.easeOutCubic);
	}
}
