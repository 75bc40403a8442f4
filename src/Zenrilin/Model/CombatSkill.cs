/*
 * Models a combat skill whose stats one equipped gem can boost and whose grade descriptions show
 * gem-adjusted numbers. Each boostable stat keeps a public current field and a private base copy
 * that the first property set captures. Assigning gem restores the bases through ResetStat, then
 * ChangeValueByGem applies the gem's kind, so gems never stack. The description getters rewrite
 * each [number][Pn] tag through DescChangeInfo.
 */
using System;
using System.Text.RegularExpressions;

namespace Zenrilin.Model
{
  	public class CombatSkill
	{
		public int skillNum;
		public string skillGrade;
		public string skillType;
		public string skillUsablePhase;
		/// <summary>
		/// -9999 marks a base not yet captured; the setters' test against -9000 lets only the first
		/// property assignment fill it.
		/// </summary>
		private double __coolTime = -9999;
		/// <summary>
		/// Writing this field directly skips base capture, unlike assigning through the property.
		/// </summary>
		public double _coolTime;
		private double __instantDamagePercent = -9999;
		public double _instantDamagePercent;
		/// <summary>
		/// Has no base copy or property, so neither ResetStat nor a gem changes it.
		/// </summary>
		public double instantDamageMultiply;
		private double __dotDamagePercent = -9999;
		public double _dotDamagePercent;
		private double __dotDamageDuration = -9999;
		public double _dotDamageDuration;
		private double __dotDamageMultiply = -9999;
		public double _dotDamageMultiply;
		private double __buffEffectStat = -9999;
		public double _buffEffectStat;
		private double __buffEffectDuration = -9999;
		public double _buffEffectDuration;
		private int __requireComboCount = -9999;
		public int _requireComboCount;
		public string skillName;
		
