/*
 * Builds scrollable NGUI grid lists. ListViewBase spawns one item per data value under the grid,
 * either directly or inside a container, and wires each item's press, long-press and click
 * delegates to list-level handlers. It then repositions the grid and toggles the empty-state
 * panel. ListViewItem turns NGUI press, drag, hover and click messages into those callbacks,
 * timing presses in Update to detect a long press. ListView and SortedListView supply the grid
 * object, cell size, items per line and reposition call, the sorted one ordering children through
 * CompareItem. InitList fills the list, SetFilter and ApplyFilter hide items, and RemoveItem and
 * ClearItems drop them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// Callback이 가능한 TouchEnabled 옵션이 추가된 UI클래스
/// </summary>
public abstract class ListViewItem<T> : MonoBehaviour
	where T : ListViewItem<T>
{
	public delegate void TouchDelegate(T item);

	public TouchDelegate PressAction;
	public TouchDelegate ClickAction;
	public TouchDelegate LongPressAction;

	#region LongPress
	/// <summary>
	/// Seconds a press must last before the long-press callback fires.
	/// </summary>
	private const float LONG_PRESS_TIME = .7f;
	private bool pressed;
	private bool longPress;
	private bool dragStarted;
	private float pressTime;

	/// <summary>
	/// includeChildren also rewires every child UIDragPanelContents, inactive ones included; a null
	/// panel disables them, so the item no longer drags a panel.
	/// </summary>
	public virtual void SetDraggablePanel(UIDraggablePanel panel, bool includeChildren = false)
	{
		UIDragPanelContents contents = GetComponent<UIDragPanelContents>();
		if (contents != null)
		{
			contents.draggablePanel = panel;
			contents.enabled = (panel != null);
		}

		if (includeChildren)
		{
			foreach (UIDragPanelContents c in GetComponentsInChildren<UIDragPanelContents>(true))
			{
				c.draggablePanel = panel;
				c.enabled = (panel != null);
			}
		}
	}

	public virtual void SetDraggableCamera(UIDraggableCamera camera, bool includeChildren = false)
	{
		UIDragCamera drag = GetComponent<UIDragCamera>();
		if (drag != null)
		{
			drag.draggableCamera = camera;
			drag.enabled = (camera != null);
		}
		
		if(includeChildren)
		{
			foreach (UIDragCamera d in GetComponentsInChildren<UIDragCamera>(true))
			{
				d.draggableCamera = camera;
				d.enabled = (camera != null);
			}
		}
	}

	public bool TouchEnabled
	{
		// Touch state lives in the collider; without a collider the getter reports false and the
		// setter does nothing.
		get { return (transform.collider != null && transform.collider.enabled); }
		set
		{
			if (transform.collider != null)
				transform.collider.enabled = value;
		}
	}

	protected void Update()
	{
		if (pressed)
		{
			// At 60 fps a held press passes 0.7 s after about 42 frames. longPress is set once, so
			// the callback fires at most once per press, and it is skipped if a drag has begun.
			pressTime += Time.deltaTime;
			if (longPress == false &&  pressTime >= LONG_PRESS_TIME)
			{
				longPress = true;
				if (LongPressAction != null && dragStarted == false)
					LongPressAction((T)this);
			}
		}
	}

	private void OnClick()
	{
		// A click arriving after the 0.7 s mark is ignored, even when the long-press callback was
		// skipped because of a drag.
		if (longPress == false && ClickAction != null)
			ClickAction((T)this);
	}

	private void OnPressTouch()
	{
		// Resets all timing state, so each new press is measured from zero.
		pressed = true;
		longPress = false;
		dragStarted = false;
		pressTime = 0;
		if (PressAction != null)
			PressAction((T)this);
	}

	private void OnReleaseTouch()
	{
		pressed = false;
	}

	private void OnHover(bool isOver)
	{
		// Leaving the item counts as a release, which stops the timer so a finger sliding off
		// cannot trigger a long press.
		if (!isOver)
			OnReleaseTouch();
	}

	private void OnPress(bool isPressed)
	{
		if (isPressed)
			OnPressTouch();
		else
			OnReleaseTouch();
	}

	private void OnDrag()
	{
		dragStarted = true;
	}
	#endregion
}

/// <summary>
/// List View Base class
/// UIGrid에 추가된 객체들을 Instance로 관리
/// 추가는 InitList, 삭제는 ClearItems
/// UIGrid의 Pivot과 각 Child들의 pivot은 Top Left (0, 0)을 사용하도록 변경해야함
/// </summary>
/// <typeparam name="TItem">MonoBehavior를 상속하는 리스트 아이템 클래스</typeparam>
/// <typeparam name="TValue">원하는 데이타 타입</typeparam>
public abstract class ListViewBase<TItem, TValue> where TItem : ListViewItem<TItem>
{
	public delegate void TouchDelegate(TItem item);

	public delegate void AddItemDelegate(TItem item, TValue value);
	public delegate bool FilterDelegate(TItem item);

	public UIDraggablePanel DraggablePanel;
	public GameObject ItemPrefab;
	public GameObject NoItemPanel;
	public GameObject ItemContainerPrefab;

	public AddItemDelegate OnAddItem;
	public TouchDelegate OnPressItem;
	public TouchDelegate OnLongPressItem;
	public TouchDelegate OnClickItem;

	private FilterDelegate filter = null;

	/// <summary>
	/// Set on the first InitList and kept afterwards: true when the prefab has any
	/// UIDragPanelContents in its children, so every later item wires those children to the panel
	/// too.
	/// </summary>
	private bool? setDraggablePanelIncludeChildren = null;

	public abstract GameObject GridGameObject { get; }
	public abstract void RepositionGrid();
	public abstract Vector2 GridCellSize { get; }
	public abstract int MaxPerLine { get; }

	private void onPressItem(TItem item)
	{
		if (OnPressItem != null)
			OnPressItem(item);
	}
	
	private void onLongPressItem(TItem item)
	{
		if (OnLongPressItem != null)
			OnLongPressItem(item);
	}
	
	private void onClickItem(TItem item)
	{
		if (OnClickItem != null)
		{
			OnClickItem(item);
		}
	}
	
	/// <summary>
	/// 리스트를 만든다.
	/// ClearItems를 먼저 호출하여 초기화한 후에 InitList 호출 권장.
	/// </summary>
	public virtual void InitList(List<TValue> items)
	{
		int count = 0;
		ClearItems();
		// A prefab with no parent is a template to clone; one already in the scene is reused as
		// the first item, and the rest are cloned from it.
		bool instantiate = ItemPrefab.transform.parent == null;
		if (setDraggablePanelIncludeChildren.HasValue == false)
		{
			setDraggablePanelIncludeChildren = (ItemPrefab.GetComponentsInChildren<UIDragPanelContents>(true).Length > 0);
		}

		if (items != null)
		{
			Vector3 cellSize = GridCellSize;
			int maxPerLine = MaxPerLine;

			int cellx = 0;
			int celly = 0;

			GameObject parent = GridGameObject;
			foreach (TValue obj in items)
			{
				GameObject containerItem = null;
				if(ItemContainerPrefab != null)
				{
					containerItem = NGUITools.AddChild(parent, ItemContainerPrefab);
				}

				GameObject item;
				if (instantiate)
				{
					item = NGUITools.AddChild(containerItem==null ? parent : containerItem, ItemPrefab);
				}
				else
				{
					item = ItemPrefab;
					ItemPrefab.SetActive(true);
					// Once the scene prefab has been used, later values are cloned from it.
					instantiate = true;
				}
				TItem _item = item.GetComponent<TItem>();
				if (containerItem != null)
				{
					// In container mode the item is scaled to 0.7 and shifted up 12 and forward 5
					// inside the container. The container's LabelName shows the name of a YardBait
					// or Bait value; other value types leave the label untouched.
					item.transform.localScale = new Vector3(0.7f, 0.7f, 1);
					item.transform.localPosition = new Vector3(0, 12, -5);

					if (obj is YardBait)
					{
						YardBait bait = obj as YardBait;
						containerItem.transform.FindChild("LabelName").GetComponent<UILabel>().text = bait.baitName;	
					}
					else if (obj is Bait)
					{
						Bait bait = obj as Bait;
						containerItem.transform.FindChild("LabelName").GetComponent<UILabel>().text = bait.baitName;	
					}
				}
				else
				{
					// Example: with 100 by 120 cells and 3 per line, the fifth item (cellx 1,
					// celly 1) lands at (100, -120).
					item.transform.localPosition = new Vector3(cellSize.x*cellx, - cellSize.y*celly, 0);
				}
				// 최대 갯수에 도달하면 변경
				if (++cellx >= maxPerLine && maxPerLine > 0)
				{
					cellx = 0;
					celly++;
				}

				_item.SetDraggablePanel(DraggablePanel, setDraggablePanelIncludeChildren.Value);
				_item.PressAction = onPressItem;
				_item.LongPressAction = onLongPressItem;
				_item.ClickAction = onClickItem;

				InitItem(_item, obj);

				if (OnAddItem != null)
					OnAddItem(_item, obj);

				count++;
			}
		}

		// Hides the scene prefab only if it was never used, which happens when the list was null
		// or empty.
		if (!instantiate)
			ItemPrefab.SetActive(false);

		// With a filter set, only visible items are counted, so the empty panel shows when
		// everything is filtered out.
		if (filter != null)
			count = ApplyFilter();

		RepositionGrid();
		OnChangeList(count);
	}

	protected virtual void InitItem(TItem item, TValue value) { }

	public void ClearItems()
	{
		// Container mode destroys every grid child whatever its type. Otherwise only TItem objects
		// go, and the scene prefab is deactivated rather than destroyed so InitList can reuse it.
		if (ItemContainerPrefab != null)
		{
			int count = GridGameObject.transform.childCount;
			for (int i = count - 1; i >= 0; --i)
			{
				NGUITools.Destroy(GridGameObject.transform.GetChild(i).gameObject);
			}
		}
		else
		{
			foreach (TItem item in GridGameObject.transform.GetComponentsInChildren<TItem>(true))
			{
				if (item.gameObject == ItemPrefab)
				{
					ItemPrefab.SetActive(false);
				}
				else
				{
					NGUITools.Destroy(item.gameObject);
				}
			}
		}

		OnChangeList(0);
	}

	/// <summary>
	/// 리스트의 갯수가 변경시 오브젝트 상태 변경
	/// </summary>
	private void OnChangeList(int numItems)
	{
		// The grid and the empty panel toggle only when NoItemPanel exists.
		if (NoItemPanel != null) {
			NoItemPanel.SetActive(numItems==0);
			GridGameObject.SetActive(numItems>0);
		}

		Transform sprite = GridGameObject.transform.parent.FindChild("SpriteBackground");
		if (sprite != null)
		{
			// The background height grows by 140 per extra row over a base of 145. For example, 7
			// children at 3 per line give ceil(7/3) = 3 rows and a height of 145 + 2 * 140 = 425;
			// inactive children count too.
			sprite.localScale = new Vector3(600, 145+Mathf.Max(Mathf.CeilToInt((float)this.GridGameObject.transform.childCount/MaxPerLine) - 1, 0)*140, 1);
		}
	}

	public void ResetPosition()
	{
		DraggablePanel.ResetPosition();
	}
	
	public IEnumerator ResetScrollPosition()
	{
		// Waits one frame before resetting, so it must be run as a coroutine; the clip range keeps
		// its size but its centre moves to the origin.
		yield return null;
		DraggablePanel.ResetPosition();
		Vector4 cr = DraggablePanel.panel.clipRange;
		DraggablePanel.panel.clipRange = new Vector4(0, 0, cr.z, cr.w);
		DraggablePanel.transform.localPosition = new Vector3(0, 0, 0);
	}

	public void SetFilter(FilterDelegate filter)
	{
		this.filter = filter;
		// Applies at once to items already built; the empty-state panel keeps its state until the
		// next InitList or RemoveItem.
		ApplyFilter();
	}

	/// <summary>
	/// 필터 적용(아이템 보이기/감추기)
	/// </summary>
	/// <returns>보여진 아이템의 수</returns>
	public int ApplyFilter()
	{
		int count = 0;
		foreach (TItem item in GridGameObject.transform.GetComponentsInChildren<TItem>(true))
		{
			// A null filter shows everything; in container mode the container is toggled, so its
			// label hides along with the item.
			bool visible = filter == null || filter(item);
			if (visible == true) count++;
			if(ItemContainerPrefab != null)
			{
				item.transform.parent.gameObject.SetActive(visible);
			}
			else
			{
				item.gameObject.SetActive(visible);
			}
		}
		RepositionGrid();
		return count;
	}

	public List<TItem> Items
	{
		// Only active items are returned, since inactive children are excluded by default, and
		// each call builds a new list.
		get { return new List<TItem>(GridGameObject.transform.GetComponentsInChildren<TItem>()); }
	}
	
	public void RemoveItem(TItem item)
	{
		if(ItemContainerPrefab != null)
		{
			NGUITools.Destroy(item.transform.parent.gameObject);
		}
		else
		{
			NGUITools.Destroy(item.gameObject);
		}
		OnChangeList(GridGameObject.transform.GetComponentsInChildren<TItem>().Length);
		RepositionGrid();
	}
}

/// <summary>
/// Grid가 UIGrid와 ZenrilinUIGrid일 때 사용
/// </summary>
/// <typeparam name="TItem">MonoBehavior를 상속하는 리스트 아이템 클래스</typeparam>
/// <typeparam name="TValue">원하는 데이타 타입</typeparam>
public abstract class ListView<TItem, TValue> : ListViewBase<TItem, TValue> where TItem : ListViewItem<TItem>
{
	public UIGrid Grid;
	public ZenrilinUIGrid ZenrilinGrid;

	public override GameObject GridGameObject
	{
		// Grid takes precedence; ZenrilinGrid is used only when Grid is unset.
		get { return Grid == null ? ZenrilinGrid.gameObject : Grid.gameObject; }
	}

	public override void RepositionGrid()
	{
		// Stops any spring motion on the panel before flagging the grid to lay out again.
		DraggablePanel.DisableSpring();
		if (Grid == null)
			ZenrilinGrid.repositionNow = true;
		else
			Grid.repositionNow = true;
	}

	public override Vector2 GridCellSize
	{
		get 
		{
			if (Grid != null)
				return new Vector2(Grid.cellWidth, Grid.cellHeight);
			return new Vector2(ZenrilinGrid.cellWidth, ZenrilinGrid.cellHeight);
		}
	}

	public override int MaxPerLine
	{
		get { return Grid != null ? Grid.maxPerLine : ZenrilinGrid.maxPerLine; }
	}
}

/// <summary>
/// 리스트 아이템을 정렬해서 보여줄 때(Sorted Grid)
/// </summary>
/// <typeparam name="TItem">MonoBehavior를 상속하는 리스트 아이템 클래스</typeparam>
/// <typeparam name="TValue">원하는 데이타 타입</typeparam>
public abstract class SortedListView<TItem, TValue> : ListViewBase<TItem, TValue> where TItem : ListViewItem<TItem>
{
	public delegate int CompareDelegate(TItem item1, TItem item2);
	
	public SortedGrid Grid;
	public CompareDelegate CompareItem;

	protected SortedListView()
	{ }

	/// <summary>
	/// Without CompareItem all items compare equal, leaving their order to List.Sort, which is not
	/// stable.
	/// </summary>
	private int Compare(Transform x, Transform y)
	{
		TItem item1 = x.GetComponent<TItem>();
		TItem item2 = y.GetComponent<TItem>();
		if (CompareItem != null)
		{
			return CompareItem(item1, item2);
		}
		return 0;
	}

	private void SortList(List<Transform> children)
	{
		children.Sort((Transform x, Transform y) => { return Compare(x, y); } );
	}

	public override void InitList(List<TValue> items)
	{
		// Hooks SortList into the grid before the items are built, so the grid can sort its
		// children with CompareItem.
		Grid.SortAction = this.SortList;
		base.InitList(items);
	}

	public override GameObject GridGameObject
	{
		get { return Grid.gameObject; }
	}

	public override void RepositionGrid()
	{
		Grid.Reposition();
	}

	public override Vector2 GridCellSize
	{
		get { return new Vector2(Grid.cellWidth, Grid.cellHeight); }
	}

	public override int MaxPerLine
	{
		get { return Grid.maxPerLine; }
	}
}
