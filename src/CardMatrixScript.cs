using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A wildcard's matrix in the wildcard box (WildcardBoxScript.cardMatrixPrefab), made for one
/// rank, which ties it to that rank's slot "ui_slots/slot_RANK_ui" of the box.
/// Children: "base" (the part the slot slides in and out) and "add_button" (a Button, shown while
/// the slot is closed, that opens the slot).
/// </summary>
public class CardMatrixScript : MonoBehaviour
{
	/// <summary>
	/// Gives the rank's slot this matrix: its MatrixRank, the MatrixBase it slides and the
	/// AddWildcardButton it shows when closed, whose click opens the slot.
	/// </summary>
	public void SetMatrixRank(EPowerup rank)
	{
		WildcardBoxScript box = WildcardBoxScript.Instance;
		WildcardSlotUiScript slot = box.transform.Find("ui_slots/slot_" + rank.ToString() + "_ui").GetComponent<WildcardSlotUiScript>();
		GameObject matrixBase = transform.FindChild("base").gameObject;
		GameObject addButton = transform.FindChild("add_button").gameObject;

		slot.MatrixRank = rank;
		slot.MatrixBase = matrixBase;
		slot.AddWildcardButton = addButton;

		addButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			box.WildcardSlotClicked(slot.gameObject);
		});
	}
}
