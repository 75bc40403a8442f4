/*
 * Monster stat block whose + operator adds two blocks field by field.
 */
namespace Zenrilin.Model {
	public class MonsterStat {

		public short hp;
		public short attackPower;
		public short diligency;
		public double criticalAttackRate;
		public double criticalAttackFactor;
		public double combatSec;

		public MonsterStat()
		{
		}

		/// <summary>
		/// The short fields are added as int and cast back, so sums above 32767 wrap to negative
		/// values; for example, 30000 + 5000 gives -30536. A null operand throws
		/// NullReferenceException.
		/// </summary>
		public static MonsterStat operator+(MonsterStat a, MonsterStat b) {
			return new MonsterStat {
				hp = (short) (a.hp + b.hp),
				attackPower = (short) (a.attackPower + b.attackPower),
				diligency = (short) (a.diligency + b.diligency),
				criticalAttackRate = a.criticalAttackRate + b.criticalAttackRate,
				criticalAttackFactor = a.criticalAttackFactor + b.criticalAttackFactor,
				combatSec = a.combatSec + b.combatSec
			};
		}
	}
	
}
