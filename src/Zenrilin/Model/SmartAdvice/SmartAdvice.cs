/*
 * Defines one advice entry: where it may appear (scene and check point), what its button does, and
 * the conditions that must all hold. CheckCondition first filters by scene and check point. It
 * then passes the combat result and stage parameters to the conditions that use them, and
 * evaluates each condition in order.
 */
namespace Zenrilin.Model.SmartAdvice {
	
	using Zenrilin;
	using Zenrilin.Support;

	using System.Collections.Generic;

	
	public class SmartAdvice{
		public int id;
		public string descriptionLocalizeKey;
		private string sceneName;
		private CheckPoint checkPoint;
		public string actionScene;
		public ButtonType buttonType;
		public string actionButtonLabelKey;
		private List<ICondition> conditions;
		public int timeLimit;
		public object parameterObject;
		public bool closeButton = true;

		public SmartAdvice(
			int id, 
			string description = "", 
			string scene = "", 
			CheckPoint checkPoint = CheckPoint.ENTER,
			ButtonType type = ButtonType.NONE, 
			string actionScene = "",
			string actionButtonLabelKey = "", 
			object parameter = null, 
			ICondition[] conditions = null, 
			int timeLimit = 0,
			bool closeButton = true)
		{
			this.id = id;
			this.sceneName = scene;
			// An empty description defaults to a key built from the id padded to two digits; for
			// example, id 7 gives ADVICE_ID_07. The button label key follows the same pattern with
			// a _BUTTON suffix.
			this.descriptionLocalizeKey = string.IsNullOrEmpty(description)? string.Format("ADVICE_ID_{0:00}", id): description;

			// Stays null when no conditions are given, which makes CheckCondition return false in
			// every case.
			if(conditions != null) this.conditions = new List<ICondition>(conditions);

			this.checkPoint = checkPoint;
			this.buttonType = type;
			this.actionScene = actionScene;
			this.parameterObject = parameter;
			this.actionButtonLabelKey = string.IsNullOrEmpty(actionButtonLabelKey) ? string.Format("ADVICE_ID_{0:00}_BUTTON", id) : actionButtonLabelKey;
			this.timeLimit = timeLimit;
			this.closeButton = closeButton;
		}

		public bool CheckCondition(string scene, CheckPoint checkPoint, CombatResult result=null, StageStartParam param=null)
		{
			// An empty sceneName matches any scene; otherwise the names are compared
			// case-insensitively. A null scene paired with a non-empty sceneName throws.
			if((!string.IsNullOrEmpty(sceneName) && scene.ToLower() != sceneName.ToLower()) || this.checkPoint != checkPoint)
				return false;

			if(conditions == null) return false;

			foreach(var condition in conditions) {

				// The result and parameter are set before each check, so passing null replaces any
				// earlier value and makes that condition fail.
				if(condition is CombatCondition) {
					CombatCondition comb = (CombatCondition)condition;
					comb.SetCombatResult(result);
				} else if (condition is StageCondition) {
					StageCondition stageCondition = (StageCondition)condition;
					stageCondition.SetParameter(param);
				}
				if(!condition.CheckCondition()) return false;
			}
			
			return true;
		}
		
	}
}
