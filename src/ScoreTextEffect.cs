using UnityEngine;

/// <summary>
/// The pooled text that shows points won over the table (GameKeeper.ScoreTextInSpawnPool).
/// Needs a TextMesh on its own object. It rises and fades, then goes back to the pool by
/// deactivating itself.
/// </summary>
public class ScoreTextEffect : MonoBehaviour
{
	private const float riseTime = 1.2f;
	private const float fadeTime = 0.4f;
	private const float riseHeight = 0.6f;

	private static readonly Color scoreColor = Color.white;
	private static readonly Color bonusColor = new Color(1f, 0.8f, 0.2f, 1f);

	private TextMesh textMesh;
	private Color color;
	private float elapsed;
	private bool placed;
	private Vector3 startPosition;

	/// <summary>
	/// A plain score reads as text and points ("+50"); a bonus gives its name over its points in
	/// the bonus colour. The caller places the object after this call.
	/// </summary>
	public void SetText(string text, int score, bool bonus)
	{
		textMesh = GetComponent<TextMesh>();
		if (bonus)
		{
			textMesh.text = text + "\n+" + score;
			color = bonusColor;
		}
		else
		{
			textMesh.text = text + score;
			color = scoreColor;
		}
		textMesh.color = color;
		elapsed = 0f;
		placed = false;
	}

	void Update()
	{
		if (!placed)
		{
			startPosition = transform.position;
			placed = true;
		}

		elapsed += Time.deltaTime;
		transform.position = startPosition + Vector3.up * riseHeight * Mathf.Clamp01(elapsed / riseTime);

		Color c = color;
		c.a = Mathf.Clamp01((riseTime - elapsed) / fadeTime);
		textMesh.color = c;

		if (elapsed >= riseTime)
		{
			if (GameKeeper.Instance)
			{
				GameKeeper.Instance.Score.VisibleScoreTextPosition.Remove(startPosition);
			}
			gameObject.SetActive(false);
		}
	}
}
