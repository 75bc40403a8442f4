/*
 * Displays monsters or collection entries in a scrolling NGUI grid that keeps card objects only on
 * rows near the visible window. MonsterGridView owns a list of MonsterGridViewItem cells in
 * display order. Each cell stores its own card state and data, and forwards every change to a
 * MonsterCard while one is attached. As the panel scrolls, UpdateView and Refresh mark rows
 * visible or invisible. A visible cell gets a card if it holds data, or an empty-slot sprite if
 * not, while an invisible cell keeps its visual until another cell takes it. Cells, cards and
 * slots are recycled through stacks, and SortChildren, installed as the grid's SortAction,
 * rebuilds the cell list in sorted order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenrilin.Model;

/// <summary>
/// One grid cell. It keeps its monster or collection data and a MonsterCardState even while no card
/// is attached, so a card attached later is initialized from the stored state. Press, long press
/// and click from the card are re-raised as this cell's own actions, and SelectAction fires
/// whenever the selected flag changes.
/// </summary>
public class MonsterGridViewItem : ListViewItem<MonsterGridViewItem> {
    public Action<MonsterGridViewItem, bool> SelectAction;
    public GameObject FocusBorder;
    /// <summary>
    /// Set only by MonsterGridView: true while the cell's row is in the loaded range. While it is
    /// false, the cell sits in one of the view's invisible lists.
    /// </summary>
    public bool Visible;

    private SimpleMonster simpleMonster;
    private Monster monster;
    private MonsterCollectionData monsterCollectionData;
    private Transform cachedTransform;
    private GameObject cachedGameObject;
    /// <summary>
    /// Starts as a fresh state and is replaced by a fresh one whenever the data is set to null.
    /// </summary>
    private MonsterCard.MonsterCardState state = MonsterCard.MonsterCardState.Create();
    private MonsterCard monsterCard;
    private GameObject emptySlot;
    private bool focused;
	
	public MonsterGridViewItem() {}
    public SimpleMonster SimpleMonster { get { return simpleMonster; } }
    /// <summary>
    /// With a card attached, the card receives the monster and the derived SimpleMonster is read
    /// back from it; otherwise one is built here. The view treats a null SimpleMonster as an empty
    /// cell. Setting null also resets the state and drops focus.
    /// </summary>
    public Monster Monster {
		get { return monster; }
		set {
			monster = value;
            if (monsterCard != null) {
                monsterCard.Monster = value;
                simpleMonster = monsterCard.SimpleMonster;
            } else {
                simpleMonster = value == null ? null : SimpleMonster.Create(value);
            }
			if (monster == null) {
                state = MonsterCard.MonsterCardState.Create();
                Focused = false;
            }
		}
	}
    /// <summary>
    /// Follows the same flow as Monster. A non-null entry also copies the inverse of its
    /// disableFrame flag into state.frameVisible.
    /// </summary>
    public MonsterCollectionData MonsterCollectionData {
        get { return monsterCollectionData; }
        set {
            monsterCollectionData = value;
            if (monsterCard != null) {
                monsterCard.MonsterCollectionData = value;
                simpleMonster = monsterCard.SimpleMonster;
            } else {
                simpleMonster = value == null ? null : SimpleMonster.Create(value);
            }
            if (monsterCollectionData == null) {
                state = MonsterCard.MonsterCardState.Create();
                Focused = false;
            } else {
                state.frameVisible = !monsterCollectionData.disableFrame;
            }
        }
    }
    /// <summary>
    /// Only one of the two data kinds is cleared: Monster if it is set, otherwise the collection
    /// data. Both setters reset state and focus on null.
    /// </summary>
    public void Clear() {
        if (monster != null) {
            Monster = null;
        } else {
            MonsterCollectionData = null;
        }
    }
	public MonsterCard MonsterCard { get { return monsterCard; } }
	public GameObject EmptySlot { get { return emptySlot; } }
	/// <summary>
	/// Lazily cached component lookups.
	/// </summary>
	public Transform Transform {
		get {
		    if (cachedTransform == null) {
			    cachedTransform = GameObject.transform;
		    }
		    return cachedTransform;
		}
	}
    public GameObject GameObject { 
        get {
            if (cachedGameObject == null) {
                cachedGameObject = this.gameObject;
            }
            return cachedGameObject;
        }
    }
    /// <summary>
    /// Replacing the whole state still raises SelectAction when the selected flag differs from the
    /// old state's, but without the selectable check that Selected applies.
    /// </summary>
    public MonsterCard.MonsterCardState State {
        get { return state; }
		set {
            bool selected = state.selected;
            state = value;
            if (monsterCard != null) {
                monsterCard.State = value;
            }
            if (state.selected != selected && SelectAction != null) {
                SelectAction(this, state.selected);
            }
		}
	}
    /// <summary>
    /// Turning selectability off also clears the selection through Selected, which raises
    /// SelectAction if the cell was selected.
    /// </summary>
    public bool Selectable {
        get { return state.selectable; }
        set {
            state.selectable = value;
            if (monsterCard != null) {
                monsterCard.Selectable = value;
            }
            if (!state.selectable) {
                Selected = false;
            }
        }
    }
    /// <summary>
    /// A request to select a non-selectable cell is stored as false. SelectAction fires only on an
    /// actual change, so setting true twice raises it once.
    /// </summary>
    public bool Selected {
        get { return state.selected; }
        set {
            bool newSelected = state.selectable ? value : false;
            if (state.selected != newSelected) {
                state.selected = newSelected;
                if (monsterCard != null) {
                    monsterCard.Selected = newSelected;
                }
                if (SelectAction != null) {
                    SelectAction(this, state.selected);
                }
            }
        }
    }
    /// <summary>
    /// MonsterGridView hands one FocusBorder object to every cell it creates. Focusing reparents
    /// that border under this cell at its origin, and unfocusing any cell deactivates it wherever
    /// it is.
    /// </summary>
    public bool Focused {
        get { return focused; }
        set {
            if (focused != value) {
                focused = value;
                if (FocusBorder != null) {
                    if (value) {
                        FocusBorder.transform.parent = Transform;
                        FocusBorder.transform.localPosition = Vector3.zero;
                    }
                    FocusBorder.SetActive(value);
                }
            }
        }
    }
    /// <summary>
    /// The text, band, frame, dim and stat setters all follow one pattern: store the value in state
    /// so it survives card changes, and push it to the card when one is attached.
    /// </summary>
    public string BandText {
        get { return state.bandText; }
        set {
            state.bandText = value;
            if (monsterCard != null) {
                monsterCard.BandText = value;
            }
        }
    }
    public string CenterText {
        get { return state.centerText; }
        set {
            state.centerText = value;
            if (monsterCard != null) {
                monsterCard.CenterText = value;
            }
        }
    }
    public bool DeckBand {
        get { return state.deckBand; }
        set {
            state.deckBand = value;
            if (monsterCard != null) {
                monsterCard.DeckBand = value;
            }
        }
    }
    public bool FrameVisible {
        get { return state.frameVisible; }
        set {
            state.frameVisible = value;
            if (monsterCard != null) {
                monsterCard.FrameVisible = value;
            }
        }
    }
    public bool Dimmed {
        get { return state.dimmed; }
        set {
            state.dimmed = value;
            if (monsterCard != null) {
                monsterCard.Dimmed = value;
            }
        }
    }
    public MonsterField? StatField {
        get { return state.statField; }
        set {
            state.statField = value;
            if (monsterCard != null) {
                monsterCard.StatField = value;
            }
        }
    }

	/// <summary>
	/// Routes the card's input callbacks to this cell, initializes the card from collection data
	/// when set and from the monster otherwise, and shows it. The previously attached card is
	/// returned for the caller to handle; the view only attaches when the cell holds no card.
	/// </summary>
	public MonsterCard AttachMonsterCard(MonsterCard card) {
		MonsterCard prevCard = monsterCard;
		monsterCard = card;
		card.ClickAction = OnClickCard;
        card.PressAction = OnPressCard;
        card.LongPressAction = OnLongPressCard;
        if (monsterCollectionData == null) {
            card.Init(monster, state);
        } else {
            card.Init(monsterCollectionData, state);
        }
        card.GameObject.SetActive(true);
        return prevCard;
    }
    /// <summary>
    /// Only forgets the card; callbacks, parent and active state are left for the caller to manage.
    /// </summary>
    public MonsterCard DetachMonsterCard() {
        MonsterCard prevCard = monsterCard;
        monsterCard = null;
        return prevCard;
    }
    /// <summary>
    /// Activates the slot and returns the previous one, as AttachMonsterCard does for cards.
    /// </summary>
    public GameObject AttachEmptySlot(GameObject slot) {
        GameObject prevEmptySlot = emptySlot;
        emptySlot = slot;
        slot.SetActive(true);
        return prevEmptySlot;
    }
    public GameObject DetachEmptySlot() {
        GameObject prevEmptySlot = emptySlot;
        emptySlot = null;
        return prevEmptySlot;
    }
    /// <summary>
    /// Card callbacks pass the card, and these re-raise them with the cell, so listeners get the
    /// cell rather than a card that moves between cells.
    /// </summary>
    private void OnPressCard(MonsterCard card) {
        if (PressAction != null) {
            PressAction(this);
        }
    }
    private void OnLongPressCard(MonsterCard card) {
        if (LongPressAction != null) {
            LongPressAction(this);
        }
    }
    private void OnClickCard(MonsterCard card) {
        if (ClickAction != null) {
            ClickAction(this);
        }
    }
}

/// <summary>
/// Virtualized grid. Row r covers items indexes r*maxPerLine up to r*maxPerLine+maxPerLine-1, and
/// only rows between topVisibleRow and bottomVisibleRow are marked visible.
/// </summary>
[AddComponentMenu("Zenrilin/Common/MonsterGridView")]
public class MonsterGridView : MonoBehaviour {
    public GameObject MonsterCardPrefab;
    public UIDraggablePanel DraggablePanel;
    public SortedGrid Grid;
    public GameObject FocusBorder;
    public UIAtlas EmptySlotAtlas;
    public string EmptySlotSpriteName;
    public MonsterCardAtlas MonsterCardAtlas;
    public ItemDelegate OnPressItem;
    public ItemDelegate OnLongPressItem;
    public ItemDelegate OnClickItem;
    public ItemSelectDelegate OnSelectItem;
    /// <summary>
    /// Rows loaded beyond the visible height plus one; it is part of the availableRow formula.
    /// </summary>
    public int ExtraRow = 1;

    private MonsterField? sortBy;
    /// <summary>
    /// Bounds of the loaded row range. The sentinels int.MaxValue and int.MinValue make the next
    /// UpdateView treat every row as newly visible.
    /// </summary>
    private int topVisibleRow = int.MaxValue;
    private int bottomVisibleRow = int.MinValue;
    /// <summary>
    /// Rows that may be loaded at once, set in Awake or InitList as ceil(height / cellHeight) + 1 +
    /// ExtraRow. For example, height 600, cellHeight 150 and ExtraRow 1 give 4 + 1 + 1 = 6.
    /// </summary>
    private int availableRow = -1;
    private float height = -1f;
    private int slotCount;
    private List<MonsterGridViewItem> items = new List<MonsterGridViewItem>();
    /// <summary>
    /// Released cells. A pooled cell may still hold a card or slot, listed in the invisible lists
    /// below.
    /// </summary>
    private Stack<MonsterGridViewItem> itemPool = new Stack<MonsterGridViewItem>();
    /// <summary>
    /// Cells that left the loaded range but still hold their card or slot. AcquireMonsterCard and
    /// AcquireEmptySlot take from the most recently added entry before using the pools.
    /// </summary>
    private List<MonsterGridViewItem> invisibleMonsterCardItems = new List<MonsterGridViewItem>();
    private List<MonsterGridViewItem> invisibleEmptySlotItems = new List<MonsterGridViewItem>();
    /// <summary>
    /// Cards and slots not attached to any cell, kept inactive.
    /// </summary>
    private Stack<MonsterCard> cardPool = new Stack<MonsterCard>();
    private Stack<GameObject> slotPool = new Stack<GameObject>();

    private Transform cachedTransform;
    /// <summary>
    /// Grid positions for the unfolded and folded layouts used by Fold.
    /// </summary>
    private Vector3 originalPosition = new Vector3(-405f, 195f, 0f);
    private Vector3 foldingPosition = new Vector3(-65f, 195f, 0f);
    private bool isFolding;

    /// <summary>
    /// Switches between an 8-column and a 5-column layout at different positions. Resetting
    /// topVisibleRow to int.MaxValue makes the following UpdateView treat the window as newly
    /// scrolled, so rows are loaded again for the new column count.
    /// </summary>
    public bool Fold(bool folding)
    {
        isFolding = folding;
        Debug.Log("Grid:" + isFolding);

        if(isFolding)
        {
            Grid.transform.localPosition = foldingPosition;
            Grid.maxPerLine = 5;
        }
        else
        {
            Grid.transform.localPosition = originalPosition;
            Grid.maxPerLine = 8;
        }

        topVisibleRow = int.MaxValue;
        Grid.Reposition();
        UpdateView(null);

        return isFolding;
    }

    public Transform Transform {
        get {
            if (cachedTransform == null) {
                cachedTransform = transform;
            }
            return cachedTransform;
        }
    }
    /// <summary>
    /// Setting a field resorts through Reposition. Setting null only stores the value, and
    /// CompareTransform then treats all cells as equal.
    /// </summary>
    public MonsterField? SortBy { 
        get { return sortBy; } 
        set { 
            sortBy = value; 
            if (value != null) {
                Reposition();
            }
        }
    }
    /// <summary>
    /// Grows the grid to at least this many cells, each new one shown as an empty slot, then
    /// refreshes. Lowering the value removes no cells.
    /// </summary>
    public int SlotCount { 
        get { return slotCount; } 
        set { 
            slotCount = value;
            CreateEmptySlots(true);
            Refresh();
        }
    }
    
    /// <summary>
    /// Returns a new list holding only the cells with data, in display order; empty slots are left
    /// out.
    /// </summary>
    public List<MonsterGridViewItem> Items {
        get { 
            List<MonsterGridViewItem> items2 = new List<MonsterGridViewItem>();
            foreach (var item in items) {
                if (item.SimpleMonster != null) {
                    items2.Add(item);
                }
            }
            return items2;
        }
    }
    
    /// <summary>
    /// Counts a partial row as whole: 17 cells with 8 per line give ceil(2.125) = 3. A maxPerLine
    /// of 0 is treated as 1.
    /// </summary>
    public int RowCount {
        get {
            return Mathf.CeilToInt((float)items.Count / (Grid.maxPerLine == 0 ? 1 : Grid.maxPerLine));
        }
    }
    
    /// <summary>
    /// Takes the clip height of the panel on this object as the visible height.
    /// </summary>
    private void Awake() {
        UIPanel panel = GetComponent<UIPanel>();
        height = panel.clipRange.w;
        availableRow = Mathf.CeilToInt(height / Grid.cellHeight) + 1 + ExtraRow;
    }

    /// <summary>
    /// Skipped while the grid has a reposition pending, so rows are not computed against cells that
    /// have yet to be moved.
    /// </summary>
    private void LateUpdate() {
        if (!Grid.repositionNow) {
            UpdateView(null);
        }
    }
    
    /// <summary>
    /// Forwarders from cells to the public delegates, which may be null.
    /// </summary>
    private void onPressItem(MonsterGridViewItem item) {
        if (OnPressItem != null) {
            OnPressItem(item);
        }
    }
    private void onLongPressItem(MonsterGridViewItem item) {
        if (OnLongPressItem != null) {
            OnLongPressItem(item);
        }
    }
    private void onClickItem(MonsterGridViewItem item) {
        if (OnClickItem != null) {
            OnClickItem(item);
        }
    }
    private void onSelectItem(MonsterGridViewItem item, bool selected) {
        if (OnSelectItem != null) {
            OnSelectItem(item, selected);
        }
    }
    
    /// <summary>
    /// New cells are children of the grid. Every cell shares the view's FocusBorder and routes its
    /// events to the forwarders above.
    /// </summary>
    private MonsterGridViewItem CreateItem() {
        MonsterGridViewItem item = NGUITools.AddChild(Grid.gameObject).AddComponent<MonsterGridViewItem>();
        item.FocusBorder = FocusBorder;
        item.SetDraggablePanel(DraggablePanel, false);
        item.PressAction = onPressItem;
        item.LongPressAction = onLongPressItem;
        item.ClickAction = onClickItem;
        item.SelectAction = onSelectItem;
        return item;
    }

    /// <summary>
    /// A pooled cell is reactivated; it may still carry the card or slot it had when released.
    /// </summary>
    private MonsterGridViewItem AcquireItem() {
        MonsterGridViewItem item;
        if (itemPool.Count > 0) {
            item = itemPool.Pop();
			item.gameObject.SetActive(true);
        } else {
            item = CreateItem();
        }
        return item;
    }
    
    /// <summary>
    /// Marks the cell invisible before clearing it. A card it still holds is then queued in
    /// invisibleMonsterCardItems and can be taken by another cell, while the cell itself goes back
    /// to itemPool.
    /// </summary>
    private void ReleaseItem(MonsterGridViewItem item) {
		item.GameObject.SetActive(false);
		OnItemInvisible(item);
        item.Clear();
        itemPool.Push(item);
	}
		
    /// <summary>
    /// Instantiates the prefab directly under the cell, which is why AcquireMonsterCard returns a
    /// new card without reparenting it.
    /// </summary>
    private MonsterCard CreateMonsterCard(GameObject item) {
        MonsterCard card = NGUITools.AddChild(item, MonsterCardPrefab).GetComponent<MonsterCard>();
        card.SetDraggablePanel(DraggablePanel, false);
		return card;
	}
	
	/// <summary>
	/// Takes a card in this order: from the cell most recently hidden, then from cardPool, then as
	/// a new instance. A taken or pooled card is moved under the requesting cell at its origin.
	/// </summary>
	private MonsterCard AcquireMonsterCard(MonsterGridViewItem item) {
		MonsterCard card;
		if (invisibleMonsterCardItems.Count > 0) {
			int index = invisibleMonsterCardItems.Count - 1;
			MonsterGridViewItem item2 = invisibleMonsterCardItems[index];
			invisibleMonsterCardItems.RemoveAt(index);
			card = item2.DetachMonsterCard();
		} else {
			if (cardPool.Count > 0) {
				card = cardPool.Pop();
			} else {
				return CreateMonsterCard(item.GameObject);
			}
		}
		card.Transform.parent = item.Transform;
		card.Transform.localPosition = Vector3.zero;
        return card;
	}

    /// <summary>
    /// Builds a sprite from EmptySlotAtlas and EmptySlotSpriteName at its native pixel size.
    /// </summary>
    private GameObject CreateEmptySlot(GameObject item) {
        GameObject emptySlotObj = NGUITools.AddChild(item);
        UISprite sprite = emptySlotObj.AddComponent<UISprite>();
        sprite.atlas = EmptySlotAtlas;
        sprite.spriteName = EmptySlotSpriteName;
        sprite.MakePixelPerfect();
        return emptySlotObj;
    }

    /// <summary>
    /// Uses the same order as AcquireMonsterCard, for empty-slot sprites.
    /// </summary>
    private GameObject AcquireEmptySlot(MonsterGridViewItem item) {
        GameObject emptySlotObj;
        if (invisibleEmptySlotItems.Count > 0) {
            int index = invisibleEmptySlotItems.Count - 1;
            MonsterGridViewItem item2 = invisibleEmptySlotItems[index];
            invisibleEmptySlotItems.RemoveAt(index);
            emptySlotObj = item2.DetachEmptySlot();
        } else {
            if (slotPool.Count > 0) {
                emptySlotObj = slotPool.Pop();
            } else {
                return CreateEmptySlot(item.GameObject);
            }
        }
        emptySlotObj.transform.parent = item.Transform;
        emptySlotObj.transform.localPosition = Vector3.zero;
        return emptySlotObj;
    }

    /// <summary>
    /// A cell coming back into view is first taken off the invisible lists, so its card or slot can
    /// no longer be taken from it. Its visual is then matched to its data: a cell with no
    /// SimpleMonster returns its card to cardPool and shows a slot, and a filled cell returns its
    /// slot to slotPool and shows a card. The matching also runs for a cell that is already
    /// visible, which RemoveItems relies on after clearing a cell.
    /// </summary>
    private void OnItemVisible(MonsterGridViewItem item) {
        if (!item.Visible) {
            if (item.MonsterCard != null) {
                invisibleMonsterCardItems.Remove(item);
            }
            if (item.EmptySlot != null) {
                invisibleEmptySlotItems.Remove(item);
            }
            item.Visible = true;
        }
        if (item.SimpleMonster == null) {
            if (item.MonsterCard != null) {
                MonsterCard card = item.DetachMonsterCard();
                card.GameObject.SetActive(false);
                cardPool.Push(card);
            }
            if (item.EmptySlot == null) {
                item.AttachEmptySlot(AcquireEmptySlot(item));
            }
        } else {
            if (item.EmptySlot != null) {
                GameObject emptySlotObj = item.DetachEmptySlot();
                emptySlotObj.SetActive(false);
                slotPool.Push(emptySlotObj);
            }
            if (item.MonsterCard == null) {
                item.AttachMonsterCard(AcquireMonsterCard(item));
            }
        }
    }
    
    /// <summary>
    /// Only changes lists; the card or slot stays attached and active until another cell takes it.
    /// A cell holding both is listed only under cards.
    /// </summary>
    private void OnItemInvisible(MonsterGridViewItem item) {
        if (item.Visible) {
            item.Visible = false;
            if (item.MonsterCard != null) {
                invisibleMonsterCardItems.Add(item);
            } else if (item.EmptySlot != null) {
                invisibleEmptySlotItems.Add(item);
            }
        }
    }

    public delegate void ItemDelegate(MonsterGridViewItem item);
    public delegate void ItemSelectDelegate(MonsterGridViewItem item, bool selected);

    /// <summary>
    /// Calls fn on each cell of a row. Rows outside 0..RowCount-1 are ignored, and the last row may
    /// be short. With excludeFirstAndLast, the first and last cells of items are skipped, because
    /// UpdateView and Refresh force those two visible separately.
    /// </summary>
    private void ForEachRowItem(int row, ItemDelegate fn, bool excludeFirstAndLast) {
        int numRows = RowCount;
        if (row >= 0 && row < numRows) {
            int perLine = Grid.maxPerLine;
            for (int j = 0; j < perLine; ++j) {
                int i = row * perLine + j;
                if (i < items.Count) {
                    if (!excludeFirstAndLast || (i != 0 && i != items.Count - 1)) {
                        fn(items[i]);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Appends cells until items.Count reaches slotCount, each parked at y 2000 until the grid
    /// repositions it. With attachEmptySlot false, no visual is attached yet, and a later
    /// visibility pass does it.
    /// </summary>
    private void CreateEmptySlots(bool attachEmptySlot) {
        for (int i = items.Count; i < slotCount; i++) {
            MonsterGridViewItem item = AcquireItem();
            items.Add(item);
            item.StatField = sortBy;
            item.Transform.localPosition = new Vector3(0, 2000, 0);
            if (attachEmptySlot) {
                OnItemVisible(item);
            }
        }
    }

    /// <summary>
    /// Rows come from the panel's vertical offset. With y 330, height 600 and cellHeight 150,
    /// topRow is floor(2.2) = 2 and bottomRow is floor(6.2) = 6, clamped to the last row. Work is
    /// done only when that window reaches outside the loaded range.
    /// </summary>
    public void UpdateView(UIScrollBar sb = null) {
        Vector3 panelPos = Transform.localPosition;
        int topRow = Mathf.FloorToInt(Mathf.Max((panelPos.y) / Grid.cellHeight, 0));
        int numRows = RowCount;
        int bottomRow = Mathf.FloorToInt(Mathf.Max((panelPos.y + height) / Grid.cellHeight, 0));
        if (bottomRow >= numRows) {
            bottomRow = numRows - 1;
        }
        if (topRow < topVisibleRow || bottomRow > bottomVisibleRow) {
            if (items.Count > 0) {
                OnItemVisible(items[0]);
                OnItemVisible(items[items.Count - 1]);
            }
            // Spare rows beyond the window go toward the scroll direction. Scrolling up loads them
            // above, limited by topRow, with the rest below; otherwise they go below, limited by
            // the rows left, with the rest above. For example, availableRow 6 and rows 2..6 leave
            // 1 spare, giving rows 1..6 when scrolling up.
            int avail = availableRow - (bottomRow - topRow + 1);
            if (avail > 0) {
                int above = 0;
                int below = 0;
                if (topRow < topVisibleRow) {
                    above = (topRow > avail ? avail : topRow);
                    below = avail - above;
                } else {
                    below = numRows - bottomRow - 1;
                    if (below > avail) {
                        below = avail;
                    }
                    above = avail - below;
                }
                topRow -= above;
                if (topRow < 0) {
                    topRow = 0;
                }
                bottomRow += below;
                if (bottomRow >= numRows) {
                    bottomRow = numRows - 1;
                }
            }

            // Rows leaving the range are marked invisible before new rows are shown, so new rows
            // can take the cards just freed.
            for (int row = topVisibleRow; row <= bottomVisibleRow; row++) {
                if (row < topRow || row > bottomRow) {
                    ForEachRowItem(row, OnItemInvisible, true);
                }
            }
            for (int row = topRow; row <= bottomRow; row++) {
                if (row < topVisibleRow || row > bottomVisibleRow) {
                    ForEachRowItem(row, OnItemVisible, true);
                }
            }

            // Recorded so the next call compares against this range.
            topVisibleRow = topRow;
            bottomVisibleRow = bottomRow;
        }
    }

    /// <summary>
    /// Called only when sortBy has a value; the field selects the order from
    /// SimpleMonster.SortOrder.
    /// </summary>
    private int CompareItem(MonsterGridViewItem item1, MonsterGridViewItem item2) {
        SimpleMonster m1 = item1.SimpleMonster;
        SimpleMonster m2 = item2.SimpleMonster;
        return SimpleMonster.Compare(m1, m2, SimpleMonster.SortOrder[sortBy.Value]);
    }
    
    /// <summary>
    /// Grid children without a cell component sort after all cells, ordered by name among
    /// themselves. Cells compare by sortBy, or as equal when it is null.
    /// </summary>
    private int CompareTransform(Transform x, Transform y) {
        MonsterGridViewItem item1 = x.GetComponent<MonsterGridViewItem>();
        MonsterGridViewItem item2 = y.GetComponent<MonsterGridViewItem>();
        if (item1 == null) {
            if (item2 != null) {
                return 1;
            } else {
                return string.Compare(x.name, y.name);
            }
        } else if (item2 == null) {
            return -1;
        } else {
            if (sortBy != null) {
                int result = CompareItem(item1, item2);
                return result;
            } else {
                return 0;
            }
        }
    }
    
    /// <summary>
    /// Installed as Grid.SortAction by InitList. It sorts the children and rebuilds items in that
    /// order, so the row math in ForEachRowItem follows the sorted layout.
    /// </summary>
    private void SortChildren(List<Transform> children) {
        children.Sort(CompareTransform);
        items.Clear();
        foreach (Transform tr in children) {
            MonsterGridViewItem item = tr.GetComponent<MonsterGridViewItem>();
            if (item != null) {
                items.Add(item);
            }
        }
    }
    
    /// <summary>
    /// Replaces the contents with one cell per monster, followed by empty cells up to numSlot. When
    /// height is given, the clip area takes that height and availableRow is recomputed. The grid
    /// moves by half the height change because the clip range keeps its center, which keeps the
    /// grid at the top edge.
    /// </summary>
    public void InitList(List<Monster> monsters, MonsterField? sortBy, int numSlot, float? height = null) {
        if (height != null) {
        	UIPanel panel = GetComponent<UIPanel>();
            this.height = height.Value;
	        float deltaHeight = this.height - panel.clipRange.w;
	        Vector3 clipRange = panel.clipRange;
	        panel.clipRange = new Vector4(clipRange.x, clipRange.y, clipRange.z, this.height);
            availableRow = Mathf.CeilToInt(this.height / Grid.cellHeight) + 1 + ExtraRow;
            Vector3 gridPos = Grid.transform.localPosition;
            Grid.transform.localPosition = new Vector3(gridPos.x, gridPos.y + deltaHeight / 2, gridPos.z);
        }
        this.slotCount = numSlot;
        this.sortBy = sortBy;
        Grid.SortAction = SortChildren;
		Clear();
		float cellWidth = Grid.cellWidth;
		float cellHeight = Grid.cellHeight;
		int perLine = Grid.maxPerLine;
		int curLine = 0;
		int row = 0;
		
		if (monsters != null) {
			if (MonsterCardAtlas != null) {
                MonsterCardAtlas.CreateMonsterAtlas(monsters);
			}
			foreach (Monster monster in monsters) {
				MonsterGridViewItem item = AcquireItem();
				items.Add(item);
				// Each cell gets a provisional position by index: with 8 per line, the ninth
				// monster goes to column 0 of row 1. A maxPerLine of 0 leaves every cell in row 0,
				// and Reposition then has the grid lay the cells out.
				item.Transform.localPosition = new Vector3(cellWidth * curLine, -cellHeight * row);
				if (++curLine >= perLine && perLine > 0) {
					curLine = 0;
					row++;
				}
				// Cards are attached later, when the cell's row becomes visible.
				item.Monster = monster;
			}
		}
        // Empty cells get no slot here; the first visibility pass attaches it.
        CreateEmptySlots(false);
        Reposition();
    }

    /// <summary>
    /// Runs the same flow for collection entries, with no height change and no added empty cells.
    /// Each entry's disableFrame is overwritten with the given flag before its cell reads it into
    /// frameVisible, which changes the caller's objects.
    /// </summary>
    public void InitList (List<MonsterCollectionData> monsters, MonsterField? sortBy, bool disableFrame = false)
    {
        this.sortBy = sortBy;
        Grid.SortAction = SortChildren;
        Clear();
        float cellWidth = Grid.cellWidth;
        float cellHeight = Grid.cellHeight;
        int perLine = Grid.maxPerLine;
        int curLine = 0;
        int row = 0;
		
        if (monsters != null) {
            if (MonsterCardAtlas != null) {
                MonsterCardAtlas.CreateMonsterAtlas(monsters);
            }
            foreach (MonsterCollectionData monster in monsters) {
                monster.disableFrame = disableFrame;
                MonsterGridViewItem item = AcquireItem();
                items.Add(item);
                item.Transform.localPosition = new Vector3(cellWidth * curLine, -cellHeight * row);
                if (++curLine >= perLine && perLine > 0) {
                    curLine = 0;
                    row++;
                }
                item.MonsterCollectionData = monster;
            }
        }

        Reposition();
    }

    /// <summary>
    /// Returns every cell to the pool; their cards stay attached and listed as invisible until
    /// reused.
    /// </summary>
    public void Clear() {
        foreach (MonsterGridViewItem item in items) {
			ReleaseItem(item);
        }
        items.Clear();
    }

    /// <summary>
    /// Marks every cell invisible and updates its stat field. It then resets the loaded range so
    /// the next UpdateView loads rows from scratch, asks the grid to reposition, and scrolls back
    /// to the top.
    /// </summary>
    public void Reposition() {
        foreach (MonsterGridViewItem item in items) { 
            OnItemInvisible(item);
            item.StatField = sortBy;
        }
        topVisibleRow = int.MaxValue;
        bottomVisibleRow = int.MinValue;
        Grid.repositionNow = true;
        ResetScrollPosition();
    }
    
    /// <summary>
    /// Stops any spring motion and sets the clip center and the draggable panel's position back to
    /// zero, keeping the clip size.
    /// </summary>
    public void ResetScrollPosition() {
        UIPanel panel = GetComponent<UIPanel>();
        DraggablePanel.DisableSpring();
        Vector4 clipRange = panel.clipRange;
        panel.clipRange = new Vector4(0f, 0f, clipRange.z, clipRange.w);
        DraggablePanel.transform.localPosition = new Vector3(0f, 0f, 0f);
    }
    
    /// <summary>
    /// Each number affects at most the first cell whose monster has it, and unknown numbers are
    /// ignored. While slotCount covers every cell, the cell stays in place as an empty slot: it is
    /// hidden, cleared, then shown again so its card is swapped for a slot. Otherwise the cell is
    /// released to the pool.
    /// </summary>
    public void RemoveItems(List<Int64> playerMonsterNums) {
        int prevNumRows = RowCount;
        foreach (Int64 playerMonsterNum in playerMonsterNums) {
            Int64 playerMonsterNum2 = playerMonsterNum;    // for closure capture
            int index = items.FindIndex(i => i.Monster != null && i.Monster.playerMonsterNum == playerMonsterNum2);
            if (index >= 0) {
                MonsterGridViewItem item = items[index];
                if (slotCount >= items.Count) {
                    OnItemInvisible(item);
                    item.Clear();
                    OnItemVisible(item);
                } else {
                    ReleaseItem(item);
                }
            }
        }
        Refresh();
        int numRows = RowCount;
        // If the grid lost rows and the loaded range now runs past the end, the panel scrolls back
        // by the overhang, capped at topVisibleRow. For example, rows 4..9 loaded with 8 rows left
        // gives 9 - 8 + 1 = 2 rows, moved by -2 * cellHeight.
        if (numRows < prevNumRows && topVisibleRow != 0 && bottomVisibleRow >= numRows) {
            int rowsToMove = bottomVisibleRow - numRows + 1;
            if (rowsToMove > topVisibleRow) {
                rowsToMove = topVisibleRow;
            }
            if (rowsToMove > 0) {
                DraggablePanel.MoveRelative(new Vector3(0, -rowsToMove * Grid.cellHeight, 0));
            }
        }
    }
    
    /// <summary>
    /// Repositions the grid and keeps the first and last cells visible. It then hides every row
    /// outside the loaded range and reruns the visibility check on every row inside it, so cells
    /// whose data changed get the matching card or slot.
    /// </summary>
    public void Refresh () {
        int numRows = RowCount;
        Grid.Reposition();
        if (items.Count > 0) {
            OnItemVisible(items[0]);
            OnItemVisible(items[items.Count - 1]);
        }
        for (int row = 0; row < topVisibleRow && row < numRows; row++) {
            ForEachRowItem(row, OnItemInvisible, true);
        }
        for (int row = Mathf.Max(bottomVisibleRow + 1, 0); row < numRows; row++) {
            ForEachRowItem(row, OnItemInvisible, true);
        }
        for (int row = topVisibleRow; row <= bottomVisibleRow; row++) {
            ForEachRowItem(row, OnItemVisible, true);
        }
    }
}