		private string _skillDescriptionByS;
		/// <summary>
		/// Gem-adjusted numbers appear only when the parsed grade is S; other grades get the plain
		/// numbers. The stored text must be non-null, since Regex.Matches rejects null.
		/// </summary>
		public string skillDescriptionByS
		{
			get
			{
				if (this.SkillGrade == SkillGrade.S)
				{
					return ChangeDescByGemValue(_skillDescriptionByS, true);
				}
				return ChangeDescByGemValue(_skillDescriptionByS, false);
			}
			set
			{
				_skillDescriptionByS = value;
			}
		}
		private string _skillDescriptionByA;
		/// <summary>
		/// Same rewrite, active for grade A.
		/// </summary>
		public string skillDescriptionByA
		{
			get
			{
				if (this.SkillGrade == SkillGrade.A)
				{
					return ChangeDescByGemValue(_skillDescriptionByA, true);
				}
				return ChangeDescByGemValue(_skillDescriptionByA, false);
			}
			set
			{
				_skillDescriptionByA = value;
			}
		}
		private string _skillDescriptionByB;
		/// <summary>
		/// Same rewrite, active for grade B.
		/// </summary>
		public string skillDescriptionByB
		{
			get
			{
				if (this.SkillGrade == SkillGrade.B)
				{
					return ChangeDescByGemValue(_skillDescriptionByB, true);
				}
				return ChangeDescByGemValue(_skillDescriptionByB, false);
			}
			set
			{
				_skillDescriptionByB = value;
			}
		}
		public string skillCommonDescription;
		public double _coolTimeDescriptionByS;
		public double _coolTimeDescriptionByA;
		public double _coolTimeDescriptionByB;
		/// <summary>
		/// Every stat setter stores the current value and, only while the base is still the
		/// sentinel, records it as the base too.
		/// </summary>
		public double coolTime
        {
            get
			{
				return _coolTime;
			}
			set
			{
				_coolTime = value;
				if (__coolTime < -9000)
				{
					__coolTime = value;
				}
			}
        }
		public double instantDamagePercent
        {
            get
			{
				return _instantDamagePercent;
			}
			set
			{
				_instantDamagePercent = value;
				if (__instantDamagePercent < -9000)
				{
					__instantDamagePercent = value;
				}
			}
        }
		public double dotDamagePercent
        {
            get
			{
				return _dotDamagePercent;
			}
			set
			{
				_dotDamagePercent = value;
				if (__dotDamagePercent < -9000)
				{
					__dotDamagePercent = value;
				}
			}
        }
		public double dotDamageDuration
        {
            get
			{
				return _dotDamageDuration;
			}
			set
			{
				_dotDamageDuration = value;
				if (__dotDamageDuration < -9000)
				{
					__dotDamageDuration = value;
				}
			}
        }
		public double dotDamageMultiply
        {
            get
			{
				return _dotDamageMultiply;
			}
			set
			{
				_dotDamageMultiply = value;
				if (__dotDamageMultiply < -9000)
				{
					__dotDamageMultiply = value;
				}
			}
        }
		public double buffEffectStat
        {
            get
			{
				return _buffEffectStat;
			}
			set
			{
				_buffEffectStat = value;
				if (__buffEffectStat < -9000)
				{
					__buffEffectStat = value;
				}
			}
        }
		public double buffEffectDuration
        {
            get
			{
				return _buffEffectDuration;
			}
			set
			{
				_buffEffectDuration = value;
				if (__buffEffectDuration < -9000)
				{
					__buffEffectDuration = value;
				}
			}
        }
		/// <summary>
		/// The skill's own grade gets the live coolTime, including any gem change; other grades get
		/// the stored field.
		/// </summary>
		public double coolTimeDescriptionByS
        {
            get
			{
				if (this.SkillGrade == SkillGrade.S)
				{
					return coolTime;
				}
				return _coolTimeDescriptionByS;
			}
			set
			{
				_coolTimeDescriptionByS = value;
			}
        }
		public double coolTimeDescriptionByA
        {
            get
			{
				if (this.SkillGrade == SkillGrade.A)
				{
					return coolTime;
				}
				return _coolTimeDescriptionByA;
			}
			set
			{
				_coolTimeDescriptionByA = value;
			}
        }
		public double coolTimeDescriptionByB
        {
            get
			{
				if (this.SkillGrade == SkillGrade.B)
				{
					return coolTime;
				}
				return _coolTimeDescriptionByB;
			}
			set
			{
				_coolTimeDescriptionByB = value;
			}
        }
		public int requireComboCount
        {
            get
			{
				return _requireComboCount;
			}
			set
			{
				_requireComboCount = value;
				if (__requireComboCount < -9000)
				{
					__requireComboCount = value;
				}
			}
        }
		public int requireComboCountDescriptionByS;
		public int requireComboCountDescriptionByA;
		public int requireComboCountDescriptionByB;
		public bool ignoreGrade;
		/// <summary>
		/// Only kinds 9 and 10 of ChangeValueByGem write it, and ResetStat leaves it as it is.
		/// </summary>
		public double gemBonus;
		public GemSlotType gemSlotType;
		
		#region ExtraProperty
		private Gem _gem;
		/// <summary>
		/// ResetStat runs first, so a new gem replaces the last one's effect and null restores the
		/// bases; the bases must be set through the properties before any gem is assigned.
		/// </summary>
		public Gem gem
        {
            get
			{
				return _gem;
			}
			set
			{
				if (value == null)
				{
					ResetStat();
					_gem = null;
				}
				else
				{
					ResetStat();	//기본값으로 세팅
					
					_gem = value;
					ChangeValueByGem(value);
				}
			}
        }
		
