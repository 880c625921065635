/*
 * Mine pop-up: it shows the mine's level and capacity, buys level-ups, and runs the deal panels on
 * a countdown. Level, slave count and countdown live in PlayerDatabase, and the level-dependent
 * data arrays are read through clamped indices. A level-up deducts its cost, resets the countdown
 * and invokes onLevelUp, which redraws the texts and notifies every deal panel. Deal converts
 * however far the countdown has gone past zero into a number of deal rounds for the panels.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;
using System.Collections.Generic;

namespace BattleGame
{
    public class MineCavity : PopUI
    {
        [Header("Mine")]
        public TextMeshProUGUI operatePanelTitleText;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI maxCapacityText;
        public TextMeshProUGUI levelUpBtnText;
        public TextMeshProUGUI levelUpCostText;
        public TextMeshProUGUI tipsText;
        public Button levelUpBtn;
        public MineCavityDealPanel[] dealPanels;

        [Header("Data")]
        public ResourceInfoGroup[] levelUpCosts;
        public uint[] dealCDs;
        public int[] maxCapacitys;

        internal int RemainSlaveCapacity
        {
            get
            {
                return CurrentMaxCapacity - playerDatabase.MineCavitySlaveCount;
            }
        }

        int MineLevel
        {
            get
            {
                return playerDatabase.MineCavityLevel;
            }
        }

        bool IsMaxLevel
        {
            get
            {
                // With N level-up costs, reaching level N counts as max level.
                return MineLevel >= levelUpCosts.Length;
            }
        }

        ResourceInfoGroup CurrentLevelUpCost
        {
            get
            {
                // Cost index equals the current level, so level 0 pays levelUpCosts[0]. At max
                // level the clamp keeps the index inside the array.
                int levelIndex = Mathf.Clamp(MineLevel, 0, levelUpCosts.Length - 1);
                return levelUpCosts[levelIndex];
            }
        }

        int CurrentMaxCapacity
        {
            get
            {
                // Level 1 reads index 0. Level 0 also reads index 0 because of the clamp, and
                // levels beyond the array reuse its last entry.
                int capacityIndex = Mathf.Clamp(MineLevel - 1, 0, maxCapacitys.Length - 1);
                return maxCapacitys[capacityIndex];
            }
        }

        uint CurrentDealCD
        {
            get
            {
                // Uses the same level-to-index mapping as CurrentMaxCapacity.
                int cdIndex = Mathf.Clamp(MineLevel - 1, 0, dealCDs.Length - 1);
                return dealCDs[cdIndex];
            }
        }

        PlayerDatabase playerDatabase;
        System.Action onLevelUp;

        void Awake()
        {
            // Done in Awake so that every panel has its owner before any Start runs.
            for (int i = 0, length = dealPanels.Length; i < length; i++)
            {
                dealPanels[i].Init(this);
            }
        }

        protected override void Start()
        {
            // The database must be cached before the subscription below uses it.
            CachePlayerDatabase();
            playerDatabase.onResourceChanged += UpdateLevelUpInfo;
            base.Start();
            onLevelUp += UpdateLevelInfo;
            onLevelUp += UpdateLevelUpInfo;
            for (int i = 0, length = dealPanels.Length; i < length; i++)
            {
                onLevelUp += dealPanels[i].OnMineCavityLevelUp;
            }
            levelUpBtn.onClick.AddListener(() =>
            {
                // Clicks at max level do nothing.
                if (IsMaxLevel) return;

                List<ResourceInfo> costs = new List<ResourceInfo>();
                costs.AddRange(CurrentLevelUpCost.ToResourceInfos());
                if (playerDatabase.ResourceEnough(costs))
                {
                    playerDatabase.MineCavityLevel += 1;
                    // Read after the increment, so the countdown restarts with the new level's CD.
                    playerDatabase.MineCavityDealCD = (int)CurrentDealCD;
                    for (int i = 0, length = costs.Count; i < length; i++)
                    {
                        ResourceInfo cost = costs[i];
                        playerDatabase.ReduceResource(new ResourceInfo[] { cost });
                        PopUpInfoManager.Instance.PopUpMoveResourceInfo(cost.type, -cost.count);
                    }
                    onLevelUp?.Invoke();
                }
                else
                {
                    UIMain.Instance.ShowConfirmPanel(LeanLocalization.GetTranslationText("ResourceNotEnough"), null);
                }
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            playerDatabase.onResourceChanged -= UpdateLevelUpInfo;
        }

        /// <summary>
        /// Caches the database itself instead of relying on Start having run. distance is how far
        /// the stored countdown has passed zero. With cd 5 and a stored value of -7: distance 7
        /// gives 1 + 7/5 = 2 rounds and remainder 2, so the countdown is set to 5 - 2 = 3. A
        /// positive stored value means no rounds are due yet.
        /// </summary>
        public override void Deal()
        {
            base.Deal();
            CachePlayerDatabase();
            if (playerDatabase.BuildingUnlocked(type))
            {
                uint cd = CurrentDealCD;
                int distance = -MonoSingleton<PlayerDatabase>.Instance.MineCavityDealCD;

                if (distance >= 0)
                {
                    int times = 1 + (int)(distance / cd);
                    int remainder = (int)(distance % cd);
                    for (int i = 0, length = dealPanels.Length; i < length; i++)
                    {
                        dealPanels[i].Deal(times, this);
                    }
                    MonoSingleton<PlayerDatabase>.Instance.MineCavityDealCD = (int)cd - remainder;
                }
            }
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            this.operatePanelTitleText.text = LeanLocalization.GetTranslationText("MineCavityOperatePanelTitle");
            UpdateLevelInfo();
            UpdateLevelUpInfo();
            tipsText.text = LeanLocalization.GetTranslationText("MineCavityTipsText");
        }

        void CachePlayerDatabase()
        {
            if (playerDatabase == null)
            {
                playerDatabase = PlayerDatabase.Instance;
            }
        }

        void UpdateLevelInfo()
        {
            levelText.text = "Lv " + MineLevel.ToString();
            maxCapacityText.text = LeanLocalization.GetTranslationText("MineCavityMaxCapacityTitle") + "：" + CurrentMaxCapacity.ToString();
        }

        void UpdateLevelUpInfo()
        {
            levelUpBtnText.text = LeanLocalization.GetTranslationText(IsMaxLevel ? "MineCavityIsMaxLevelBtnText" : "MineCavityLevelUpBtnText");
            // At max level there is no cost to show. Otherwise the costs are listed with "、"
            // between them.
            levelUpCostText.text = IsMaxLevel ? "" : CurrentLevelUpCost.ToResourceInfos().ToText("、", Color.red);
        }
    }
}
