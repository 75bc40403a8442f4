/*
 * A yard buff whose yard type and buff type are strings, parsed into enums by two properties.
 */
namespace Zenrilin.Model {
	using System;
	using Zenrilin;
	
	
	public class YardBuff {
		
		public int buffNum;
		
		public string buffName;
		
		public string buffDescription;
		
		public string yardType;
		
		public string buffType;
		
		/// <summary>
		/// Enum.Parse is case-sensitive and throws for null or unknown names; the buff type
		/// property below behaves the same way.
		/// </summary>
		public YardType YardType {
			get {
				return (YardType) Enum.Parse(typeof(YardType), this.yardType);
			}
		}

		public YardBuffType getYardBuffType{
			get{ return (YardBuffType) Enum.Parse(typeof(YardBuffType), this.buffType);}
		}
		

	}
}
