/*
 * Holds one player's saved progress and builds a new game's starting state in its constructor.
 * Defaults come from PlayerDatabase and random orders from OrderDatabase, so both singletons must
 * exist when it is created. Some fields are copied item by item, others take the database arrays
 * themselves. Lists that start empty are set to zero-length arrays rather than left null.
 */
using System;

namespace BattleGame
{
    /// <summary>
    /// 游戏玩家数据
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        #region 存储时间
        /// <summary>
        /// The constructor does not set this, so it holds default(DateTime) until assigned.
        /// </summary>
        public DateTime saveTime;
        #endregion


        #region 建筑
        public BuildingType[] unlockedBuildings;
        #endregion

        #region 订单
        public int[] normalOrdersIndex;

        public int[] largeOrdersIndex;

        public int[] specialOrdersIndex;

        /// <summary>
        /// One cooldown per order slot, sized by the same counts as the index arrays and starting
        /// at zero.
        /// </summary>
        public int[] normalOrdersCoolingCD;

        public int[] largeOrdersCoolingCD;

        public int[] specialOrdersCoolingCD;
        #endregion

        #region 任务

        public string mainMissionId;

        public string[] extraMissionsId;

        public string[] wonMissionsId;

        /// <summary>
        /// 战胜了最后一个主任务，解锁了最终CG对话
        /// </summary>
        public bool winFinalMainMission;

        #endregion

        #region 城堡
        public uint castleUnlocked;

        #endregion

        #region 资源

        public UnitResource[] unitResources;

        public ResourceInfo[] resourceInfos;

        #endregion

        #region 监牢处

        public int prisonLevel;

        public int prisonDealCD;

        public bool prisonIsDealing;

        public string[] unlockedPrisonUnitsId;

        public string[] unlockedPrisonUnitFinalDialogueUnitsId;

        public string[] boughtPrisionDialoguesName;

        #endregion

        #region 对话

        public string[] unlockedDialoguesName;

        #endregion


        #region 矿洞

        public int mineCavityLevel;

        public int mineCavityDealCD;

        public int mineCavityMineSlaveCount;

        public int mineCavityMagicPowerSlaveCount;
        #endregion




        public PlayerData()
        {
            PlayerDatabase playerDatabase = MonoSingleton<PlayerDatabase>.Instance;
            int unitCount = playerDatabase.playerDefaultUnitResourceInfo.Length;
            int totalResourceTypeCount = PlayerDatabase.PlayerTotalResourceTypeCount;

            //建筑
            unlockedBuildings = playerDatabase.playerDefaultUnlockedBuildings;

            //订单
            InitOrder();

            //任务
            mainMissionId = playerDatabase.playerDefaultMainMissionId;
            // Like unlockedBuildings above, this field takes the PlayerDatabase array itself, so
            // changing an element in place also changes the defaults.
            extraMissionsId = playerDatabase.playerDefaultExtraMissionsId;
            wonMissionsId = new string[0];
            winFinalMainMission = false;

            //城堡
            castleUnlocked = 1;

            //资源
            unitResources = new UnitResource[unitCount];
            // One entry per type in PlayerDatabase.PlayerResourceTypes, in that order, with the
            // default amount from GetDefaultResource.
            resourceInfos = new ResourceInfo[totalResourceTypeCount];
            for (int i = 0; i < unitCount; i++)
            {
                UnitResource srcUnitResource = playerDatabase.playerDefaultUnitResourceInfo[i];
                // Each default is copied into a new UnitResource, so later count changes here stay
                // out of the PlayerDatabase defaults.
                unitResources[i] = new UnitResource() { id = srcUnitResource.id, count = srcUnitResource.count };
            }
            for (int i = 0; i < totalResourceTypeCount; i++)
            {
                ResourceType type = PlayerDatabase.PlayerResourceTypes[i];
                resourceInfos[i] = new ResourceInfo() { type = type, count = playerDatabase.GetDefaultResource(type) };
            }

            //监牢处
            prisonLevel = 1;
            // The prison and the mine cavity both start at level 1 with a zero deal cooldown.
            prisonDealCD = 0;
            prisonIsDealing = false;
            unlockedPrisonUnitsId = new string[0];
            unlockedPrisonUnitFinalDialogueUnitsId = new string[0];
            boughtPrisionDialoguesName = new string[0];

            //对话
            unlockedDialoguesName = new string[0];

            //矿洞
            mineCavityLevel = 1;
            mineCavityDealCD = 0;
            mineCavityMineSlaveCount = 0;
            mineCavityMagicPowerSlaveCount = 0;
        }

        #region 订单初始化
        /// <summary>
        /// Fills the three order index arrays with random picks sized by the order counts in
        /// PlayerDatabase. It fetches both singletons itself and is called only from the
        /// constructor.
        /// </summary>
        private void InitOrder()
        {
            PlayerDatabase playerDatabase = MonoSingleton<PlayerDatabase>.Instance;
            OrderDatabase orderDatabase = MonoSingleton<OrderDatabase>.Instance;

            normalOrdersIndex = orderDatabase.GetRandomOrdersIndex(OrderType.Normal, playerDatabase.normalOrderCount, null);
            largeOrdersIndex = orderDatabase.GetRandomOrdersIndex(OrderType.Large, playerDatabase.largeOrderCount, null);
            specialOrdersIndex = orderDatabase.GetRandomOrdersIndex(OrderType.Special, playerDatabase.specialOrderCount, null);

            normalOrdersCoolingCD = new int[playerDatabase.normalOrderCount];
            largeOrdersCoolingCD = new int[playerDatabase.largeOrderCount];
            specialOrdersCoolingCD = new int[playerDatabase.specialOrderCount];
        }
        #endregion
    }
}
