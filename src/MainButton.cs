/*
 * Drives one button's badges and counter label from cached state. Each public setter only stores a
 * value and raises needInitialize, and the next Update pushes all of it to the child objects in
 * one Initialize pass, so several setter calls in one frame cost a single refresh. Awake runs the
 * same pass once with the defaults, which hides every tag and the counter.
 */
using UnityEngine;

public class MainButton : MonoBehaviour {

	public GameObject holdingEvent;
	public GameObject newTag;
	public GameObject lockTag;
	public GameObject specialTag;
	public UILabel counterLabel;

	public string counterFormat;

	private bool isNew = false;
	private bool isHoldingEvent = false;
	private int countMax = 0;
	private int countCurrent = 0;
	private bool needInitialize = false;
	private string counterMsg;
	private bool isSpecial;
	private bool isLocked;

	void Awake() {
		Initialize();
	}

	/// <summary>
	/// Each child reference is optional and is skipped when unassigned. A non-empty counterMsg wins
	/// over the numbers. Otherwise, current 3 and max 10 with no counterFormat give "3/10", and the
	/// label stays hidden while max is 0 or less.
	/// </summary>
	private void Initialize() {
		if (holdingEvent != null) {
			this.holdingEvent.SetActive(this.isHoldingEvent);
		}

		if (counterLabel != null) {
			if (string.IsNullOrEmpty(counterMsg)) {
				string format = string.IsNullOrEmpty(counterFormat) ? "{0}/{1}" : counterFormat;
				counterLabel.text = string.Format(format, this.countCurrent, this.countMax);
				counterLabel.gameObject.SetActive(this.countMax > 0);
			} else {
				counterLabel.text = this.counterMsg;
				counterLabel.gameObject.SetActive(true);
			}
		}

		if (this.newTag != null) {
			this.newTag.SetActive(this.isNew);
		}

		if (this.specialTag != null) {
			this.specialTag.SetActive(this.isSpecial);
		}

		if (this.lockTag != null) {
			this.lockTag.SetActive(this.isLocked);
		}
	}

	public void SetCounter(int current, int max) {
		// This overload does not clear counterMsg, so a message set earlier still takes precedence
		// over these numbers.
		this.countCurrent = current;
		this.countMax = max;
		this.needInitialize = true;
	}

	public void SetCounter(string msg) {
		this.countMax = 0;
		this.counterMsg = msg;
		this.needInitialize = true;
	}

	public void SetEvent(bool isEvent) {
		this.isHoldingEvent = isEvent;
		this.needInitialize = true;
	}

	public void NewTag(bool isNew) {
		this.isNew = isNew;
		this.needInitialize = true;
	}

	public void SetSpecialTag(bool val) {
		this.isSpecial = val;
		this.needInitialize = true;
	}

	public void SetLock(bool val) {
		this.isLocked = val;
		this.needInitialize = true;
	}

	void Update() {
		if (needInitialize) {
			needInitialize = false;
			Initialize();
		}
	}

	void UpdateCounter(string msg) {
		if (counterLabel != null) {
			counterLabel.text = this.counterMsg;
			counterLabel.gameObject.SetActive(true);
		}
	}
}
