using System;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// A slot that shows one monster: its card (created by the owner under the child "Card") and,
/// where the slot has one, a level label. Setting Monster refreshes both. The card's touches are
/// passed on as the slot's own actions once AttachCardAction has run.
/// </summary>
public class MonsterItem : MonoBehaviour
{
	[Serializable]
	public class ItemUI
	{
		public MonsterCard Card;
		public UILabel Level;
	}

	/// <summary>
	/// A stat label that compares a value with the one it had before and takes the colours the
	/// owner picked for a rise, a fall or no change.
	/// </summary>
	[Serializable]
	public class LabelDiff
	{
		public UILabel Label;
		public UISprite Background;

		/// <summary>
		/// Shows the current value followed by its change, e.g. "1,250 (+50)"; an unchanged value
		/// shows alone.
		/// </summary>
		public void SetValue(double current, double original, Color foreground, Color background)
		{
			if (Label != null)
			{
				double diff = current - original;
				if (diff == 0)
				{
					Label.text = FormatValue(current);
				}
				else
				{
					Label.text = string.Format("{0} ({1}{2})", FormatValue(current), diff > 0 ? "+" : "-", FormatValue(Math.Abs(diff)));
				}
				Label.color = foreground;
			}

			if (Background != null)
			{
				Background.color = background;
			}
		}

		static string FormatValue(double value)
		{
			// Whole numbers (HP, attack) get thousands separators; rates keep two decimals.
			return value == Math.Floor(value) ? value.ToString("N0") : value.ToString("0.##");
		}
	}

	public int slotNumber;
	public ItemUI UI = new ItemUI();

	/// <summary>
	/// The monster the slot had when the deck was loaded; the deck screen compares against it.
	/// </summary>
	[HideInInspector]
	public Monster OriginalMonster;

	public Action<MonsterItem> ClickAction;
	public Action<MonsterItem> LongPressAction;
	public Action<MonsterItem, bool> PressSkillAction;
	public Action<MonsterItem, Monster> ButtonClickAction;

	Monster monster;

	public Monster Monster
	{
		get { return monster; }
		set
		{
			monster = value;

			if (UI.Card != null)
			{
				UI.Card.Monster = value;
			}
			if (UI.Level != null)
			{
				UI.Level.text = value == null ? string.Empty : value.level.ToString("N0");
			}
		}
	}

	/// <summary>
	/// Passes a click and a long press on the card, and a press on its skill icon, on to the
	/// slot's actions. Run once after the card is created.
	/// </summary>
	public void AttachCardAction()
	{
		if (UI.Card == null)
		{
			return;
		}

		UI.Card.ClickAction = c => OnClick();
		UI.Card.LongPressAction = c =>
		{
			if (LongPressAction != null)
			{
				LongPressAction(this);
			}
		};

		if (UI.Card.skillIcon != null)
		{
			SkillIconPress press = UI.Card.skillIcon.gameObject.GetComponent<SkillIconPress>();
			if (press == null)
			{
				press = UI.Card.skillIcon.gameObject.AddComponent<SkillIconPress>();
			}
			press.item = this;
		}
	}

	void OnClick()
	{
		if (ClickAction != null)
		{
			ClickAction(this);
		}
	}

	/// <summary>
	/// Sent by the slot's own button (the compare button on the deck screen).
	/// </summary>
	void OnClickButton()
	{
		if (ButtonClickAction != null)
		{
			ButtonClickAction(this, OriginalMonster);
		}
	}

	/// <summary>
	/// Sits on the card's skill icon and reports its press and release to the slot.
	/// </summary>
	class SkillIconPress : MonoBehaviour
	{
		public MonsterItem item;

		void OnPress(bool isPressed)
		{
			if (item != null && item.PressSkillAction != null)
			{
				item.PressSkillAction(item, isPressed);
			}
		}
	}
}
