/*
 * Implements the UI event system's begin-drag, end-drag and pointer-click handlers with empty
 * bodies, so these events reach this object and do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollBarSnap : UIBehaviour, IEndDragHandler, IBeginDragHandler, IPointerClickHandler {

    public GameObject scrollView;

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }
}
