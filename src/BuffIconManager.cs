using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Ingame;

/// <summary>
/// A strip of buff or debuff icons on the combat screen (one each for the player's buffs and
/// debuffs and the enemy's). A skill puts its icon up when it takes effect and takes it down by
/// its slot or sprite name; the icons fill the strip from the first place without gaps. A timed
/// buff shows its seconds left, an item its count.
/// </summary>
public class BuffIconManager : MonoBehaviour
{
	class Entry
	{
		public string spriteName;
		public int slot;
		public float timeLeft;
		public int itemCount = -1;
	}

	/// <summary>
	/// The icon places of the strip, in order. Each may have a UILabel child for its number and a
	/// TweenScale for the effect that marks it firing.
	/// </summary>
	public UISprite[] icons;

	private List<Entry> entries = new List<Entry>();

	void Awake()
	{
		Refresh();
	}

	public void SetBuffIcon(ISkill skill)
	{
		string spriteName = skill.GetIconSpriteName();
		Entry entry = entries.Find(e => e.spriteName == spriteName && e.slot == skill.slotNum);
		if (entry == null)
		{
			entry = new Entry { spriteName = spriteName, slot = skill.slotNum };
			entries.Add(entry);
		}
		entry.timeLeft = skill.GetDuration();
		Refresh();
	}

	public void ResetBuffIcon(int slot)
	{
		if (entries.RemoveAll(e => e.slot == slot) > 0)
		{
			Refresh();
		}
	}

	public void ResetBuffIcon(string spriteName)
	{
		if (entries.RemoveAll(e => e.spriteName == spriteName) > 0)
		{
			Refresh();
		}
	}

	/// <summary>
	/// Plays the firing effect on the icon with that sprite.
	/// </summary>
	public void ActivateBuffIconEffect(string spriteName)
	{
		int index = entries.FindIndex(e => e.spriteName == spriteName);
		if (index < 0 || index >= icons.Length)
		{
			return;
		}

		TweenScale tween = icons[index].GetComponent<TweenScale>();
		if (tween != null)
		{
			tween.Reset();
			tween.Play(true);
		}
	}

	/// <summary>
	/// Counts the timed icons down; the skill itself takes its icon away when it ends.
	/// </summary>
	public void DecreaseBuffIconTime(float deltaTime)
	{
		bool changed = false;
		foreach (Entry entry in entries)
		{
			if (entry.timeLeft > 0f)
			{
				int before = Mathf.CeilToInt(entry.timeLeft);
				entry.timeLeft = Mathf.Max(0f, entry.timeLeft - deltaTime);
				changed |= before != Mathf.CeilToInt(entry.timeLeft);
			}
		}
		if (changed)
		{
			Refresh();
		}
	}

	public void AllReset()
	{
		entries.Clear();
		Refresh();
	}

	/// <summary>
	/// Shows how many of an item are left on its icon.
	/// </summary>
	public void SetItemCount(string spriteName, int count)
	{
		Entry entry = entries.Find(e => e.spriteName == spriteName);
		if (entry != null)
		{
			entry.itemCount = count;
			Refresh();
		}
	}

	void Refresh()
	{
		if (icons == null)
		{
			return;
		}

		for (int i = 0; i < icons.Length; i++)
		{
			UISprite icon = icons[i];
			if (icon == null)
			{
				continue;
			}

			bool used = i < entries.Count;
			icon.gameObject.SetActive(used);
			if (!used)
			{
				continue;
			}

			Entry entry = entries[i];
			icon.spriteName = entry.spriteName;

			UILabel[] labels = icon.GetComponentsInChildren<UILabel>(true);
			if (labels.Length > 0)
			{
				if (entry.itemCount >= 0)
					labels[0].text = entry.itemCount.ToString();
				else if (entry.timeLeft > 0f)
					labels[0].text = Mathf.CeilToInt(entry.timeLeft).ToString();
				else
					labels[0].text = string.Empty;
			}
		}
	}
}
