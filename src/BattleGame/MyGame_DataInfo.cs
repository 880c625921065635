namespace BattleGame
{
    [System.Serializable]
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    /// <summary>
    /// 作战棋盘单元状态
    /// </summary>
    [System.Serializable]
    [System.Flags]
    public enum BattleUnitStatus
    {
        None       = 0,
        HitBack    = 1,
        Sticked    = 2,
        Stun       = 4,
        ImmortalHeap = 8,
        Reborn     = 16,
        PreHitBack = 32,
        AttackAfterMove = 64,

        /// <summary>
        /// Kept on a high bit, apart from the low bits, so it does not collide with new status
        /// flags.
        /// </summary>
        ImmueSE = 1 << 20,//免疫特殊效果
        All = ~0
    }

    /// <summary>
    /// 作战棋盘单元（部队）类型
    /// </summary>
    [System.Serializable]
    public enum BattleUnitType
    {
        /// <summary>
        /// 领袖
        /// </summary>
        Leader,
        /// <summary>
        /// 英雄
        /// </summary>
        Hero,
        /// <summary>
        /// 战士
        /// </summary>
        Solider,
        /// <summary>
        /// 辅助角色
        /// </summary>
        Auxiliary,
        /// <summary>
        /// 召唤物
        /// </summary>
        Summoned,
    }

    /// <summary>
    /// 部队标签
    /// </summary>
    [System.Serializable]
    public enum BattleUnitLabel
    {
        /// <summary>
        /// 刀
        /// </summary>
        [UnityEngine.Tooltip("刀")]
        Knife = 0,
        /// <summary>
        /// 大剑
        /// </summary>
        [UnityEngine.Tooltip("大剑")]
        BigSword,
        /// <summary>
        /// 斧
        /// </summary>
        [UnityEngine.Tooltip("斧")]
        Axe,
        /// <summary>
        /// 连枷
        /// </summary>
        [UnityEngine.Tooltip("连枷")]
        Flail,
        /// <summary>
        /// 长枪
        /// </summary>
        [UnityEngine.Tooltip("长枪")]
        Spear,
        /// <summary>
        /// 长戟
        /// </summary>
        [UnityEngine.Tooltip("长戟")]
        Halberd,
        /// <summary>
        /// 弓
        /// </summary>
        [UnityEngine.Tooltip("弓")]
        Arch,
        /// <summary>
        /// 弩
        /// </summary>
        [UnityEngine.Tooltip("弩")]
        Crossbow,
        /// <summary>
        /// 盾
        /// </summary>
        [UnityEngine.Tooltip("盾")]
        Shield,
        /// <summary>
        /// 魔法师
        /// </summary>
        [UnityEngine.Tooltip("魔法")]
        Magic = 32,
        /// <summary>
        /// 炼金
        /// </summary>
        [UnityEngine.Tooltip("炼金")]
        Alchemy,
        /// <summary>
        /// 混沌
        /// </summary>
        [UnityEngine.Tooltip("混沌")]
        Chaos,
        /// <summary>
        /// 灵体
        /// </summary>
        [UnityEngine.Tooltip("灵体")]
        SpiritBody,
        /// <summary>
        /// 劳工
        /// </summary>
        [UnityEngine.Tooltip("劳工")]
        Worker = 64,
        /// <summary>
        /// 工程
        /// </summary>
        [UnityEngine.Tooltip("工程")]
        Engineering,
        /// <summary>
        /// 骑兵
        /// </summary>
        [UnityEngine.Tooltip("骑兵")]
        Cavalry,
        /// <summary>
        /// 巨兽
        /// </summary>
        [UnityEngine.Tooltip("巨兽")]
        Behemoth,
        /// <summary>
        /// 俘虏
        /// </summary>
        [UnityEngine.Tooltip("俘虏")]
        captive,
    }
    
    [System.Serializable]
    public struct BattleUnitLabelSpriteConfig
    {
        public BattleUnitLabel unitLabel;
        public UnityEngine.Sprite lableSprite;
    }
}

