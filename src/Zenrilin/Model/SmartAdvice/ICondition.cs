namespace Zenrilin.Model.SmartAdvice {

	/// <summary>
	/// A condition that must pass for an advice to show.
	/// </summary>
	public interface ICondition {

		bool CheckCondition();
	}
}
