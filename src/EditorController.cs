/*
 * Runs a Unity level editor for a card-layout game. Mouse input on the table collider places
 * cards: a quick click drops one card, while a longer hold drags out a pile along a straight line
 * that can then be bent along a quadratic curve before it is committed. Update checks modes in a
 * fixed order: global hotkeys, then theme-detail placement, then Ctrl-held selection work handed
 * to LayoutFeatures, then a block while the key-lock menu is open, then card placement. The live
 * layout is kept in cardsOnTable, and the pile still being edited is kept in cardsPileToCreate.
 * Levels pass through Level.Load and SaveLevel, with paths and settings read from UI fields that
 * are found by name. Coroutines walk a level folder to resave every level or to collect per-level
 * layer statistics.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

/// <summary>
/// Expects a main camera, an object named "EventSystem", a "CardsHolder"-tagged object and a
/// SessionData instance. Most handlers dereference these without null checks.
/// </summary>
public class EditorController : MonoBehaviour {

    /// <summary>
    /// Its Collider2D marks the area where placing input counts, tested through
    /// InputHelper.IsTouchedDeep.
    /// </summary>
    public GameObject tableCollider;
    /// <summary>
    /// Returns the backing list itself, not a copy, so callers that add or remove entries change
    /// the editor's layout directly.
    /// </summary>
    public List<GameObject> CardsOnTable {
        get{ return cardsOnTable;}
    }
    public GameObject hud;

    //Prefabs
    public GameObject cardPrefab;
    public GameObject framePrefab;

    public GameObject UICanvas;
    public GameObject KeyLockMenu;
    public GameObject CardInDeckScrollRect;
    public GameObject CardInDeckMenu;
    public GameObject DeckControllerMenu;

    /// <summary>
    /// cursorFrame follows the mouse with the current scroll rotation. selectedCardFrame jumps onto
    /// the card under the mouse, or is parked at (10, 10, 0) when there is none.
    /// </summary>
    private GameObject cursorFrame;
    private GameObject selectedCardFrame;

    private Deck deck;

    /// <summary>
    /// Each entry is a card parent object whose child 0 carries the Card component; code throughout
    /// relies on that shape.
    /// </summary>
    private List<GameObject> cardsOnTable = new List<GameObject>();
    /// <summary>
    /// Cards of the pile being placed have their colliders disabled until _addCardsInPileToTable
    /// commits them. After creation the list is reversed, so index 0 is the card created last.
    /// </summary>
    private List<GameObject> cardsPileToCreate = new List<GameObject>();
    /// <summary>
    /// Offset copies made by _duplicate_level for layer counting; _checkLayers and _printStats
    /// clear this list after reading it.
    /// </summary>
    private List<GameObject> duplicatedLevel = new List<GameObject>();

    /// <summary>
    /// Each entry has the form "suit,rank,index", where index is the position of a deck button in
    /// CardInDeckScrollRect.
    /// </summary>
    private List<string> fixedCardsInDeck = new List<string>();

    private Vector3 startDragPosition;
    private Vector3 endDragPosition;

    /// <summary>
    /// node1 is the middle control point of the quadratic curve that the pile is laid on. It starts
    /// at the midpoint of the drag, which makes the curve a straight segment.
    /// </summary>
    private Vector3 node1;
    private Vector3 node2;

    private float curveValueY;
    private float curveValueX;
    /// <summary>
    /// Grows only while Fire1 is held over the table and not over UI. Compared with
    /// HOLD_TIME_UNTILL_DRAG, it decides between a single card and a dragged pile.
    /// </summary>
    private float touchTime;

    /// <summary>
    /// Size of the pile being edited. Keypad minus and plus change it within 1..MAX_CARDS_TO_DRAG,
    /// and it is reset after each commit.
    /// </summary>
    private int cardsDraggingCount = EditorConfig.CARDS_TO_DRAG;

    private float cursorFrameRotation;
    /// <summary>
    /// dragRotation collects scroll rotation during a drag and is spread across the pile.
    /// startDragRotation is the cursor rotation when the drag began; stopDragRotation is the drag
    /// rotation at release.
    /// </summary>
    private float dragRotation;

    private float startDragRotation, stopDragRotation;

    /// <summary>
    /// Each created card takes the current value, which then drops by 0.0005, so every new card
    /// gets a z a little below the previous one. LoadTable resets it and continues it from the
    /// loaded cards.
    /// </summary>
    private float zCardPosition;

    /// <summary>
    /// dragging means the pile follows the mouse. cardsPileInEditMode means the pile has been
    /// released but stays editable until the next Fire1 release.
    /// </summary>
    private bool dragging, cardsPileInEditMode;
    private bool showCursorFrame = true;

    private bool themeEditMode;

    /// <summary>
    /// Shared between the stats coroutine and _printStats, which runs later through Invoke and
    /// reads the path of the level currently loaded.
    /// </summary>
    private string statsGeneratorLvlPath = string.Empty;
    private StringBuilder statsGeneratorResult = new StringBuilder();

    /// <summary>
    /// Set by LoadTable on success and cleared on a failed load; LoadNextTable reads it right after
    /// calling LoadTable.
    /// </summary>
    private bool lvlLoaded;

    private EditorThemeLoader editorTheme;
    private GameObject tempThemeDetail;

    /// <summary>
    /// Uuid of the loaded level. SaveTable reuses it, so a resaved level keeps its id, and only
    /// generates a new Guid when it is empty.
    /// </summary>
    private string loadedLevelUuid = string.Empty;

    /// <summary>
    /// lvlChanged is set when cards or theme details are placed and blocks LoadNextTable behind a
    /// warning. lvlToLoadValue remembers the requested step so DiscardChanges can replay it.
    /// </summary>
    private bool lvlChanged;
    private int lvlToLoadValue;

    void Start () {

        //Kill that music!
        SoundController.Instance.StopMusic();

        // The theme loader and both frames must exist before Update or LoadTable touch them, so
        // they are created first.
        editorTheme = new EditorThemeLoader();
        _initSelectorsFrames();

        //If returning from the Game state, that's the level we'll edit
        if (SessionData.Instance != null && SessionData.Instance.tempLvlName != null && SessionData.Instance.backToEditor) {
            (_search(UICanvas.transform, "LoadInputField")).GetComponent <InputField>().text = SessionData.Instance.tempLvlPathToRestore;
            (_search(UICanvas.transform, "SaveInputField")).GetComponent <InputField>().text = SessionData.Instance.tempLvlPathToRestore;
            // PlayTable stores "temp" as tempLvlName. LoadTable leaves SaveInputField alone for
            // "temp", so the path restored just above survives the reload. Passing a non-empty
            // name also clears the session's return flags.
            LoadTable(SessionData.Instance.tempLvlName);
        }
    }
	
	void Update () {
        // Scroll input accumulates into the cursor rotation every frame, whatever mode is active.
        cursorFrameRotation += Input.GetAxis("Mouse ScrollWheel") * EditorConfig.MOUSE_SCROLL_ROTATION_STEP * 10.0f;

        if (Input.GetKeyDown(KeyCode.F5)) {
            SaveTable(string.Empty);
        }

        if (Input.GetKeyDown(KeyCode.F6)) {
            _addUuid();
        }

        if (Input.GetKeyDown(KeyCode.F8)) {
           PrintLevelsStats();
        }

        if (Input.GetKeyDown(KeyCode.G)) {
            _toggleSaveMargin();
        }

        if (Input.GetKeyDown(KeyCode.Tab)) {
            _displayLevelStats();
        }

        if(Input.GetKeyDown(KeyCode.R)) {
            LayoutFeatures.RemoveKeyLocks();
        }

        if(Input.GetKeyDown(KeyCode.F2)) {
            DeckControllerMenu.SetActive(true);
            // With no deck size stored in the session, the field shows what is left of one 52-card
            // deck; for example, 30 cards on the table gives 22.
            if (SessionData.Instance.cardsInDeck != 0) {
                DeckControllerMenu.transform.FindChild("CardsInDeck").GetComponent<InputField>().text = SessionData.Instance.cardsInDeck.ToString();
            }
            else {
                DeckControllerMenu.transform.FindChild("CardsInDeck").GetComponent<InputField>().text = (52 - CardsOnTable.Count).ToString();
            }
        }

        if (themeEditMode) {

            // Dropping a held detail puts it on the table 0.05 below the z of its parent's
            // second-to-last child. tempThemeDetail is nulled before NextDetail(0), because
            // NextDetail destroys the held detail and would otherwise remove the one just placed.
            if (Input.GetButtonUp("Fire1") && !GameObject.Find("EventSystem").GetComponent<EventSystem>().IsPointerOverGameObject()) {
                if (tempThemeDetail != null) {
                    editorTheme.AddDetailToTable(tempThemeDetail.gameObject, true);
                    tempThemeDetail.transform.position = new Vector3(tempThemeDetail.transform.position.x, tempThemeDetail.transform.position.y, tempThemeDetail.transform.parent.GetChild(tempThemeDetail.transform.parent.childCount - 2).transform.position.z - 0.05f);
                    tempThemeDetail = null;
                    lvlChanged = true;
                    NextDetail (0);
                }
            }

            // A right click over a detail tagged ThemeDetail, outside UI, removes that detail.
            if(InputHelper.IsAboveTag("ThemeDetail") && Input.GetButtonUp("Fire2") && !GameObject.Find("EventSystem").GetComponent<EventSystem>().IsPointerOverGameObject()) {
                editorTheme.RemoveDetail(InputHelper.WhatITouched(Input.mousePosition));
            }

            if (Input.GetKeyDown(KeyCode.UpArrow)) {
                NextDetail(1);
            }

            if (Input.GetKeyDown(KeyCode.DownArrow)) {
                NextDetail (-1);
            }

            // The held detail tracks the mouse. The return keeps all card editing off while theme
            // mode is on.
            _mouseFollow(tempThemeDetail);
            return;
        }


        if(Input.GetKeyDown(KeyCode.A)) {
            LayoutFeatures.SelectAll(cardsOnTable);
        }

        if(Input.GetKeyDown(KeyCode.D)) {
            LayoutFeatures.DeselectAll();
        }

        // While left Ctrl is held, input goes to LayoutFeatures for selection, moving and scaling,
        // and the return at the end skips card placement for the frame.
        if (Input.GetKey(KeyCode.LeftControl)) {

            //Hide the cursor frame
            _changeStateOfCursorObj(cursorFrame, false);

            if(Input.GetKeyDown(KeyCode.U)) {
                _toggleUI();
            }

            if(Input.GetKey(KeyCode.LeftShift)) {

                if(Input.GetKeyDown(KeyCode.H)) {
                    LayoutFeatures.HideSelectedCards();
                    // These early returns also skip the move and selection checks below for that
                    // frame.
                    return;
                }

                if (Input.GetKeyDown(KeyCode.UpArrow)) {
                    LayoutFeatures.HideTopCard();
                    return;
                }

                if (Input.GetKeyDown(KeyCode.DownArrow)) {
                    LayoutFeatures.ShowHiddenCards();
                    // Cards that reappear can change which cards cover others, so flips are
                    // checked again over the whole table.
                    _checkCardsFlip();
                    return;
                }

                if(Input.GetButton("Fire1")) {
                    LayoutFeatures.DragSelectionBox(_getMouseVector());
                }

                if(Input.GetButtonUp("Fire1")) {
                    LayoutFeatures.StopDragSelectionBox(_getMouseVector());
                }

                // Holding X or Y with keypad minus or plus shrinks or grows the selection along
                // that axis.
                if(Input.GetKey(KeyCode.X) && Input.GetKeyDown(KeyCode.KeypadMinus)) {
                    LayoutFeatures.ScaleOnAxis(LayoutFeatures.Axis.X, false);
                }
                else if(Input.GetKey(KeyCode.X) && Input.GetKeyDown(KeyCode.KeypadPlus)) {
                    LayoutFeatures.ScaleOnAxis(LayoutFeatures.Axis.X, true);
                }

                if(Input.GetKey(KeyCode.Y) && Input.GetKeyDown(KeyCode.KeypadMinus)) {
                    LayoutFeatures.ScaleOnAxis(LayoutFeatures.Axis.Y, false);
                }
                else if(Input.GetKey(KeyCode.Y) && Input.GetKeyDown(KeyCode.KeypadPlus)) {
                    LayoutFeatures.ScaleOnAxis(LayoutFeatures.Axis.Y, true);
                }
            }

            LayoutFeatures.CheckForInputAndMoveSelected(_getMouseVector());
            LayoutFeatures.CheckSelection();

            return;
        }

        // While the key-lock menu is open, no cards are placed or removed.
        if(KeyLockMenu.activeSelf) {
            return;
        }

        // The cursor frame is shown only over the table. Dragging and pile editing set
        // showCursorFrame to false, and committing a pile turns it back on.
        if(showCursorFrame) {
            if (InputHelper.IsTouchedDeep(Input.mousePosition, tableCollider.GetComponent<Collider2D>())){
                _changeStateOfCursorObj(cursorFrame, true);
            }
            else {
                _changeStateOfCursorObj(cursorFrame, false);
            }
            _mouseFollow(cursorFrame);
        }
        else {
            _changeStateOfCursorObj(cursorFrame, false);
        }

        if (cardsPileInEditMode) {
            // Releasing Fire1 commits the pile, resets the count and rotations for the next pile,
            // and recomputes overlaps across the whole table.
            if (Input.GetButtonUp("Fire1")) {
                _addCardsInPileToTable();
                cardsPileInEditMode = false;
                cardsDraggingCount = EditorConfig.CARDS_TO_DRAG;
                startDragRotation = 0;
                stopDragRotation = 0;
                _checkCardsCollision(cardsOnTable);
            }
        }
        else {
            if(Input.GetButton("Fire1") && InputHelper.IsTouchedDeep(Input.mousePosition, tableCollider.GetComponent<Collider2D>()) && !GameObject.Find("EventSystem").GetComponent<EventSystem>().IsPointerOverGameObject()) {
                touchTime += Time.deltaTime;
            }
        
            // A hold past the threshold creates a full pile at the mouse and records the start
            // point and rotation used by _dragCards and the curve.
            if (touchTime > EditorConfig.HOLD_TIME_UNTILL_DRAG && !dragging && !GameObject.Find("EventSystem").GetComponent<EventSystem>().IsPointerOverGameObject() && InputHelper.IsTouchedDeep(Input.mousePosition, tableCollider.GetComponent<Collider2D>())){
        
                _createCards(EditorConfig.CARDS_TO_DRAG);
                touchTime = 0.0f;
                startDragPosition = _getMouseVector();
                startDragRotation = cursorFrameRotation;
                dragging = true;
            }
        
            // A click released before the threshold creates one card and commits it at once,
            // without entering pile edit mode.
            if (touchTime < EditorConfig.HOLD_TIME_UNTILL_DRAG && !dragging && Input.GetButtonUp("Fire1") && !GameObject.Find("EventSystem").GetComponent<EventSystem>().IsPointerOverGameObject() && InputHelper.IsTouchedDeep(Input.mousePosition, tableCollider.GetComponent<Collider2D>())){
                            
                _createCards(1);
                touchTime = 0.0f;
                _addCardsInPileToTable();
                dragRotation = 0;
                _checkCardsCollision(cardsOnTable);
            }

            if (dragging) {
                // Scroll input during a drag twists the pile; releasing Fire1 fixes the end point
                // and switches to pile edit mode.
                dragRotation += Input.GetAxis("Mouse ScrollWheel") * EditorConfig.MOUSE_SCROLL_ROTATION_STEP * 10.0f;
                _dragCards();
        
                if (Input.GetButtonUp("Fire1")) {
                    _endDrag();
                }
            }
        }

        // Holding Fire2 in pile edit mode bends the curve with mouse movement.
        if (cardsPileInEditMode && Input.GetButton("Fire2")) {
            _dragCardsOnCurve();
        }

        // A right click removes a card only when no pile is being dragged or edited and the
        // pointer is not over UI.
        if(Input.GetButtonDown("Fire2") && !dragging && !cardsPileInEditMode && !GameObject.Find("EventSystem").GetComponent<EventSystem>().IsPointerOverGameObject()) {
            _removeCard();
        }

        if (Input.GetKeyDown(KeyCode.KeypadEnter)) {
            _selectCardAndOpenKeyLockMenu();
        }

        if(Input.GetKeyDown(KeyCode.Keypad0)) {
            PopulateList();
            CardInDeckMenu.SetActive(true);
        }

        // These run every frame in normal mode. The first two act only in pile edit mode.
        _changeNumberOfCardsInPile();
        _moveCardsOnCurveByKeyboardArrows();
        _highlightSelectedCard();
    }

    /// <summary>
    /// Asks every table card, through its child Card, to re-evaluate whether it should be flipped.
    /// </summary>
    private void _checkCardsFlip() {
        for(int i = 0; i < cardsOnTable.Count; i++) {
            cardsOnTable[i].transform.GetChild(0).GetComponent<Card>().CheckAndFlip();
        }
    }

    private void _selectCardAndOpenKeyLockMenu() {
        if (LayoutFeatures.IsCardSelected()) {
            KeyLockMenu.SetActive(true);
        }
    }

    /// <summary>
    /// Converts the mouse to world space. The z of the result comes from the camera, so callers
    /// that place objects set z themselves.
    /// </summary>
    private Vector3 _getMouseVector() {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    private void _mouseFollow(GameObject obj) {

        // Tolerates null because tempThemeDetail is often empty.
        if(obj == null) {
            return;
        }

        Vector3 mp = _getMouseVector();
        mp.z = -1.0f;

        obj.transform.position = mp;
        obj.transform.localEulerAngles = new Vector3(0, 0, cursorFrameRotation);
    }

    /// <summary>
    /// Both frames come from the same prefab. selectedCardFrame starts at (10, 10, 0), the same
    /// parking spot _highlightSelectedCard uses.
    /// </summary>
    private void _initSelectorsFrames() {
        Vector3 mp = _getMouseVector();
        mp.z = -1.0f;

        cursorFrame = Instantiate(framePrefab, mp, Quaternion.Euler(new Vector3(0, 0, cursorFrameRotation)));
        selectedCardFrame = Instantiate(framePrefab, new Vector3(10.0f, 10.0f, 0.0f), new Quaternion());
    }

    private void _changeNumberOfCardsInPile() {
        // Minus drops a single card but never goes below 1. Plus rebuilds the whole pile with one
        // more card, up to MAX_CARDS_TO_DRAG. For example, a count of 5 with minus goes to 4 and
        // removes index 0.
        if(cardsPileInEditMode && Input.GetKeyDown(KeyCode.KeypadMinus) && cardsDraggingCount > 1) {
            cardsDraggingCount--;
            _removeLastCard();
            // Puts the pile back on the straight start-to-end line with _setCardsPosition, which
            // replaces any curve bending done so far.
            _setCardsPosition();
        }

        if (cardsPileInEditMode && Input.GetKeyDown(KeyCode.KeypadPlus) && cardsDraggingCount < EditorConfig.MAX_CARDS_TO_DRAG) {
            cardsDraggingCount++;
            _clearAndRecreateCards(cardsDraggingCount);
            _setCardsPosition();
        }
    }

    private void _moveCardsOnCurveByKeyboardArrows() {
        if(cardsPileInEditMode && Input.GetKeyDown(KeyCode.UpArrow)) {
            // Arrow keys nudge the curve's middle control point 0.1 up or down and re-lay the
            // pile.
            node1 = new Vector3(node1.x, node1.y + 0.1f, node1.z);
            _setCardsPositionOnCurve();
        }

        if (cardsPileInEditMode && Input.GetKeyDown(KeyCode.DownArrow)) {
            node1 = new Vector3(node1.x, node1.y - 0.1f, node1.z);
            _setCardsPositionOnCurve();
        }
    }

    private void _dragCardsOnCurve() {
        // The mouse axis deltas are halved and added to the control points each frame by
        // _setCardsPositionOnCurve while Fire2 is held.
        curveValueY = Input.GetAxis("Mouse Y") / 2.0f;
        curveValueX = Input.GetAxis("Mouse X") / 2.0f;
        _setCardsPositionOnCurve();
    }

    private void _changeStateOfCursorObj(GameObject obj, bool activate) {
        // SetActive is called only when the state actually changes.
        if (activate) {
            if (!obj.gameObject.activeSelf) {
                obj.gameObject.SetActive(true);
            }
        }
        else {
            if (obj.gameObject.activeSelf) {
                obj.gameObject.SetActive(false);
            }
        }
    }

    private void _removeLastCard() {
        // Index 0 is the card created last, because _createCards and _clearAndRecreateCards
        // reverse the list.
        Destroy(cardsPileToCreate[0]);
        cardsPileToCreate.RemoveAt(0);
    }

    private void _highlightSelectedCard() {
        Vector3 mp = _getMouseVector();

        // Only a visible CardParent collider counts. Pile cards are ignored, since their colliders
        // are disabled until commit.
        Collider2D c2d = Physics2D.OverlapPoint(mp);
        if (c2d != null && c2d.gameObject.tag == "CardParent" && !LayoutFeatures.IsCardHidden(c2d.gameObject)) {
            selectedCardFrame.transform.position = c2d.gameObject.transform.position;
            selectedCardFrame.transform.rotation = c2d.gameObject.transform.rotation;
        }
        else {
            selectedCardFrame.transform.position = new Vector3(10.0f, 10.0f, 0.0f);
        }
    }

    /// <summary>
    /// Spreads the pile between the drag start and the mouse. t is 1 for card 0 and then falls by
    /// 1/(n-1). With n=5, cards 0 to 3 get t = 1, 0.75, 0.5, 0.25, so card 0 sits at the mouse. The
    /// last card is never moved and stays at the drag start where it was created. Rotation offsets
    /// are dragRotation times 0, -0.2, -0.4, -0.6.
    /// </summary>
    private void _dragCards() {
        showCursorFrame = false;

        Vector3 dis = startDragPosition - _getMouseVector();

        float dx = -dis.x;
        float dy = -dis.y;

        float t = 1.0f;
        float r = 0.0f;

        for (int i = 0; i < cardsPileToCreate.Count; i++) {
            t -= 1.0f / (cardsDraggingCount - 1);

            if (i == 0) {
                t = 1.0f;
            }

            if (i != cardsPileToCreate.Count - 1) {
                cardsPileToCreate[i].transform.position = new Vector3(startDragPosition.x + dx * t, startDragPosition.y + dy * t, cardsPileToCreate[i].transform.position.z);
                float rotationForCard = cursorFrameRotation + dragRotation * r;
                cardsPileToCreate[i].transform.localEulerAngles = new Vector3(0, 0, rotationForCard);
                r -= 1.0f / cardsDraggingCount;
            }
        }
    }

    private void _endDrag() {
        // Freezes the end point and rotation. Both control points are set to the midpoint, so the
        // curve starts out as the same straight segment.
        endDragPosition = _getMouseVector();
        stopDragRotation = dragRotation;

        dragging = false;
        cardsPileInEditMode = true;
        dragRotation = 0;
        touchTime = 0;

        node1 = Vector3.Lerp(startDragPosition, endDragPosition, 0.5f);
        node2 = Vector3.Lerp(endDragPosition, startDragPosition, 0.5f);

        curveValueY = 0.0f;
        curveValueX = 0.0f;
    }

    /// <summary>
    /// The card is removed from the cardsUnder list of each card above it, matched by Id, before it
    /// leaves the table. Unity defers Destroy until the end of the frame, so DeselectCard still
    /// receives a live object. _checkList then resizes the deck button list to the new table count.
    /// </summary>
    private void _removeCard() {
        Vector3 mp = _getMouseVector();

        Collider2D c2d = Physics2D.OverlapPoint(mp);
        if (c2d != null && c2d.gameObject.tag == "CardParent" && !LayoutFeatures.IsCardHidden(c2d.gameObject)) {
            Card card = c2d.transform.GetChild(0).GetComponent<Card>();
            card.OnRemovedFromTable();
            foreach(Card c in card.cardsAbove) {
                c.cardsUnder.RemoveAll((Card c2) => {
                    return c2.Id == card.Id;
                });
            }
            card = null;
            cardsOnTable.Remove(c2d.gameObject);
            Destroy(c2d.gameObject);
            LayoutFeatures.DeselectCard(c2d.gameObject, true);
            _checkList();
        }
    }

    private void _addCardsInPileToTable() {
        // Reversing restores creation order, so cards enter cardsOnTable in the order they were
        // created. Enabling colliders makes them hit-testable for removal, highlighting and
        // selection.
        cardsPileToCreate.Reverse();
        foreach (GameObject go in cardsPileToCreate) {
            go.GetComponent<Collider2D>().enabled = true;
            cardsOnTable.Add(go);
        }
        cardsPileToCreate.Clear();
        showCursorFrame = true;
        lvlChanged = true;
    }

    private GameObject _createSingleCard(Vector3 pos) {
        // Suit is drawn from 0..3, rank from 1..13 and id from 0..MAX_ID-1, because Random.Range
        // with ints excludes the maximum. The collider stays off so the unplaced card does not
        // answer OverlapPoint.
        GameObject cardInstance = Instantiate(cardPrefab, pos, Quaternion.Euler(new Vector3(0, 0, cursorFrameRotation)));
        cardInstance.GetComponent<Collider2D>().enabled = false;
        cardInstance.transform.GetChild(0).transform.localScale = new Vector3(1, 1, 1);
        cardInstance.transform.GetChild(0).GetComponent<Card>().SetCard((Card.ESuit)Random.Range(0, 4), (Card.ERank)Random.Range(1, 14), Random.Range(0, Card.MAX_ID));
        cardInstance.transform.GetChild(0).GetComponent<Card>().ShowCard(0f);
        zCardPosition -= 0.0005f;
        return cardInstance;
    }

    /// <summary>
    /// Every card starts at the mouse with a z 0.0005 below the previous one. The reversal puts the
    /// last-created, lowest-z card at index 0.
    /// </summary>
    private void _createCards(int cardsToCreate) {
        cardsPileToCreate.Clear();

        startDragPosition = _getMouseVector();
        for (int i = 0; i < cardsToCreate; i++) {
            cardsPileToCreate.Add(_createSingleCard(new Vector3(startDragPosition.x, startDragPosition.y, zCardPosition)));
        }
        cardsPileToCreate.Reverse();
    }

    /// <summary>
    /// Cards are recreated at (10, 10) with fresh random faces; the caller is expected to position
    /// them afterwards.
    /// </summary>
    private void _clearAndRecreateCards(int cardsToCreate) {
        foreach (GameObject go in cardsPileToCreate) {
            Destroy(go);
        }
        cardsPileToCreate.Clear();

        for (int i = 0; i < cardsToCreate; i++) {
            cardsPileToCreate.Add(_createSingleCard(new Vector3(10f, 10f, zCardPosition)));
        }
        cardsPileToCreate.Reverse();
    }

    /// <summary>
    /// Lays the pile on the straight line from the drag start to the drag end recorded by _endDrag.
    /// </summary>
    private void _setCardsPosition() {
        showCursorFrame = false;

        Vector3 dis = startDragPosition - endDragPosition;

        float dx = -dis.x;
        float dy = -dis.y;

        _setPositionAndRotationForEachCard(dx, dy);
    }

    /// <summary>
    /// Places the pile on the quadratic Bezier curve from the drag end p0, pulled by node1, to the
    /// drag start p2. With 5 cards, t = 0, 0.25, 0.5, 0.75, 1. At t = 0.5 a card sits at 0.25·p0 +
    /// 0.5·node1 + 0.25·p2. The later call only resets rotations, because it passes zero distances.
    /// </summary>
    private void _setCardsPositionOnCurve() {
        showCursorFrame = false;

        node1 = new Vector3(node1.x + curveValueX, node1.y + curveValueY, node1.z);
        node2 = new Vector3(node2.x + curveValueX, node2.y + curveValueY, node2.z);

        Vector3 p0 = endDragPosition;
        Vector3 p1 = node1;
        Vector3 p2 = startDragPosition;

        for (int i = 0; i < cardsPileToCreate.Count; i++) {
            // A single card sits at t = 0.
            float t = i / Mathf.Max(cardsPileToCreate.Count - 1.0f, 1.0f);

            // (1 - t) * (1 - t) * p0 + 2 * (1 - t) * t * p1 + t * t * p2
            Vector3 cp = ((1 - t) * (1 - t) * p0) + (2.0f * (1 - t) * t * p1) + (t * t * p2);

            cardsPileToCreate[i].transform.position = new Vector3(cp.x, cp.y, cardsPileToCreate[i].transform.position.z);
        }

        _setPositionAndRotationForEachCard();
    }

    /// <summary>
    /// Rotation is startDragRotation plus stopDragRotation times r, where r starts at 1 and falls
    /// by 1/n. The last card is forced to startDragRotation. With n=4, start 10 and stop 40, cards
    /// get 50, 40, 30 and then 10. Positions follow the same t scheme as _dragCards, with the last
    /// card at t = 0, and they are set only when both distances are non-zero.
    /// </summary>
    private void _setPositionAndRotationForEachCard(float distanceX = 0, float distanceY = 0) {
        float t = 1.0f;
        float r = 1.0f;

        for (int i = 0; i < cardsPileToCreate.Count; i++) {
            t -= 1.0f / (cardsDraggingCount - 1);

            float rotationForCard = startDragRotation + stopDragRotation * r;

            if (i == 0) {
                t = 1.0f;
            }

            if (i == cardsPileToCreate.Count - 1) {
                t = 0.0f;
                rotationForCard = startDragRotation;
            }

            if (distanceX != 0 && distanceY != 0) {
                cardsPileToCreate[i].transform.position = new Vector3(startDragPosition.x + distanceX * t, startDragPosition.y + distanceY * t, cardsPileToCreate[i].transform.position.z);
            }
            cardsPileToCreate[i].transform.localEulerAngles = new Vector3(0, 0, rotationForCard);
            r -= 1.0f / cardsDraggingCount;
        }
    }

    //----------------------------------------------
    // LEVEL EDITOR CONTROL METHODS
    //TOP
    public void ToggleThemeEditMode() {
        // Turning theme mode off discards the detail held under the mouse. Turning it on applies
        // the named theme and card back, then re-applies each card's own suit, rank and id and
        // re-checks its flip.
        if(themeEditMode) {
            Destroy(tempThemeDetail);
            themeEditMode = false;
            return;
        }

        string themeName = (_search(UICanvas.transform, "ThemeInputField")).GetComponent <InputField>().text;
        themeEditMode = true;
        editorTheme.ChangeTheme(themeName);
        GameObject.FindGameObjectWithTag("CardsHolder").GetComponent<CardsHolder>().revers = editorTheme.GetCardRevers(themeName);

        for (int i = 0; i < cardsOnTable.Count; i++) {
            Card card = cardsOnTable[i].transform.GetChild(0).GetComponent<Card>();
            card.SetCard(card.Suit, card.Rank, card.Id);
            card.CheckAndFlip();
        }
    }

    public void NextDetail(int valueToAdd) {
        // When the loader returns no detail, the one already held is kept; otherwise the held one
        // is destroyed and replaced.
        GameObject tempGO = editorTheme.NextDetail(valueToAdd);
        if (tempGO == null) {
            return;
        }
        Destroy(tempThemeDetail);
        tempThemeDetail = tempGO;
    }

    public void DiscardChanges() {
        // Clearing the flag lets the step remembered by LoadNextTable go through the second time.
        lvlChanged = false;
        LoadNextTable(lvlToLoadValue);
    }

    public void LoadNextTable(int value) {

        // With unsaved changes, the warning window opens and the requested step is stored for
        // DiscardChanges instead of loading.
        if(lvlChanged) {
            GameObject goTemp = (_search(UICanvas.transform, "WarningWindow")).gameObject;
            goTemp.SetActive (true);
            goTemp.GetComponent <WarningWindow>().SetWindow ("Unsaved changes.", true);
            lvlToLoadValue = value;
            return;
        }

        // Steps the number in the last path segment. For example, "Set\4.txt" with +1 becomes
        // "Set/4", then 5, then "Set/5". The last segment must parse as an int, or int.Parse
        // throws.
        string currentPath = (_search(UICanvas.transform, "LoadInputField")).GetComponent <InputField>().text;
        currentPath = currentPath.Replace(".txt", string.Empty);
        currentPath = currentPath.Replace("\\", "/");
        string[] array = currentPath.Split(new char[] { '/' });
        int num = int.Parse(array[array.Length - 1].Trim());
        num += value;
        if (num > 0) {
            array[array.Length - 1] = num.ToString();
        }
        string nextPath = string.Empty;
        for (int i = 0; i < array.Length - 1; i++) {
            nextPath = nextPath + array[i] + "/";
        }
        nextPath += num;

        (_search(UICanvas.transform, "ThemeToggle")).GetComponent<Toggle>().isOn = false;

        // A non-empty path passed to LoadTable also clears SessionData's return-to-editor flags.
        LoadTable(nextPath);
        // The load field and the cleared selection and hidden lists only follow if that level
        // exists, so a failed step keeps the old name and table.
        if (lvlLoaded) {
            LayoutFeatures.ClearLists();
            (_search(UICanvas.transform, "LoadInputField")).GetComponent <InputField>().text = nextPath;
        }
    }

    /// <summary>
    /// A non-empty def replaces the field's path. Loading reads "Levels/" + path, and a missing
    /// level leaves the current table untouched with lvlLoaded false.
    /// </summary>
    public void LoadTable(string def = "") {
        string value = (_search(UICanvas.transform, "LoadInputField")).GetComponent <InputField>().text;
        value = value.Replace(".txt", string.Empty);
        value = value.Replace("\\", "/");

        if (def != string.Empty) {
            value = def;
            SessionData.Instance.tempLvlName = string.Empty;
            SessionData.Instance.backToEditor = false;
        }

        Level toLoad = Level.Load("Levels/" + value, false);
        if (toLoad == null) {
            lvlLoaded = false;
            return;
        }
        zCardPosition = 0f;
        fixedCardsInDeck.Clear();
        _clearFixedCardsBtnList();
        loadedLevelUuid = toLoad.Uuid;

        editorTheme.ClearAll();
        editorTheme.DestroyBackground();
        // "temp" is the play-test copy, so the save field keeps the real level path. Otherwise any
        // "temp" text is stripped from the name.
        if (value != "temp") {
            (_search(UICanvas.transform, "SaveInputField")).GetComponent<InputField>().text = value.Replace("temp", string.Empty);
        }

        (_search(UICanvas.transform, "DeckTurnInputField")).GetComponent<InputField>().text = toLoad.DeckTurnCount.ToString();
        (_search(UICanvas.transform, "HoldersInputField")).GetComponent<InputField>().text = toLoad.HoldersCount.ToString();
        (_search(UICanvas.transform, "Powerups")).GetComponent<Toggle>().isOn = toLoad.PowerupsAvailable;

        if (toLoad.Theme.ThemeName == string.Empty) {
            (_search(UICanvas.transform, "ThemeInputField")).GetComponent <InputField>().text = string.Empty;
        }

        // Details are recreated only when ChangeTheme succeeds. Each gets its saved pose and a
        // BoxCollider2D before being added to the table.
        if(editorTheme.ChangeTheme (toLoad.Theme.ThemeName)) {
            foreach (ThemeDetail themeDetail in toLoad.Theme.Details) {
                GameObject detailObject = editorTheme.GetDetail(themeDetail.Id);
                detailObject.transform.rotation = themeDetail.Rotation;
                detailObject.transform.position = themeDetail.Position;
                detailObject.AddComponent <BoxCollider2D>();

                editorTheme.AddDetailToTable(detailObject, true);
            }
            (_search(UICanvas.transform, "ThemeInputField")).GetComponent <InputField>().text = toLoad.Theme.ThemeName;
            GameObject.FindGameObjectWithTag("CardsHolder").GetComponent<CardsHolder>().revers = editorTheme.GetCardRevers(toLoad.Theme.ThemeName);
        }

        //============= CLEAN FOR LOAD NEW LAYOUT ==============
        foreach (GameObject go in cardsOnTable) {
            Destroy(go);
        }
        cardsOnTable.Clear();

        int deckIndex = 0;

        // The deck grows one deck at a time until it holds at least as many cards as the layout.
        deck = new Deck(cardPrefab);
        while (deck.Cards.Count < toLoad.CardsList.Count) {
            deck.GenerateNextDeck();
        }

        // The FullDeck toggle holds the inverse of the level's FullDeck value; SaveTable inverts
        // it back.
        DeckControllerMenu.transform.FindChild("FullDeck").GetComponent<Toggle>().isOn = !toLoad.FullDeck;
        DeckControllerMenu.transform.FindChild("CardsInDeck").GetComponent<InputField>().text = toLoad.CardsInDeck.ToString();
        SessionData.Instance.cardsInDeck = toLoad.CardsInDeck;

        // FixedCards is rebuilt from the layout entries that name both suit and rank, each taking
        // the first matching deck card once.
        deck.FixedCards.Clear();

        for (int i = 0; i < toLoad.CardsList.Count; i++) {
            if (toLoad.CardsList[i].Suit != null) {
                if (toLoad.CardsList[i].Rank != null) {
                    Card fc = deck.Cards.Find((Card c) => {
                        return (c.Suit == toLoad.CardsList[i].Suit && c.Rank == toLoad.CardsList[i].Rank);
                    });
                    if (!deck.FixedCards.Contains(fc)) {
                        deck.FixedCards.Add(fc);
                    }
                }
            }
        }

        for ( int i = 0; i < toLoad.CardsList.Count; i++) {
            int x = Random.Range(15, 100);
            int y = Random.Range(15, 100);

            Card crd = null;

            // deckIndex equals i here. An entry naming both suit and rank takes that exact deck
            // card and marks it fixed, or takes the next card when none is found. Other entries
            // take the next card. The entry's suit and rank are then cleared on the loaded level
            // object.
            JSONCard jsonCrd = toLoad.CardsList[deckIndex];
            if (jsonCrd.Suit != null) {
                if (jsonCrd.Rank != null) {
                    crd = deck.GetCard(jsonCrd.Suit.Value, jsonCrd.Rank.Value);
                    if(crd == null) {
                        crd = deck.GetNextCard();
                    }
                    else {
                        crd.IsCardFixed = true;
                    }
                    jsonCrd.Suit = null;
                    jsonCrd.Rank = null;
                }
                else {
                    crd = deck.GetNextCard();
                }
            }
            else {
                crd = deck.GetNextCard();
            }

            GameObject p = crd.transform.parent.gameObject;

            p.transform.position = new Vector3(jsonCrd.position.x, jsonCrd.position.y, jsonCrd.position.z);
            p.transform.rotation = jsonCrd.rotation;

            // A KeyLock of exactly "Key" makes a key; any other non-empty value makes a lock.
            if (jsonCrd.KeyLock != string.Empty) {
                bool isKey = false;
                if (jsonCrd.KeyLock == "Key") {
                    isKey = true;
                }

                Card.LockInfo lockInfo = new Card.LockInfo(crd, jsonCrd.LockType, jsonCrd.LockKind, isKey);
                crd.Lock = lockInfo;
                crd.Lock.CardAverse();
            }
            crd.Powerup = jsonCrd.Powerup;
            cardsOnTable.Add(p.gameObject);
            // Newly placed cards continue 0.0005 below the z of the last entry in the list.
            zCardPosition = jsonCrd.position.z - 0.0005f;
            deckIndex++;

            crd.ShowCard(1f);
        }

        // Deck cards the layout did not use are moved aside, put on the deck and then destroyed
        // with their parent.
        for (int i = deckIndex; i < deck.Cards.Count; i++) {
            Card leftCard = deck.GetNextCard();
            leftCard.PositionCard(new Vector3(100f, 100f, 0f), Quaternion.identity);
            leftCard.CardOnDeck();
            Destroy(leftCard.gameObject.transform.parent.gameObject);
        }

        PopulateList();

        // Each stored "suit,rank,index" string is parsed by enum name and applied to the deck
        // button at that child index. For example, an entry ending ",2" sets child 2. The button
        // list must already have been built by PopulateList above.
        for (int i = 0; i < toLoad.FixedCardsInDeck.Count; i++) {
            string[] str = toLoad.FixedCardsInDeck[i].Split(new char[] { ',' });
            fixedCardsInDeck.Add(toLoad.FixedCardsInDeck[i]);
            SetCardInDeckBtn cmp = CardInDeckScrollRect.transform.GetChild(int.Parse(str[2])).GetComponent<SetCardInDeckBtn>();
            cmp.Set((Card.ESuit)System.Enum.Parse(typeof(Card.ESuit), str[0]), (Card.ERank)System.Enum.Parse(typeof(Card.ERank), str[1]));
            cmp.index = int.Parse(str[2]);
        }
        // _fixCards re-randomises the non-fixed cards and tints the fixed ones; overlaps are then
        // computed over the deck's cards.
        _fixCards();
        _checkCardsCollision(deck.Cards);

        lvlLoaded = true;
    }

    private void _checkList() {
        // Resizes the deck buttons to the current table, then enables and disables the menu in the
        // same call, so it always ends hidden.
        PopulateList();
        CardInDeckMenu.SetActive(true);
        CardInDeckMenu.SetActive(false);
    }

    /// <summary>
    /// Checks every ordered pair, including each card with itself, in O(n²). Overlap compares card
    /// i's child with card j's root, and any hit records the collision and re-checks card i's flip.
    /// </summary>
    private void _checkCardsCollision(List<GameObject> deck) {
        if (deck != null) {
            for (int i = 0; i < deck.Count; i++) {
                for (int j = 0; j < deck.Count; j++) {
                    if (Card.ShapesOverlap(deck[i].transform.GetChild(0).gameObject, deck[j].gameObject) && deck[j].gameObject != null) {
                        deck[i].transform.GetChild(0).GetComponent<Card>().CollideWithCard(deck[j].transform.GetChild(0).GetComponent<Card>());
                        deck[i].transform.GetChild(0).GetComponent<Card>().CheckAndFlip();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same pair check for Card lists, without the flip re-check.
    /// </summary>
    private void _checkCardsCollision(List<Card> deck) {
        if (deck != null) {

            for (int i = 0; i < deck.Count; i++) {
                for (int j = 0; j < deck.Count; j++) {
                    if (Card.ShapesOverlap(deck[i].gameObject, deck[j].gameObject) && deck[j].gameObject != null) {
                        deck[i].CollideWithCard(deck[j]);
                    }
                }
            }
        }
    }

    public void SaveTable(string def = "") {
        // fixedCardsInDeck is emptied before _checkList briefly re-enables the deck menu. The
        // saved list holds only entries added after that clear.
        PopulateList();
        fixedCardsInDeck.Clear();
        _checkList();
        JSONCard[] cardArray = new JSONCard[cardsOnTable.Count];
        for (var i = 0; i < cardsOnTable.Count; i++) {
            Card card = cardsOnTable[i].transform.GetChild(0).GetComponent<Card>();
            string lockMeta = string.Empty;
            // Lock data is saved as "Key,type,kind" or "Lock,type,kind".
            if (card.Lock != null) {
                string isKey = string.Empty;
                if (card.Lock.IsKey) {
                    isKey = "Key";
                }
                else {
                    isKey = "Lock";
                }
                lockMeta = isKey + "," + card.Lock.Type + "," + card.Lock.Kind;
            }
            Card.ESuit? suit = null;
            Card.ERank? rank = null;
            // Only fixed cards store suit and rank. Null values let LoadTable deal any deck card
            // into that slot.
            if (card.IsCardFixed) {
                suit = card.Suit;
                rank = card.Rank;
            }
            cardArray[i] = new JSONCard(cardsOnTable[i].transform.position, cardsOnTable[i].transform.rotation, card.Powerup, suit, rank, card.IsOnTop(), lockMeta, card.IsInDeck);
        }

        // Blank fields fall back to EditorConfig defaults; non-numeric text makes int.Parse throw.
        int decks = EditorConfig.DEFAULT_DECK_TURN_COUNT;

        string deckTurnText = (_search(UICanvas.transform, "DeckTurnInputField")).GetComponent <InputField>().text;
        if (deckTurnText != string.Empty) {
            decks = int.Parse(deckTurnText);
        }

        int deckHolders = EditorConfig.DEFAULT_HOLDERS_COUNT;
        string holdersText = (_search(UICanvas.transform, "HoldersInputField")).GetComponent<InputField>().text;
    
        if (holdersText != string.Empty) {
            deckHolders = int.Parse(holdersText);
        }

        Theme theme = new Theme((_search(UICanvas.transform, "ThemeInputField")).GetComponent <InputField>().text, editorTheme.GetThemeDetails());
        bool isPowerUps = (_search(UICanvas.transform, "Powerups")).GetComponent<Toggle>().isOn;

        string uuid = string.Empty;

        if (loadedLevelUuid == string.Empty) {
            uuid = System.Guid.NewGuid().ToString();
        }
        else {
            uuid = loadedLevelUuid;
        }

        // The mode list always holds Pairs only. FullDeck is saved as the inverse of the toggle.
        Level level = new Level(uuid, theme, new List<GameKeeper.GameMode>() { GameKeeper.GameMode.Pairs }, decks, deckHolders, new List<JSONCard>(cardArray), fixedCardsInDeck, isPowerUps,
            !DeckControllerMenu.transform.FindChild("FullDeck").GetComponent<Toggle>().isOn, int.Parse(DeckControllerMenu.transform.FindChild("CardsInDeck").GetComponent<InputField>().text));

        string platform = (_search(UICanvas.transform, "SavePlatformInputField")).GetComponent <InputField>().text;
        string savePath = (_search(UICanvas.transform, "SaveInputField")).GetComponent<InputField>().text;

        // Nothing is written when there is neither a save path nor an explicit def. Without a def,
        // the platform text is prepended directly with no separator, and "temp" is stripped from
        // the name. An explicit def such as "temp" is used unchanged.
        if (savePath == string.Empty && def == string.Empty) {
            return;
        }
    
        if (def == string.Empty) {
            savePath = platform + savePath.Replace("temp", string.Empty);
        }
        else {
            savePath = def;
        }

        level.SaveLevel(savePath);
        lvlChanged = false;
    }

    /// <summary>
    /// Depth-first search that returns the first transform with the exact name, or null. Callers
    /// dereference the result directly, so a missing UI name throws a NullReferenceException.
    /// </summary>
    private Transform _search(Transform target, string name) {
        if (target.name == name) {
            return target;
        }
        for (int i = 0; i < target.childCount; i++) {
            Transform transform = _search(target.GetChild(i), name);
            if (transform != null) {
                return transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Tab toggles the stats panel. Showing it copies the level 50 units away, records overlaps
    /// among the copies and counts layers 0.1 s later. Invoke calls the method by name, so renaming
    /// _checkLayers silently stops the count.
    /// </summary>
    private void _displayLevelStats() {
        GameObject statsGO = (_search(UICanvas.transform, "Stats")).gameObject;
        statsGO.SetActive(!statsGO.activeSelf);
        if (statsGO.activeSelf) {
        
            List<GameObject> duplicated = _duplicate_level(cardsOnTable);
            for (int i = 0; i < duplicated.Count; i++) {
                for (int j = 0; j < duplicated.Count; j++) {
                    if (Card.ShapesOverlap(duplicated[i].gameObject, duplicated[j].gameObject) && duplicated[j].gameObject != null) {
                        duplicated[i].transform.GetChild(0).GetComponent<Card>().CollideWithCard(duplicated[j].transform.GetChild(0).GetComponent<Card>());
                    }
                }
            }
            Invoke("_checkLayers", 0.1f);
        }
    }

    /// <summary>
    /// Per-layer counts are joined with a trailing comma. For example, counts 10, 6, 2 give "Level:
    /// 3 (10,6,2,)" followed by the table's card count.
    /// </summary>
    private void _checkLayers() {
        GameObject statsGO = (_search(UICanvas.transform, "Stats")).gameObject;
        StringBuilder builder = new StringBuilder();
        int[] counts = LayoutFeatures.CountCardsOnLayers(duplicatedLevel);
        System.Array.ForEach<int>(counts, delegate (int x) {
            builder.Append(x + ",");
        });
        statsGO.GetComponent<Text>().text = "Level: " + counts.Length + " (" + builder.ToString() + ")\nCards: " + cardsOnTable.Count;
        duplicatedLevel.Clear();
    }

    private void _toggleSaveMargin() {
        Toggle showSaveMargin = (_search(UICanvas.transform, "LinesToggle")).gameObject.GetComponent<Toggle>();
        showSaveMargin.isOn = !showSaveMargin.isOn;
    }

    private void _toggleUI() {
        (_search(UICanvas.transform, "TopPanel")).gameObject.SetActive(!(_search(UICanvas.transform, "TopPanel")).gameObject.activeSelf);
        (_search(UICanvas.transform, "DownPanel")).gameObject.SetActive(!(_search(UICanvas.transform, "DownPanel")).gameObject.activeSelf);
        hud.SetActive(!hud.gameObject.activeSelf);
    }

    /// <summary>
    /// Builds a throwaway copy of the layout from a fresh deck. Each table card gets a deck card at
    /// +50 in x and y with the same z and rotation, and scales reset to 1. Copies go both into the
    /// returned list and into duplicatedLevel. Unused deck cards are destroyed as in LoadTable.
    /// </summary>
    private List<GameObject> _duplicate_level(List<GameObject> cardsOnTable) {
        List<GameObject> copiedCards = new List<GameObject>();
        Deck deck = new Deck(cardPrefab);
        while (deck.Cards.Count < cardsOnTable.Count) {
            deck.GenerateNextDeck();
        }

        int deckIndex = 0;

        foreach (GameObject go in cardsOnTable) {
            Card crd = deck.GetNextCard();

            GameObject p = crd.transform.parent.gameObject;
            p.transform.localScale = new Vector3(1, 1, 1);
            crd.gameObject.transform.localScale = new Vector3(1, 1, 1);

            p.transform.position = new Vector3(go.transform.position.x + 50, go.transform.position.y + 50, go.transform.position.z);
            p.transform.rotation = go.transform.rotation;

            copiedCards.Add(p.gameObject);
            duplicatedLevel.Add(p.gameObject);

            deckIndex++;
        }

        for (int i = deckIndex; i < deck.Cards.Count; i++) {
            Card leftCard = deck.GetNextCard();
            leftCard.PositionCard(new Vector3(100f, 100f, 0f), Quaternion.identity);
            leftCard.CardOnDeck();
            Destroy(leftCard.gameObject.transform.parent.gameObject);
        }
        return copiedCards;
    }

    //BOTTOM
    public void AddKeyLockToCard(bool isKey, string type, string kind) {
        // Applies the key or lock to every selected card, then closes the menu and clears the
        // selection.
        LayoutFeatures.AddKeyLockToCards(isKey, type, kind);
        KeyLockMenu.SetActive(false);
        LayoutFeatures.DeselectAll();
    }

    public void PlayTable() {
        // An empty table is loaded from the load field first; with no path there, nothing happens.
        // A pile still in edit mode also blocks play.
        if (cardsOnTable.Count == 0) {
            if ((_search(UICanvas.transform, "LoadInputField")).GetComponent <InputField>().text != string.Empty) {
                LoadTable(string.Empty);
            }
            else {
                return;
            }
        }

        if (cardsPileInEditMode) {
            return;
        }

        // The layout is saved as "temp", and the session flags make Start reload it and restore
        // the load path on return from the game.
        SaveTable("temp");
        SessionData.Instance.backToEditor = true;
        SessionData.Instance.tempLvlName = "temp";
        SessionData.Instance.tempLvlPathToRestore = (_search(UICanvas.transform, "LoadInputField")).GetComponent <InputField>().text;
        LayoutFeatures.ClearLists();

        // A FullDeck toggle that is on means the level does not use full decks.
        if (DeckControllerMenu.transform.FindChild("FullDeck").GetComponent<Toggle>().isOn) {
            SessionData.Instance.fullDecks = false;
        }

        SessionData.Instance.LoadScene = "Game";
    }

    public void ClearTable() {
        // Resets the editor to an empty level with no uuid, so the next save creates a new one.
        // ClearAll is called but not DestroyBackground, which LoadTable also calls.
        fixedCardsInDeck.Clear();
        _clearFixedCardsBtnList();

        loadedLevelUuid = string.Empty;

        (_search(UICanvas.transform, "SaveInputField")).GetComponent <InputField>().text = string.Empty;
        (_search(UICanvas.transform, "LoadInputField")).GetComponent <InputField>().text = string.Empty;
        (_search(UICanvas.transform, "Powerups")).GetComponent<Toggle>().isOn = true;

        editorTheme.ClearAll();

        foreach (GameObject go in cardsPileToCreate) {
            Destroy(go);
        }
        cardsPileToCreate.Clear();

        foreach (GameObject go in cardsOnTable) {
            Destroy(go);
        }
        cardsOnTable.Clear();
    }

    public void PrintLevelsStats() {
        // Writes per-level layer stats for every level under the folder named in the load field.
        StartCoroutine(_collectLevelsStats());
    }

        public void _addUuid() {
        // Loads and resaves every level under the folder. Levels with an empty uuid get a new Guid
        // on save.
        StartCoroutine(_loadAndSave());
    }

    private IEnumerator _collectLevelsStats() {

        // Paths are relative to the working directory and searched recursively for .txt files.
        // They are sorted as strings, so "10" comes before "2".
        string[] texts = Directory.GetFiles("Assets/Resources/Levels/" + (_search(UICanvas.transform, "LoadInputField")).GetComponent<InputField>().text, "*.txt", SearchOption.AllDirectories);
        System.Array.Sort(texts);
        for (int i = 0; i < texts.Length; i++) {
            // Turns a file path into a level name; for example,
            // "Assets/Resources/Levels/Set\3.txt" becomes "Set/3".
            statsGeneratorLvlPath = texts[i].Replace("Assets/Resources/Levels/", string.Empty).Replace('\\', '/').Replace(".txt", string.Empty);
            LoadTable(statsGeneratorLvlPath);

            List<GameObject> duplicated = _duplicate_level(cardsOnTable);
            for (int j = 0; j < duplicated.Count; j++) {
                for (int k = 0; k < duplicated.Count; k++) {
                    if (Card.ShapesOverlap(duplicated[j].gameObject, duplicated[k].gameObject) && duplicated[k].gameObject != null) {
                        duplicated[j].transform.GetChild(0).GetComponent<Card>().CollideWithCard(duplicated[k].transform.GetChild(0).GetComponent<Card>());
                    }
                }
            }

            // The stats are taken 0.1 s later, inside the 0.2 s wait, so the same level is still
            // loaded when _printStats reads it. The combined result is written once all levels are
            // done.
            Invoke("_printStats", 0.1f);
            yield return new WaitForSeconds(0.2f);
        }
        SaveFile.Save("C:/HWF2P/Stats/stats.txt", statsGeneratorResult.ToString());
    }

    private IEnumerator _loadAndSave() {

        string[] texts = Directory.GetFiles("Assets/Resources/Levels/" + (_search(UICanvas.transform, "LoadInputField")).GetComponent<InputField>().text, "*.txt", SearchOption.AllDirectories);
        System.Array.Sort(texts);

        for (int i = 0; i < texts.Length; i++) {
            statsGeneratorLvlPath = texts[i].Replace("Assets/Resources/Levels/", string.Empty).Replace('\\', '/').Replace(".txt", string.Empty);

            LoadTable(statsGeneratorLvlPath);
            LoadTable(statsGeneratorLvlPath);
            // LoadTable has set the save field to the level's own path, so each level is written
            // back to the platform prefix plus that path.
            SaveTable(string.Empty);

            yield return new WaitForSeconds(0.2f);
        }
    }

    private void _printStats() {
        StringBuilder builder = new StringBuilder();
        int[] counts = LayoutFeatures.CountCardsOnLayers(duplicatedLevel);
        System.Array.ForEach < int >(counts, delegate (int x) {
            builder.Append(x + ",");
        });

        // Appends one block per level in the same format as the Tab panel, headed by the level
        // path and closed by a separator line.
        statsGeneratorResult.Append("Level - " + statsGeneratorLvlPath + "\nLevel: " + counts.Length + " (" + builder.ToString() + ")\nCards: " + cardsOnTable.Count);
        statsGeneratorResult.Append("\n------------------\n");
        duplicatedLevel.Clear();
    }

    /// <summary>
    /// Non-fixed cards get a new random suit, rank and id and re-check their flip. Fixed cards keep
    /// suit and rank, get a new id, and have blue and green set to 0.3 on their sprite colour to
    /// mark them.
    /// </summary>
    private void _fixCards() {
        foreach (GameObject go in CardsOnTable) {
            Card card = go.transform.GetChild(0).GetComponent<Card>();

            if (!card.IsCardFixed) {
                card.SetCard((Card.ESuit)Random.Range(0, 4), (Card.ERank)Random.Range(1, 14), Random.Range(0, Card.MAX_ID));
                card.Powerup = card.Powerup;
                card.CheckAndFlip();
                continue;
            }

            card.SetCard(card.Suit, card.Rank, Random.Range(0, Card.MAX_ID));
            card.Powerup = card.Powerup;
            Color col = card.CardSprite.color;
            col.b = 0.3f;
            col.g = 0.3f;
            card.CardSprite.color = col;
        }
    }

    public void SetFixedCard(Card.ESuit? suit, Card.ERank? rank) {
        LayoutFeatures.SetCard(suit, rank);
        // Every call re-randomises all non-fixed cards on the table, not only the selected ones.
        _fixCards();
        LayoutFeatures.DeselectAll();
    }

    public void SetPowerup(EPowerup powerup) {
        LayoutFeatures.SetCardPowerup(powerup);
        LayoutFeatures.DeselectAll();
    }

    public void _clearFixedCardsBtnList() {
        for (int i = CardInDeckScrollRect.transform.childCount - 1; i >= 0; i--) {
            // Children are detached before Destroy because Destroy is deferred; without that,
            // childCount would still include them. Iterating backwards keeps the remaining indices
            // valid.
            Transform child = CardInDeckScrollRect.transform.GetChild(i);
            child.SetParent(null);
            Destroy(child.gameObject);
        }
    }

    public void PopulateList() {
        // Uses the session's deck size if one is set and fullDecks is off. Otherwise the count is
        // 52 minus the table size, with 52 doubled to 104 once the table holds more than 52. For
        // example, 40 cards give 12 and 60 give 44.
        int numberToCreate = 0;
        int maxNumber = 52;
        if (CardsOnTable.Count > maxNumber) {
            maxNumber *= 2;
        }
        if (SessionData.Instance.cardsInDeck != 0 && !SessionData.Instance.fullDecks) {
            numberToCreate = SessionData.Instance.cardsInDeck;
        }
        else {
            numberToCreate = maxNumber - CardsOnTable.Count;
        }    

        if (CardInDeckScrollRect.transform.childCount == 0 && fixedCardsInDeck.Count == 0) {
            //Create new list of buttons
            for (int i = 0; i < numberToCreate; i++) {
                _createFixedDeckCardButton(i);
            }
        }
        else {
            int currLen = CardInDeckScrollRect.transform.childCount;
            if (CardInDeckScrollRect.transform.childCount > numberToCreate) { //if there's more than currect buttons given deck size:
                // Removes the first currLen - numberToCreate children; for example, 15 buttons
                // needing 12 clear children 2, 1 and 0. Destroy is deferred, so they are still
                // counted by the checks below, and the reindex loop skips buttons flagged
                // ToDestroy.
                for (int i = currLen - numberToCreate - 1; i >= 0; i--) {
                    CardInDeckScrollRect.transform.GetChild(i).gameObject.GetComponent<SetCardInDeckBtn>().Clear();
                    Destroy(CardInDeckScrollRect.transform.GetChild(i).gameObject);
                }
            }
            if (CardInDeckScrollRect.transform.childCount < numberToCreate) { //if there's less than currect buttons given deck size:
                for (int i = 0, missing = numberToCreate - CardInDeckScrollRect.transform.childCount; i < missing; i++) {
                    // New buttons are inserted as first siblings. Growing the list also empties
                    // fixedCardsInDeck, because the stored indices no longer line up.
                    _createFixedDeckCardButton(CardInDeckScrollRect.transform.childCount - 1);
                }
                fixedCardsInDeck.Clear();
            }

            int tempIndex = 0;
            // Reindexes every button not flagged ToDestroy, new ones included, giving them
            // consecutive indices from 0.
            for (int i = 0; i < CardInDeckScrollRect.transform.childCount; i++) {
                SetCardInDeckBtn temp = CardInDeckScrollRect.transform.GetChild(i).gameObject.GetComponent<SetCardInDeckBtn>();
                if (!temp.ToDestroy) {
                    CardInDeckScrollRect.transform.GetChild(i).gameObject.GetComponent<SetCardInDeckBtn>().FixIndex(tempIndex);
                    tempIndex++;
                }
            }
        }

        //Calculate the size of the list
        CardInDeckScrollRect.GetComponent<RectTransform>().sizeDelta = new Vector2(270, numberToCreate * 30);
        for (int i = 0; i < CardInDeckScrollRect.transform.childCount; i++) {
            // SetParent keeps world scale, so local scale is reset to 1 under the canvas.
            CardInDeckScrollRect.transform.GetChild(i).GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }

        CardInDeckMenu.transform.FindChild("Scrollbar").gameObject.GetComponent<Scrollbar>().value = 1f;
        CardInDeckMenu.transform.FindChild("Summary").GetComponent<Text>().text = "Cards in deck: " + numberToCreate.ToString();
    }

    private SetCardInDeckBtn _createFixedDeckCardButton(int index) {
        // Loads the "EditorCardButton" prefab from Resources. Making it the first sibling places
        // it at child index 0.
        GameObject buttonObject = Instantiate(Resources.Load("EditorCardButton")) as GameObject;
        SetCardInDeckBtn setCardInDeckBtn = buttonObject.GetComponent<SetCardInDeckBtn>();
        setCardInDeckBtn.nameLabel.text = "Set Fixed Card";
        setCardInDeckBtn.SetButton(CardInDeckMenu.transform.FindChild("CardSelect").gameObject, this, index);
        buttonObject.transform.SetParent(CardInDeckScrollRect.transform);
        buttonObject.transform.SetAsFirstSibling();
        return setCardInDeckBtn;
    }

    public void AddFixedCardToDeck(string card) {
        // Only exact duplicate strings are ignored.
        if (fixedCardsInDeck.Contains(card)) {
            return;
        }
        fixedCardsInDeck.Add(card);
    }

    public void RemoveFixedCardFromDeck(string card) {
        // Matches on the third, index field only. For example, removing any "...,4" drops every
        // entry for button 4, whatever its suit and rank.
        for(int i = fixedCardsInDeck.Count - 1; i >= 0; i--) {
            string[] temp = fixedCardsInDeck[i].Split(new char[] { ',' });
            if (int.Parse(temp[2]) == int.Parse(card.Split(new char[] { ',' })[2])) {
                fixedCardsInDeck.RemoveAt(i);
            }
        }
    }

    public void ClearFixedCards() {
        LayoutFeatures.RemoveFixedCard();
        _fixCards();
        LayoutFeatures.DeselectAll();
    }

    public Card GetFixedCard() {
        return LayoutFeatures.GetFixedCard();
    }

    public void SetCardsInDeckCount() {
        // Non-numeric field text makes int.Parse throw.
        SessionData.Instance.cardsInDeck = int.Parse(DeckControllerMenu.transform.FindChild("CardsInDeck").GetComponent<InputField>().text);
    }

    public void SetFullDecks() {
        // Stores the inverse of the FullDeck toggle, matching SaveTable and PlayTable.
        SessionData.Instance.fullDecks = !DeckControllerMenu.transform.FindChild("FullDeck").GetComponent<Toggle>().isOn;
    }
}
