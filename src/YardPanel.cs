/*
 * Shows four production yards in a centred, scrollable list, along with the monster deck for the
 * selected yard and a gacha buff panel. Start waits for SceneManager, runs Init (tier setup and an
 * optional tier-up animation), loads YardInfo from the server, applies tutorial overrides, then
 * refreshes and wires up the card callbacks. Update advances yardInfo once per whole elapsed
 * second and redraws the list. Each frame it also moves the slider tweens of the three common
 * yards. Server replies from deck edits, gathering, bait cancelling and panels returning through
 * Restore all flow into Refresh, which replaces yardInfo and redraws the list, deck and buff
 * panel. OnSelectYard keeps the shared selection state (selected, yardType) in step with whichever
 * yard the list has centred.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

[AddComponentMenu("Zenrilin/Panel/YardPanel")]
public class YardPanel : PanelBase
{
	/// <summary>
	/// Widgets of a yard's buff callout. buffSprite may be left unassigned and is null-checked at
	/// every use; layer is shown only while the yard both has a buff and is selected.
	/// </summary>
	[System.Serializable]
	public class YardBuffDescription
	{
		public GameObject layer;
		public UILabel remainTime;
		public UILabel buffDesc;
		public GameObject buffSprite;
	}

	/// <summary>
	/// Base entry for one yard in the list. Both Refresh overloads do nothing here: CommonYardItem
	/// overrides the YardDetail one and BaitYardItem the BaitYardDetail one, so calling the other
	/// overload on either draws nothing.
	/// </summary>
	[System.Serializable]
	public class YardItem
	{
		public YardType YardType;
		public GameObject Root;
		public GameObject Selection;
		public GameObject workingEffectLayer;
		public UILabel workingEffectLabel;
		public GameObject[] HeaderObjects;
		public UITweener spriteAnimation;
		public tk2dSpriteAnimator growButton;

		public YardBuffDescription buffDesc;

		public GameObject yardSprite;

		private bool selected;
		/// <summary>
		/// Setting this re-runs InitHeader, and CommonYardItem's override also re-evaluates the
		/// buff layer, so a selection change updates the header at once instead of waiting for the
		/// next refresh.
		/// </summary>
		public bool Selected {
			get { return selected; }
			set {
				selected = value;
				Selection.SetActive(selected);
				InitHeader(selected);
			}
		}

		protected virtual void InitHeader(bool val)
		{
			// Null entries are skipped; the header objects are visible only while the yard is
			// selected.
			foreach(GameObject ho in HeaderObjects) {
				if(ho == null)
					continue;
				NGUITools.SetActive(ho, val);
			}
		}

		/// <summary>
		/// Resets the entry to its unselected, idle look and picks the art for the tier by child
		/// name. For tier 3 only the child named "Yard3" stays active; if no child matches, every
		/// child is hidden.
		/// </summary>
		public void Init(int tier)
		{
			InitHeader(false);
			if (spriteAnimation != null)
				spriteAnimation.enabled = false;
			if(buffDesc.buffSprite != null)
				buffDesc.buffSprite.SetActive(false);

			for (int i = 0; i < yardSprite.transform.childCount; i++)
			{
				if (yardSprite.transform.GetChild(i).gameObject.name == string.Format("Yard{0}", tier))
					yardSprite.transform.GetChild(i).gameObject.SetActive(true);
				else
					yardSprite.transform.GetChild(i).gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Returns how many seconds the progress slider will take to reach its new value; the base
		/// returns 0 so it adds nothing to the panel's maximum.
		/// </summary>
		public virtual float Refresh(YardDetail yard, float maxEffectTime, bool isBuffed, bool holdEvent)
		{
			return 0f;
		}

		public virtual void Refresh(BaitYardDetail yard, bool isBuffed)
		{
		}

		public void ShowBuffLayer(bool shown)
		{
			if(buffDesc.buffSprite != null)
				buffDesc.buffSprite.SetActive(shown);
		}

	}

	/// <summary>
	/// Yard that accumulates a countable resource. It caches the last values it drew, so Refresh
	/// restarts the slider tween only when those values change, and the panel's Update calls
	/// UpdateProgress every frame to move the slider toward the target.
	/// </summary>
	[System.Serializable]
	public class CommonYardItem : YardItem
	{
		/// <summary>
		/// Written by the panel before each list refresh; UpdateProgress forces PRODUCTIVITY while
		/// a tween runs.
		/// </summary>
		[HideInInspector]
		public HeaderDisplayStatus headerDisplayStatus = HeaderDisplayStatus.LEFT_TIME;

		public UISlider ProgressSlider;
		public StringFormat ProgressLabel;
		public StringFormat ProgressFullLabel;
		public GameObject Full;
		public GameObject Progress;
		public GameObject dailyEvent;

		/// <summary>
		/// Tween endpoints as fractions of max production (0..1), plus the Time.time window in
		/// which the slider moves between them.
		/// </summary>
		float effectSliderFrom;
		float effectSliderTo;
		float effectStartTime;
		float effectEndTime;
		private bool animating = false;

		
		public enum HeaderDisplayStatus { 
			PRODUCTIVITY	= 0, 
			LEFT_TIME		= 1		
		};

		/// <summary>
		/// Last drawn values. maxProduction starts at 1, and initialized starts false so the first
		/// Refresh always takes the change branch.
		/// </summary>
		private int currentProduction;
		private int maxProduction = 1;
		private int buffedProduction;
		private YardDetail yardDetail;

		/// <summary>
		/// Keeps the swing tween from being restarted on every refresh while the yard is not full.
		/// </summary>
		private bool isPlayingSwingAnimation = false;
		private bool initialized = false;

		public override float Refresh(YardDetail yard, float maxEffectTime, bool isBuffed, bool holdEvent)
		{
			this.yardDetail = yard;

			float maxTime = 0f;

			// Flooring means fractional gains between ticks do not count as a change: 12.7 and
			// 12.2 both compare as 12.
			int flooredProduction = Mathf.FloorToInt((float)yard.currentProduction);

			if (currentProduction != flooredProduction || yard.maxProduction != maxProduction || yard.buffedProduction != buffedProduction || !initialized)
			{
				
				initialized = true;
				if (flooredProduction > currentProduction)
				{
					// The "+n" popup plays only for increases, and not for a jump of 2 or more
					// from 0 (the first load). For example, 0 to 1 shows "+1", 0 to 40 shows
					// nothing, and 40 to 45 shows "+5".
					if(currentProduction != 0 || flooredProduction < 2)
						OnPlayAnimation(flooredProduction - currentProduction);
				}

				currentProduction = flooredProduction;
				maxProduction = yard.maxProduction;
				buffedProduction = yard.buffedProduction;

				// The new tween starts where the previous target ended; the target uses the
				// unfloored production, so the slider can sit between whole numbers.
				effectSliderFrom = effectSliderTo;
				effectSliderTo = (float)yard.currentProduction / (float)yard.maxProduction;

				// Duration scales with the distance moved. Going from 0.2 to 0.6 with
				// maxEffectTime 1.5 takes 0.4 × 1.5 = 0.6 s.
				maxTime = Mathf.Abs(effectSliderTo - effectSliderFrom) * maxEffectTime;
				effectStartTime = Time.time;
				effectEndTime = effectStartTime + maxTime;

				// Moves of 0.1 s or less jump straight to the target. For example, a 0.05 change ×
				// 1.5 = 0.075 s gets no tween and returns 0.
				if (maxTime <= 0.1)
				{
					maxTime = 0f;
					effectSliderFrom = effectSliderTo;
				}
				animating = maxTime > 0f;

				// The slider starts at the tween's start value, and UpdateProgress walks it to
				// effectSliderTo; ShowProgress below therefore reads the start value.
				ProgressSlider.sliderValue = effectSliderFrom;
			}
			
			ShowProgress(holdEvent);
			if (spriteAnimation != null)
			{
				// The swing tween runs while the yard is below max and stops once it is full.
				// During the daily event it plays twice as fast (0.2 s instead of 0.4 s).
				if (yard.maxProduction > yard.currentProduction && !isPlayingSwingAnimation)
				{
					isPlayingSwingAnimation = true;
					spriteAnimation.Play(true);

					if(holdEvent)
						spriteAnimation.duration = 0.2f;
					else
						spriteAnimation.duration = 0.4f;
				}
				else if (yard.maxProduction <= yard.currentProduction && isPlayingSwingAnimation)
				{
					isPlayingSwingAnimation = false;
					spriteAnimation.enabled = false;
				}
			}

			if (buffDesc.buffSprite != null)
				buffDesc.buffSprite.SetActive(yard.buff != null);
			if (yard.buff != null)
			{
				buffDesc.buffDesc.text = yard.buff.buffDescription;

				// Minutes and zero-padded seconds; for whole-number seconds, 125 shows as 2:05.
				buffDesc.remainTime.text = string.Format("{0}:{1:00}", yard.buffRemainSec / 60, yard.buffRemainSec % 60);
			}
			// InitHeader applies the same rule when the selection changes between refreshes.
			buffDesc.layer.SetActive(yard.buff != null && Selected);
			
			dailyEvent.SetActive(holdEvent);

			// The panel takes the largest of these times to pace the header's resource animation.
			return maxTime;
		}

		protected override void InitHeader(bool selected)
		{
			base.InitHeader(selected);
			// yardDetail is null until the first Refresh, so the layer stays hidden before any
			// data has arrived.
			buffDesc.layer.SetActive(yardDetail != null && yardDetail.buff != null && Selected);
		}

		/// <summary>
		/// Fills the header label in one of two modes, then switches between the full and
		/// in-progress widgets based on the slider's current value.
		/// </summary>
		private void ShowProgress(bool holdEvent)
		{
			float val = ProgressSlider.sliderValue;
			switch (this.headerDisplayStatus)
			{
				case HeaderDisplayStatus.LEFT_TIME:
					UILabel timeLeftLabel = ProgressLabel.GetComponent<UILabel>();
					if (timeLeftLabel != null)
					{
						// Time left = remaining amount ÷ combined per-second rate (base + buffed +
						// skilled, doubled during the event). For example, 600 remaining at 0.5/s
						// gives 1200 s, shown as 0 hours 20 minutes. When nothing remains, the
						// label keeps its previous text.
						float maxShowProduction = yardDetail.maxProduction - (float)yardDetail.currentProduction;
						float prductivitySecRealTime = (float)yardDetail.productivityPerSec + (float)yardDetail.productivityPerSecBuffed + (float)yardDetail.productivityPerSecSkilled;
						prductivitySecRealTime *= holdEvent ? 2 : 1;

						if (maxShowProduction > 0)
						{
							int leftTimeSec = (int)( maxShowProduction / prductivitySecRealTime);
							TimeSpan t = TimeSpan.FromSeconds( leftTimeSec );

							// Any positive whole-second count passes this test, so the alternative
							// text appears only when the truncated seconds are 0, e.g. 0.3
							// remaining at 1/s.
							if (t.TotalMinutes > 0)
							{
								timeLeftLabel.text = string.Format(Localization.Localize("YARD_TIME_LEFT1"), t.Hours, t.Minutes);
							}
							else
							{
								timeLeftLabel.text = Localization.Localize("YARD_TIME_LEFT2");
							}
						}
						
					}
					break;
				
				case HeaderDisplayStatus.PRODUCTIVITY:
					// While tweening, the number is max × slider value, so it counts up together
					// with the slider; otherwise it shows the cached floored production.
					ProgressLabel.Format(animating ? ((float)maxProduction) * val : currentProduction, maxProduction, buffedProduction);
					break;
			}

			// Fullness is judged by the slider, not the yard data, so the full state and grow
			// button appear only when the tween actually reaches 1.
			if (val >= 1f)
			{
				ProgressFullLabel.Format(maxProduction);
				growButton.gameObject.SetActive(true);
			}
			else
			{
				growButton.gameObject.SetActive(false);
			}

			Full.SetActive(val >= 1f);
			Progress.SetActive(val < 1f);
		}

		/// <summary>
		/// t is elapsed ÷ duration, capped at 1. With a window from 10.0 to 10.6 and Time.time
		/// 10.3, t = 0.5 and the slider sits halfway. animating turns false once the window has
		/// passed, but the frame that clears it still draws the final value.
		/// </summary>
		public void UpdateProgress()
		{
			if(animating)
			{
				animating = Time.time < effectEndTime;
				float t =  Mathf.Min(1f, (Time.time - effectStartTime) / (effectEndTime - effectStartTime));

				ProgressSlider.sliderValue = Mathf.Lerp(effectSliderFrom, effectSliderTo, t);
				// Forces the counting number into view during the tween; the panel's toggle value
				// is copied back on the next list refresh.
				this.headerDisplayStatus = HeaderDisplayStatus.PRODUCTIVITY;
				ShowProgress(false);
			}
		}

		/// <summary>
		/// Shows "+delta" with thousands separators over the yard, replays the tween from its start
		/// and hides the layer when the tween finishes. It does nothing if the layer or its tweener
		/// is missing.
		/// </summary>
		private void OnPlayAnimation(int delta)
		{
			if (workingEffectLayer == null)
				return;

			UITweener tw = workingEffectLayer.GetComponent<UITweener>();
			if(tw == null)
				return;

			workingEffectLabel.text = String.Format("+{0:N0}", delta);
			NGUITools.SetActive(workingEffectLayer, true);

			// The handler is assigned rather than added, so repeated gains do not stack handlers.
			tw.onFinished = delegate(UITweener tween) 
			{
				NGUITools.SetActive(tw.gameObject, false);
			};
			tw.Reset();
			tw.Play(true);
		}
	}

	/// <summary>
	/// Bait yard entry. It shows a countdown of production time rather than an amount, and
	/// gathering is possible only once production is complete.
	/// </summary>
	[System.Serializable]
	public class BaitYardItem : YardItem
	{
		public UIImageButton GatherButton;
		public GameObject GatherButtonEnabled;
		public GameObject GatherButtonDisabled;
		public GameObject Producing;
		public GameObject NotProducing;
		
		public UISlider ProgressSlider;
		public StringFormat ProgressLabel;
		public GameObject FullLabel;
		
		private bool isPlayingSwingAnimation = false;

		/// <summary>
		/// Realtime reference set by the panel on each Refresh; 0 means not yet set, and the first
		/// Refresh fills it in.
		/// </summary>
		public float startTime;
		public void ResetStartTime() { startTime = Time.realtimeSinceStartup; }
		
		public override void Refresh(BaitYardDetail yard, bool isBuffed)
		{
			if(startTime == 0)
				startTime = Time.realtimeSinceStartup;

			// Countdown = server remaining seconds minus whole seconds since startTime, split into
			// minutes and seconds. For example, 300 remaining with 75 s elapsed shows 3 and 45.
			float elapsedSeconds = Time.realtimeSinceStartup - startTime;
			ProgressLabel.Format(
				(yard.baitProductionRemainSec - (int)elapsedSeconds) / 60,
				(yard.baitProductionRemainSec- (int)elapsedSeconds) % 60);
			// Guards against a zero max. Reaching max marks the local state COMPLETE, which in
			// turn enables the gather button below.
			if (yard.maxProduction > 0)
			{
				ProgressSlider.sliderValue = (float)yard.currentProduction / (float)yard.maxProduction;
				if(yard.currentProduction >= yard.maxProduction)
					yard.baitProductState = BaitProductState.COMPLETE;
			}

			NGUITools.SetActive(FullLabel, yard.currentProduction >= yard.maxProduction);
			growButton.gameObject.SetActive(yard.currentProduction >= yard.maxProduction);
			NGUITools.SetActive(ProgressLabel.gameObject, yard.currentProduction < yard.maxProduction);

			// Gathering is offered only for the selected, completed yard; the enabled/disabled art
			// objects are optional.
			bool isActive = (yard.baitProductState == BaitProductState.COMPLETE) && Selected;
			GatherButton.isEnabled = isActive;
			if (GatherButtonEnabled != null)
				GatherButtonEnabled.SetActive(isActive);
			if (GatherButtonDisabled != null)
				GatherButtonDisabled.SetActive(!isActive);
			Producing.SetActive(yard.baitProductState != BaitProductState.NOT_PRODUCT && Selected);
			NotProducing.SetActive(yard.baitProductState == BaitProductState.NOT_PRODUCT && Selected);

			if (spriteAnimation != null)
			{
				// The swing tween follows IsProducting, starting and stopping only on a change of
				// that flag.
				if (yard.IsProducting && !isPlayingSwingAnimation)
				{
					isPlayingSwingAnimation = true;
					spriteAnimation.Play(true);
				}
				else if (!yard.IsProducting && isPlayingSwingAnimation)
				{
					isPlayingSwingAnimation = false;
					spriteAnimation.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Deck view for the three common yards; Monsters holds one slot per deck position.
	/// </summary>
	[System.Serializable]
	public class YardDeckPanel
	{
		public GameObject Root;
		public GameObject MonsterCardPrefab;

		public GameObject Tune;
		public GameObject Essence;
		public GameObject Gacha;

		public StringFormat CostLabel;
		public StringFormat Productivity;

		public MonsterItem[] Monsters;

		public UILabel baseProductivity;

		/// <summary>
		/// Builds a new list of the assigned monsters on every read. Callers edit this copy and
		/// send it to the server as the whole deck.
		/// </summary>
		public List<Monster> Deck {
			get {
				List<Monster> result = new List<Monster>();
				foreach(MonsterItem m in Monsters) {
					if(m.Monster != null)
						result.Add(m.Monster);
				}
				return result;
			}
		}

		/// <summary>
		/// Creates a card under each slot's "Card" child, once; slots that already have a card are
		/// left alone. This must run before Start wires the card callbacks.
		/// </summary>
		public void Init()
		{
			foreach(MonsterItem m in Monsters) {
 				if(m.UI.Card == null)
 					m.UI.Card = NGUITools.AddChild(m.transform.FindChild("Card").gameObject, MonsterCardPrefab).GetComponent<MonsterCard>();
			}
		}
        
		public void Refresh(YardType yardType, YardDetail yard)
		{
			int costSum = 0;

			Tune.SetActive(yardType == YardType.TUNE);
			Essence.SetActive(yardType == YardType.ESSENCE);
			Gacha.SetActive(yardType == YardType.GATCHAR_POINT);

			bool isHoldEvent = false;
			// The daily event doubles the displayed rates only when its type matches this yard
			// type and it is currently in time.
			if(Constant.dailyEvent != null && Constant.dailyEvent.isInTime)
			{
				DailyEvent de = Constant.dailyEvent;
				if( (de.eventType == DailyEventType.TUNE_YARD && yardType == YardType.TUNE)
					|| (de.eventType == DailyEventType.ESSENCE_YARD && yardType == YardType.ESSENCE)
					|| (de.eventType == DailyEventType.GATCHAR_POINT_YARD && yardType == YardType.GATCHAR_POINT))
				{
					isHoldEvent = true;
				}
			}

			double mul = isHoldEvent ? 2 : 1;

			// Rates are shown per hour: per-second × multiplier × 3600. For example, 0.25/s during
			// the event shows 1800. The base productivity label is never doubled.
			Productivity.Format(
				yard.productivityPerSec * mul * 3600,
				(yard.productivityPerSecBuffed + yard.productivityPerSecSkilled) * mul * 3600
				);
			baseProductivity.text = string.Format("{0:N0}", yard.defaultProductivityPerSec * 3600);

			int cost = 0;
			if (yard.deckMonsters != null)
			{
				// Total deck cost = sum of deckCost over the server's deck list, shown against
				// maxDeckCost.
				yard.deckMonsters.ForEach(delegate(Monster m) {
					cost += m.deckCost;
				});
			}
			CostLabel.Format(cost, yard.maxDeckCost);

			foreach(MonsterItem mi in Monsters) 
			{
				// Each slot takes the monster whose slot number for this yard's deck type matches
				// the slot; a slot with no match is cleared and its card hidden.
				Monster monsterItem = yard.deckMonsters != null ? 
					yard.deckMonsters.Find(p=>p.GetSlotNumber(ConvertDecktype(yardType)) == mi.slotNumber) : null;
				if(monsterItem == null) {
					mi.Monster = null;
					mi.UI.Card.gameObject.SetActive(false);
				}
				else {
					// A skill belonging to a different yard type is moved into prevWorkerSkill and
					// cleared, so it is not shown as active here. A long press restores it
					// temporarily, and Restore moves it back.
					if (monsterItem.workerSkill != null && monsterItem.workerSkill.yardType != yardType)
					{
						monsterItem.prevWorkerSkill = monsterItem.workerSkill;
						monsterItem.workerSkill = null;
					}
					mi.Monster = monsterItem;
					mi.UI.Card.gameObject.SetActive(true);
				}
					
			}
		}

		/// <summary>
		/// Replays the scale tween on the cost label, if it has one, so each refresh draws
		/// attention to the cost.
		/// </summary>
		public void HighlightCost()
		{
			if (CostLabel != null)
			{
				TweenScale tween = CostLabel.gameObject.GetComponent<TweenScale>();
				if (tween != null)
				{
					tween.Reset();
					tween.Play(true);
				}
			}
		}

		/// <summary>
		/// Maps each yard type to its deck type; any other value throws.
		/// </summary>
		public DeckType ConvertDecktype(YardType type)
		{
			switch(type)
			{
				case YardType.TUNE: return DeckType.TUNE_YARD;
				case YardType.ESSENCE: return DeckType.ESSENCE_YARD;
				case YardType.GATCHAR_POINT: return DeckType.GATCHAR_POINT_YARD;
				case YardType.BAIT: return DeckType.BAIT_YARD;
				default:
					throw new Exception("NP");
			}
		}
	}

	/// <summary>
	/// Deck view for the bait yard: one bait card plus monster cards created at runtime.
	/// </summary>
	[System.Serializable]
	public class BaitYardDeckPanel
	{
		public GameObject Root;
		public GameObject MonsterCardPrefab;
		public GameObject BaitCardPrefab;
		public GameObject NoBaitYardDeck;

		public StringFormat Productivity;
		public UILabel BaitName;
		public UILabel BaitDescription;
		public StringFormat CostLabel;
		public GameObject X2;

		public GameObject BaitCardParent;
		public GameObject[] MonsterCard;

		[HideInInspector]
		public BaitCard BaitCard;
		[HideInInspector]
		public MonsterCard[] MonsterCards;

		/// <summary>
		/// Creates one MonsterCard per slot object and the bait card at a fixed offset and 0.7
		/// scale. It must run before Refresh and before Start wires the card callbacks.
		/// </summary>
		public void Init()
		{
			List<MonsterCard> result = new List<MonsterCard>();
			foreach (GameObject go in MonsterCard) {
				result.Add(NGUITools.AddChild(go, MonsterCardPrefab).GetComponent<MonsterCard>());
			}
			MonsterCards = result.ToArray();

			BaitCard = NGUITools.AddChild(BaitCardParent, BaitCardPrefab).GetComponent<BaitCard>();
			BaitCard.transform.localPosition = new Vector3(-59, -12, -1);
			BaitCard.transform.localScale = new Vector3(0.7f, 0.7f, 1);
		}

		public List<Monster> Deck {
			get {
				List<Monster> result = new List<Monster>();
				foreach(MonsterCard m in MonsterCards) {
					if(m.Monster != null)
						result.Add(m.Monster);
				}
				return result;
			}
		}

		public void Refresh(BaitYardDetail yard)
		{
			// The deck is shown while the yard is producing or complete; the placeholder is shown
			// only in NOT_PRODUCT.
			NGUITools.SetActive(Root, yard.baitProductState != BaitProductState.NOT_PRODUCT);
			NGUITools.SetActive(NoBaitYardDeck, yard.baitProductState == BaitProductState.NOT_PRODUCT);

			if (yard.baitProductState != BaitProductState.NOT_PRODUCT)
			{
				BaitName.text = yard.baitName ?? string.Empty;
				BaitDescription.text = yard.baitDescription ?? string.Empty;
				Productivity.Format(yard.maxProduction, yard.productionTime);
				X2.SetActive(yard.doubleProduct);

				// A new Bait is built from the yard's fields so the card can display it.
				Bait b = new Bait();
				b.baitNum = yard.baitNum;
				b.baitName = yard.baitName;
				b.baitDescription = yard.baitDescription;
				BaitCard.Bait = b;

				// Slots are numbered from 1 in MonsterCards order, and each takes the monster
				// whose bait-deck slot number matches.
				int slotNumber = 1;
				foreach(MonsterCard mc in MonsterCards) 
				{
					Monster monsterItem = yard.deckMonsters != null ?
						yard.deckMonsters.Find(p=>p.GetSlotNumber(Zenrilin.Model.DeckType.BAIT_YARD) == slotNumber) : null;
					if(monsterItem == null) {
						mc.Monster = null;
					}
					else {
						mc.Monster = monsterItem;
					}
					slotNumber++;
				}
			}
		}
	}

	/// <summary>
	/// Gacha buff box. It shows the buff's remaining time, name and description, plus the fee or
	/// free state.
	/// </summary>
	[System.Serializable]
	public class GachaBuffPanel
	{
		public GameObject Buff;
		public GameObject NoBuff;

		public UISprite BuffSprite;
		public UILabel BuffName;
		public UILabel BuffDescription;
		public UILabel BuffTimeRemain;

		public GameObject Free;
		public GameObject Nep;
		public UILabel FeeLabel;

		public GameObject gachaBuffAnimation;

		public void Refresh(YardInfo yardInfo)
		{
			// A negative remaining time leaves the previous text in place; otherwise the text is
			// "-mm:ss", e.g. 125 gives -02:05 for whole seconds.
			if(yardInfo.buffRemainSec >= 0)
			{
				BuffTimeRemain.text = string.Format ("-{0:00}:{1:00}", yardInfo.buffRemainSec / 60, yardInfo.buffRemainSec % 60);
			}

			if (yardInfo.yardBuff != null)
			{
				BuffName.text = yardInfo.yardBuff.buffName;
				BuffDescription.text = yardInfo.yardBuff.buffDescription;
			}

			FeeLabel.text = yardInfo.freeGatchar ? Localization.Localize("GACHA_FREE") : yardInfo.gatcharFee.ToString("N0");

			// Both buff and no-buff groups are hidden on every refresh.
			Buff.SetActive(false);
			NoBuff.SetActive(false);
			
			Free.SetActive(yardInfo.freeGatchar);
			Nep.SetActive(!yardInfo.freeGatchar);
		}
	}

	/// <summary>
	/// The four list entries. GetYardItem, OnYardListReposition and OnSelectYard all identify the
	/// yards by reference to these fields.
	/// </summary>
	public CommonYardItem TuneYard;
	public CommonYardItem EssenceYard;
	public CommonYardItem GachaYard;
	public BaitYardItem BaitYard;
	public YardDeckPanel  YardDeck;
	public BaitYardDeckPanel BaitYardDeck;
	public GachaBuffPanel GachaBuff;

	public AudioClip soundSelectYard;

	public HelpGacha helpGachaPanel;
	
	public float YardItemX = -243;
	public float YardSelectedItemX = -211;
	/// <summary>
	/// Seconds for a full 0-to-1 slider sweep; shorter moves take a proportional share.
	/// </summary>
	public float MaxGatherEffectTime = 1.5f;

	/// <summary>
	/// yardInfo is replaced by every server reply passed to Refresh. selected and yardType change
	/// together in OnSelectYard. selectedSlot is held while the inventory is open and consumed in
	/// Restore. lastTime is the realtime of the last whole-second tick.
	/// </summary>
	private YardInfo yardInfo;
	private YardItem selected;
	private YardType? yardType;
	private MonsterCard selectedSlot;
	private float lastTime;
	private bool enableExit;


	public GameObject upgradeEffectLayer;
	public GameObject smokePrefab;
	public AudioClip smokeSound;
	
	IEnumerator Start() {
		// Everything below uses SceneManager, so startup waits frame by frame until it is set.
		while (SceneManager == null) {
			yield return null;
		}

        // Init may play the tier-up animation, which takes several seconds per yard, before the
        // data load begins.
        yield return StartCoroutine(Init());

        SceneManager.Popup("LoadingPopup").Show();

		yield return StartCoroutine(LoadYardInfo());

        SceneManager.Popup("LoadingPopup").Hide();
 		
 		// If the load produced no data, the panel returns to the main scene instead of drawing.
 		if(yardInfo == null) {
 			Debug.Log("-_-");
            SceneManager.GoToScene("main");
            yield break;
 		}


		Player p = SessionUtil.FindPlayer();
		if (p != null && p.tutorialStatus == TutorialStatus.YARD)
        {
            Debug.Log("Start tutorial");
            
            // During the yard tutorial, a non-empty tune deck is cleared on the server, and the
            // reply refreshes the panel.
            if(yardInfo.tuneYard.deckMonsters.Count > 0){
            	SceneManager.InventoryData.UpdateYardDeck(UpdateYardDeckData.FromMonsterList(DeckType.TUNE_YARD, new List<Monster>()),
            	        r => { Refresh(r); });
            }
            
			AssetBundle bundle = AssetBundleManager.getAssetBundle("tutorial", true);
			if(bundle != null)
			{
				GameObject tutorial03 = bundle.Load("Tutorial_03_Yard", typeof(GameObject)) as GameObject;

                // Local values are overwritten so the tutorial starts with no essence, a full
                // essence yard and an empty tune yard; Refresh repeats this while the tutorial is
                // incomplete.
                p.essence = 0;
                SceneManager.HeaderPanel.OnPlayerDataChange(p, p);
                yardInfo.essenceYard.currentProduction = yardInfo.essenceYard.maxProduction = p.maxEssence;
                yardInfo.tuneYard.currentProduction = yardInfo.tuneYard.maxProduction = 0;
            	Tutorial_03_Yard tutorial =  NGUITools.AddChild(this.gameObject.transform.parent.gameObject, tutorial03).GetComponent<Tutorial_03_Yard>();
            	tutorial.OnClickTutorial += new Tutorial_03_Yard.onClickTutorial(OnClickTutorial);
            	enableExit = false;
            	tutorial.OnFinishTutorial += delegate {
            		enableExit = true;
            	};
            	tutorial.Play();
			}
			
		}
        else if (p != null && p.tutorialStatus != TutorialStatus.COMPLETE)
        {
            SceneManager.GoToScene("main", "tutorial");
        }

		// Resets the tick reference so Update's first whole second is counted from here.
		lastTime = Time.realtimeSinceStartup;

		Refresh();
		
		// Cards were created by YardDeck.Init during Init; here they get their slot numbers and
		// handlers.
		foreach(MonsterItem monster in YardDeck.Monsters) 
		{
			MonsterCard card = monster.UI.Card;
			card.SlotNumber = monster.slotNumber;
			card.ClickAction = delegate(MonsterCard c) {
				OnClickYardDeckCard(c);
			};
			card.LongPressAction = delegate(MonsterCard c) {
				OnLongPressYardDeckCard(c);
			};
		}

		BaitYardDeck.BaitCard.ClickAction = delegate(BaitCard c)
		{
			OnClickBaitCard(c);
		};

		foreach (MonsterCard card in BaitYardDeck.MonsterCards)
		{
			card.ClickAction = delegate(MonsterCard c) {
				OnClickBaitYardDeckCard(c);
			};
			card.LongPressAction = delegate(MonsterCard c) {
				OnLongPressYardDeckCard(c);
			};
		}

		// After the gacha help animation, the returned info is shown without the header effect.
		helpGachaPanel.onAnimationComplete += delegate(YardInfo info)
		{
			Refresh(info, false);
		};

		SceneManager.LoadComplete();
		// Flips the header mode every 2 s; the new mode takes effect on the next list refresh.
		InvokeRepeating("ToggleHeaderDisplayStatus", 2, 2);
	}

	/// <summary>
	/// Replays tutorial steps. "card" opens the first deck slot, "essence" centres the essence
	/// yard, and "gather" sets tutorialDone so Refresh switches to the post-gather values (full
	/// essence, empty essence yard).
	/// </summary>
	private void OnClickTutorial(GameObject sender, string param)
	{
		if(param == "card")
		{
			OnClickYardDeckCard(this.YardDeck.Monsters[0].UI.Card);
		}
		else if(param == "essence")
		{
			this.EssenceYard.Root.GetComponent<ClickToCenter>().OnClick();
		}
        else if(param == "gather")
        {
            this.tutorialDone = true;
            Refresh();
        }
    }

	void Update()
	{
		// Ticks only in whole seconds, and lastTime advances by delta rather than jumping to now,
		// so fractions carry over. For example, lastTime 100.0 and now 102.7 give delta 2 and
		// lastTime 102.0.
		if(Time.realtimeSinceStartup - lastTime >= 1) 
		{
			int delta = Mathf.FloorToInt(Time.realtimeSinceStartup - lastTime);
			lastTime += delta;
			UpdateYardInfo(delta);
		}

		// The slider tweens run every frame, independently of the one-second ticks.
		TuneYard.UpdateProgress();
		EssenceYard.UpdateProgress();
		GachaYard.UpdateProgress();
	}

	/// <summary>
	/// Stores the reply in yardInfo; if no reply is delivered, yardInfo keeps its value and Start
	/// checks it for null.
	/// </summary>
	IEnumerator LoadYardInfo() {
		return ApiRequestFactory.GetYardMain().Send<YardInfo>(
			delegate(YardInfo r) { yardInfo = r; }
		);
	}
	
	IEnumerator Init()
	{
		bool playAnimation = false;
		int tier = 1;
		Player player = SessionUtil.FindPlayer();
		if (player != null)
		{
			// If the yard art lags the player's tier, the previous tier is drawn first and then
			// animated up. For example, yardTier 2 and tier 3 starts at 2. With no player, tier 1
			// is used with no animation.
			if (player.yardTier < player.tier)
			{
				playAnimation = true;
				tier = player.tier - 1;
			}
			else
			{
				tier = player.tier;
			}
		}
		TuneYard.Init(tier);
		EssenceYard.Init(tier);
		GachaYard.Init(tier);
		BaitYard.Init(tier);

		if (playAnimation)
		{
			SceneManager.OnClickImageTutorial();
			upgradeEffectLayer.SetActive(true);
			YardDeck.Root.SetActive(false);
			BaitYardDeck.Root.SetActive(false);
			helpGachaPanel.gameObject.SetActive(false);
			leftArrow.SetActive(false);
			rightArrow.SetActive(false);
			// Each yard in turn is centred and selected, its art sinks from y -50 to -250 over 0.7
			// s under smoke, swaps to the new tier at the bottom, and rises back over 1.3 s. The
			// waits add up to 3.5 s per yard.
			YardItem[] yards = { TuneYard, EssenceYard, GachaYard, BaitYard };
			foreach (YardItem y in yards)
			{
				y.Root.GetComponent<ClickToCenter>().OnClick();
				y.Selection.SetActive(true);
				yield return new WaitForSeconds(0.5f);
				TweenPosition tw = y.yardSprite.gameObject.AddComponent<TweenPosition>();
				tw.from = new Vector3(0.5f, -50, 1);
				tw.to = new Vector3(0.5f, -250, 1);
				tw.duration = 0.7f;
				tw.Play(true);

				yield return new WaitForSeconds(0.1f);
				// Started by name so that StopCoroutine("YardSmoke") below can end its endless
				// loop.
				StartCoroutine("YardSmoke", y);
				yield return new WaitForSeconds(1.1f);
				tier = player.tier;
				y.Init(tier);
				tw.duration = 1.3f;
				tw.Play(false);

				yield return new WaitForSeconds(1.0f);
				StopCoroutine("YardSmoke");
				yield return new WaitForSeconds(0.8f);
				y.Selection.SetActive(false);
			}
			// Notifies the server of the tier-up without waiting for the reply.
			StartCoroutine(ApiRequestFactory.YardTierUp().Send());
			upgradeEffectLayer.SetActive(false);
			helpGachaPanel.gameObject.SetActive(true);
		}
		// Centring any yard now routes through OnYardListReposition. The tune yard is centred and
		// selected explicitly so a selection exists before the first refresh.
		TuneYard.Root.GetComponent<CenterZoom>().onCenter = OnYardListReposition;
		EssenceYard.Root.GetComponent<CenterZoom>().onCenter = OnYardListReposition;
		GachaYard.Root.GetComponent<CenterZoom>().onCenter = OnYardListReposition;
		BaitYard.Root.GetComponent<CenterZoom>().onCenter = OnYardListReposition;
		TuneYard.Root.GetComponent<ClickToCenter>().OnClick();
		
		OnYardListReposition(TuneYard.Root);
		// Card objects are created here, before Start assigns their slot numbers and handlers.
		YardDeck.Init();
		BaitYardDeck.Init();

		SceneManager.SmartAdviceOnEnter();
	}

	/// <summary>
	/// 해당 타입에 해당하는 야드아이탬을 얻어온다.
	/// </summary>
	/// <returns></returns>
	/// <param name="type">해당야드타입</param>
	public YardItem GetYardItem(YardType type)
	{
		// Only the four known yard types map to an entry.
		switch (type)
		{
			case YardType.TUNE: 
				return TuneYard;
			case YardType.ESSENCE:
				return EssenceYard;
			case YardType.GATCHAR_POINT:
				return GachaYard;
			case YardType.BAIT:
				return BaitYard;
		}

		return null;
	}

	public GameObject leftArrow;
	public GameObject rightArrow;
	private Player playerCache;
	private YardType gatherYardType;
	private bool tutorialDone = false;
	private AudioSource smokeSoundSource;
	/// <summary>
	/// Loops until stopped by name. Every 0.3 s it spawns a smoke sprite at (0,100), offset up to
	/// ±15 in x and ±10 in y, and each sprite destroys itself when its animation completes. The
	/// audio source is created once and reused.
	/// </summary>
	private IEnumerator YardSmoke(YardItem y)
	{
		Vector3 basePosition = new Vector3(0, 100, 0);

		if(smokeSoundSource == null)
		{
			smokeSoundSource = gameObject.AddComponent<AudioSource>();
			smokeSoundSource.loop = false;
			smokeSoundSource.clip = smokeSound;
		}
		smokeSoundSource.Play();

		while (true)
		{
			Vector3 range = new Vector3(UnityEngine.Random.Range(-15f, 15f), UnityEngine.Random.Range(-10f, 10f), 0);
			GameObject smoke = NGUITools.AddChild(upgradeEffectLayer, smokePrefab);
			smoke.transform.localPosition = basePosition + range;
			smoke.transform.localScale = new Vector3(80, 60, 1); 
			
			tk2dSpriteAnimator animator = smoke.GetComponent<tk2dSpriteAnimator>();
			animator.AnimationCompleted = delegate(tk2dSpriteAnimator ani, tk2dSpriteAnimationClip clip) 
			{
				NGUITools.Destroy(ani.gameObject);
			};
			
			smoke.SetActive(true);
			animator.Play();
			
			yield return new WaitForSeconds(0.3f);
		}
	}

	void OnYardListReposition(GameObject top) {
		YardItem top_yard = null;
		if (top == TuneYard.Root)
			top_yard = TuneYard;
		else if (top == EssenceYard.Root)
			top_yard = EssenceYard;
		else if (top == GachaYard.Root)
			top_yard = GachaYard;
		else if (top == BaitYard.Root)
			top_yard = BaitYard;
		
		// The left arrow is hidden on the first yard (tune) and the right arrow on the last
		// (bait).
		leftArrow.SetActive(top_yard != TuneYard);
		rightArrow.SetActive(top_yard != BaitYard);

		if (top_yard != selected)
		{
			// The select sound plays only when moving from an existing selection, so the first
			// selection at startup is silent.
			if (soundSelectYard != null && selected != null)
				NGUITools.PlaySound(soundSelectYard);
			OnSelectYard(top_yard);
		}
	}

	void OnYardListRepositionFinished() {

	}

	/// <summary>
	/// Advances the local yard data by delta seconds, then redraws the list and the buff panel; the
	/// deck is not redrawn on ticks.
	/// </summary>
	void UpdateYardInfo(int delta)
	{
		if(yardInfo != null) 
		{
			yardInfo.Update(delta);
			RefreshYardList();
			RefreshGachaBuff();
		}
	}
	
	void OnSelectYard(YardItem yard)
	{
		// The old entry is deselected first, so its header and buff layer hide before the new one
		// shows.
		if (selected != null)
		{
			selected.Selected = false;
		}

		selected = yard;
		
		// yardType keeps its previous value when the argument is none of the four entries, e.g.
		// null.
		if(selected == TuneYard) yardType = YardType.TUNE; 
		else if(selected == EssenceYard) yardType = YardType.ESSENCE;
		else if(selected == GachaYard) yardType = YardType.GATCHAR_POINT;
		else if (selected == BaitYard)
		{
			yardType = YardType.BAIT;
		}

		if (selected != null)
		{
			selected.Selected = true;
		}

		// The bait entry is redrawn immediately because its buttons depend on Selected.
		if (yardType == YardType.BAIT)
		{
			BaitYard.Refresh(yardInfo.baitYard, yardInfo.yardBuff != null && yardInfo.yardBuff.YardType == YardType.BAIT);
		}
		YardDeck.Root.SetActive(selected != BaitYard);
		BaitYardDeck.Root.SetActive(selected == BaitYard);
		// RefreshDeck then lets BaitYardDeck.Refresh settle the deck and placeholder by production
		// state.
		NGUITools.SetActive(BaitYardDeck.NoBaitYardDeck, selected == BaitYard);
		RefreshDeck();
	}

	private YardDetail SelectedYardDetail
	{
		get
		{
			// Returns null for the bait yard or before data loads; SelectedBaitYardDetail covers
			// only bait, so at most one of the two is non-null.
			if(yardInfo != null && yardType != null) {
				switch(yardType) {
					case YardType.TUNE: return yardInfo.tuneYard;
					case YardType.ESSENCE: return yardInfo.essenceYard;
					case YardType.GATCHAR_POINT: return yardInfo.gatcharPointYard;
				}
			}
			return null;
		}
	}

	private BaitYardDetail SelectedBaitYardDetail
	{
		get
		{
				if (yardInfo != null && yardType != null)
				{
						switch (yardType)
						{
						case YardType.BAIT:
								return yardInfo.baitYard;
						}
				}
				return null;
		}
	}

	void RefreshDeck()
	{
		// Draws whichever deck view matches the selected yard's kind.
		if(yardInfo != null && yardType != null) 
		{
			YardDetail yardDetail = SelectedYardDetail;
			BaitYardDetail baitYardDetail = SelectedBaitYardDetail;
			if (yardDetail != null)
			{
				YardDeck.Refresh((YardType)yardType, yardDetail);
			}
			else if (baitYardDetail != null)
			{
				BaitYardDeck.Refresh(baitYardDetail);
			}
		}
	}

	/// <summary>
	/// Panel-wide header mode, starting at PRODUCTIVITY and copied into the three common yards on
	/// each list refresh.
	/// </summary>
	CommonYardItem.HeaderDisplayStatus headerDisplayStatus = CommonYardItem.HeaderDisplayStatus.PRODUCTIVITY;

	void ToggleHeaderDisplayStatus()
	{
		if (headerDisplayStatus == CommonYardItem.HeaderDisplayStatus.LEFT_TIME)
			headerDisplayStatus = CommonYardItem.HeaderDisplayStatus.PRODUCTIVITY;
		else
			headerDisplayStatus = CommonYardItem.HeaderDisplayStatus.LEFT_TIME;
	}

	float RefreshYardList()
	{
		TuneYard.headerDisplayStatus = headerDisplayStatus;
		EssenceYard.headerDisplayStatus = headerDisplayStatus;
		GachaYard.headerDisplayStatus = headerDisplayStatus;
	

		// The buffed flag is true when the single yard buff targets this type. The event flag
		// needs a matching daily event type that is in time.
		float maxTuneTime = TuneYard.Refresh(yardInfo.tuneYard, MaxGatherEffectTime, 
			yardInfo.yardBuff != null && yardInfo.yardBuff.YardType == YardType.TUNE,
			Constant.dailyEvent != null && Constant.dailyEvent.eventType == DailyEventType.TUNE_YARD && Constant.dailyEvent.isInTime);

		float maxEssenceTime = EssenceYard.Refresh(yardInfo.essenceYard, MaxGatherEffectTime,
		    yardInfo.yardBuff != null && yardInfo.yardBuff.YardType == YardType.ESSENCE,
			Constant.dailyEvent != null && Constant.dailyEvent.eventType == DailyEventType.ESSENCE_YARD && Constant.dailyEvent.isInTime);

		float maxGachaTime = GachaYard.Refresh(yardInfo.gatcharPointYard, MaxGatherEffectTime,
			yardInfo.yardBuff != null && yardInfo.yardBuff.YardType == YardType.GATCHAR_POINT,
			Constant.dailyEvent != null && Constant.dailyEvent.eventType == DailyEventType.GATCHAR_POINT_YARD && Constant.dailyEvent.isInTime);

		BaitYard.Refresh(
			yardInfo.baitYard, 
			yardInfo.yardBuff != null && yardInfo.yardBuff.YardType == YardType.BAIT);

		// The longest slider tween among the common yards; the bait yard has no tween.
		return Mathf.Max(maxTuneTime, maxEssenceTime, maxGachaTime);
	}

	void RefreshGachaBuff()
	{
		GachaBuff.Refresh(yardInfo);
	}
	
	void Refresh(YardInfo info=null, bool showEffect=true)
	{
		// A null info keeps the current data. lastTime is reset so the next tick is a full second
		// after fresh data arrives.
		this.lastTime = Time.realtimeSinceStartup;

		yardInfo = info ?? yardInfo;
		Player player = SessionUtil.FindPlayer();
		// While the tutorial is incomplete, the local values are forced into the tutorial's
		// before-gather or after-gather state, whatever the server sent.
		if (player != null && player.tutorialStatus != TutorialStatus.COMPLETE)
		{
			if (tutorialDone)
			{
				player.essence = player.maxEssence;
				
				SceneManager.HeaderPanel.OnPlayerDataChange(player, player);
				yardInfo.essenceYard.currentProduction = 0;
				yardInfo.essenceYard.maxProduction = player.maxEssence;
				yardInfo.tuneYard.currentProduction = yardInfo.tuneYard.maxProduction = 0;
			}
			else
			{
				player.essence = 0;

				SceneManager.HeaderPanel.OnPlayerDataChange(player, player);
				yardInfo.essenceYard.currentProduction = yardInfo.essenceYard.maxProduction = player.maxEssence;
				yardInfo.tuneYard.currentProduction = yardInfo.tuneYard.maxProduction = 0;
			}
		}

		YardDeck.HighlightCost();
		// Restarts the bait countdown from the fresh remaining seconds.
		BaitYard.ResetStartTime();

		float maxEffectTime = RefreshYardList();
		RefreshDeck();
		RefreshGachaBuff();

		if(showEffect) {
			// The header's resource animation lasts as long as the longest slider tween, so both
			// finish together.
			SceneManager.HeaderPanel.AnimateLastChange(maxEffectTime);
		}
	}
	
	DeckType DeckType {
		get {
			// Throws when no yard is selected.
			if(yardType != null) {
				switch(yardType) {
					case YardType.TUNE:
						return DeckType.TUNE_YARD;
					case YardType.ESSENCE:
						return DeckType.ESSENCE_YARD;
					case YardType.GATCHAR_POINT:
						return DeckType.GATCHAR_POINT_YARD;
					case YardType.BAIT:
						return DeckType.BAIT_YARD;
				}
			}
			throw new Exception("No DeckType");
		}
	}
	
	/// <summary>
	/// Called by Restore after the inventory returns a monster. It tags the monster with the slot
	/// for the current deck type, appends it to a copy of the deck, sends the whole deck and
	/// refreshes from the reply.
	/// </summary>
	void OnSelectCard(Monster monster, MonsterCard card)
	{
		DeckType type = DeckType;
		if(type == DeckType.BAIT_YARD)
		{
			throw new Exception("No Bait yard monster");
		}
		else
		{
			List<Monster> deck = YardDeck.Deck;
			monster.AddDeckType(DeckType, card.SlotNumber);
			deck.Add(monster);
			SceneManager.InventoryData.UpdateYardDeck(UpdateYardDeckData.FromMonsterList(DeckType, deck), 
			                                          r => { Refresh(r); });
		}
	}
	
	void OnClickYardDeckCard(MonsterCard card)
	{
		// An empty slot opens the inventory in single-select mode with the current cost and the
		// cost cap; the slot is remembered for Restore.
		if(card.Monster == null) {
			int cost = 0;
			YardDeck.Deck.ForEach(delegate(Monster m) {
				cost += m.deckCost;
			});
			this.selectedSlot = card;
			MonsterInventoryParams param = new MonsterInventoryParams() {
				deckCost = cost,
				maxDeckCost = SelectedYardDetail.maxDeckCost
			};
			SceneManager.ShowPanel("MonsterInventoryPanel", new object[] { MonsterInventoryMode.YARD_SINGLE_SELECT, param });
		}
		else {
			Monster m = card.Monster;
			Player player = SessionUtil.FindPlayer();
			string confirmKey = Localization.Localize("YARD_REMOVE_CONFIRM");
			// Removing a monster whose skill raises max production may lose production above the
			// base cap. Loss = min(current − base max, base max × percent ÷ 100). For example,
			// base 1000, 20% and current 1150 give min(150, 200) = 150.
			if (player != null && m.workerSkill != null 
			    && m.workerSkill.increaseMaxProductionPrecent > 0)
			{
				int maxProduction = 0;
				double currentProdution = 0;
				switch (this.DeckType)
				{
					case DeckType.TUNE_YARD:
						maxProduction = player.maxYardTune;
						currentProdution = yardInfo.tuneYard.currentProduction;
						break;
					case DeckType.ESSENCE_YARD:
						maxProduction = player.maxYardEssence;
						currentProdution = yardInfo.essenceYard.currentProduction;
						break;
					case DeckType.GATCHAR_POINT_YARD:
						maxProduction = player.maxYardGatcharPoint;
						currentProdution = yardInfo.gatcharPointYard.currentProduction;
						break;
				}
				if (currentProdution > maxProduction)
				{
					double increaseProduction = maxProduction * m.workerSkill.increaseMaxProductionPrecent / 100;
					double decreasedProduction = Mathf.Min((float)(currentProdution - maxProduction), (float)increaseProduction);
					if (decreasedProduction > 0)
					{
						confirmKey = string.Format(Localization.Localize("YARD_REMOVE_OHNO_CONFIRM"), Mathf.FloorToInt((float)decreasedProduction));
					}
				}
			}
				
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, 
			                                       confirmKey,
			delegate() {
				// On OK, the monster is removed from a copy of the deck and the whole deck is
				// sent.
				List<Monster> deck = YardDeck.Deck;
				deck.Remove(card.Monster);
				SceneManager.InventoryData.UpdateYardDeck(UpdateYardDeckData.FromMonsterList(DeckType, deck), 
				                                          r => { Refresh(r); });
			});
		}
	}

	/// <summary>
	/// Slot buttons map to deck positions 0 to 2.
	/// </summary>
	void OnClickYardDeckSlot1()
	{
		OnClickYardDeckCard(YardDeck.Monsters[0].UI.Card);
	}

	void OnClickYardDeckSlot2()
	{
		OnClickYardDeckCard(YardDeck.Monsters[1].UI.Card);
	}

	void OnClickYardDeckSlot3()
	{
		OnClickYardDeckCard(YardDeck.Monsters[2].UI.Card);
	}

	Monster pressedMonster;
	/// <summary>
	/// Temporarily puts prevWorkerSkill back so the info panel shows it; pressedMonster is
	/// remembered so Restore can move the skill out again.
	/// </summary>
	void OnLongPressYardDeckCard(MonsterCard card)
	{
		if (card.Monster != null)
		{
			if (card.Monster.prevWorkerSkill != null) 
			{
				card.Monster.workerSkill = card.Monster.prevWorkerSkill;
				pressedMonster = card.Monster;
			}
			SceneManager.ShowPanel("MonsterInfoPanel", new object[] { card.Monster });
		}
	}

	void OnClickBaitCardPanel()
	{
		SceneManager.ShowPanel("BaitYardDeckPanel", new object[] { yardInfo.baitYard });
	}

	void OnClickBaitCard(BaitCard card)
	{
		OnClickBait();
	}

	/// <summary>
	/// A completed bait only shows a message, a producing bait asks to cancel, and an idle bait
	/// yard opens the bait deck panel.
	/// </summary>
	void OnClickBait()
	{
		if (yardInfo.baitYard != null)
		{
			if (yardInfo.baitYard.baitProductState == BaitProductState.COMPLETE)
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK,
					"YARD_CONFIRM_CANCEL_FULL_BAIT",null, null);
			}
			else if (yardInfo.baitYard.baitProductState != BaitProductState.NOT_PRODUCT)
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL,
					"YARD_CONFIRM_CANCLE_BAIT",
					delegate() { StartCoroutine(CancelBait()); }, null);
			}
			else {
				SceneManager.ShowPanel("BaitYardDeckPanel", new object[] { yardInfo.baitYard });
			}
		}
	}

	IEnumerator CancelBait()
	{
		// The server reply after cancelling redraws the panel.
		yield return StartCoroutine(ApiRequestFactory.CancelBait().Send<YardInfo>(delegate(YardInfo r) {
			Refresh(r);
		}));
	}

	void OnClickBaitYardDeckCard(MonsterCard card)
	{
		SceneManager.ShowPanel("BaitYardDeckPanel", new object[] { yardInfo.baitYard});
	}
	
	/// <summary>
	/// Compares the player's value now with playerCache captured in GatherYard. The full-storage
	/// message appears only when the gain is positive, the player is full in that money, and a
	/// message was built; bait has its own popup. The panel refreshes and isGathering is cleared
	/// either way.
	/// </summary>
	void onComplateGather(YardInfo info)
	{
		Player p = SessionUtil.FindPlayer();
		MoneyType type = MoneyType.TUNE;
		if (p != null && playerCache != null)
		{
			int increaseValue = 0;
			string message = null;

			switch (gatherYardType)
			{
			case YardType.TUNE:
				increaseValue = p.tune - playerCache.tune;
				type = MoneyType.TUNE;
				message = String.Format("[ffff00][tune:{0:N0}][-] {1}", increaseValue, Localization.Localize("%TUNE"));
				break;
			case YardType.ESSENCE:
				increaseValue = p.essence - playerCache.essence;
				type = MoneyType.ESSENCE;
				message = String.Format("[ffff00][essence:{0:N0}][-] {1}", increaseValue, Localization.Localize("%E"));
				break;
			case YardType.GATCHAR_POINT:
				increaseValue = p.gatcharPoint - playerCache.gatcharPoint;
				type = MoneyType.GATCHAR_POINT;
				message = String.Format("[ffff00][gacha:{0:N0}][-] {1}", increaseValue, Localization.Localize("%GP"));
				break;
			case YardType.BAIT:
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK,
				                                       "GATHER_COMPLETE_BAIT", null, null);
				break;
			}

			if (increaseValue > 0 && p.HasFullMoney(type) && !string.IsNullOrEmpty(message))
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, 
				                                       String.Format(Localization.Localize("GATHER_COMPLETE"), message), null, null);
			}
		}

		Refresh(info);
		isGathering = false;
	}
	
	/// <summary>
	/// isGathering blocks further gather clicks until onComplateGather handles the reply.
	/// </summary>
	void GatherYard(YardType yardType)
	{
		Player player = SessionUtil.FindPlayer();
		playerCache = player;
		gatherYardType = yardType;

		isGathering = true;
		StartCoroutine(
		    ApiRequestFactory.GatherYard(yardType).Send<YardInfo>(r => onComplateGather(r)));
	}
	
	bool isGathering;
	void OnClickGatherTune()
	{
		if (isGathering) return;

		Player p = SessionUtil.FindPlayer();

		// Gathering is refused when the player already holds the maximum of that resource.
		if (p.tune >= p.maxTune)
		{
			SceneManager.ShowMessage("ALREADY_MAX_TUNE");
			return;
		}
		GatherYard(YardType.TUNE);

	}

	void OnClickGatherEssence()
	{
		if (isGathering) return;
		Player p = SessionUtil.FindPlayer();
		if (p.essence >= p.maxEssence)
		{
			SceneManager.ShowMessage("ALREADY_MAX_ESSENCE");
			return;
		}
		GatherYard(YardType.ESSENCE);
	}

	void OnClickGatherGacha()
	{
		if (isGathering) return;
		Player p = SessionUtil.FindPlayer();
		if (p.gatcharPoint >= p.maxGatcharPoint)
		{
			SceneManager.ShowMessage("ALREADY_MAX_GATCHAR_POINT");
			return;
		}
		GatherYard(YardType.GATCHAR_POINT);
	}

	void OnClickGatherBait()
	{
		if (isGathering) return;
		GatherYard(YardType.BAIT);
	}

	/// <summary>
	/// Hands off to the help gacha panel, which calls back through onAnimationComplete.
	/// </summary>
	void RequestGacha(bool free)
	{
		helpGachaPanel.parentYardPanel = this;
		helpGachaPanel.PlayBuff(free);
	}

	void OnClickGachaBuff()
	{
		Player p = SessionUtil.FindPlayer();
		if (p == null)
		{
			return;
		}

		// Unavailable shows an alert. A paid request the player cannot afford opens the charge
		// popup, and an affordable one asks for confirmation with the fee. A free one runs
		// directly.
		if (!yardInfo.gatcharAvailable)
		{
			SceneManager.Popup("AlertPopup").Show(CommonPopup.ButtonType.OK, "ALERT_BUFF_GACHA_NOT_AVAILABLE");
		}
		else if (!yardInfo.freeGatchar)
		{
			if (!p.HasMoney(MoneyType.NEP, yardInfo.gatcharFee))
			{
				SceneManager.PopupChargeMoney(MoneyType.NEP);
			}
			else
			{
				string desc = string.Format(Localization.instance.Get("CONFIRM_BUFF_GACHA_FMT"), yardInfo.gatcharFee);
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, desc, delegate
				{
					RequestGacha(false);
				});
			}
		}
		else 
		{
			RequestGacha(true);
		}
	}

	public override void Hide(bool onGoBack)
	{
		base.Hide(onGoBack);
	}

	/// <summary>
	/// Runs when another panel returns here. It first undoes the long-press skill restore, then
	/// treats a Monster parameter as the inventory choice for selectedSlot and a YardInfo parameter
	/// as fresh data.
	/// </summary>
	public override void Restore(object param)
	{
		if (pressedMonster != null)
		{
			pressedMonster.prevWorkerSkill = pressedMonster.workerSkill;
			pressedMonster.workerSkill = null;
			pressedMonster = null;
		}

		if (param != null)
		{
			if (param is Monster)
				OnSelectCard(param as Monster, selectedSlot);
			else if (param is YardInfo)
				Refresh(param as YardInfo);

		}
		selectedSlot = null;
		base.Restore(null);
	}

	private void OnPressSkill1()
	{
		// Shows the active skill or, if it was cleared for another yard type, the stored one. The
		// popup's x offset differs per slot (-180, -120, -60).
		if(this.YardDeck.Monsters.Length >= 1 && this.YardDeck.Monsters[0] != null &&
		   this.YardDeck.Monsters[0].Monster != null)
		{
			if(this.YardDeck.Monsters[0].Monster.workerSkill != null ||
			   this.YardDeck.Monsters[0].Monster.prevWorkerSkill != null)
			{
                SkillInfoPopup popup = this.SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup");
                popup.Reposition(new Vector3(-180, 0, 0));
                popup.Show(this.YardDeck.Monsters[0].Monster.workerSkill ??
			              this.YardDeck.Monsters[0].Monster.prevWorkerSkill);
			}
		}
	}

	private void OnPressSkill2()
	{
		if(this.YardDeck.Monsters.Length >= 2 && this.YardDeck.Monsters[1] != null &&
		   this.YardDeck.Monsters[1].Monster != null)
		{
			if(this.YardDeck.Monsters[1].Monster.workerSkill != null ||
			   this.YardDeck.Monsters[1].Monster.prevWorkerSkill != null)
			{
                SkillInfoPopup popup = this.SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup");
                popup.Reposition(new Vector3(-120, 0, 0));
                popup.Show(this.YardDeck.Monsters[1].Monster.workerSkill ??
			              this.YardDeck.Monsters[1].Monster.prevWorkerSkill); 
			}
		}
	}

	private void OnPressSkill3()
	{
		if(this.YardDeck.Monsters.Length >= 3 && this.YardDeck.Monsters[2] != null &&
		   this.YardDeck.Monsters[2].Monster != null)
		{
			if(this.YardDeck.Monsters[2].Monster.workerSkill != null ||
			   this.YardDeck.Monsters[2].Monster.prevWorkerSkill != null)
			{
                SkillInfoPopup popup = this.SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup");
                popup.Reposition(new Vector3(-60, 0, 0));
                popup.Show(this.YardDeck.Monsters[2].Monster.workerSkill ??
			              this.YardDeck.Monsters[2].Monster.prevWorkerSkill); 
			}
		}
	}

	private void OnReleaseSkill()
	{
	}
}
