/*
 * Holds a bait's shop and display data, keeping the bait type as a string that is converted to the
 * BaitType enum on demand.
 */
namespace Zenrilin.Model {
	using System;
	using System.Collections.Generic;

	using Zenrilin;

	public class BaitProduct {

		public int baitNum;

		public string baitType;

		public string baitName;

		public string baitDescription;

		public MonsterCollectionData effectiveMonster;

		public List<Product> products;

		public List<ThemeStageInfo> effectiveStages;

		public int amount;

		public BaitShowType baitShowType;

		public bool shopBait;

		/// <summary>
		/// Parsed on every read with case-sensitive Enum.Parse, so a null string or a name not in
		/// BaitType throws.
		/// </summary>
		public BaitType BaitType {
			get {
				return (BaitType) Enum.Parse(typeof(BaitType), this.baitType);
			}
		}

	}

}
