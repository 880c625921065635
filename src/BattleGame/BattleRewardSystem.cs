/*
 * Collects the rewards of the current battle and pays them into the player's data. Init seeds the
 * totals from the mission's reward lists, and callers such as treasure boxes add more through
 * AddResourceReward and AddUnitReward, which sum counts per key. Captured units are kept as
 * instances and become unit rewards only when MergeSavedCaptureToUnitReward runs, so it has to run
 * before ApplyReward for them to be paid. Clear empties all three collections for the next battle.
 */
using System;
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Players.AI;
using TbsFramework.Players.AI.Actions;
using TbsFramework.Units;
using TMPro;
using UnityEngine;

namespace BattleGame
{
    public class BattleRewardSystem : MonoSingleton<BattleRewardSystem>
    {
        /// <summary>
        /// Summed counts per resource type and per unit id. ForeachResourceReward and
        /// ForeachUnitReward hand these totals to callers, for example for display.
        /// </summary>
        Dictionary<ResourceType, int> resources;
        Dictionary<string, int> units;
        /// <summary>
        /// A set, so reporting the same unit twice keeps one entry, and its count is added only
        /// once per merge.
        /// </summary>
        HashSet<BattleUnit> saveCaptureUnitInst;

        public override void Awake()
        {
            base.Awake();
            resources = new Dictionary<ResourceType, int>(8);
            units = new Dictionary<string, int>(8);
            saveCaptureUnitInst = new HashSet<BattleUnit>(8);
        }

        /// <summary>
        /// Adds nothing if the mission is not found. It does not clear earlier totals, so without
        /// Clear a leftover 5 of a resource plus a mission reward of 10 of the same type gives 15.
        /// </summary>
        public void Init(string missionId, bool mainMission)
        {
            if (MonoSingleton<MissionDatabase>.Instance.TryGetMission(missionId, mainMission, out Mission mission))
            {
                var rewardResources = mission.rewardResources;
                var rewardUnits = mission.rewardUnits;
                for (int i = 0, length = rewardResources.Length; i < length; i++)
                {
                    AddResourceReward(rewardResources[i]);
                }
                for (int i = 0, length = rewardUnits.Length; i < length; i++)
                {
                    AddUnitReward(rewardUnits[i]);
                }
            }
        }

        public void AddResourceReward(ResourceInfo resource)
        {
            AddResourceReward(resource.type, resource.count);
        }

        /// <summary>
        /// Sums repeated rewards of one type: adding 3 and then 4 leaves 7. Counts are not checked,
        /// so a negative count lowers the total.
        /// </summary>
        public void AddResourceReward(ResourceType type, int count)
        {
            if (!resources.ContainsKey(type))
            {
                resources.Add(type, count);
            }
            else
            {
                resources[type] += count;
            }
        }

        public void ForeachResourceReward(Action<ResourceType, int> onForeach)
        {
            if (onForeach != null)
            {
                foreach (var pair in resources)
                {
                    onForeach.Invoke(pair.Key, pair.Value);
                }
            }
        }

        public void AddUnitReward(UnitResource resource)
        {
            AddUnitReward(resource.id, resource.count);
        }

        public void AddUnitReward(string unitId, int count)
        {
            if (!units.ContainsKey(unitId))
            {
                units[unitId] = count;
            }
            else
            {
                units[unitId] += count;
            }
        }

        public void ForeachUnitReward(Action<string, int> onForeach)
        {
            if (onForeach != null)
            {
                foreach (var pair in units)
                {
                    onForeach.Invoke(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Stores the unit instance rather than a count, so the reward uses the unit's heapCount at
        /// merge time, not its value at capture.
        /// </summary>
        public void OnSaveCapture(BattleUnit unitAfterSaveCapture)
        {
            saveCaptureUnitInst.Add(unitAfterSaveCapture);
        }

        public void MergeSavedCaptureToUnitReward()
        {
            foreach (var unit in saveCaptureUnitInst)
            {
                // Units that are destroyed or dead by merge time give no reward. Each call adds
                // again, so merging twice doubles the captured counts.
                if (unit != null && !unit.IsDead)
                {
                    AddUnitReward(unit.unitID, unit.heapCount);
                }
            }
        }

        /// <summary>
        /// The totals are not cleared here, so a second ApplyReward without Clear pays the same
        /// rewards again.
        /// </summary>
        public void ApplyReward()
        {
            foreach (var pair in resources)
            {
                MonoSingleton<PlayerDatabase>.Instance.AddResource(pair.Key, pair.Value);
            }
            foreach (var pair in units)
            {
                MonoSingleton<PlayerDatabase>.Instance.AddUnitCount(pair.Key, pair.Value);
            }
        }

        public void Clear()
        {
            resources.Clear();
            units.Clear();
            saveCaptureUnitInst.Clear();
        }
    }
}
