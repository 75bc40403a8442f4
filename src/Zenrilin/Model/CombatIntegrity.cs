using System;
using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// Anti-tamper store of the combat values (combo "CB", skill points "SP", the HP of each
	/// combat stat). Every change of a guarded value goes through IsIntegrityValue, which keeps a
	/// masked copy and a check copy of the value. A value that was changed without going through
	/// the store no longer matches its copy: the check fails and isChangedValue is set, which the
	/// stage report passes on to the server.
	/// A key is taken as it is the first time it is seen, because a value may already hold
	/// something when a new store is made (a retry keeps the skill points).
	/// </summary>
	public class CombatIntegrity
	{
		private Dictionary<string, int> maskedValues;
		private Dictionary<string, int> checkValues;
		private int valueMask;
		private int checkMask;

		/// <summary>
		/// Set once any check has failed since Init.
		/// </summary>
		public bool isChangedValue { get; private set; }

		public void Init()
		{
			maskedValues = new Dictionary<string, int>();
			checkValues = new Dictionary<string, int>();
			Random random = new Random();
			valueMask = random.Next(int.MinValue, int.MaxValue);
			checkMask = random.Next(int.MinValue, int.MaxValue);
			isChangedValue = false;
		}

		/// <summary>
		/// Accepts the change from current to next only if current is the value the store holds
		/// for the key; then next is stored. Returns false, and stores nothing, if current was
		/// changed behind the store's back.
		/// </summary>
		public bool IsIntegrityValue(string key, int current, int next)
		{
			if (!IsRightValue(key, current))
			{
				return false;
			}
			Store(key, next);
			return true;
		}

		/// <summary>
		/// True if value is the value the store holds for the key.
		/// </summary>
		public bool IsRightValue(string key, int value)
		{
			int masked;
			if (!maskedValues.TryGetValue(key, out masked))
			{
				Store(key, value);
				return true;
			}

			if ((masked ^ valueMask) == value && (checkValues[key] ^ checkMask) == ~value)
			{
				return true;
			}

			isChangedValue = true;
			return false;
		}

		private void Store(string key, int value)
		{
			maskedValues[key] = value ^ valueMask;
			checkValues[key] = ~value ^ checkMask;
		}
	}
}
