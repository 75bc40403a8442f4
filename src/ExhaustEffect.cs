using UnityEngine;

/// <summary>
/// The Exhaust effect: its clip plays on the enemy and the effect follows the enemy while the
/// debuff lasts. The skill removes it with the DestroyAnimator message.
/// </summary>
public class ExhaustEffect : MonoBehaviour
{
	private CombatPlayManager gameManager;

	public void PlayAnimationClip(string clipName, CombatPlayManager gameManager)
	{
		this.gameManager = gameManager;
		FollowMonster();

		tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();
		if (animator != null)
		{
			animator.Play(clipName);
		}
	}

	void LateUpdate()
	{
		FollowMonster();
	}

	void FollowMonster()
	{
		if (gameManager != null && gameManager.monsterMoveManager != null)
		{
			transform.position = gameManager.monsterMoveManager.transform.position;
		}
	}

	public void DestroyAnimator()
	{
		Destroy(gameObject);
	}
}
