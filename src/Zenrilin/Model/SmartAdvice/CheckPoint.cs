namespace Zenrilin.Model.SmartAdvice {

	/// <summary>
	/// Moment at which the advices are checked.
	/// </summary>
	public enum CheckPoint {
		ENTER,
		LEAVE,
		COMPLETE_EXPAND_SLOT,
		COMPLETE_TIER_UP,
		RESERVED_1,
		RESERVED_4,
		RESERVED_5,
		RESERVED_7,
	}
}
