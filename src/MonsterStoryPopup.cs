/*
 * Shows a monster's story text in a popup, taken from a Monster or a MonsterCollectionData entry;
 * Hide deactivates and then destroys the popup object, so each instance is shown once.
 */
using UnityEngine;
using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Support;

[AddComponentMenu("Zenrilin/Popup/MonsterStoryPopup")]
public class MonsterStoryPopup : MonoBehaviour {
	public UILabel Story;
	
	public void Show (string story) {
		Story.text = story;
		
		gameObject.SetActive(true);
	}

	public void Show (Monster monster) {
		Show(monster.monsterStory);
	}
	
	public void Show (MonsterCollectionData monster) {
		Show(monster.monsterStory);
	}

	public void Hide () {
		gameObject.SetActive(false);

		Destroy(gameObject);
	}

	private void OnClickBG () {
		Hide();
	}

	private void OnBackButtonPressed () {
		Hide();
	}
}
