namespace Zenrilin.Model.SmartAdvice {

	/// <summary>
	/// What the button of an advice does: open actionScene, hand parameterObject back to the
	/// owner, open a product, or show the expert advice popup.
	/// </summary>
	public enum ButtonType {
		NONE,
		MOVE_TO_SCENE,
		SEND_PARAMETER,
		PRODUCT,
		EXPERT_SMART_ADVICE,
	}
}