		/// <summary>
		/// Works through the properties so the base copies keep their values; kinds other than 7 to
		/// 10 change nothing.
		/// </summary>
		private void ChangeValueByGem(Gem g)
		{
			if (gem == null)
			{
				_gem = g;
			}
			
			switch (gem.gemKind)
			{
			// With factor (1 + gemValue/100) of 1.1, instantDamagePercent 120 becomes 132; damage
			// skills round to 3 decimals and heal skills to 4, midpoints away from zero.
			case 7:	//스킬데미지 증가
				if (!IsHealSkill(skillNum))	//힐 스킬이 아니라면
				{
					instantDamagePercent = System.Math.Round(instantDamagePercent * (1 + (gem.gemValue / 100)), 3, System.MidpointRounding.AwayFromZero);
					
					// Skills 11, 42 and 43 keep their dot damage under this gem.
					if (skillNum != 11 && skillNum != 42 && skillNum != 43)
					{
						dotDamagePercent = System.Math.Round(dotDamagePercent * (1 + (gem.gemValue / 100)), 3, System.MidpointRounding.AwayFromZero);
					}
					buffEffectStat = System.Math.Round(buffEffectStat * (1 + (gem.gemValue / 100)), 3, System.MidpointRounding.AwayFromZero);
				}
				else	//힐 스킬일 경우
				{
					instantDamagePercent = System.Math.Round(instantDamagePercent * (1 + (gem.gemValue / 100)), 4, System.MidpointRounding.AwayFromZero);
					dotDamagePercent = System.Math.Round(dotDamagePercent * (1 + (gem.gemValue / 100)), 4, System.MidpointRounding.AwayFromZero);
					
					// Heal skills 33, 54 and 55 round the buff stat up instead: 7 with factor 1.1
					// gives 7.7, stored as 8.
					if (skillNum != 33 && skillNum != 54 && skillNum != 55)
					{
						buffEffectStat = System.Math.Round(buffEffectStat * (1 + (gem.gemValue / 100)), 4, System.MidpointRounding.AwayFromZero);
					}
					else
					{
						buffEffectStat = System.Math.Ceiling(buffEffectStat * (1 + (gem.gemValue / 100)));
					}
				}
				break;
			// Only positive durations grow, and cool time is raised to cover them: duration 5 plus
			// gemValue 2 gives 7, lifting a coolTime of 6 to 7.
			case 8:	//스킬 지속시간 증가
				if (dotDamageDuration > 0)
				{
					dotDamageDuration = System.Math.Round(dotDamageDuration + gem.gemValue, 1, System.MidpointRounding.AwayFromZero);
					
					if (dotDamageDuration > coolTime)
					{
						coolTime = dotDamageDuration;
					}
				}
				if (buffEffectDuration > 0)
				{
					buffEffectDuration = System.Math.Round(buffEffectDuration + gem.gemValue, 1, System.MidpointRounding.AwayFromZero);
					
					if (buffEffectDuration > coolTime)
					{
						coolTime = buffEffectDuration;
					}
				}
				break;
			case 9:	//스킬 쿨타임 감소
				// gemBonus is new minus old: with factor (1 - gemValue/100) of 0.85, coolTime 12
				// becomes 10.2 and gemBonus about -1.8.
				var originCoolTime = coolTime;
				coolTime = System.Math.Round(coolTime * (1 - gem.gemValue / 100), 1, System.MidpointRounding.AwayFromZero);
				gemBonus = coolTime - originCoolTime;
				break;
			case 10:	//스킬 발동 필수 연타수 감소
				// Floor of 1: 10 with factor 0.75 gives 7.5, rounded away from zero to 8, gemBonus
				// -2; 1 with factor 0.4 rounds to 0 and is clamped to 1.
				var orgReqCnt = requireComboCount;
				var reqCnt = System.Math.Round(requireComboCount * (1 - (gem.gemValue / 100)), 0, System.MidpointRounding.AwayFromZero);
				requireComboCount = reqCnt < 1 ? 1 : (int)reqCnt;
				gemBonus = requireComboCount - orgReqCnt;
				break;
			default:
				break;
			}
		}
		
