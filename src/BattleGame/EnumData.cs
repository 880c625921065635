/*
 * Data types for orders, resources, skills, state effects, unit AI and UI panels, set in the Unity
 * Inspector, where the Tooltip attributes label fields and members. Unity stores an enum field by
 * its number, so inserting or reordering members shifts what saved assets and scenes hold. Each
 * flag enum gives every member its own bit, with None as 0 and All as ~0 (every bit set), so masks
 * combine with | and are tested with &.
 */
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// Keys the lists that IStateEffect.GetStateEffectActs fills, so a state effect's acts are
    /// grouped by how each combines with its stat.
    /// </summary>
    [System.Serializable]
    public enum Operator
    {
        Add,
        Multiply,
        Set
    }

    /// <summary>
    /// Both arrays hold (resource type, count) pairs, so one order can ask for and give several
    /// kinds of resource at once.
    /// </summary>
    [System.Serializable]
    public struct OrderConfig
    {
        public ResourceInfo[] pay;
        public ResourceInfo[] reward;
    }

    /// <summary>
    /// The city screen walks from Normal to Special by incrementing and builds one order item per
    /// held order of each type. A member added after Special would be skipped, and one inserted
    /// between them would be visited.
    /// </summary>
    [System.Serializable]
    public enum OrderType
    {
        /// <summary>
        /// 普通订单
        /// <br> 时限 1 - 2 M </br>
        /// <br> 冷却时间 3 - 5 M </br>
        /// <br> 支付：10 - 20 块钱 </br>
        /// <br> 获得：0.5 矿物货币 </br>
        /// </summary>
        Normal,
        /// <summary>
        /// 大额订单；这种订单有时限小；数额大
        /// <br> 时限：0.5 - 0.8 M </br>
        /// <br> 冷却时间 3 - 5 M</br>
        /// <br> 支付：45 - 60 块钱 </br>
        /// <br> 获得：1.5 - 2 矿物货币 </br>
        /// </summary>
        Large,
        /// <summary>
        /// 特殊订单
        /// <br> 支付 2 种愉悦素材货币 </br>
        /// <br> 获得 1 种好感度素材货币 </br>
        /// </summary>
        Special
    }

    [System.Serializable]
    public struct ResourceInfo
    {
        public ResourceType type;
        public int count;
    }

    /// <summary>
    /// 用来控制对订单支付和订单获得资源的生成
    /// </summary>
    [System.Serializable]
    public enum ResourceType
    {
        /// <summary>
        /// Member numbers (Money 0 through HeKaDiReward 7) do not match the GameConst sprite tag
        /// indices (Money is sprite 3, Mineral sprite 5), so each member's icon has to be picked by
        /// member, not by number.
        /// </summary>
        Money,
        [Tooltip("矿物")]Mineral,
        [Tooltip("魔能")]MagicPower,
        [Tooltip("俘虏")]Capture,
        [Tooltip("奴隶")]Slave,
        [Tooltip("莉莉丝的嘉奖")]LiLiSiReward,
        [Tooltip("奈芙蒂斯的嘉奖")]NaiFuDiSiReward,
        [Tooltip("赫卡蒂的嘉奖")]HeKaDiReward,
    }

    /// <summary>
    /// baseType is a flag set, so one act can cover several damage kinds. For example, Physic |
    /// Magic is 5.
    /// </summary>
    [System.Serializable]
    public struct SkillLeachAct
    {
        public SkillLeachType baseType;
        /// <summary>
        /// 吸取的伤害的百分比
        /// </summary>
        public float leachPercent;
        /// <summary>
        /// 只能吸取到 HP 和 TP
        /// </summary>
        [Tooltip("只能吸取到 HP 和 TP")]public Stat targetStat;
    }
    /// <summary>
    /// The values are powers of two so members combine. All (~0, which is -1) also matches any bit
    /// added later.
    /// </summary>
    [System.Serializable, System.Flags]
    public enum SkillLeachType
    {
        None = 0,
        Physic = 1,
        PhysicArmorBreak = 2,
        Magic = 4,
        All = ~0
    }

    [System.Serializable]
    public struct SkillStateEffectConfig
    {
        /// <summary>
        /// 应用的概率
        /// </summary>
        public float applyChange;
        /// <summary>
        /// 是否要减去目标的属性值
        /// </summary>
        [Tooltip("是否需要减去目标属性值")] public bool needSubtract;
        /// <summary>
        /// 要减去的属性（物防 / 魔防）
        /// </summary>
        [Tooltip("减去的目标属性，可用的属性为PhysicDefence（物理防御）和MagicDefence（魔法防御）")]public Stat subtractStat;
        public int stateLife;
        public int stateID;
    }

    [System.Serializable]
    public enum SkillTargetSelectMode
    {
        Manual,
        Automatic,
        /// <summary>
        /// 手动选完之后自动选择。只有'亡者转换'类技能用，选择空地之后还需要程序自动选择目标
        /// </summary>
        [Tooltip("手动选完之后自动选择。只有'亡者转换'类技能用，选择空地之后还需要程序自动选择目标")]AutoAfterManual
    }

    /// <summary>
    /// Unit is EnemyUnit | FriendlyUnit = 3. A skill allowed on any unit or on an empty cell would
    /// use 7, and (mask &amp; EmptyCell) != 0 tells whether empty cells are allowed.
    /// </summary>
    [System.Serializable, System.Flags]
    public enum SkillTargetType
    {
        None = 0,
        EnemyUnit = 1,
        FriendlyUnit = 2,
        Unit = EnemyUnit | FriendlyUnit,
        EmptyCell = 4,
        All = ~0
    }

    [System.Serializable]
    public struct SkillUserAnimConfig
    {
        public SkillUserAnimMode mode;
        /// <summary>
        /// ## 单位使用技能时单位动画时间
        /// </summary>
        [Tooltip("单位使用技能时单位动画时间")]public float skillUseAnimTime;
        /// <summary>
        /// ## 单位使用技能时特效使用完毕之后，结束动画时间
        /// </summary>
        [Tooltip("单位使用技能时特效使用完毕之后，结束动画时间")]public float skillFinishAnimTime;
        /// <summary>
        /// ## 技能使用者动画的额外参数
        /// <br> 缩放型动画表示单位缩放倍数 </br>
        /// <br> 飞向敌人型动画表示与目标间距 </br>
        /// </summary>
        [Tooltip("技能使用者动画的额外参数。缩放型动画表示单位缩放倍数；飞向敌人型动画表示与目标间距")]public float skillAnimExtra;
    }
    [System.Serializable]
    public enum SkillUserAnimMode
    {
        None,
        ScaleOut,
        MoveToTarget,
        HitTarget,
    }

    [System.Serializable]
    public enum SkillVFXBehaviorMode
    {
        /// <summary>
        /// 跟着开始点走
        /// </summary>
        StickOnStart,
        /// <summary>
        /// 跟着结束点走
        /// </summary>
        StickOnEnd,
        /// <summary>
        /// 从开始点飞到结束点再消失
        /// </summary>
        FlyToEnd,
        /// <summary>
        /// 从结束点飞到开始点再消失
        /// </summary>
        FlyToStart
    }

    [System.Serializable]
    public enum SkillVFXMoveMode
    {
        Line,
        RandomCurve
    }

    /// <summary>
    /// HP through PhysicABToMagicRatio take 0 to 8. PhysicDefence then jumps to 32 and MagicDefence
    /// follows at 33, so anything that stores a Stat as a number must use 32 and 33 for the
    /// defences, not 9 and 10.
    /// </summary>
    [System.Serializable]
    public enum Stat
    {
        HP,
        TP,
        PhysicAttack,
        MagicAttack,
        PhysicAttackRatio,
        PhysicABAttackRatio,
        MagicAttackRatio,
        PhysicToMagicRatio,
        PhysicABToMagicRatio,
        PhysicDefence = 32,
        MagicDefence
    }

    /// <summary>
    /// removeCondition is a flag set, so an effect may end on several events, e.g. LifeOut |
    /// ByAttack = 3. IStateEffect.GetEffectOverdueCondition returns a value of this kind.
    /// </summary>
    [System.Serializable]
    public struct StateEffect
    {
        public int id;
        public BattleUnitStatus status;
        public int extraSkillID;
        [Tooltip("OnUnitDie主要针对“涅槃印记”被动，其他状态可不选")]
        public StateEffectOverdueCondition removeCondition;
        public StateEffectVFXConfig vfxConfig;
        public StateEffectAct[] effectActs;
    }

    [System.Serializable]
    public struct StateEffectAct
    {
        [Tooltip("由于影响的属性属于百分比属性，因此此处不要设置Multiply")]
        public Operator op;
        public float value;
        [Tooltip("状态系统中只有PhysicAttackRatio、PhysicABAttackRatio、MagicAttackRatio、PhysicToMagicRatio、PhysicABToMagicRatio有效")]
        public Stat targetStat;
    }

    [System.Serializable, System.Flags]
    public enum StateEffectOverdueCondition
    {
        None = 0,
        LifeOut = 1,
        ByAttack = 2,
        ByHeapReduce = 4,
        OnUnitDie = 8,
        All = ~0
    }

    [System.Serializable]
    public enum StateEffectVFXActionCondition
    {
        None,
        OnApply,
        OnTrunEnd,
        OnRemove
    }

    [System.Serializable]
    public struct StateEffectVFXConfig
    {
        public StateEffectVFXActionCondition actionCondition;
        public SkillVFXMono vfxMono;
    }

    [System.Serializable]
    public enum Subject
    {
        None,
        Self,
        Target
    }

    /// <summary>
    /// The values are built from bits even though the enum has no Flags attribute: BattleUI 0,
    /// Dialogue 8, UnitDetail 24 (16 | 8), City 48 (32 | 16), StartMenu 49 (City | 1), TestUI 512.
    /// Because members share bits, a bitwise test for City's bits also matches StartMenu, and a
    /// test for Dialogue's bit also matches UnitDetail.
    /// </summary>
    public enum UIType
    {
        BattleUI = 0,
        Dialogue = 1 << 3,
        UnitDetail = 1 << 4 | Dialogue,
        City = 1 << 5 | 1 << 4,
        StartMenu = City | 1,
        TestUI = 1 << 9
    }

    [System.Serializable]
    public enum UnitAIType
    {
        None,
        /// <summary>
        /// ## 种树，只移动一个格子。如果无法移动一个格子就怼前方是敌人的一格 
        /// </summary>
        Sticked,
        /// <summary>
        /// ## 巡游，选择最短路径走一个最远的格子，如果无法移动就怼前方的敌人
        /// </summary>
        Patrolman,
        /// <summary>
        /// ## 攻击，如果前方有敌人就怼，没有敌人就移动到视野之内的最近敌人，无法移动怼前方的敌人
        /// </summary>
        Attacker
    }

    /// <summary>
    /// Counts a unit by its string id, where ResourceInfo counts a resource by ResourceType.
    /// </summary>
    [System.Serializable]
    public struct UnitResource
    {
        public string id;
        public int count;
    }
}
