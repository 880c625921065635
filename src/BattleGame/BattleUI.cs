/*
 * Drives the in-battle HUD: the pre-battle start button, the sliding win/lose condition panel, the
 * turn banner, the end-turn button and light, the camera-lock toggle, and a command panel that
 * follows the selected unit. Start caches the singletons, wires the buttons, subscribes to the
 * grid's turn-end event and to localisation changes, and fills the texts once. Selecting a unit
 * goes through SetCommandTarget, which lays out the skill buttons, sets their enabled state and
 * shows the panel. Each command either switches the grid into an ability-selected state and clears
 * the target, or toggles the skill layer. Update keeps the panel beside the unit every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using Lean.Localization;
using DG.Tweening;
using TbsFramework.Cells;
using TbsFramework.Grid;
using GridStates = TbsFramework.Grid.GridStates;
using Lean.Pool;

namespace BattleGame
{
    public class BattleUI : MonoBehaviour
    {
        public Button startBattleBtn;
        public TextMeshProUGUI startBattleBtnText;

        [Header("战前准备")]
        public BattlePrepareUI prepareUI;

        [Header("End condition")]
        public Button endConditionDetailBtn;
        public Button endConditionDetailExtraBtn;
        public TextMeshProUGUI endConditionDetailBtnText;
        public RectTransform endConditionDetailPanelRect;
        public TextMeshProUGUI endConditionDetailText;
        public float endConditionPanelAnimDuration;
        /// <summary>
        /// Kept so that a new slide can kill the one still running before it starts.
        /// </summary>
        private Tween endConditionPanelAnim;
        private bool showingEndCondition;
        /// <summary>
        /// Measured once in Start from the panel's size. It is used to place the panel either just
        /// inside or just outside the right edge.
        /// </summary>
        private float endConditionPanelHalfWidth;

        [Header("UnitDetail")]
        public Transform unitDetailPanelRoot;

        [Header("Command panel")]
        public RectTransform commandPanelRectTrans;
        public RectTransform commandLayer2Trans;
        public BattleCommandBtn moveCommandBtn;
        public BattleCommandBtn battleCommandBtn;
        public BattleCommandBtn chargeCommandBtn;
        public BattleCommandBtn commandBtnPf;
        public float openLayer2AnimDuration=0.25f;
        /// <summary>
        /// The unit the command panel is showing. It is null while the panel is hidden, which also
        /// stops the per-frame repositioning.
        /// </summary>
        private BattleUnit commandTarget;
        /// <summary>
        /// Reused lists. Passive IDs fill the first button slots and active skill IDs fill the
        /// rest, so a button's index minus the passive count gives its skill's index.
        /// </summary>
        private List<int> commandPassiveSkillIDs;
        private List<int> commandSkillIDs;
        /// <summary>
        /// Pooled buttons currently spawned under the skill layer, kept in the same order as the ID
        /// lists.
        /// </summary>
        private List<BattleCommandBtn> skillCommandBtns;
        private Tween commandLayer2Anim;

        [Header("Battle menu")]
        public Button battleMenuBtn;
        public TextMeshProUGUI battleMenuBtnText;
        public BattleMenu battleMenu;

        [Header("Turn")]
        public TextMeshProUGUI turnText;
        public Image turnTextMask;
        public float turnTextChangeAnimDuration;
        private Tween turnTextMaskFadeInAnim;
        private Tween turnTextMaskFadeOutAnim;

        [Header("End turn")]
        public Button endTurnBtn;
        public GameObject endTurnLight;
        public TextMeshProUGUI endTurnBtnText;

        [Header("Lock camera")]
        public TextMeshProUGUI lockCameraTitle;
        public Toggle lockCameraToggle;

        [Header("Battle result")]
        public BattleResultUI resultUI;

        //缓存
        private GameMain gameMain;
        private SkillDatabase skillDatabase;
        private Camera mainCamera;
        /// <summary>
        /// Recomputed from UIMain on every read, so a resolution change is picked up.
        /// </summary>
        private float UIHalfWidth { get { return MonoSingleton<UIMain>.Instance.UIWidth * 0.5f; } }

        private void Start()
        {
            gameMain = MonoSingleton<GameMain>.Instance;
            skillDatabase = MonoSingleton<SkillDatabase>.Instance;
            mainCamera = Camera.main;
            
            // Assigned before the listener below is added, so this initial value does not write
            // back into GameMain.
            lockCameraToggle.isOn = gameMain.LockCameraOnBattleUnitAutoAction;

            endConditionPanelHalfWidth = endConditionDetailPanelRect.sizeDelta.x * 0.5f;


            endConditionDetailBtn.onClick.AddListener(
            () =>
            {
                UpdateEndConditionUI(!showingEndCondition);
            });
            endConditionDetailExtraBtn.onClick.AddListener(
            () =>
            {
                UpdateEndConditionUI(!showingEndCondition);
            });


            MonoSingleton<UIMain>.Instance.EnterUI(UIType.UnitDetail, unitDetailPanelRoot);
            MonoSingleton<UIMain>.Instance.UnitDetailPanelInst.HideUnitDetail();
            gameMain.BattleCellManager.TurnEnded += MonoSingleton<UIMain>.Instance.UnitDetailPanelInst.OnBattleTurnEnd;
            // The all-units-acted light is switched off whenever any turn ends;
            // OnPlayerUnitActionStateChanged switches it back on.
            gameMain.BattleCellManager.TurnEnded += (sender, e) =>
            {
                endTurnLight.SetActive(false);
            };

            // The condition panel starts slid in, so the win/lose goals are visible when the
            // battle opens.
            UpdateEndConditionUI(true);
            
            //准备界面
            startBattleBtn.onClick.AddListener(
            () =>
            {
                //弹出确认面板,确认开始时隐藏界面并开始战斗
                MonoSingleton<UIMain>.Instance.ShowConfirmPanel(LeanLocalization.GetTranslationText("EndPrepareTipInfo"),
                    () =>
                    {
                        // The money and unit setup from the preparation screen are applied before
                        // StartBattle is handed to BattleEvents.Execute.
                        GameMain.Instance.ApplyPlayerData(prepareUI.Money,prepareUI.UnitConfigs);
                        startBattleBtn.gameObject.SetActive(false);
                        prepareUI.gameObject.SetActive(false);
                        GameMain.Instance.BattleEvents.Execute(GameMain.Instance.StartBattle);
                    },null
                );
            });

            //打开UI菜单按钮
            battleMenuBtn.onClick.AddListener(() =>
            {
                battleMenu.Show(0.15f);
            });

            endTurnBtn.onClick.AddListener(
            () =>
            {
                //结束当前回合
                GridStates.CellGridState currentState = gameMain.BattleCellManager.CellGridState;
                // The turn ends only on the human player's turn, and only while waiting for input
                // or with an ability selected; the button is disabled only then.
                if (gameMain.IsHumanPlayerTurn)
                {
                    if (currentState is CellGridStateWaitingForInput || currentState is GridStates.CellGridStateAbilitySelected)
                    {
                        gameMain.BattleCellManager.EndTurn();
                        endTurnBtn.interactable = false;
                    }
                }
            });

            //controll
            lockCameraToggle.onValueChanged.AddListener(
                (b) =>
                {
                    gameMain.LockCameraOnBattleUnitAutoAction = b;
                }
                );


            commandPassiveSkillIDs = new List<int>();
            commandSkillIDs = new List<int>();
            skillCommandBtns = new List<BattleCommandBtn>();

            // Plays the banner animation once so the turn text gets filled in at startup.
            UpdateTurnInfo();

            // Called directly once to set the first texts, then again on each language change.
            OnLanguageChange();
            LeanLocalization.OnLocalizationChanged += OnLanguageChange;
        }

        private void Update()
        {
            UpdateCommandPanelPosition();
        }

        private void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= OnLanguageChange;
            // Either object may already be gone when the scene unloads, so the handler is removed
            // only when both still exist.
            if (gameMain.BattleCellManager != null&&MonoSingleton<UIMain>.Instance.UnitDetailPanelInst != null)
            {
                gameMain.BattleCellManager.TurnEnded -= MonoSingleton<UIMain>.Instance.UnitDetailPanelInst.OnBattleTurnEnd;
            }
        }

        public void AfterResolutionChange()
        {
            // The panel's target X depends on the UI width, so the panel is slid again to its
            // current state at the new resolution.
            UpdateEndConditionUI(showingEndCondition);
            prepareUI.SetItemPanelState(false);
            battleMenu.Hide(true, 0);
        }

        private void OnLanguageChange()
        {
            UpdateEndConditionDetailBtnText();
            UpdateEndConditionDetail();
            UpdateBattleMenuBtnText();
            UpdateTurnText();
            UpdateEndTurnBtnText();
            startBattleBtnText.text = LeanLocalization.GetTranslationText("PrepareStartBattleBtn");
            lockCameraTitle.text = LeanLocalization.GetTranslationText("OnBattleUnitAutoActionLockCamera");
        }

        public void UpdateEndConditionUI(bool show)
        {
            if (endConditionPanelAnim!=null)
            {
                endConditionPanelAnim.Kill();
            }
            // When hidden, the panel's centre sits half its width past the right edge; when shown,
            // half its width inside it. For example, a UI width of 1920 and a panel width of 400
            // give 1160 hidden and 760 shown.
            float end = UIHalfWidth + endConditionPanelHalfWidth;
            if (show)
            {
                end = UIHalfWidth - endConditionPanelHalfWidth;
                //显示则更新目标文本
                UpdateEndConditionDetail();
            }
            // The InOutBack ease overshoots slightly at both ends of the slide.
            endConditionPanelAnim= endConditionDetailPanelRect.DOLocalMoveX(end, endConditionPanelAnimDuration).SetEase(Ease.InOutBack);
            showingEndCondition = show;
        }
        private void UpdateEndConditionDetailBtnText()
        {
            endConditionDetailBtnText.text = LeanLocalization.GetTranslationText("BattleWinFailBtnText");
        }
        public void UpdateEndConditionDetail()
        {
            var condition= MonoSingleton<GameMain>.Instance.BattleCellManager.GameEndCondition;
            // The detail text comes straight from the condition's ToString.
            endConditionDetailText.text = condition.ToString();
        }

        public void SetCommandTarget(BattleUnit unit)
        {
            commandTarget = unit;
            //准备描述
            commandPassiveSkillIDs.Clear();
            commandSkillIDs.Clear();
            // Passive IDs are added first so they take the lowest button slots.
            commandPassiveSkillIDs.AddRange(unit.passiveStateIDs);
            commandTarget.skillAbility.GetSkillIDs(commandSkillIDs);

            moveCommandBtn.UpdateBtn(commandTarget, false, skillDatabase.moveSkillID, false, () =>
             {
                 var grid = gameMain.BattleCellManager;
                 // Switching the grid state hands the next input over to the move ability, and the
                 // panel then closes.
                 grid.CellGridState = new GridStates.CellGridStateAbilitySelected(grid, commandTarget, commandTarget.moveAbility);
                 ClearCommandTarget();
             });

            battleCommandBtn.UpdateBtn(commandTarget, false, skillDatabase.battleCommandID, true, () =>
            {
                // The skill layer counts as closed when its own scale is below 1. Clicking
                // toggles it.
                SetCommandLayer2State(commandLayer2Trans.localScale.x < 1, openLayer2AnimDuration);
            });

            chargeCommandBtn.UpdateBtn(commandTarget, false, skillDatabase.chargeSkillID, false, () =>
            {
                var grid = gameMain.BattleCellManager;
                grid.CellGridState = new GridStates.CellGridStateAbilitySelected(grid, commandTarget, commandTarget.chargeAbility);
                ClearCommandTarget();
            });

            // Layout must run before UpdateCommandBtnState, which walks the button list that this
            // call resizes.
            InitCommandPanelSkill();

            UpdateCommandBtnState();
            UpdateCommandPanelPosition();
            commandPanelRectTrans.gameObject.SetActive(true);
            // The skill layer starts collapsed, with no animation, every time a unit is selected.
            SetCommandLayer2State(false);
        }
        public void ClearCommandTarget()
        {
            commandTarget = null;
            commandPanelRectTrans.gameObject.SetActive(false);
            SetCommandLayer2State(false);
        }
        /// <summary>
        /// 根据当前目标初始化指令面板
        /// </summary>
        private void InitCommandPanelSkill()
        {
            int passiveNum = commandPassiveSkillIDs.Count;
            int skillNum = commandSkillIDs.Count;
            int commandBtnNum = passiveNum + skillNum;


            //HACK:固定按钮大小为90
            //现有按钮数量
            int currentBtnNum = skillCommandBtns.Count;
            //需要补充生成的
            for (int i = currentBtnNum; i < commandBtnNum; i++)
            {
                // Spawns only as many pooled buttons as are missing, reusing buttons already in
                // the list.
                var btn = LeanPool.Spawn(commandBtnPf, commandLayer2Trans);
                skillCommandBtns.Add(btn);
            }
            //需要回收的
            for (int i = currentBtnNum - 1; i >= commandBtnNum; i--)
            {
                // Buttons are removed from the end backwards, so the indices of the buttons that
                // stay do not shift.
                LeanPool.Despawn(skillCommandBtns[i]);
                skillCommandBtns.RemoveAt(i);
            }
            //循环按钮数,如是偶数,则从中心偏后的位置开始，不是则从中间开始
            bool evenBtnNum = commandBtnNum % 2 == 0;
            //先计算最左边的
            float leftSideX = (50 - (commandBtnNum / 2 + (evenBtnNum ? -1 : 0)) * 25);
            //最上面的
            float topSideY = (commandBtnNum / 2) * 90 + (evenBtnNum ? -45 : 0);

            float xDirection = 1;
            //然后一个个生成
            float x = leftSideX;
            // Buttons run top to bottom, 90 apart, while x rises by 25 until it reaches 50 and
            // then falls, forming an arc that bulges right. For example, 3 buttons land at
            // (25,90), (50,0), (25,-90) and 4 at (25,135), (50,45), (50,-45), (25,-135).
            for (int i = 0; i < commandBtnNum; i++)
            {
                skillCommandBtns[i].rectTransform.localPosition = new Vector3(x, topSideY - i * 90, 0);
                if (x >= 50)
                {
                    xDirection = -1;
                    if (evenBtnNum)
                    {
                        // Advances the loop index here so the second middle button gets the same x
                        // of 50; the loop's own increment then moves past it.
                        i++;
                        skillCommandBtns[i].rectTransform.localPosition = new Vector3(x, topSideY - i * 90, 0);
                    }
                }
                x += xDirection * 25;
            }

            //赋值
            for (int i = 0; i < passiveNum; i++)
            {
                // Passive buttons trigger no ability; clicking one only closes the panel.
                skillCommandBtns[i].UpdateBtn(commandTarget, true, commandPassiveSkillIDs[i], false,
                    () =>
                    {
                        ClearCommandTarget();
                    });
            }
            for (int i = passiveNum; i < commandBtnNum; i++)
            {
                // Copied into a per-iteration local so each click handler selects its own skill.
                int skillID = commandSkillIDs[i - passiveNum];
                skillCommandBtns[i].UpdateBtn(commandTarget, false, skillID,
                   false,
                    () =>
                    {
                        commandTarget.skillAbility.SetSelectedSkill(skillID);
                        var grid = gameMain.BattleCellManager;
                        grid.CellGridState = new GridStates.CellGridStateAbilitySelected(grid, commandTarget, commandTarget.skillAbility);
                        ClearCommandTarget();
                    });
            }
        }
        /// <summary>
        /// 更新指令状态
        /// </summary>
        private void UpdateCommandBtnState()
        {
            bool canContinueAction = commandTarget.ActionPoints > 0;
            bool currentTurnIsMove = commandTarget.currentTurnIsMove;
            int passiveNum = commandPassiveSkillIDs.Count;
            // Move needs movement points and action points left. Charge needs action points and
            // requires that the unit has not moved this turn.
            moveCommandBtn.SetState(commandTarget.MovementPoints > 0 && canContinueAction);
            chargeCommandBtn.SetState((!currentTurnIsMove) && canContinueAction);
            //设置技能按钮交互状态,行动点耗尽,移动后,TP不足时为不可用状态
            for (int i = passiveNum, ii = skillCommandBtns.Count; i < ii; i++)
            {
                // Each active skill is enabled only with action points left, no move this turn,
                // and TP at least its cost. For example, 3 TP against a cost of 5 disables it.
                // Passive slots are skipped.
                skillCommandBtns[i].SetState((!currentTurnIsMove) && canContinueAction && (!(commandTarget.tp < skillDatabase.GetSkillTPCost(commandSkillIDs[i - passiveNum]))));
            }
        }
        /// <summary>
        /// 更新命令面板的位置
        /// </summary>
        private void UpdateCommandPanelPosition()
        {
            if (commandTarget == null)
            {
                return;
            }
            // The unit's world position is projected to screen space and the panel is placed 30 to
            // its right.
            var v = mainCamera.WorldToScreenPoint(commandTarget.transform.position);
            commandPanelRectTrans.position = v + Vector3.right * 30;
        }
        /// <summary>
        /// 设置command2的状态
        /// </summary>
        /// <param name="active"></param>
        /// <param name="duration"></param>
        private void SetCommandLayer2State(bool active, float duration = 0)
        {
            if (commandLayer2Anim != null)
            {
                commandLayer2Anim.Kill();
            }
            // Open means full scale and closed means zero scale; with the default zero duration
            // the change is immediate. The battle command reads this scale to decide whether to
            // open or close the layer.
            commandLayer2Anim = commandLayer2Trans.DOScale(active ? Vector3.one : Vector3.zero, duration);
        }
        private void UpdateBattleMenuBtnText()
        {
            battleMenuBtnText.text = LeanLocalization.GetTranslationText("BattleMenuBtn");
        }
        /// <summary>
        /// 播放动画更新回合信息
        /// </summary>
        public void UpdateTurnInfo()
        {
            // Stops both halves of any earlier banner animation, so a new call restarts the
            // sequence instead of racing it.
            KillTurnMaskAnim();
            // The mask fills to 0, the completion callback swaps the text, and the mask then fills
            // back to 1, so the turn text changes midway through the animation.
            turnTextMaskFadeInAnim = turnTextMask.DOFillAmount(0, turnTextChangeAnimDuration);
            turnTextMaskFadeInAnim.onComplete = OnTurnMaskFadeInComplete;

        }
        /// <summary>
        /// 动画更新回合信息调用
        /// </summary>
        private void OnTurnMaskFadeInComplete()
        {
            UpdateTurnText();
            turnTextMaskFadeOutAnim = turnTextMask.DOFillAmount(1, turnTextChangeAnimDuration);

        }
        private void UpdateTurnText()
        {
            string contentText = "";
            if (gameMain.BattleCellManager.BattleRunning)
            {
                string turnNumText = LeanLocalization.GetTranslationText("Turn");
                // For example, turn 3 on the human side shows the localised turn word, then 3,
                // then the player-camp word in parentheses.
                string campText = LeanLocalization.GetTranslationText(gameMain.BattleCellManager.CurrentPlayerNumber == GameConst.HumanPlayerNumber ? "PlayerCamp" : "EnemyCamp");
                contentText = $"{turnNumText} {gameMain.BattleCellManager.CurrentTurn}({campText})";
            }
            else
            {
                // Before the battle runs there is no turn number, so a preparing message is shown
                // instead.
                contentText = LeanLocalization.GetTranslationText("Preparing") + "...";
            }
            turnText.text = contentText;
        }
        private void KillTurnMaskAnim()
        {
            if (turnTextMaskFadeInAnim != null)
            {
                turnTextMaskFadeInAnim.Kill();
            }
            if (turnTextMaskFadeOutAnim != null)
            {
                turnTextMaskFadeOutAnim.Kill();
            }
        }
        private void UpdateEndTurnBtnText()
        {
            endTurnBtnText.text = LeanLocalization.GetTranslationText("BattleEndTurnBtnText");
        }
        /// <summary>
        /// 当玩家获得一个行动标记时,需要调用该方法
        /// </summary>
        public void OnPlayerUnitActionStateChanged()
        {
            // Starts true and is ANDed with each human unit's acted flag, so the light comes on
            // only when all of them have acted. With no units the flag stays true.
            bool allUnitActioned = true;
            var humanPlayer = gameMain.HumanPlayer;
            gameMain.BattleCellManager.ForeachPlayerUnit(humanPlayer, (unit) =>
            {
                allUnitActioned &= unit.CurrentTurnActioned;
            });
            endTurnLight.SetActive(allUnitActioned);
        }
    }

}
