/*
 * Runs the prison building popup. A pair of toggles switches between the unit-recruit buttons and
 * the dialogue-replay buttons. A level panel pays upgrade costs to raise
 * PlayerDatabase.PrisonLevel, and a deal panel converts one resource into another on a countdown.
 * Deal is the periodic tick that performs the conversion once PrisonDealCD has run out; dealSpeed
 * and dealCycle are indexed by PrisonLevel - 1, so each needs one entry per reachable level. While
 * a dialogue plays, BeforeCG and AfterCG park and restore the popup's right-click handlers.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class Prison : PopUI
    {
        [Space(5)]
        public TextMeshProUGUI contentPanelTitleText;

        [Header("招降部分")]
        public GameObject prisonUnitPanel;
        public TextMeshProUGUI prisonToggleText;
        public Toggle prisonToggle;
        public PrisonButton[] prisonBtns;

        [Header("回想部分")]
        public GameObject dialoguePanel;
        public TextMeshProUGUI dialogueToggleText;
        public Toggle dialogueToggle;
        public string[] dialoguesName;
        public DialogueBtn dialogueBtnPf;
        public RectTransform dialogueBtnRoot;

        [Header("等级部分")]
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI upgradeCostText;
        public TextMeshProUGUI upgradeBtnText;
        public Button upgradeBtn;
        public GameObject maxLevelIcon;
        [Tooltip("从2级开始按顺序写")]
        public ResourceInfoGroup[] upgradeCosts;

        [Header("转换信息部分")]
        public TextMeshProUGUI dealOriginalResourceText;
        public TextMeshProUGUI dealTargetResourceText;
        public TextMeshProUGUI dealSpeedText;
        public TextMeshProUGUI startDealBtnText;
        public TextMeshProUGUI endDealBtnText;
        public Button startDealBtn;
        public Button endDealBtn;
        public Toggle dealStateToggle;

        public ResourceType dealOriginal;
        public ResourceType dealTarget;
        /// <summary>
        /// Amount converted per cycle at each level, starting at level 1; dealCycle at the same
        /// index holds that level's cycle length.
        /// </summary>
        public int[] dealSpeed;
        public uint[] dealCycle;

        // 无参方法回调使用，使用前先推，使用时再弹
        private Stack<System.Action> rightClickEventStore;

        /// <summary>
        /// Upgrade costs keyed by PrisonLevel - 1, built from upgradeCosts in InitLevelPanel.
        /// </summary>
        Dictionary<int, List<ResourceInfo>> upgradeCostStore;

        private string UnitPanelTitle => Lean.Localization.LeanLocalization.GetTranslationText("PrisonGetUnitPanelTitle");
        private string DialoguePanelTitle => Lean.Localization.LeanLocalization.GetTranslationText("PrisonDialoguePanelTitle");

        private int PrisonLevel
        {
            get => MonoSingleton<PlayerDatabase>.Instance.PrisonLevel;
        }

        protected override void Start()
        {
            // Created before the buttons receive BeforeCG and AfterCG, since either can fire once
            // a dialogue starts.
            rightClickEventStore = new Stack<System.Action>();

            for (int i = 0, length = prisonBtns.Length; i < length; i++)
            {
                var btn = prisonBtns[i];
                btn.onCGStart = BeforeCG;
                btn.onCGEnd = AfterCG;
                // Buttons are initialised in array order, and UpdateState reads each parent's
                // state, so parents must come before their children in prisonBtns.
                btn.Init();
            }

            for (int i = 0, length = dialoguesName.Length; i < length; i++)
            {
                var btn = Instantiate(dialogueBtnPf, dialogueBtnRoot);
                btn.Init(dialoguesName[i], BeforeCG, AfterCG);
            }

            prisonToggle.onValueChanged.AddListener((b) =>
            {
                prisonUnitPanel.SetActive(b);
                contentPanelTitleText.text = UnitPanelTitle;
            });

            dialogueToggle.onValueChanged.AddListener((b) =>
            {
                dialoguePanel.SetActive(b);
                contentPanelTitleText.text = DialoguePanelTitle;
            });

            // Set after the listeners are attached, so the matching panel and title are applied
            // when the value changes.
            prisonToggle.isOn = true;
            dialogueToggle.isOn = false;

            InitLevelPanel();
            InitDealPanel();

            MonoSingleton<PlayerDatabase>.Instance.onResourceChanged += OnPlayerResourceChanged;

            base.Start();
        }

        protected override void OnDestroy()
        {
            MonoSingleton<PlayerDatabase>.Instance.onResourceChanged -= OnPlayerResourceChanged;

            base.OnDestroy();
        }

        public override void Deal()
        {
            base.Deal();
            if (MonoSingleton<PlayerDatabase>.Instance.PrisonDealing)
            {
                int cd = MonoSingleton<PlayerDatabase>.Instance.PrisonDealCD;
                int count = dealSpeed[PrisonLevel - 1];
                uint interval = dealCycle[PrisonLevel - 1];
                // A CD of zero or less means the cycle is due; elapsed is how far past due it is.
                int elapsed = -cd;
                int originalCount = MonoSingleton<PlayerDatabase>.Instance.GetResourceValue(dealOriginal);

                if (cd <= 0)
                {
                    // Cycles owed are elapsed / interval + 1, limited by how many full batches the
                    // source stock can pay for. Example: interval 10 and CD -23 give elapsed 23,
                    // so 3 cycles are owed; with 50 in stock and 20 per cycle, only 2 run, moving
                    // 40.
                    int dealCount = Mathf.Min((int)(elapsed / (long)interval) + 1, Mathf.FloorToInt((float)originalCount / count));
                    int remain = (int)(elapsed % (long)interval);
                    // When the stock covers no full batch, nothing moves, but the countdown is
                    // still reset below.
                    if (dealCount > 0)
                    {
                        count *= dealCount;
                        MonoSingleton<PlayerDatabase>.Instance.AddResource(dealOriginal, -count);
                        MonoSingleton<PlayerDatabase>.Instance.AddResource(dealTarget, count);
                        MonoSingleton<PopUpInfoManager>.Instance.PopUpMoveInfo($"{Lean.Localization.LeanLocalization.GetTranslationText(BuildingTypeExt.ToLocalizationKey(type))}：{dealOriginal.ToIconText()}-{count}、{dealTarget.ToIconText()}+{count}", 1, 1, 1);
                    }

                    // The next CD carries the overshoot: remain 3 in the example above gives CD 7.
                    // Owed cycles that the stock could not cover are not kept.
                    MonoSingleton<PlayerDatabase>.Instance.PrisonDealCD = (int)interval - remain;
                }
            }
        }

        /// <summary>
        /// Handed to every button and dialogue entry as its dialogue start callback.
        /// </summary>
        private void BeforeCG()
        {
            while (rightClickEvents.Count > 0)
            {
                // Popping into the store reverses the order, and AfterCG's popping reverses it
                // back, so handlers return in their original order. The live stack stays empty
                // during the dialogue.
                rightClickEventStore.Push(rightClickEvents.Pop());
            }
        }

        /// <summary>
        /// Handed over as the dialogue end callback; moves the parked handlers back.
        /// </summary>
        private void AfterCG()
        {
            while (rightClickEventStore.Count > 0)
            {
                rightClickEvents.Push(rightClickEventStore.Pop());
            }
        }

        private bool IsMaxLevel()
        {
            // With no cost table, the prison always counts as max level. Otherwise the max is one
            // above the number of cost entries: 3 entries make level 4 the top.
            return upgradeCostStore == null || PrisonLevel >= upgradeCostStore.Count + 1;
        }

        #region Level

        private void InitLevelPanel()
        {
            upgradeCostStore = upgradeCosts.ToResourceInfos();

            UpdateUpgradeCostText();
            UpdateMaxLevelIcon();

            upgradeBtn.onClick.AddListener(UpgradePrison);
        }

        private void UpdateLevelText()
        {
            levelText.text = $"{Lean.Localization.LeanLocalization.GetTranslationText("PrisonLevelTitle")}{PrisonLevel}";
        }

        private void UpdateUpgradeCostText()
        {
            if (IsMaxLevel())
            {
                upgradeCostText.text = "";
                return;
            }

            int costInfoIndex = PrisonLevel - 1;
            // If no cost entry exists for this level, the text is left as it was.
            if (upgradeCostStore.ContainsKey(costInfoIndex))
            {
                var costResourceInfo = upgradeCostStore[costInfoIndex];
                upgradeCostText.text = costResourceInfo.ToText("、", Color.red, "");
            }
        }

        private void UpdateUpgradeBtnText()
        {
            if (IsMaxLevel())
            {
                upgradeBtnText.text = "";
                return;
            }

            upgradeBtnText.text = Lean.Localization.LeanLocalization.GetTranslationText("PrisonUpgradeBtnText");
        }

        private void UpdateMaxLevelIcon()
        {
            maxLevelIcon.SetActive(IsMaxLevel());
        }

        private void UpgradePrison()
        {
            // The cost of leaving level L is looked up under key L-1.
            int costInfoIndex = PrisonLevel - 1;
            bool usePay = false;
            List<ResourceInfo> resourceInfos = null;
            // A missing cost entry leaves usePay false, so the not-enough-resources panel is
            // shown.
            if (upgradeCostStore.ContainsKey(costInfoIndex))
            {
                resourceInfos = upgradeCostStore[costInfoIndex];
                usePay = MonoSingleton<PlayerDatabase>.Instance.ResourceEnough(resourceInfos);
            }

            if (usePay)
            {
                // Each cost line is deducted and shown as a floating negative amount before the
                // level rises.
                for (int i = 0, length = resourceInfos.Count; i < length; i++)
                {
                    var resourceInfo = resourceInfos[i];
                    MonoSingleton<PlayerDatabase>.Instance.ReduceResource(resourceInfo);
                    MonoSingleton<PopUpInfoManager>.Instance.PopUpMoveResourceInfo(resourceInfo.type, -resourceInfo.count);
                }

                MonoSingleton<PlayerDatabase>.Instance.PrisonLevel += 1;
                // The countdown restarts with the new level's cycle, so dealCycle needs an entry
                // for that level.
                MonoSingleton<PlayerDatabase>.Instance.PrisonDealCD = (int)dealCycle[PrisonLevel - 1];

                UpdateLevelText();

                UpdateUpgradeCostText();
                UpdateUpgradeBtnText();
                UpdateMaxLevelIcon();
                UpdateDealSpeedText();
            }
            else
            {
                MonoSingleton<UIMain>.Instance.ShowConfirmPanel(Lean.Localization.LeanLocalization.GetTranslationText("ResourceNotEnough"), null);
            }
        }
        #endregion

        #region Deal

        private void InitDealPanel()
        {
            dealOriginalResourceText.text = dealOriginal.ToIconText();
            dealTargetResourceText.text = dealTarget.ToIconText();

            // Set before the listener is added, so restoring the saved state does not reset
            // PrisonDealCD.
            dealStateToggle.isOn = MonoSingleton<PlayerDatabase>.Instance.PrisonDealing;
            startDealBtn.gameObject.SetActive(!dealStateToggle.isOn);
            endDealBtn.gameObject.SetActive(dealStateToggle.isOn);

            startDealBtn.onClick.AddListener(() => { dealStateToggle.isOn = true; });
            endDealBtn.onClick.AddListener(() => { dealStateToggle.isOn = false; });
            dealStateToggle.onValueChanged.AddListener((v) =>
            {
                startDealBtn.gameObject.SetActive(!v);
                endDealBtn.gameObject.SetActive(v);

                MonoSingleton<PlayerDatabase>.Instance.PrisonDealing = v;
                // Each start or stop restarts the countdown at the current level's full cycle.
                MonoSingleton<PlayerDatabase>.Instance.PrisonDealCD = (int)dealCycle[PrisonLevel - 1];
            });
        }

        private void UpdateDealSpeedText()
        {
            dealSpeedText.text = $"{Lean.Localization.LeanLocalization.GetTranslationText("PrisonDealSppedTitle")}{dealSpeed[PrisonLevel - 1]}";
        }

        private void OnPlayerResourceChanged()
        {
            UpdateUpgradeCostText();
        }

        #endregion

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            var unitPanelTitle = UnitPanelTitle;
            var dialoguePanelTitle = DialoguePanelTitle;

            // The content title follows whichever toggle is on, so a language change keeps it
            // matching the visible panel.
            contentPanelTitleText.text = prisonToggle.isOn ? unitPanelTitle : dialoguePanelTitle;

            prisonToggleText.text = unitPanelTitle;
            dialogueToggleText.text = dialoguePanelTitle;

            UpdateLevelText();
            UpdateUpgradeBtnText();
            UpdateDealSpeedText();

            startDealBtnText.text = Lean.Localization.LeanLocalization.GetTranslationText("PrisonStartDealBtnText");
            endDealBtnText.text = Lean.Localization.LeanLocalization.GetTranslationText("PrisonEndDealBtnText");
        }
    }
}
