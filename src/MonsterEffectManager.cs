using UnityEngine;

/// <summary>
/// Shows a sprite effect over the monster; the mesh stays hidden while no effect plays.
/// </summary>
public class MonsterEffectManager : MonoBehaviour {

	public tk2dSpriteAnimator monsterAnimator;
	bool isPlay;
	
	// Use this for initialization
	void Start () {
		base.GetComponent<MeshRenderer>().enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Play() is re-issued every frame while active to keep the current clip running.
		if (isPlay) monsterAnimator.Play();
	}
	
	private void PlayEffect(string clipName)
	{
		monsterAnimator.Play (clipName);
		base.GetComponent<MeshRenderer>().enabled = true;
		isPlay = true;
	}
	
	private void StopEffect()
	{
		monsterAnimator.Stop ();
		base.GetComponent<MeshRenderer>().enabled = false;
		isPlay = false;
	}
}
