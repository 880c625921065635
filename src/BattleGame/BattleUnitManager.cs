/*
 * Keeps lookup tables of unit prefabs, rescued-captive conversions and recruit costs, and spawns,
 * reinforces and removes units on grid cells. Awake fills the dictionaries from the inspector
 * arrays, so every lookup method needs Awake to have run first. SummonUnit and the ID-based
 * CreateUnit both end in the prefab-based CreateUnit, which places the unit on its cell and, while
 * a battle is running, registers it with the cell grid. The static name helpers build localized
 * unit names without using the instance.
 */
using System.Collections.Generic;
using System.Text;
using TbsFramework.Cells;
using TbsFramework.Grid;
using Lean.Localization;
using UnityEngine;

namespace BattleGame
{
    public class BattleUnitManager : MonoSingleton<BattleUnitManager>
    {
        public static int BattleUnitCount = 46;
        [Tooltip("奴工单位ID")]
        public string slaveUnitID;

        private const string FallBackText = "未设置该ID的单位";

        [Header("预制体。修改单位预制体数量需要同时修改脚本中的静态变量，以提供给编辑器使用")]
        public BattleUnit[] battleUnitPfs;

        [Header("俘虏")]
        [Tooltip("俘虏被解救时转换特效")]
        public SkillVFXMono saveCaptureVFX;
        public CaptureConfig[] captureConfigs;

        [Header("单位招募成本")]
        public UnitRecruitConfig[] unitRecruitInfos;

        /// <summary>
        /// Keyed by unitID and filled by assignment in Awake, so when two prefabs share an ID the
        /// later array entry wins.
        /// </summary>
        Dictionary<string, BattleUnit> unitPfStore;
        /// <summary>
        /// Maps a captive prefab's unitID to the unitID of the unit it becomes once rescued.
        /// </summary>
        Dictionary<string, string> captureBySaveUnitPfStore;
        /// <summary>
        /// Keyed by the rescued unit's ID, not the captive's, so captive configs sharing one
        /// rescued prefab keep only the last config's heap count.
        /// </summary>
        Dictionary<string, int> captureBySavedHeapCount;
        Dictionary<string, ResourceInfo[]> unitRecruitInfoStore;

        public override void Awake()
        {
            base.Awake();
            int unitPfCount = battleUnitPfs.Length;
            int captureConfigCount = captureConfigs.Length;
            int recruitInfoCount = unitRecruitInfos.Length;
            unitPfStore = new Dictionary<string, BattleUnit>(unitPfCount);
            captureBySaveUnitPfStore = new Dictionary<string, string>();
            captureBySavedHeapCount = new Dictionary<string, int>();
            unitRecruitInfoStore = new Dictionary<string, ResourceInfo[]>(recruitInfoCount);
            for (int i = 0; i < unitPfCount; i++)
            {
                var unitPf = battleUnitPfs[i];
                unitPfStore[unitPf.unitID] = unitPf;
            }
            for (int i = 0; i < captureConfigCount; i++)
            {
                var config = captureConfigs[i];
                captureBySaveUnitPfStore[config.capturePf.unitID] = config.captureBySavedPf.unitID;
                captureBySavedHeapCount[config.captureBySavedPf.unitID] = config.captureBySavedHeapCount;
            }
            for (int i = 0; i < recruitInfoCount; i++)
            {
                var recruitInfo = unitRecruitInfos[i];
                unitRecruitInfoStore[recruitInfo.unitPf.unitID] = recruitInfo.cost;
            }
        }

