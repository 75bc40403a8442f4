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
		// Once the current clip has finished playing, the effect is stopped and hidden.
		if (isPlay && !monsterAnimator.Playing) StopEffect();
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
