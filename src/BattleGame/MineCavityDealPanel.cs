/*
 * Lets the player assign slave units to one mine-cavity resource and pays out that resource's
 * yield. The push and pop buttons move units between the player's unit stock and the working count
 * that PlayerDatabase stores for the chosen resource. Every unit-resource change redraws the yield
 * line and the button states. Deal credits the working count times the per-level output times a
 * multiplier. Init or Deal must run before Start, because Start reads the cached player database
 * and the MineCavity's remaining capacity.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class MineCavityDealPanel : MonoBehaviour
    {
        public ResourceType targetResource;
        /// <summary>
        /// Output per working unit, with one entry per mine cavity level starting at level 1.
        /// </summary>
        public uint[] slaveOutputs;

        public Button popBtn;
        public Button pushBtn;

        public TextMeshProUGUI popBtnText;
        public TextMeshProUGUI pushBtnText;
        public TextMeshProUGUI dealInfoText;

        private MineCavity manager;

        private PlayerDatabase playerDatabase;

        private string SlaveUnitID
        {
            get { return MonoSingleton<BattleUnitManager>.Instance.slaveUnitID; }
        }

        private uint CurrentOutput
        {
            // Level L reads entry L-1, clamped to the array: with three entries, level 5 uses the
            // last entry and level 0 uses the first.
            get { return slaveOutputs[Mathf.Clamp(playerDatabase.MineCavityLevel - 1, 0, slaveOutputs.Length - 1)]; }
        }

        private int CurrentSlaveCount
        {
            get {
                if (targetResource == ResourceType.Mineral)
                {
                    return playerDatabase.MineCavityMineSlaveCount;
                }
                else
                {
                    return playerDatabase.MineCavityMagicPowerSlaveCount;
                }
            }
        }
     
        void Start()
        {
            OnLanguageChanged();
            OnUnitResourceChanged();

            Lean.Localization.LeanLocalization.OnLocalizationChanged += OnLanguageChanged;
            playerDatabase.onUnitResourceChanged += OnUnitResourceChanged;

            popBtn.onClick.AddListener(() =>
            {
                // Holding left Shift moves ten at a time, and the clamp caps this at the units
                // currently working: Shift with 4 working gives 4.
                int countOnce = Input.GetKey(KeyCode.LeftShift) ? 10 : 1;
                int count = Mathf.Clamp(countOnce, 1, CurrentSlaveCount);
                AddSlaveToWork(-count);
            });

            pushBtn.onClick.AddListener(() =>
            {
                int countOnce = Input.GetKey(KeyCode.LeftShift) ? 10 : 1;
                // Capped by both the units owned and the cavity's remaining capacity: Shift with 7
                // owned and 3 free slots adds 3.
                int count = Mathf.Clamp(countOnce, 1, Mathf.Min(playerDatabase.GetUnitCount(SlaveUnitID), manager.RemainSlaveCapacity));
                AddSlaveToWork(count);
            });
        }

        private void OnDestroy()
        {
            Lean.Localization.LeanLocalization.OnLocalizationChanged -= OnLanguageChanged;
            playerDatabase.onUnitResourceChanged -= OnUnitResourceChanged;
        }

        void OnLanguageChanged()
        {
            popBtnText.text = Lean.Localization.LeanLocalization.GetTranslationText("MineCavityDealPanelPopBtnText");
            pushBtnText.text = Lean.Localization.LeanLocalization.GetTranslationText("MineCavityDealPanelPushBtnText");
        }

        void OnUnitResourceChanged()
        {
            int currentSlavecount = CurrentSlaveCount;
            uint currentOutput = CurrentOutput;
            // Reads like x3(3 slaves x 5 = 15), with resource icons in place of the resource
            // names.
            dealInfoText.text = $"x{currentSlavecount}({currentSlavecount}{ResourceType.Slave.ToIconText()} x {currentOutput}{targetResource.ToIconText()} = {currentSlavecount * currentOutput}{targetResource.ToIconText()})";
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            popBtn.interactable = CurrentSlaveCount > 0;
            pushBtn.interactable = playerDatabase.GetUnitCount(SlaveUnitID) > 0 && manager.RemainSlaveCapacity > 0;
        }

        private void AddSlaveToWork(int count)
        {
            if (targetResource == ResourceType.Mineral)
            {
                playerDatabase.MineCavityMineSlaveCount += count;
            }
            else
            {
                playerDatabase.MineCavityMagicPowerSlaveCount += count;
            }
            // The same count is taken from the unit stock as was added to the working count, so
            // popping (a negative count) returns units to stock.
            playerDatabase.AddUnitCount(SlaveUnitID, -count);
        }

        private void CachePlayerDatabase()
        {
            if (playerDatabase == null)
            {
                playerDatabase = MonoSingleton<PlayerDatabase>.Instance;
            }
        }

        public void Init(MineCavity manager)
        {
            this.manager = manager;

            CachePlayerDatabase();
        }

        public void OnMineCavityLevelUp()
        {
            OnUnitResourceChanged();
        }

        public void Deal(int mult, MineCavity manager)
        {
            // Deal stores the manager and caches the database itself, so it works even if Init has
            // not been called.
            this.manager = manager;

            CachePlayerDatabase();

            // Example: 3 working units, output 5 and mult 2 give 30; with nobody working, nothing
            // is added and no popup appears.
            int count = CurrentSlaveCount * (int)CurrentOutput * mult;
            if (count > 0)
            {
                playerDatabase.AddResource(targetResource, count);

                string infoText = $"{Lean.Localization.LeanLocalization.GetTranslationText(BuildingTypeExt.ToLocalizationKey(manager.type))}：{count}{targetResource.ToIconText()}";
                MonoSingleton<PopUpInfoManager>.Instance.PopUpMoveInfo(infoText, 1, 1, 1);
            }
        }
    }
}
