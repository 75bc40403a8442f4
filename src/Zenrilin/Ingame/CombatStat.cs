using System.Collections.Generic;
using Zenrilin.Ingame;
using Zenrilin.Model;

/// <summary>
/// Phase clock of one enemy. The enemy's phases run in phaseOrder and start over after the last
/// one; each phase gets a fresh ICombat of its combat type, initialised with the critical rates
/// and factors of both sides, and handed to every pad. The pad pop counts of the manager start
/// at 0 in every phase.
/// </summary>
public class CombatStat
{
	private Enemy enemy;
	private CombatPlayManager manager;
	private List<MonsterPhaseData> phaseDatas;
	private int phaseIndex;
	private ICombat combat;
	private Phase currentPhase;
	private Phase beforePhase;

	public CombatStat(Enemy enemy, CombatPlayManager manager)
	{
		this.enemy = enemy;
		this.manager = manager;
		phaseDatas = new List<MonsterPhaseData>(enemy.monsterPhaseDatas);
		phaseDatas.Sort((a, b) => a.phaseOrder.CompareTo(b.phaseOrder));

		phaseIndex = 0;
		StartPhase();
		beforePhase = currentPhase;
	}

	private void StartPhase()
	{
		MonsterPhaseData phaseData = phaseDatas[phaseIndex];

		switch (phaseData.GetCombatType())
		{
		case CombatType.PATTERN:
			combat = new CombatPattern();
			break;
		case CombatType.TIC_DEPENDENT:
			combat = new CombatTicDependent();
			break;
		case CombatType.TIC_INDEPENDENT:
			combat = new CombatTicInDependent();
			break;
		case CombatType.CONTINUOUS:
		default:
			combat = new CombatContinuous();
			break;
		}

		PlayerCombatStat playerCombatStat = manager.GetPlayerCombatStat();
		combat.Init(phaseData, playerCombatStat.GetCriticalRate(), (float)enemy.criticalAttackRate, (float)enemy.criticalAttackFactor, playerCombatStat.GetCriticalFactor(), manager);
		currentPhase = phaseData.GetPhaseType();

		// The pads report taps, timeouts and cool downs to the combat of the running phase.
		foreach (Pad pad in manager.padsList)
		{
			pad.combatManager = combat;
		}

		manager.amoebaPopCount = 0;
		manager.movingPadPopCount = 0;
	}

	public ICombat GetCombat()
	{
		return combat;
	}

	public Phase GetCurrentPhase()
	{
		return currentPhase;
	}

	public Phase GetBeforePhase()
	{
		return beforePhase;
	}

	/// <summary>
	/// Moves on to the next phase of the enemy.
	/// </summary>
	public void PhaseChange()
	{
		beforePhase = currentPhase;
		phaseIndex = (phaseIndex + 1) % phaseDatas.Count;
		StartPhase();
	}

	/// <summary>
	/// Length of the current phase in seconds.
	/// </summary>
	public float GetPhaseTime()
	{
		return (float)phaseDatas[phaseIndex].phaseTime;
	}

	/// <summary>
	/// Time limit of the fight against this enemy in seconds.
	/// </summary>
	public float GetCombatTime()
	{
		return enemy.combatSec;
	}

	public float GetTicInterval()
	{
		return combat.GetTicInterval();
	}

	public float GetPhaseInterval()
	{
		return (float)phaseDatas[phaseIndex].phaseInterval;
	}

	public string GetEnemyDebugData()
	{
		return "Enemy : " + enemy.monsterName + " (" + enemy.monsterNum + ") Lv " + enemy.level +
			"\nPhase : " + (phaseIndex + 1) + " / " + phaseDatas.Count + " " + phaseDatas[phaseIndex].phaseType + " " + phaseDatas[phaseIndex].combatType +
			"\nEnemy AttackPower : " + enemy.attackPower + " / CritRate : " + enemy.criticalAttackRate + " / CritFactor : " + enemy.criticalAttackFactor;
	}

	/// <summary>
	/// Ends the fight: every pad of the current phase breaks.
	/// </summary>
	public void EndCombat()
	{
		combat.Destory();
	}
}
