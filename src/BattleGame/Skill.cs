/*
 * Defines serialized skill data and the arithmetic that turns one SkillAct into amounts for a
 * stat. Skill holds targeting, main and extra acts, leach acts, state effects, summon and visual
 * settings. A SkillActResult built from a user, a target and an act splits the amount into physic,
 * physicAB (physical computed with ignoreDefence) and magic. A second constructor derives a leach
 * result from an existing result, and TryAppend merges results that share ignoreHeapLimit and
 * targetStat.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// Skill data. Equality and the hash use only id.
    /// </summary>
    [Serializable]
    public struct Skill : IEquatable<Skill>
    {
        public int id;
        public int tpCost;
        // 目标设置
        public SkillTargetConfig targetConfig;

        [Header("效果")]
        [Tooltip("对于主要目标，伤害、治疗等等")]
        public SkillAct[] mainTargetActs;
        [Tooltip("对于额外目标，伤害、治疗等等")]
        public SkillAct[] extraTargetActs;
        [Tooltip("吸血属性")]
        public SkillLeachAct[] leachActs;
        [Tooltip("技能影响区域范围")]
        public AreaConfig actWorkArea;

        [Header("状态")]
        public SkillStateEffectConfig[] stateEffectConfigs;

        [Header("召唤")]
        public SkillSummonConfig summonAfterKillConfig;

        [Header("视觉。如果使用者有动画，则特效会在使用者动画结束之后才播放")]
        public SkillUserAnimConfig userAnimConfig;
        public SkillVFXConfig[] vfxConfigs;
        [Tooltip("吸血特效")]
        public SkillVFXConfig[] leachVfxConfigs;

        public override bool Equals(object obj)
        {
            if (obj is Skill skill)
            {
                return Equals(skill);
            }
            else
            {
                return false;
            }
        }
        public bool Equals(Skill other)
        {
            return id == other.id;
        }
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }

    [Serializable]
    public struct SkillAct
    {
        [Tooltip("当前编制减一之后是否继续承担效果")]
        public bool ignoreHeapLimit;
        [Tooltip("穿甲，忽略防御")]
        public bool ignoreDefence;

        [Tooltip("计算设置")]
        public SkillStatMod mod;

        public override string ToString()
        {
            return $"范围伤害 - {ignoreHeapLimit}, 破甲伤害 - {ignoreDefence}, {mod.ToString()}";
        }
    }
    /// <summary>
    /// Amounts for one act or one leach on one stat. All fields are ints and may be negative, as
    /// the leach constructor shows.
    /// </summary>
    public struct SkillActResult
    {
        public bool ignoreHeapLimit;
        public int physic;
        public int physicAB;
        public int magic;
        public Stat targetStat;

        public int Total => physic + physicAB + magic;
        /// <summary>
        /// Compares the signed sum, so physic 10 with magic -10 counts as empty.
        /// </summary>
        public bool Empty => Total == 0;
        /// <summary>
        /// Zero amounts with the given flag and stat, usable as a starting value that later results
        /// are added to through TryAppend.
        /// </summary>
        public SkillActResult(bool ignoreHeapLimit, Stat targetStat)
        {
            this.ignoreHeapLimit = ignoreHeapLimit;
            physic = 0;
            physicAB = 0;
            magic = 0;
            this.targetStat = targetStat;
        }
        /// <summary>
        /// Worked trace: physical attack 100, Multiply by 1.5, physicAttackRatio 1,
        /// physicToMagicRatio 0.2, target physical defence 30 and magic defence 50. Damage is 150
        /// and magic is round(30) = 30. Damage is then scaled by 0.8 to 120 and rounded after
        /// defence to 84. Magic becomes round(15) = 15. The result is physic 84 and magic 15.
        /// </summary>
        public SkillActResult(BattleUnit user, BattleUnit target, SkillAct skillAct)
        {
            SkillStatMod mod = skillAct.mod;

            ignoreHeapLimit = skillAct.ignoreHeapLimit;
            physic = 0;
            physicAB = 0;
            // targetStat comes from the mod's targetSubjectStat and names the stat the amounts
            // apply to, separately from which unit's stats are read.
            targetStat = mod.targetSubjectStat;

            BattleUnit baseSubjectUnit = null;
            BattleUnit targetSubjectUnit = null;
            bool ignoreDefence = skillAct.ignoreDefence;

            float baseValue = 0;
            float baseRatio = 1;
            float toMagicRatio = 0;
            float damage = 0;

            float modValue = mod.value;
            float targetDef = 0;
            float magicDef = 0;

            // Subjects other than Self and Target leave the unit null. A null base unit keeps
            // baseValue 0 and baseRatio 1.
            switch (mod.baseSubject)
            {
                case Subject.Self:
                    baseSubjectUnit = user;
                    break;
                case Subject.Target:
                    baseSubjectUnit = target;
                    break;
            }
            switch (mod.targetSubject)
            {
                case Subject.Self:
                    targetSubjectUnit = user;
                    break;
                case Subject.Target:
                    targetSubjectUnit = target;
                    break;
            }

            if (baseSubjectUnit != null)
            {
                switch (mod.baseSubjectStat)
                {
                    case Stat.PhysicAttack:
                        baseValue = baseSubjectUnit.PhysicAttack;
                        // With ignoreDefence the armor-break ratios are used and targetDef stays
                        // 0; otherwise the target subject's physical defence is read.
                        if (ignoreDefence)
                        {
                            baseRatio = baseSubjectUnit.physicABAttackRatio;
                            toMagicRatio = baseSubjectUnit.physicABToMagicRatio;
                        }
                        else
                        {
                            baseRatio = baseSubjectUnit.physicAttackRatio;
                            toMagicRatio = baseSubjectUnit.physicToMagicRatio;
                            targetDef = targetSubjectUnit == null ? 0 : targetSubjectUnit.physicDefence;
                        }
                        break;
                    case Stat.MagicAttack:
                        baseValue = baseSubjectUnit.MagicAttack;
                        baseRatio = baseSubjectUnit.magicAttackRatio;
                        if (!ignoreDefence)
                        {
                            targetDef = targetSubjectUnit == null ? 0 : targetSubjectUnit.magicDefence;
                        }
                        break;
                }
            }

            // Magic defence is read whatever ignoreDefence is, and it always reduces the converted
            // magic part.
            magicDef = targetSubjectUnit == null ? 0 : targetSubjectUnit.magicDefence;

            switch (mod.statOp)
            {
                case Operator.Add:
                    damage = baseValue + modValue;
                    break;
                case Operator.Multiply:
                    damage = baseValue * modValue;
                    break;
            }
            damage *= baseRatio;
            magic = Mathf.RoundToInt(damage * toMagicRatio);
            damage *= Mathf.Max(1 - toMagicRatio, 0);
            // Defence is a percentage: 30 removes 30% of the remaining amount, and a null target
            // subject gives 0 defence.
            damage = Mathf.RoundToInt(damage * (1 - targetDef / 100));
            magic = Mathf.RoundToInt(magic * (1 - magicDef / 100));
            // Without a base unit everything lands in magic. Add with value 20 gives magic 20,
            // because targetDef is 0 and the converted part is 0.
            if (baseSubjectUnit == null)
            {
                magic += (int)damage;
                return;
            }
            // Base stats other than PhysicAttack and MagicAttack assign nothing here; with
            // toMagicRatio still 0, the result stays all zero.
            switch (mod.baseSubjectStat)
            {
                case Stat.PhysicAttack:
                    if (ignoreDefence)
                    {
                        physicAB = (int)damage;
                    }
                    else
                    {
                        physic = (int)damage;
                    }
                    break;
                case Stat.MagicAttack:
                    magic += (int)damage;
                    break;
            }
        }
        /// <summary>
        /// Leach example: physic 84, physicAB 10 and magic 15, with flags Physic and Magic and
        /// leachPercent 0.2. leachBase is 99 and magic becomes -20, because physicAB is not
        /// flagged.
        /// </summary>
        public SkillActResult(SkillActResult actResult, SkillLeachAct leachAct)
        {
            // Leach results always have ignoreHeapLimit false, so TryAppend only merges them with
            // results whose flag is also false.
            ignoreHeapLimit = false;
            physic = 0;
            physicAB = 0;
            magic = 0;
            targetStat = leachAct.targetStat;

            float leachBase = 0;
            SkillLeachType baseType = leachAct.baseType;
            if (baseType.HasFlag(SkillLeachType.Physic))
            {
                leachBase += actResult.physic;
            }
            if (baseType.HasFlag(SkillLeachType.PhysicArmorBreak))
            {
                leachBase += actResult.physicAB;
            }
            if (baseType.HasFlag(SkillLeachType.Magic))
            {
                leachBase += actResult.magic;
            }
            magic -= Mathf.RoundToInt(leachBase * leachAct.leachPercent);
        }
        /// <summary>
        /// Merges only when both ignoreHeapLimit and targetStat match; otherwise it returns false
        /// and leaves this unchanged. As a struct, calling it on a copy, such as a value read from
        /// a list, changes only the copy.
        /// </summary>
        public bool TryAppend(SkillActResult other)
        {
            if (ignoreHeapLimit == other.ignoreHeapLimit && targetStat == other.targetStat)
            {
                physic += other.physic;
                physicAB += other.physicAB;
                magic += other.magic;
                return true;
            }
            else
            {
                return false;
            }
        }
        public override string ToString()
        {
            return $"物理 - {physic}, 物理穿甲 - {physicAB}, 魔法 - {magic}, 范围伤害 - {ignoreHeapLimit}, 作用属性 - {targetStat}";
        }
    }
}
