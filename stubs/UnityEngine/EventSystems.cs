// A plain stand-in for the Unity engine (written from the game's callers): the UI event system and pointer-handler interfaces.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public class PointerEventData { }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

	public class EventSystem : UIBehaviour
	{
		/// <summary>The stand-in does no UI raycasting: the pointer is over a UI element only when the host says so.</summary>
		public static bool pointerOverUI { get; set; }
		public bool IsPointerOverGameObject() => pointerOverUI;
	}


}