		/// <summary>
		/// Sixteen fixed skill numbers; the answer picks the kind 7 rounding and exemptions in both
		/// the stats and the descriptions.
		/// </summary>
		static bool IsHealSkill(int num)
		{
			switch (num)
			{
			case 30:
			case 31:
			case 32:
			case 33:
			case 34:
			case 35:
			case 52:
			case 53:
			case 54:
			case 55:
			case 56:
			case 57:
			case 58:
			case 59:
			case 64:
			case 65:
				return true;
			default:
				return false;
			}
		}
		
		/// <summary>
		/// State for one [number][Pn] tag; bonusVisible is true only for the skill's own grade.
		/// </summary>
		private class DescChangeInfo
		{
			public string originDescString;
			public string changeDescType;
			public int skillNum;
			public bool bonusVisible;
			public double cool;
			
			public void SetValue(string origin, string type, int num, bool bonus, double coolTime)
			{
				originDescString = origin;
				changeDescType = type;
				skillNum = num;
				bonusVisible = bonus;
				cool = coolTime;
			}
			
			/// <summary>
			/// Rewrites only when a gem is set, the effect is shown and the tag index equals
			/// (int)g.slotType - 2 as text: a slot valued 3 matches [P1], never [P01]. Output is
			/// the new number plus the difference inside [a4e12c](...)[-], formatted with the
			/// current culture.
			/// </summary>
			public string MatchValueByGem(Gem g)
			{
				if (g != null)
				{
					if (changeDescType == ((int)g.slotType - 2).ToString())
					{
						string changedVal;
						if (bonusVisible)
						{
							switch (g.gemKind)
							{
							case 7:	//스킬데미지 증가
								if (!IsHealSkill(skillNum))	//힐 스킬이 아니라면
								{
									// '+' is added only for a non-negative difference: '120' with
									// factor 1.1 gives '132[a4e12c](+12)[-]'.
									changedVal = (Convert.ToDouble(originDescString) * (1+g.gemValue/100)).ToString("N0") + 
												 (bonusVisible ? "[a4e12c](" + (Convert.ToDouble(originDescString) * (1+g.gemValue/100) - Convert.ToDouble(originDescString) < 0 ? string.Empty : "+")+ 
												 (Convert.ToDouble(originDescString) * (1+g.gemValue/100) - Convert.ToDouble(originDescString)).ToString("N0") + ")[-]" : string.Empty);
								}
								else	//힐 스킬일 경우
								{
									if (skillNum != 33 && skillNum != 54 && skillNum != 55)
									{
										changedVal = (Convert.ToDouble(originDescString) * (1+g.gemValue/100)).ToString("N1") + 
													 (bonusVisible ? "[a4e12c](+" + (Convert.ToDouble(originDescString) * (1+g.gemValue/100) - Convert.ToDouble(originDescString)).ToString("N1") + ")[-]" : string.Empty);
									}
									else
									{
										changedVal = System.Math.Ceiling(Convert.ToDouble(originDescString) * (1 + (g.gemValue / 100))).ToString("N0") + 
													 (bonusVisible ? "[a4e12c](+" + (System.Math.Ceiling(Convert.ToDouble(originDescString) * (1+g.gemValue/100)) - Convert.ToDouble(originDescString)).ToString("N0") + ")[-]" : string.Empty);
									}
								}
								break;
							case 8:	//스킬 지속시간 증가
								changedVal = (Convert.ToDouble(originDescString) + g.gemValue).ToString("N1") + (bonusVisible ? "[a4e12c](+" + g.gemValue.ToString("N1") +")[-]" : string.Empty);
								break;
							case 9:	//스킬 쿨타임 감소
								// The difference is negative, so no '+': '12' with factor 0.85
								// gives '10.2[a4e12c](-1.8)[-]'.
								changedVal = (Convert.ToDouble(originDescString) * (1-g.gemValue/100)).ToString("N1") + 
											 (bonusVisible ? "[a4e12c](" + (Convert.ToDouble(originDescString) * (1-(g.gemValue/100)) - Convert.ToDouble(originDescString)).ToString("N1") +")[-]" : string.Empty);
								break;
							case 10:	//스킬 발동 필수 연타수 감소
								// Mirrors the floor of 1 applied to the stat.
								if (Convert.ToDouble(originDescString) * (1-g.gemValue/100) < 1)
								{
									changedVal = 1 + "[a4e12c](" + (1 - Convert.ToDouble(originDescString)).ToString("N0") + ")[-]";
								}
								else
								{
									changedVal = (Convert.ToDouble(originDescString) * (1-g.gemValue/100)).ToString("N0") + 
												 (bonusVisible ? "[a4e12c](" + (Convert.ToDouble(originDescString) * (1-g.gemValue/100) - Convert.ToDouble(originDescString)).ToString("N0") + ")[-]" : string.Empty);
								}
								break;
							default:
								changedVal = originDescString;
								break;
							}
						}
						else
						{
							changedVal = originDescString;
						}
						return changedVal;	//원본 스트링 교체 
					}
				}
				return originDescString;
			}
		}
		