        public bool TryGetUnitPf(string unitID, out BattleUnit unitPf)
        {
            if (unitPfStore.TryGetValue(unitID, out unitPf))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves captive ID, then rescued ID, then rescued prefab; the outs stay null and 0 and
        /// the result is false if either lookup fails. The heap count comes from the configured
        /// entry when one exists, even a zero or negative one, and falls back to the prefab's own
        /// heapCount only when no entry is stored.
        /// </summary>
        public bool TryGetCaptureBySaveUnitPf(string captureID, out BattleUnit captureBySaveUnitPf, out int captureBySavedUnitHeap)
        {
            captureBySaveUnitPf = null;
            captureBySavedUnitHeap = 0;
            if (captureBySaveUnitPfStore.TryGetValue(captureID, out string captureBySavedID))
            {
                if (TryGetUnitPf(captureBySavedID, out captureBySaveUnitPf))
                {
                    if (!captureBySavedHeapCount.TryGetValue(captureBySavedID, out captureBySavedUnitHeap))
                    {
                        captureBySavedUnitHeap = captureBySaveUnitPf.heapCount;
                    }
                    return true;
                }
            }

            return false;
        }

        public bool TryGetUnitRecruitCost(string unitId, out ResourceInfo[] cost)
        {
            return unitRecruitInfoStore.TryGetValue(unitId, out cost);
        }

        /// <summary>
        /// An empty cell gets a new unit carrying summonCount heaps, with recoveryOnBattleEnd
        /// turned off. An occupied cell instead has summonCount heaps added to the unit already
        /// there, cast to BattleUnit. Either way, FinishAction and MarkAsFinished are called on the
        /// returned unit.
        /// </summary>
        public BattleUnit SummonUnit(BattleUnit unit, Cell target, int playerID, int summonCount)
        {
            BattleUnit summonedUnit;
            if (target.CurrentUnit == null)
            {
                summonedUnit = CreateUnit(unit, target, playerID, summonCount, false);
                summonedUnit.recoveryOnBattleEnd = false;
            }
            else
            {
                summonedUnit = target.CurrentUnit as BattleUnit;
                summonedUnit.AddHeap(summonCount);
            }
            summonedUnit.FinishAction();
            summonedUnit.MarkAsFinished();
            return summonedUnit;
        }

        /// <summary>
        /// Returns null, spawning nothing, when the ID has no prefab.
        /// </summary>
        public BattleUnit CreateUnit(string unitID, Cell target, int playerID, int heapCount = 0)
        {
            if (TryGetUnitPf(unitID, out var unitPf))
            {
                return CreateUnit(unitPf, target, playerID, heapCount);
            }
            return null;
        }

        /// <summary>
        /// A heapCount of zero or less keeps the prefab's own heap count. The unit is linked to its
        /// cell before being added to the cell's unit list, and the cell state is refreshed
        /// afterwards.
        /// </summary>
        public BattleUnit CreateUnit(BattleUnit unitPf, Cell target, int playerID, int heapCount = 0, bool overlapMaxHeap = false)
        {
            var cellGrid = MonoSingleton<GameMain>.Instance.BattleCellManager;
            var unit = GameObject.Instantiate(unitPf, cellGrid.unitRoot);
            unit.transform.position = target.transform.position;
            unit.PlayerNumber = playerID;
            if (heapCount > 0)
            {
                unit.SetHeapCount(heapCount, overlapMaxHeap);
            }
            unit.Cell = target;
            // True only for a human player's unit created while no battle is running; units
            // spawned during a battle get false.
            unit.recoveryOnBattleEnd = !cellGrid.BattleRunning && unit.IsHumanPlayerUnit;
            // Mid-battle units have to join the grid's unit lists. Outside a battle they are only
            // attached to their cell.
            if (cellGrid.BattleRunning)
            {
                cellGrid.AddUnit(unit);
                cellGrid.AddPlayableUnit(unit);
            }
            target.CurrentUnits.Add(unit);
            target.UpdateCellState(true);
            return unit;
        }

        /// <summary>
        /// Destroys the cell's current unit through its own OnDestroyed handler, passing null and
        /// 0.
        /// </summary>
        public void RemoveUnit(Cell target)
        {
            target.CurrentUnit.OnDestroyed(null, 0);
        }

        public bool IsUnitType(string unitID, BattleUnitType unitType)
        {
            return TryGetUnitPf(unitID, out var unit) && IsUnitType(unit, unitType);
        }

        public bool IsUnitType(BattleUnit unit, BattleUnitType unitType)
        {
            return unit.unitType == unitType;
        }

        public bool IsSameCamp(TbsFramework.Units.Unit unit1, TbsFramework.Units.Unit unit2)
        {
            return unit1.PlayerNumber == unit2.PlayerNumber;
        }

        public static string GetBattleUnitName(string unitID)
        {
            // Looks up the key "BattleUnitName_" followed by the ID and returns FallBackText when
            // no translation exists.
            return LeanLocalization.GetTranslationText("BattleUnitName_" + unitID, FallBackText);
        }

        /// <summary>
        /// Joins localized names with splitSign between them and none after the last. For example,
        /// two IDs with "、" give name1、name2, and an empty array gives an empty string.
        /// </summary>
        public static string GetBattleUnitsName(string splitSign, params string[] unitIDs)
        {
            StringBuilder unitNames = new StringBuilder();
            for (int i = 0, length = unitIDs.Length; i < length; i++)
            {
                unitNames.Append(GetBattleUnitName(unitIDs[i]));
                if (i != length - 1)
                {
                    unitNames.Append(splitSign);
                }
            }
            return unitNames.ToString();
        }

        [System.Serializable]
        public struct CaptureConfig
        {
            [Tooltip("俘虏预制体")]
            public BattleUnit capturePf;
            [Tooltip("俘虏被解救之后转换成的单位预制体")]
            public BattleUnit captureBySavedPf;
            /// <summary>
            /// The lookup code uses this value whenever the config exists, even if it is zero or
            /// less.
            /// </summary>
            [Tooltip("俘虏被解救后转变成的单位的编制数量，小于等于0表示使用captureBySavedPf的编制数，大于0表示转换后的单位的满编制数")]
            public int captureBySavedHeapCount;
        }

        [System.Serializable]
        public struct UnitRecruitConfig
        {
            [Tooltip("单位预制体")]
            public BattleUnit unitPf;
            [Tooltip("招募成本")]
            public ResourceInfo[] cost;
        }
    }
}
