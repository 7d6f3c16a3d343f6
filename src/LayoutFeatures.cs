/*
 * Static selection and layout tools for the level editor. They act on card parent objects tagged
 * CardParent, whose first child carries the Card component, its SpriteRenderer and a "shadow"
 * child. Cards are selected by click or by dragging a box, and that selection is shared by every
 * method here: arrow-key moves, scroll-wheel rotation around the mouse, spreading or gathering
 * along one axis, hiding, and setting locks, fixed cards and powerups. Hidden cards are kept
 * apart, so they cannot be selected or chosen as top card until ShowHiddenCards restores them.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LayoutFeatures
{
    /// <summary>
    /// Maps each selected card to the SelectionFrame_2 instance drawn over it; the key set is the
    /// selection.
    /// </summary>
    private static Dictionary<GameObject, GameObject> selectedCards = new Dictionary<GameObject, GameObject>();
    private static List<GameObject> hiddenCards = new List<GameObject>();
    /// <summary>
    /// Box shown while dragging. selectionStartPoint is the corner where the drag began, and
    /// selectionBoxDragging turns true only once the box has been resized at least once.
    /// </summary>
    private static GameObject selectionDragBox;
    private static Vector3 selectionStartPoint;
    private static bool selectionBoxDragging = false;

    public enum Axis
    {
        X,
        Y
    }

    private static void _selectCard(GameObject gameOb, bool deselect = true)
    {
        // Hidden cards can never join the selection.
        if (hiddenCards.Contains(gameOb))
            return;

        // An unselected card gets a frame parented to it, so the frame follows the card when it
        // moves or rotates. A card already selected is toggled off only when deselect is true;
        // SelectAll and box selection pass false, so they only add.
        if (!selectedCards.ContainsKey(gameOb))
        {
            GameObject activeSelectionFrame = Object.Instantiate<GameObject>(Resources.Load("SelectionFrame_2") as GameObject, gameOb.transform.position, gameOb.transform.rotation);
            selectedCards.Add(gameOb, activeSelectionFrame);
            activeSelectionFrame.hideFlags = HideFlags.HideInHierarchy;
            activeSelectionFrame.transform.parent = gameOb.transform;

        }
        else if(deselect)
        {
            DeselectCard(gameOb);
        }
    }

    public static void SelectAll(List<GameObject> cardsOnTable)
    {
        for (int i = 0; i < cardsOnTable.Count; i++)
		{
			_selectCard (cardsOnTable[i], false);
		}
    }

    public static void DeselectCard(GameObject gameOb, bool remove = true)
    {
        if (selectedCards.ContainsKey(gameOb))
        {
            // remove is false when the caller is enumerating selectedCards, because removing an
            // entry inside a foreach throws; such callers clear the dictionary themselves.
            Object.Destroy(selectedCards[gameOb]);
            if (remove)
                selectedCards.Remove(gameOb);

        }
    }

    public static void DeselectAll()
    {
        // Frames are destroyed first and the dictionary is cleared afterwards, for the reason
        // given in DeselectCard.
        foreach (KeyValuePair<GameObject, GameObject> pair in selectedCards)
        {
            DeselectCard(pair.Key, false);
        }
        selectedCards.Clear();
    }

    /// <summary>
    /// Returns the visible selected card with the smallest z, or null when nothing is selected or
    /// every selected card is hidden.
    /// </summary>
    private static GameObject _getTopCardFromSelected()
    {
        GameObject topCard = null;

        foreach (KeyValuePair<GameObject, GameObject> pair in selectedCards)
        {
            if (hiddenCards.Contains(pair.Key))
                continue;

            if (topCard == null)
                topCard = pair.Key;

            else if (topCard.transform.position.z > pair.Key.transform.position.z)
                topCard = pair.Key;
        }

        return topCard;
    }

    public static void CheckForInputAndMoveSelected(Vector3 mouseVector)
    {
        Vector3 deltaPosition = Vector3.zero;

        // Each key press moves the selection 0.05 units once, not per frame held. If opposite keys
        // go down in the same frame the later check wins, so Down beats Up and Right beats Left.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            deltaPosition.y = 0.05f;
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            deltaPosition.y = -0.05f;
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            deltaPosition.x = -0.05f;
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            deltaPosition.x = 0.05f;
        }

        _moveSelectedCards(deltaPosition);

        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            // Each scroll step makes a temporary pivot at the mouse; the angle is the scroll value
            // times MOUSE_SCROLL_ROTATION_STEP times 5, in degrees.
            _rotateSelectedCards(pivot: new GameObject("pivot") { transform = { position = mouseVector } }, rotationDelta: Input.GetAxis("Mouse ScrollWheel") * EditorConfig.MOUSE_SCROLL_ROTATION_STEP * 5);
        }
    }

    private static void _moveSelectedCards(Vector3 delta)
    {
        foreach (KeyValuePair<GameObject, GameObject> pair in selectedCards)
        {
            pair.Key.transform.position += delta;
        }
    }

    private static void _rotateSelectedCards(GameObject pivot, float rotationDelta)
    {
        foreach (KeyValuePair<GameObject, GameObject> pair in selectedCards)
        {
            // Parenting the cards to the pivot and then turning it makes each card both orbit the
            // mouse point and turn by the same angle. Setting parent to null afterwards keeps
            // their new world positions.
            pair.Key.transform.parent = pivot.transform;
        }

        pivot.transform.localEulerAngles = new Vector3(0, 0, pivot.transform.localEulerAngles.z + rotationDelta);

        foreach (KeyValuePair<GameObject, GameObject> pair in selectedCards)
        {
            pair.Key.transform.parent = null;
        }

        Object.Destroy(pivot);
    }

    public static void HideTopCard()
    {
        GameObject topCard = _getTopCardFromSelected();
        _hideCard(topCard);
    }

    public static void HideSelectedCards()
    {
        // Passes deselect false, so only frames are destroyed while the dictionary is enumerated;
        // DeselectAll then empties it.
        foreach (KeyValuePair<GameObject, GameObject> pair in selectedCards)
        {
            _hideCard(pair.Key, false);
        }
        DeselectAll();
    }

    private static void _hideCard(GameObject toHide, bool deselect = true)
    {
        if (toHide == null)
            return;

        hiddenCards.Add(toHide);

        // The card and its shadow are faded to alpha 0.1 rather than deactivated, and the collider
        // is disabled so clicks and box selection pass over the card.
        Color newColour = toHide.transform.GetChild(0).GetComponent<SpriteRenderer>().color;
        newColour.a = 0.1f;

        toHide.GetComponent<Collider2D>().enabled = false;
        toHide.transform.GetChild(0).GetComponent<SpriteRenderer>().color = newColour;

		List<Card> cardsUnder = toHide.transform.GetChild(0).GetComponent<Card>().cardsUnder;

		// Every card lying beneath is told, by this card's Id, to drop it as a card above.
		for (int i = 0; i < cardsUnder.Count;i++)
		{
			cardsUnder[i].RemoveCardAbove(toHide.transform.GetChild(0).GetComponent<Card>().Id);
		}

        newColour = toHide.transform.GetChild(0).FindChild("shadow").GetComponent<SpriteRenderer>().color;
        newColour.a = 0.1f;

        toHide.transform.GetChild(0).FindChild("shadow").GetComponent<SpriteRenderer>().color = newColour;
        DeselectCard(toHide, deselect);
    }

    public static void ShowHiddenCards()
    {
        // Restores full alpha and the collider for every hidden card, then empties the hidden list
        // and the selection.
        for (int i = 0; i < hiddenCards.Count; i++)
        {
            Color newColour = hiddenCards[i].transform.GetChild(0).GetComponent<SpriteRenderer>().color;
            newColour.a = 1f;
            hiddenCards[i].transform.GetChild(0).GetComponent<SpriteRenderer>().color = newColour;
            hiddenCards[i].GetComponent<Collider2D>().enabled = true;

            newColour = hiddenCards[i].transform.GetChild(0).FindChild("shadow").GetComponent<SpriteRenderer>().color;
            newColour.a = 1f;
            hiddenCards[i].transform.GetChild(0).FindChild("shadow").GetComponent<SpriteRenderer>().color = newColour;
        }
        hiddenCards.Clear();

        DeselectAll();
    }

    public static void CheckSelection()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            // A click on a CardParent collider toggles that card's selection; clicks on anything
            // else are ignored.
            if (InputHelper.ColliderTouched(Input.mousePosition) != null)
            {
                Collider2D ob = InputHelper.ColliderTouched(Input.mousePosition);
                if (ob.gameObject.tag == "CardParent")
                    _selectCard(InputHelper.ColliderTouched(Input.mousePosition).gameObject);
            }


        }


    }

    public static void DragSelectionBox(Vector3 mouseVector)
    {
        // The first call after a release creates the box at zero size at the mouse and records the
        // start point; later calls stretch it between that point and the mouse.
        if (selectionDragBox == null)
        {
            selectionDragBox = Object.Instantiate<GameObject>(Resources.Load("SelectionBox") as GameObject, mouseVector, new Quaternion());
            selectionDragBox.transform.position = mouseVector;
            selectionDragBox.transform.localScale = Vector3.zero;
            selectionStartPoint = mouseVector;
            Color colour = Color.red;
            colour.a = 0.3f;
            
            selectionDragBox.GetComponent<Renderer>().material.shader = Shader.Find("Transparent/Diffuse");
            selectionDragBox.GetComponent<Renderer>().material.color = colour;
        }
        else
        {
            selectionBoxDragging = true;
            // Width and height are start minus mouse and may be negative, which mirrors the box;
            // the centre is start minus half of each. Example: start (2,3) and mouse (5,1) give
            // width -3, height 2 and centre (3.5,2), at z -8.
            float width = selectionStartPoint.x - mouseVector.x;
            float height = selectionStartPoint.y - mouseVector.y;

            selectionDragBox.transform.localScale = new Vector3(width, height, 1);
            selectionDragBox.transform.position = new Vector3(selectionStartPoint.x - width / 2, selectionStartPoint.y - height / 2, -8);
        }
    }

    public static void StopDragSelectionBox(Vector3 mouseVector)
    {
        if (selectionBoxDragging)
        {
            // Only after a real drag are the CardParent colliders in the rectangle added to the
            // selection; a click without movement selects nothing here. Hidden cards' colliders
            // are disabled and so are not returned.
            Collider2D[] hits = Physics2D.OverlapAreaAll(selectionStartPoint, mouseVector);
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].gameObject.tag == "CardParent")
                    _selectCard(hits[i].gameObject, false);
            }
            selectionDragBox.transform.localScale = Vector3.zero;
            selectionBoxDragging = false;
        }
        // The box is destroyed in either case. A destroyed Unity object compares equal to null, so
        // the next DragSelectionBox call starts a new box.
        Object.Destroy(selectionDragBox);
    }

    public static void ScaleOnAxis(Axis axisToScale, bool scaleUp)
    {
        Vector3 centerAverage = Vector3.zero;
        foreach(var item in selectedCards)
        {
            centerAverage += item.Key.transform.position;
        }
        // With nothing selected this divides by zero, but the loop below then moves no card.
        centerAverage /= selectedCards.Count;

        GameObject findMyCenter = new GameObject();
        findMyCenter.hideFlags = HideFlags.HideInHierarchy;
        findMyCenter.transform.position = centerAverage;

        // A scaleFactor of 1 moves each card 10% of its distance toward the average centre, and -1
        // moves it 10% away. Example: centre x 0 and card x 2 give distance -2, so gathering
        // yields 1.8 and spreading 2.2. Only the chosen axis changes, never z.
        float scaleFactor = 1;
        if(scaleUp) scaleFactor *= -1;

        foreach(var item in selectedCards)
        {
            if(axisToScale == Axis.X)
            {
                float distance = centerAverage.x - item.Key.transform.position.x;
                item.Key.transform.position = new Vector3(item.Key.transform.position.x + distance * 0.1f * scaleFactor, item.Key.transform.position.y , item.Key.transform.position.z);
            }
            if(axisToScale == Axis.Y)
            {
                float distance = centerAverage.y - item.Key.transform.position.y;
                item.Key.transform.position = new Vector3(item.Key.transform.position.x, item.Key.transform.position.y + distance * 0.1f * scaleFactor , item.Key.transform.position.z);
            }
        }
        Object.Destroy(findMyCenter);
    }

    public static bool IsCardHidden(GameObject card)
    {
        return hiddenCards.Contains(card);
    }

    public static int[] CountCardsOnLayers(List<GameObject> cardsToCheck)
    {
        List<int> layers = new List<int>();
        // Peels the stack from the top. Cards with no cards above form the first layer; they are
        // unlinked from the cards below, removed and destroyed, and the cards this frees form the
        // next layer. Example: two cards lying on one give [2, 1]. The list passed in ends empty
        // and every counted object is destroyed, so pass only cards that are no longer needed.
        // With no free card, including an empty list, the result is [0].
        List<GameObject> cardsOnFirstLayer = cardsToCheck.FindAll(c => c.transform.GetChild(0).GetComponent<Card>().cardsAbove.Count == 0);
        layers.Add(cardsOnFirstLayer.Count);

        if (cardsOnFirstLayer.Count == 0)
        {
            return layers.ToArray();
        }

        while (cardsToCheck.Count > 0)
        {
            foreach (var item in cardsOnFirstLayer)
            {
                foreach (var card in item.transform.GetChild(0).GetComponent<Card>().cardsUnder)
                {
                    card.cardsAbove.Remove(item.transform.GetChild(0).GetComponent<Card>());
                }
            }


            for (int i = 0; i < cardsOnFirstLayer.Count; i++)
            {
                cardsToCheck.Remove(cardsOnFirstLayer[i]);
                Object.Destroy(cardsOnFirstLayer[i]);
            }

            cardsOnFirstLayer = cardsToCheck.FindAll(c => c.transform.GetChild(0).GetComponent<Card>().cardsAbove.Count == 0);

			// A pass that frees no card adds no zero entry.
			if(cardsOnFirstLayer.Count != 0)
				layers.Add(cardsOnFirstLayer.Count);
        }

        return layers.ToArray();
    }

    public static bool IsCardSelected()
    {
        if (selectedCards.Count > 0) return true;

        return false;
    }

    public static void AddKeyLockToCards(bool isKey, string type, string kind)
    {
        Card.LockInfo lockInfo;

        // Each selected card gets its own LockInfo, built from the same type, kind and key flag.
        foreach (var item in selectedCards)
        {
            lockInfo = new Card.LockInfo(item.Key.transform.GetChild(0).GetComponent<Card>(), type, kind, isKey);
            item.Key.transform.GetChild(0).GetComponent<Card>().Lock = lockInfo;
            lockInfo.CardAverse();
        }
    }

    public static void RemoveKeyLocks()
    {
        Card card;

        foreach (var item in selectedCards)
        {
            card = item.Key.transform.GetChild(0).GetComponent<Card>();

            // Cards without a lock are skipped; for the others the lock sprite is made transparent
            // before the reference is dropped.
            if (card.Lock != null)
            {
                card.Lock.SpriteRenderer.color = Color.clear;
                card.Lock = null;
                card.CheckAndFlip();
            }
        }
    }

    public static void ClearLists()
    {
        // Forgets the selection and the hidden cards without destroying frames or restoring faded
        // cards.
        selectedCards.Clear();
        hiddenCards.Clear();
    }

    public static void SetCard(Card.ESuit? suit, Card.ERank? rank)
    {
        foreach (var item in selectedCards)
        {
            // Nothing changes unless both suit and rank are given.
            if (suit.HasValue && rank.HasValue)
                item.Key.transform.GetChild(0).GetComponent<Card>().FixedCard(suit.Value, rank.Value);
        }
    }

    public static Card GetFixedCard()
    {
        // Reports a fixed card only when exactly one card is selected and that card is fixed;
        // otherwise it returns null.
        if (selectedCards.Count != 1)
            return null;

        foreach (var item in selectedCards)
        {
            var card = item.Key.transform.GetChild(0).GetComponent<Card>();
            if (card.IsCardFixed)
                return card;
            else
                return null;
        }
        return null;
    }

    public static void RemoveFixedCard()
    {
        foreach (var item in selectedCards)
        {
            item.Key.transform.GetChild(0).GetComponent<Card>().IsCardFixed = false;
        }
    }

    public static void SetCardPowerup(EPowerup powerup)
    {
        foreach (var item in selectedCards)
        {
            item.Key.transform.GetChild(0).GetComponent<Card>().Powerup = powerup;
        }
    }
}