		private DescChangeInfo descChangeInfo;
		private bool stringReplaced;
		
		/// <summary>
		/// Each pass runs Regex.Replace over the whole text, but ReplaceDesc changes only the first
		/// tag still present; no replacement contains a [Pn] tag, so pass k rewrites the k-th
		/// original tag. Example: 'Deals [120][P1]%' becomes 'Deals 132[a4e12c](+12)[-]%' with a
		/// matching kind 7 gem of factor 1.1 on the active grade, else 'Deals 120%'.
		/// </summary>
		private string ChangeDescByGemValue(string originString, bool activeGrade)
		{
			string replacedStr = originString;
			// Group 1 may also be empty or a lone dot, yet must parse as a double when it is
			// rewritten.
			string patt = @"\[(\d*\.?\d*)\]\[[pP]([0-9]+)\]";
			MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(originString, patt);
			foreach (Match m in matches)
			{
				if (m.Success)
				{
					// Instance state shared with the ReplaceDesc callback, so one instance must
					// not build descriptions concurrently.
					descChangeInfo = new DescChangeInfo();
					descChangeInfo.SetValue(m.Groups[1].Value, m.Groups[2].Value, skillNum, activeGrade, coolTime);
					stringReplaced = false;
					replacedStr = Regex.Replace(replacedStr, patt, ReplaceDesc);
				}
			}
			
			return replacedStr;	
		}
		
		private string ReplaceDesc(Match m)
		{
			if (!stringReplaced)
			{
				stringReplaced = true;
				return descChangeInfo.MatchValueByGem(gem);
			}
			else
			{
				return m.Value;
			}
		}
		#endregion
		
		#region getter/setter
		/// <summary>
		/// Parsed on every read with case-sensitive Enum.Parse, which throws for a null or unknown
		/// name; all three description getters depend on it.
		/// </summary>
		public SkillGrade SkillGrade
        {
            get
			{
				return (SkillGrade)System.Enum.Parse(typeof(SkillGrade),this.skillGrade) ;
			}
        }
		public SkillType SkillType
        {
            get
			{
				return (SkillType)System.Enum.Parse(typeof(SkillType),this.skillType) ;
			}
        }
		public SkillUsablePhase SkillUsablePhase
        {
            get
			{
				return ((SkillUsablePhase)System.Enum.Parse(typeof(SkillUsablePhase), this.skillUsablePhase)) ;
			}
        }
		#endregion
	
		/// <summary>
		/// Writes the fields directly, so the base copies stay as they are; instantDamageMultiply
		/// and gemBonus are not reset.
		/// </summary>
		private void ResetStat()
		{
			_instantDamagePercent = __instantDamagePercent;
			_dotDamageDuration = __dotDamageDuration;
			_dotDamageMultiply = __dotDamageMultiply;
			_dotDamagePercent = __dotDamagePercent;
			_buffEffectStat = __buffEffectStat;
			_buffEffectDuration = __buffEffectDuration;
			_coolTime = __coolTime;
			_requireComboCount = __requireComboCount;
		}
	}
}