/// <summary>
/// 资源类型
/// </summary>
public enum ResourceType
{
    /// <summary>
    /// 拜占庭的金子
    /// </summary>
    BaseMoney = 0,
    /// <summary>
    /// 矿石
    /// </summary>
    Mineral,
    /// <summary>
    /// 水晶
    /// </summary>
    Crystal,
    /// <summary>
    /// 反抗军试验品POW
    /// </summary>
    POW,
    /// <summary>
    /// 俘虏
    /// </summary>
    Slave,
    /// <summary>
    /// 莉莉丝的嘉奖
    /// </summary>
    LiLiSiDeJiaJiang,
    /// <summary>
    /// 赫卡蒂的嘉奖
    /// </summary>
    HeKaDiDeJiaJiang,
    /// <summary>
    /// 耐辅迪斯的嘉奖
    /// </summary>
    NaiFuDiSiDeJiaJiang,
}

namespace BattleGame
{
    [System.Serializable]
    public enum BattleUnitHighlighterType
    {
        None = 0,
        Friendly,
        Finished,
        Selected,
        IsReachableEnemy,
    }

    [System.Serializable]
    public enum BattleCellHighlighterType
    {
        None = 0,
        Reachable,
        Path,
        MouseHover,//目标单元格
        Skill,//技能作用范围
        SkillAct,//技能作用效果范围

        Hero = 128,
        Solider,
        Auxiliary,
    }

    [System.Serializable]
    public enum BattleWinConditionType
    {
        [UnityEngine.Tooltip("所有敌军阵亡")]
        AllEnemiesDied = 0,
        [UnityEngine.Tooltip("杀死设定目标中的部分单位。设定目标中被杀种类数量大于等于设定数量则判定为赢")]
        KillUnitInTargets = 8,
        [UnityEngine.Tooltip("在目标回合内杀死指定目标")]
        KillTargetsWithinTargetTurn = 16,
        [UnityEngine.Tooltip("战斗到超过指定回合")]
        SurvivalExceedTargetTurn = 17,
        [UnityEngine.Tooltip("目标单位中有大于等于一个单位存活超过指定回合")]
        UnitInTargetsSurvivalExceedTargetTurn = 18,
        [UnityEngine.Tooltip("到达设定目标点")]
        ReachTargetPoint = 32,
    }

    [System.Serializable]
    public enum BattleFailConditionType
    {
        [UnityEngine.Tooltip("所有友军阵亡")]
        AllAlliesDied = 0,
        [UnityEngine.Tooltip("杀死设定目标中的部分单位。设定目标中被杀种类数量大于等于设定数量则判定为输")]
        KillUnitInTargets = 8,
        [UnityEngine.Tooltip("杀死设定数量的目标单位。设定目标中所有目标被杀数量和大于等于设定数则判定为输")]
        KillAmountUnitInTargets = 9,
        [UnityEngine.Tooltip("战斗到超过指定回合")]
        FightExceedTargetTurn = 16,
        [UnityEngine.Tooltip("目标单位存活超过指定回合")]
        TargetsSurvivalExceedTargetTurn = 17,
    }

    [System.Serializable]
    public struct BattleUnitPortraitConfig
    {
        public BattleUnit unitPf;
        public UnityEngine.Sprite portrait;
        public UnityEngine.Sprite worldSprite;
    }

    [System.Serializable]
    public struct BattlePrepareCellConfig
    {
        public BattleUnitType unitType;
        public BattleCell target;
    }

    [System.Serializable]
    public enum AreaType
    {
        Circle = 0,
        Rectangle = 1,
    }

    // 区域配置。Circle: actRange 为曼哈顿距离环 (x 内环, y 外环)；Rectangle: actRange 为 (宽, 高) 格数
    [System.Serializable]
    public struct AreaConfig
    {
        public AreaType type;
        public UnityEngine.Vector2Int actRange;

        // The cells within range of the centre, the centre included.
        public AreaConfig(int range)
        {
            type = AreaType.Circle;
            actRange = new UnityEngine.Vector2Int(0, range);
        }
    }

    [System.Serializable]
    public enum BuildingType
    {
        [UnityEngine.Tooltip("要塞")]
        Castle = 0,
        [UnityEngine.Tooltip("城门")]
        Gate,
        [UnityEngine.Tooltip("矿坑")]
        MineCavity,
        [UnityEngine.Tooltip("监牢")]
        Prison,
        [UnityEngine.Tooltip("训练营")]
        TrainingCamp
    }
}
