/*
 * Flies an essence sprite from a start point to a target over about destTime seconds, then starts
 * the manager's bowl animation and destroys itself. Nothing moves until SetTarget is called,
 * because SetTarget looks up the manager, picks the start and target points and sets fire.
 */
using UnityEngine;

public class ED_GainEssenceEffect : MonoBehaviour
{
	private EssenceDungeonManager gameManager;
	Vector3 sToWPos;
	public Vector3 targetPos;
	private GameObject camera3D;
	public float progressTime;
	public float destTime = 1.0f;
	private bool fire;

	void Start()
	{
		// Each time, the sprite is enlarged to 16 by 16 in its local plane, and z stays at 1.
		this.gameObject.transform.localScale = new Vector3(16, 16, 1);
	}

	void Update()
	{
		if (fire)
		{
			if (progressTime < destTime)
			{
				progressTime += Time.deltaTime;
				// The lerp fraction for each frame is deltaTime over the time still left, so the
				// sprite closes that share of the remaining gap. For example, with destTime 1,
				// progressTime 0.5 after the add and a frame of 0.02, it covers 4% of the rest.
				// The fraction grows as the deadline nears.
				this.gameObject.transform.position = Vector3.Slerp(this.gameObject.transform.position, targetPos, Time.deltaTime / (destTime - progressTime));
			}
			else
			{
				gameManager.BowlAnimationPlay();
				Destroy(this.gameObject);
			}
		}
	}

	public void SetTarget(bool isInCombat)
	{
		camera3D = GameObject.FindWithTag("3DCamera");
		gameManager = GameObject.FindWithTag("EssenceDungeonManager").GetComponent<EssenceDungeonManager>();
		if(isInCombat == true)
		{
			Vector3 monsterPos = new Vector3(GameObject.FindWithTag("monster").transform.position.x, GameObject.FindWithTag("monster").transform.position.y, GameObject.FindWithTag("monster").transform.position.z);
			targetPos = GameObject.FindWithTag("EssenceBowl").transform.position;
			// The monster's world point goes through the 3D camera to screen space, then back to
			// world through the 2D camera at z 0, so the effect starts where the monster shows on
			// screen.
			this.gameObject.transform.position = GameObject.FindWithTag("2DCamera").GetComponent<Camera>().ScreenToWorldPoint(new Vector3(camera3D.GetComponent<Camera>().WorldToScreenPoint(monsterPos).x , camera3D.GetComponent<Camera>().WorldToScreenPoint(monsterPos).y, 0));
		}
		else
		{
			targetPos = gameManager.commonEssence.transform.position;
			this.gameObject.transform.position = new Vector3(gameManager.resultPanel.essenceTail.transform.position.x, gameManager.resultPanel.essenceTail.transform.position.y, gameManager.resultPanel.essenceTail.transform.position.z);
		}

		fire = true;
	}
}
