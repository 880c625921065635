/*
 * Holds the live PlayerData for the current run and the save files on disk. Awake reads slot files
 * 0 to SaveDataCount from persistentDataPath, passes each through DataTool.DecryptString, and
 * caches it in allData with its last write time. SaveData writes playerData back through
 * DataTool.EncryptString and updates that cache. LoadData and CreateData replace playerData and
 * clear both dictionary caches. playerData is null until CreateData runs, and most game-state
 * members below read it directly. onPlayerDataChanged, onResourceChanged and onUnitResourceChanged
 * let the UI react to changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// 控制玩家数据的维护
    /// </summary>
    public class PlayerDatabase : MonoSingleton<PlayerDatabase>
    {
        //存档槽的数量
        public const int SaveDataCount = 10;
        //存档文件的开始名
        public const string SaveDataFileNameStart = "SaveData_";

        /// <summary>
        /// 玩家数据文件
        /// </summary>
        [Serializable]
        private struct DataFileInfo
        {
            /// <summary>
            /// Taken from the file's LastWriteTime in Awake, or from DateTime.Now in SaveData.
            /// </summary>
            public System.DateTime saveTime;

            /// <summary>
            /// Plain JSON: decrypted after reading, or kept before encryption when saving.
            /// </summary>
            public string jsonData;

            /// <summary>
            /// Parsed once from jsonData in the constructor, so the slot panel can read the mission
            /// id without loading the save into playerData; a struct made by deserialization
            /// leaves it null.
            /// </summary>
            public readonly PlayerData Data;

            public DataFileInfo(System.DateTime saveTime, string jsonData)
            {
                this.saveTime = saveTime;
                this.jsonData = jsonData;
                this.Data = JsonUtility.FromJson<PlayerData>(this.jsonData);
            }
        }

        /// <summary>
        /// Null until CreateData runs. LoadData replaces it, and every gameplay getter and setter
        /// reads or writes it.
        /// </summary>
        private PlayerData playerData;

        /// <summary>
        /// The key is the slot index, 0 to SaveDataCount. An entry exists only if its file was
        /// found in Awake or SaveData wrote it. CheckDataIsEmptyByIndex and LoadData both rely on
        /// whether the key is present.
        /// </summary>
        private Dictionary<int, DataFileInfo> allData;

        /// <summary>
        /// Raised by SaveData with the slot index it just wrote.
        /// </summary>
        internal Action<int> onPlayerDataChanged;


        [Header("Mission")]
        public string playerDefaultMainMissionId;
        public string[] playerDefaultExtraMissionsId;

        [Header("Resource")]
        public UnitResource[] playerDefaultUnitResourceInfo;
        /// <summary>
        /// These per-resource defaults are read through GetDefaultResource.
        /// </summary>
        public int playerDefaultMoney;
        public int playerDefaultMineral;
        public int playerDefaultMagicPower;
        public int playerDefaultCapture;
        public int playerDefaultSlave;
        public int playerDefaultLiLiSiReward;
        public int playerDefaultNaiFuDiSiReward;
        public int playerDefaultHeKaDiReward;

        /// <summary>
        /// 解锁的建筑
        /// </summary>
        public BuildingType[] playerDefaultUnlockedBuildings;

        [Header("订单")]
        public int normalOrderCount = 3;
        public int largeOrderCount = 1;
        public int specialOrderCount = 1;

        #region 对应的数据

        /// <summary>
        /// 建筑平台解锁情况
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool IsCastleUnlockedIndex(int index) => (playerData.castleUnlocked & (1 << index)) != 0;

        /// <summary>
        /// 检测是否能够解锁某一平台
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool CanUnlockCastleIndex(int index) => index == 0 || this.IsCastleUnlockedIndex(index - 1);

        /// <summary>
        /// 解锁某一平台
        /// </summary>
        /// <param name="index"></param>
        public void UnlockCastleIndex(int index) => playerData.castleUnlocked |= (uint)(1 << index);


        /// <summary>
        /// 获取orders中的序号
        /// </summary>
        /// <returns></returns>
        public int[] GetOrdersIndex(OrderType type)
        {
            // Returns playerData's own array, not a copy, so writes into it change the player
            // data. An unknown type returns a new empty array.
            return type switch
            {
                OrderType.Normal => playerData.normalOrdersIndex,
                OrderType.Large => playerData.largeOrdersIndex,
                OrderType.Special => playerData.specialOrdersIndex,
                _ => new int[0],
            };
        }

        /// <summary>
        /// 返回玩家订单数据中，对应的index
        /// </summary>
        /// <returns></returns>
        public int GetOrderInArrayDataIndex(OrderType type, int orderIndex)
        {
            // Gives the position of an order id within the current orders of that type, or -1 if
            // it isn't there.
            return Array.IndexOf(this.GetOrdersIndex(type), orderIndex);
        }

        /// <summary>
        /// 获取当前的订单CD
        /// </summary>
        /// <returns></returns>
        public int[] GetOrderCoolingCd(OrderType type)
        {
            // Position i in this array is the cooldown of the order at position i of
            // GetOrdersIndex(type).
            return type switch
            {
                OrderType.Normal => playerData.normalOrdersCoolingCD,
                OrderType.Large => playerData.largeOrdersCoolingCD,
                OrderType.Special => playerData.specialOrdersCoolingCD,
                _ => new int[0],
            };
        }

        /// <summary>
        /// 返回玩家订单冷却时间
        /// </summary>
        /// <returns></returns>
        public int GetOrderCoolingCDByOrderIndex(OrderType type, int orderIndex)
        {
            int arrayIndex = this.GetOrderInArrayDataIndex(type, orderIndex);
            // Maps the order id to its position first. An order that isn't current gets -1, which
            // turns into cooldown 0.
            return this.GetOrderCoolingCDByArrayIndex(type, arrayIndex);
        }

        /// <summary>
        /// 返回玩家订单冷却时间
        /// </summary>
        /// <returns></returns>
        public int GetOrderCoolingCDByArrayIndex(OrderType type, int arrayIndex)
        {
            var cdArray = this.GetOrderCoolingCd(type);
            // -1 means the order isn't current, so the result is 0 rather than an array read.
            return arrayIndex != -1 ? cdArray[arrayIndex] : 0;
        }

        /// <summary>
        /// 订单的冷却计算
        /// </summary>
        private void OrderCooling()
        {
            // Each won battle lowers every positive cooldown by 1 and stops at 0. For example, 2
            // becomes 1, then 0, and stays 0.
            for (int i = 0, length = playerData.normalOrdersCoolingCD.Length; i < length; i++)
            {
                if (playerData.normalOrdersCoolingCD[i] > 0)
                {
                    playerData.normalOrdersCoolingCD[i]--;
                }
            }
            for (int i = 0, length = playerData.largeOrdersCoolingCD.Length; i < length; i++)
            {
                if (playerData.largeOrdersCoolingCD[i] > 0)
                {
                    playerData.largeOrdersCoolingCD[i]--;
                }
            }
            for (int i = 0, length = playerData.specialOrdersCoolingCD.Length; i < length; i++)
            {
                if (playerData.specialOrdersCoolingCD[i] > 0)
                {
                    playerData.specialOrdersCoolingCD[i]--;
                }
            }
        }

        /// <summary>
        /// 刷新当前订单
        /// </summary>
        /// <param name="type"></param>
        /// <param name="index"></param>
        public void RefreshOrderByOrderIndex(OrderType type, int orderIndex)
        {
            // Converts the order id to its array position, then refreshes that position.
            this.RefreshOrderByArrayIndex(type, this.GetOrderInArrayDataIndex(type, orderIndex));
        }

        /// <summary>
        /// 刷新当前订单
        /// </summary>
        /// <param name="type"></param>
        /// <param name="index"></param>
        public void RefreshOrderByArrayIndex(OrderType type, int arrayIndex)
        {
            // This is the live array from playerData, so the swap below writes into the saved
            // orders.
            var currentOrdersIndex = this.GetOrdersIndex(type);

            //刷新前把当前订单去除
            int currentlength = currentOrdersIndex.Length;
            // The last order is copied over the refreshed position. For example, [4,7,9]
            // refreshing position 0 becomes [9,7,9] in playerData.
            currentOrdersIndex[arrayIndex] = currentOrdersIndex[currentlength - 1];
            // Array.Resize gives the local variable a new, shorter array, [9,7] in the example,
            // and leaves playerData's array at full length.
            Array.Resize(ref currentOrdersIndex, currentlength - 1);
            
            //刷新
            var newOrderIndex = MonoSingleton<OrderDatabase>.Instance.GetRandomOrdersIndex(type, 1, currentOrdersIndex)[0];
            switch (type)
            {
                case OrderType.Normal:
                    // Writing at the same position keeps the id and cooldown arrays aligned.
                    // Continuing the example, a drawn id 2 gives [2,7,9], and that slot starts on
                    // the type's full cooldown.
                    playerData.normalOrdersIndex[arrayIndex] = newOrderIndex;
                    playerData.normalOrdersCoolingCD[arrayIndex] = MonoSingleton<OrderDatabase>.Instance.normalOrderCoolingCD;
                    break;
                case OrderType.Large:
                    playerData.largeOrdersIndex[arrayIndex] = newOrderIndex; 
                    playerData.largeOrdersCoolingCD[arrayIndex] = MonoSingleton<OrderDatabase>.Instance.largeOrderCoolingCD;
                    break;
                case OrderType.Special:
                    playerData.specialOrdersIndex[arrayIndex] = newOrderIndex;
                    playerData.specialOrdersCoolingCD[arrayIndex] = MonoSingleton<OrderDatabase>.Instance.specialOrderCoolingCD;
                    break;
            }
            
        }

        /// <summary>
        /// 完成订单
        /// </summary>
        /// <param name="index"></param>
        public bool DealOrder(OrderType type, int orderIndex)
        {
            var orderConfig = MonoSingleton<OrderDatabase>.Instance.GetOrderConfig(type, orderIndex);

            // Every pay entry is checked. If any is short, nothing changes and false is returned.
            bool enough = this.ResourceEnough(orderConfig.pay);//检查订单
            if (enough)
            {
                //资源扣除或增加
                this.ReduceResource(orderConfig.pay);
                // Pay is taken before the reward is added. Each entry raises onResourceChanged
                // once.
                this.AddResource(orderConfig.reward);

                //汇报侧弹数据
                for (int i = 0, length = orderConfig.pay.Length; i < length; i++)
                {
                    var payInfo = orderConfig.pay[i];
                    // Pay pop-ups show negative counts, and reward pop-ups show positive counts.
                    MonoSingleton<PopUpInfoManager>.Instance.PopUpMoveResourceInfo(payInfo.type, -payInfo.count);
                }
                for (int i = 0, length = orderConfig.reward.Length; i < length; i++)
                {
                    var rewardInfo = orderConfig.reward[i];
                    MonoSingleton<PopUpInfoManager>.Instance.PopUpMoveResourceInfo(rewardInfo.type, rewardInfo.count);
                }

                //刷新订单
                this.RefreshOrderByOrderIndex(type, orderIndex);
            }
            
            return enough;
        }
        #endregion

        #region 战局数据

        /// <summary>
        /// 当前主要任务ID
        /// </summary>
        public string MainMissionId => playerData.mainMissionId;

        /// <summary>
        /// 额外任务ID
        /// </summary>
        public string[] ExtraMissionsId => playerData.extraMissionsId;

        /// <summary>
        /// 额外任务数量（首都方块数量）
        /// </summary>
        public int ExtraMissionCount => this.playerData.extraMissionsId.Length;

        /// <summary>
        /// 是否通关了最终的主线战局
        /// </summary>
        public bool WinFinalMission => this.playerData.winFinalMainMission;

        /// <summary>
        /// 战局结束
        /// </summary>
        /// <param name="win"></param>
        /// <param name="isMainMission"></param>
        /// <param name="missionId"></param>
        public void OnBattleEnd(bool win, bool isMainMission, string missionId)
        {
            // A lost battle changes nothing.
            if (win)
            {
                this.OnMissionWin(missionId, isMainMission);
                this.OrderCooling();

                // The prison deal counter drops only while a deal is running. The mine cavity
                // counter drops on every win once the building is unlocked.
                if (this.BuildingUnlocked(BuildingType.Prison) && this.PrisonDealing)
                {
                    this.PrisonDealCD -= 1;
                }
                if (this.BuildingUnlocked(BuildingType.MineCavity))
                {
                    this.MineCavityDealCD -= 1;
                }
            }
        }

        /// <summary>
        /// 建筑解锁情况判断
        /// </summary>
        /// <param name="buildingType"></param>
        /// <returns></returns>
        public bool BuildingUnlocked(BuildingType buildingType) => Array.IndexOf(this.playerData.unlockedBuildings, buildingType) != -1;

        /// <summary>
        /// 解锁对应的建筑
        /// </summary>
        /// <param name="buildingType"></param>
        public void UnlockBuilding(params BuildingType[] buildingTypes)
        {
            // Types that are already unlocked are skipped, so duplicates never enter
            // unlockedBuildings. The array grows by one for each new type.
            for (int i = 0, length = buildingTypes.Length; i < length; i++)
            {
                var type = buildingTypes[i];
                if (!this.BuildingUnlocked(type))
                {
                    var newIndex = this.playerData.unlockedBuildings.Length;

                    Array.Resize(ref this.playerData.unlockedBuildings, newIndex + 1);
                    this.playerData.unlockedBuildings[newIndex] = type;

                    //矿洞解锁后可以先挖矿
                    if(type == BuildingType.MineCavity)
                    {
                        // A cooldown of 1 reaches 0 on the next won battle, through OnBattleEnd.
                        this.MineCavityDealCD = 1;
                    }
                }
            }
        }

        /// <summary>
        /// 战局通关
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="isMainMission"></param>
        private void OnMissionWin(string missionId, bool isMainMission)
        {
            var database = MonoSingleton<MissionDatabase>.Instance;
            // A mission missing from the database skips advancing the main mission, the
            // extra-mission changes and every unlock.
            if (database.TryGetMission(missionId, isMainMission, out var mission))
            {
                if (isMainMission)
                {
                    // Winning a main mission moves the player on to the id returned by
                    // GetNextMainMissionId.
                    this.playerData.mainMissionId = database.GetNextMainMissionId(missionId);
                }
                // Deletions are applied before unlocks, so an id in both lists is kept. For
                // example, extras {A,B}, delete {A} and unlock {B,C} give {B,C}. The HashSet drops
                // duplicates and doesn't keep array order.
                var extraIdSet = new HashSet<string>(playerData.extraMissionsId);
                extraIdSet.ExceptWith(mission.onBattleWinDeleteExtraMissionIds);
                extraIdSet.UnionWith(mission.onBattleWinUnlockExtraMissionIds);
                playerData.extraMissionsId = new string[extraIdSet.Count];
                extraIdSet.CopyTo(playerData.extraMissionsId);

                this.UnlockBuilding(mission.unlockBuildings);
                this.UnlockPrisonUnit(mission.unlockPrisonUnitsIdOnWin);
                this.UnlockPrisonUnitFinalDialogue(mission.unlockPrisonUnitFinalDialogueUnitsIdOnWin);
            }
            // Recorded even when the mission is not in the database (not with no mission id); each id is kept only once.
            if (missionId != null && Array.IndexOf(playerData.wonMissionsId, missionId) == -1)
            {
                //不包含才加入
                var oldLength = playerData.wonMissionsId.Length;

                Array.Resize(ref playerData.wonMissionsId, oldLength + 1);
                playerData.wonMissionsId[oldLength] = missionId;
            }

            // Sets the final-win flag once the final main mission has been won.
            if (isMainMission && database.IsFinalMainMission(missionId))
            {
                playerData.winFinalMainMission = true;
            }
        }

        /// <summary>
        /// 玩家是否打过指定战局
        /// </summary>
        /// <param name="missionId"></param>
        /// <returns></returns>
        public bool IsMissionWon(string missionId) => Array.IndexOf(playerData.wonMissionsId, missionId) != -1;

        #endregion

        #region 玩家单位资源

        /// <summary>
        /// Raised by SetUnitResource and SetUnitCount.
        /// </summary>
        internal Action onUnitResourceChanged;

        /// <summary>
        /// A lazily built copy of playerData.unitResources keyed by unit id. CreateData sets it to
        /// null so it is rebuilt.
        /// </summary>
        private Dictionary<string, int> unitResourceInfoCache;

        /// <summary>
        /// 玩家单位信息
        /// </summary>
        public Dictionary<string, int> UnitResourceInfo
        {
            get
            {
                // Built on first access. If the array lists an id twice, the later entry's count
                // wins.
                if (this.unitResourceInfoCache == null)
                {
                    var unitResourceInfos = this.playerData.unitResources;
                    int length = unitResourceInfos.Length;
                    this.unitResourceInfoCache = new Dictionary<string, int>(length);
                    for (int i = 0; i < length; i++)
                    {
                        var info = unitResourceInfos[i];
                        this.unitResourceInfoCache[info.id] = info.count;
                    }
                }
                return this.unitResourceInfoCache;
            }
        }

        /// <summary>
        /// 设定本地与PlayerData上的所有单位数据
        /// </summary>
        /// <param name="target"></param>
        public void SetUnitResource(Dictionary<string, int> target)
        {
            // Rebuilds the serialized array from the dictionary in its enumeration order.
            var newUnitResources = new UnitResource[target.Count];
            int index = 0;
            foreach (var item in target)
            {
                newUnitResources[index] = new UnitResource
                {
                    id = item.Key,
                    count = item.Value
                };
                index++;
            }
            this.playerData.unitResources = newUnitResources;
            // The caller's dictionary object itself becomes the cache, so after this call it is
            // shared with this class.
            this.unitResourceInfoCache = target;

            this.onUnitResourceChanged?.Invoke();
        }

        /// <summary>
        /// 修改一个单位的数值
        /// </summary>
        /// <param name="targetUnitId"></param>
        /// <param name="count"></param>
        public void SetUnitCount(string targetUnitId, int count)
        {
            // Overwrites the count of the first entry with a matching id, or appends a new entry
            // if none matches.
            var unitResource = this.playerData.unitResources;
            int length = unitResource.Length;
            bool find = false;
            for (int i = 0; i < length; i++)
            {
                if (string.Equals(unitResource[i].id, targetUnitId))
                {
                    find = true;
                    this.playerData.unitResources[i].count = count;
                    break;
                }
            }
            if (!find)
            {
                Array.Resize(ref this.playerData.unitResources, length + 1);
                this.playerData.unitResources[length] = new UnitResource
                {
                    id = targetUnitId,
                    count = count
                };
            }

            // The UnitResourceInfo property builds the cache if needed before the count is stored
            // in it.
            this.UnitResourceInfo[targetUnitId] = count;
            this.onUnitResourceChanged?.Invoke();
        }

        /// <summary>
        /// 增加一个单位的数值
        /// </summary>
        /// <param name="targetUnitId"></param>
        /// <param name="count"></param>
        public void AddUnitCount(string targetUnitId, int count)
        {
            // A missing unit counts as 0, so adding to it creates the unit. For example, 0 + 3
            // stores 3.
            int currentCount = GetUnitCount(targetUnitId);
            SetUnitCount(targetUnitId, currentCount + count);
        }

        /// <summary>
        /// 返回一个单位的数量
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public int GetUnitCount(string unitId)
        {
            // TryGetValue leaves count at 0 when the id is missing.
            this.UnitResourceInfo.TryGetValue(unitId, out int count);
            return count;
        }

        #endregion

        /// <summary>
        /// 所有资源类型
        /// </summary>
        public static ResourceType[] PlayerResourceTypes = new ResourceType[]
        {
            ResourceType.Money,
            ResourceType.Mineral,
            ResourceType.MagicPower,
            ResourceType.Capture,
            ResourceType.Slave,
            ResourceType.LiLiSiReward,
            ResourceType.NaiFuDiSiReward,
            ResourceType.HeKaDiReward,
        };
        /// <summary>
        /// PlayerData中资源类型个数
        /// </summary>
        public static int PlayerTotalResourceTypeCount => PlayerResourceTypes.Length;

        /// <summary>
        /// Raised by SetResourceValue, so AddResource or ReduceResource over several entries raises
        /// it once per entry.
        /// </summary>
        internal Action onResourceChanged;

        /// <summary>
        /// 资源数量缓存
        /// </summary>
        private Dictionary<ResourceType, int> resourceInfoCache;
        /// <summary>
        /// 玩家当前资源情况
        /// </summary>
        public Dictionary<ResourceType, int> ResourceInfo
        {
            get
            {
                // Reads the first PlayerTotalResourceTypeCount (8) entries of resourceInfos, which
                // must therefore hold at least 8 entries. Each entry is keyed by its own type
                // field.
                if (this.resourceInfoCache == null)
                {
                    this.resourceInfoCache = new Dictionary<ResourceType, int>();
                    for (int i = 0; i < PlayerTotalResourceTypeCount; i++)
                    {
                        var resourceInfo = this.playerData.resourceInfos[i];
                        this.resourceInfoCache[resourceInfo.type] = resourceInfo.count;
                    }
                }

                return this.resourceInfoCache;
            }
        }

        public int GetDefaultResource(ResourceType type)
        {
            // A type not listed here defaults to 0.
            return type switch
            {
                ResourceType.Money => playerDefaultMoney,
                ResourceType.Mineral => playerDefaultMineral,
                ResourceType.MagicPower => playerDefaultMagicPower,
                ResourceType.Capture => playerDefaultCapture,
                ResourceType.Slave => playerDefaultSlave,
                ResourceType.LiLiSiReward => playerDefaultLiLiSiReward,
                ResourceType.NaiFuDiSiReward => playerDefaultNaiFuDiSiReward,
                ResourceType.HeKaDiReward => playerDefaultHeKaDiReward,
                _ => 0,
            };
        }

        public int GetResourceValue(ResourceType type)
        {
            // A type missing from the cache reads as 0.
            if (this.ResourceInfo != null && this.ResourceInfo.TryGetValue(type, out int value))
            {
                return value;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 资源是否足够
        /// </summary>
        /// <param name="costInfos"></param>
        /// <returns></returns>
        public bool ResourceEnough(IEnumerable<ResourceInfo> costInfos)
        {
            // &= doesn't stop early, so every entry is checked. An empty sequence gives true.
            bool result = true;
            foreach (var costInfo in costInfos)
            {
                // A single ResourceInfo binds to the params overload below.
                result &= this.ResourceEnough(costInfo);
            }
            return result;
        }

        /// <summary>
        /// 资源是否足够
        /// </summary>
        /// <param name="costInfos"></param>
        /// <returns></returns>
        public bool ResourceEnough(params ResourceInfo[] costInfos)
        {
            bool result = true;
            for (int i = 0, length = costInfos.Length; i < length; i++)
            {
                var costInfo = costInfos[i];
                // For example, Money 50 against a cost of 60 makes the result false.
                result &= this.GetResourceValue(costInfo.type) >= costInfo.count;
            }
            return result;
        }

        public void SetResourceValue(ResourceType type, int value)
        {
            // The type's position in PlayerResourceTypes is used as the index into resourceInfos.
            // The type must be in that list, and resourceInfos must be in the same order.
            int index = Array.IndexOf(PlayerResourceTypes, type);
            this.playerData.resourceInfos[index].count = value;

            // The cache is updated by key so it matches the array without a rebuild.
            this.ResourceInfo[type] = value;
            this.onResourceChanged?.Invoke();
        }

        public void AddResource(params ResourceInfo[] resources)
        {
            for (int i = 0, length = resources.Length; i < length; i++)
            {
                var info = resources[i];
                AddResource(info.type, info.count);
            }
        }

        public void ReduceResource(params ResourceInfo[] resources)
        {
            for (int i = 0, length = resources.Length; i < length; i++)
            {
                var info = resources[i];
                // Reducing is adding the negative count. For example, 100 Money minus 30 stores
                // 70.
                AddResource(info.type, -info.count);
            }
        }

        public void AddResource(ResourceType type, int value)
        {
            // Reads the current value, which is 0 if missing, adds to it, and stores the result
            // through SetResourceValue.
            this.SetResourceValue(type, this.GetResourceValue(type) + value);
        }

        #region Prison

        public int PrisonLevel
        {
            get => this.playerData.prisonLevel;
            set => this.playerData.prisonLevel = value;
        }
        public bool PrisonDealing
        {
            // Reads false while the prison is not unlocked, whatever the stored flag says.
            get => this.BuildingUnlocked(BuildingType.Prison) && this.playerData.prisonIsDealing;
            set => this.playerData.prisonIsDealing = value;
        }
        public int PrisonDealCD
        {
            get => this.playerData.prisonDealCD;
            set => this.playerData.prisonDealCD = value;
        }

        /// <summary>
        /// An id counts as locked while it is missing from unlockedPrisonUnitsId.
        /// </summary>
        public bool PrisonUnitIsLocked(string unitId) => Array.IndexOf(this.playerData.unlockedPrisonUnitsId, unitId) == -1;


        /// <summary>
        /// Only locked ids are appended, so each id is stored once.
        /// </summary>
        public void UnlockPrisonUnit(params string[] unitsId)
        {
            for (int i = 0, length = unitsId.Length; i < length; i++)
            {
                var unitId = unitsId[i];
                if (this.PrisonUnitIsLocked(unitId))
                {
                    var newIndex = this.playerData.unlockedPrisonUnitsId.Length;

                    Array.Resize(ref this.playerData.unlockedPrisonUnitsId, newIndex + 1);
                    this.playerData.unlockedPrisonUnitsId[newIndex] = unitId;
                }
            }
        }

        public bool PrisonUnitFinalDialogueIsLocked(string unitId) => Array.IndexOf(this.playerData.unlockedPrisonUnitFinalDialogueUnitsId, unitId) == -1;
        public void UnlockPrisonUnitFinalDialogue(params string[] unitsId)
        {
            for (int i = 0, length = unitsId.Length; i < length; i++)
            {
                var unitId = unitsId[i];
                // Appends an id only if it is not already in the final-dialogue list.
                if (this.PrisonUnitFinalDialogueIsLocked(unitId))
                {
                    var newIndex = this.playerData.unlockedPrisonUnitFinalDialogueUnitsId.Length;

                    Array.Resize(ref this.playerData.unlockedPrisonUnitFinalDialogueUnitsId, newIndex + 1);
                    this.playerData.unlockedPrisonUnitFinalDialogueUnitsId[newIndex] = unitId;
                }
            }
        }

        public bool PrisonDialogueIsBought(string dialogueName) => Array.IndexOf(this.playerData.boughtPrisionDialoguesName, dialogueName) != -1;
        public void BuyPrisonDialogue(string dialogueName)
        {
            // A dialogue already bought is not added again.
            if (!this.PrisonDialogueIsBought(dialogueName))
            {
                var newIndex = this.playerData.boughtPrisionDialoguesName.Length;
                Array.Resize(ref this.playerData.boughtPrisionDialoguesName, newIndex + 1);
                this.playerData.boughtPrisionDialoguesName[newIndex] = dialogueName;
            }
        }

        public void UnlockDialogue(string dialogueName)
        {
            // Appends a name only while it is still absent, so each name is stored once.
            if (this.DialogueIsLocked(dialogueName))
            {
                var newIndex = this.playerData.unlockedDialoguesName.Length;
                Array.Resize(ref this.playerData.unlockedDialoguesName, newIndex + 1);
                this.playerData.unlockedDialoguesName[newIndex] = dialogueName;
            }
        }

        public bool DialogueIsLocked(string dialogueName)
        {
            return Array.IndexOf(this.playerData.unlockedDialoguesName, dialogueName) == -1;
        }

        #endregion

        #region MineCavity

        public int MineCavityLevel
        {
            get => this.playerData.mineCavityLevel;
            set => this.playerData.mineCavityLevel = value;
        }
        public int MineCavityDealCD
        {
            get => this.playerData.mineCavityDealCD;
            set => this.playerData.mineCavityDealCD = value;
        }
        public int MineCavityMineSlaveCount
        {
            get => this.playerData.mineCavityMineSlaveCount;
            set => this.playerData.mineCavityMineSlaveCount = value;
        }
        public int MineCavityMagicPowerSlaveCount
        {
            get => this.playerData.mineCavityMagicPowerSlaveCount;
            set => this.playerData.mineCavityMagicPowerSlaveCount = value; 
        }
        /// <summary>
        /// The total number of slaves assigned to both mine cavity jobs.
        /// </summary>
        public int MineCavitySlaveCount => this.MineCavityMineSlaveCount + this.MineCavityMagicPowerSlaveCount;
        #endregion

        public override void Awake()
        {
            base.Awake();

            // Capacity for slots 0 to SaveDataCount, which is 11 entries.
            this.allData = new Dictionary<int, DataFileInfo>(SaveDataCount + 1);//10数据+1局内数据
            // The bound is inclusive, so files SaveData_0 to SaveData_10 are checked. Slots
            // without a file get no entry.
            for (int i = 0; i <= SaveDataCount; i++)
            {
                var path = Application.persistentDataPath + "/" + SaveDataFileNameStart + i.ToString();
                if (File.Exists(path))
                {
                    using (FileStream file = File.OpenRead(path))
                    {
                        var data = new byte[file.Length];
                        file.Read(data, 0, (int)file.Length);

                        // The bytes are decoded as UTF-8 and passed to DataTool.DecryptString. The
                        // resulting JSON is parsed when the DataFileInfo is constructed.
                        var jsonData = DataTool.DecryptString(Encoding.UTF8.GetString(data));

                        // The file's last write time stands as the slot's save time.
                        this.allData[i] = new DataFileInfo(new FileInfo(path).LastWriteTime,
                            jsonData);
                    }
                }
            }
        }

        /// <summary>
        /// 创建数据文件
        /// </summary>
        public void CreateData(string jsonData = null)
        {
            // A null or empty jsonData starts a fresh PlayerData. Otherwise
            // JsonUtility.FromJsonOverwrite fills the existing object, so fields missing from the
            // JSON keep their current values.
            var notSave = string.IsNullOrEmpty(jsonData);
            if (notSave || this.playerData == null)
            {
                this.playerData = new PlayerData();
            }
            if (!notSave)
            {
                //Json解析并覆写playerData
                JsonUtility.FromJsonOverwrite(jsonData, this.playerData);
            }

            // Both caches are cleared so the getters rebuild them from the new data.
            this.unitResourceInfoCache = null;
            this.resourceInfoCache = null;
        }

        /// <summary>
        /// 读取数据文件
        /// </summary>
        public void LoadData(int index)
        {
            // The dictionary indexer throws if the slot is empty, so check CheckDataIsEmptyByIndex
            // first, as the panel does.
            this.CreateData(this.allData[index].jsonData);
        }

        /// <summary>
        /// 保存数据文件
        /// </summary>
        public void SaveData(int index = 0)
        {
            // Uses the same file name pattern as Awake. The default index 0 is the auto-save slot.
            var dataName = $"/{SaveDataFileNameStart}{index}";
            var path = Application.persistentDataPath + dataName;
            var saveTime = DateTime.Now;
            if (!File.Exists(path))
            {
                using (FileStream file = File.Create(path))
                {

                }
            }

            // The time is stamped into playerData before serializing, so the stored JSON carries
            // it too.
            this.playerData.saveTime = saveTime;
            var jsonData = JsonUtility.ToJson(this.playerData, prettyPrint: true);
            var writeData = DataTool.EncryptString(jsonData);
            File.WriteAllText(path, writeData);

            // The cache keeps the unencrypted JSON, so the slot shows the new save without reading
            // the file again.
            this.allData[index] = new DataFileInfo(saveTime, jsonData);

            // The slot panel refreshes this slot in response.
            this.onPlayerDataChanged?.Invoke(index);
        }

        #region 做存档槽位专用

        /// <summary>
        /// 主任务ID
        /// </summary>
        /// <param name="dataIndex"></param>
        /// <param name="mainMissionId">ID</param>
        /// <param name="saveTime">存档时间</param>
        /// <returns></returns>
        public bool TryGetMainMissionIDAndSaveTimeByIndex(int dataIndex, out string mainMissionID, out System.DateTime saveTime)
        {
            // Defaults for an empty slot. The result is true only when the slot exists and its
            // main mission id is not empty.
            mainMissionID = "";
            saveTime = System.DateTime.Now;
            
            if (this.allData.TryGetValue(dataIndex, out var data))
            {
                // Reads the PlayerData parsed by the DataFileInfo constructor instead of parsing
                // the JSON again.
                mainMissionID = data.Data.mainMissionId;
                saveTime = data.saveTime;
            }

            return !string.IsNullOrEmpty(mainMissionID);
        }

        public bool CheckDataIsEmptyByIndex(int dataIndex)
        {
            // A slot is empty exactly when it has no entry in allData.
            return !this.allData.ContainsKey(dataIndex);
        }

        #endregion
    }
}
