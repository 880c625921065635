/*
 * GameMain is the single scene-wide coordinator of game flow: starting a new game, loading a save
 * into the city, entering a battle by mission id or scene names, and leaving it for the start menu
 * or the city. Entering a battle stores the mission id, the main-mission flag and the scene list
 * in fields that the reward system, restart and exit paths read later. Scene loads go through
 * SimpleSceneManager.LoadScenesWithAnim, with work split between a mask callback and a
 * load-completed callback. Once loaded, the CellGrid gets delegates and event handlers from here.
 * The class also handles camera zoom and panning via CameraController and DOTween, pooled skill
 * VFX and pop-ups, range-skill cell queries through physics overlaps, and rich-text string
 * helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Lean.Localization;
using Lean.Pool;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Players;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BattleGame
{
    public class GameMain : MonoSingleton<GameMain>
    {
        /// <summary>
        /// Input axis that Update reads every frame and passes to CameraZoom.
        /// </summary>
        private const string MouseScrollWheel = "Mouse ScrollWheel";
        /// <summary>
        /// Depth the camera is always kept at; MoveCameraTo and ResetCameraPosition both force z to
        /// this value so panning never changes depth.
        /// </summary>
        private const float CameraDefaultZ = -10;
        /// <summary>
        /// Default tween length for MoveCameraTo, also used to re-settle the camera after a
        /// resolution change.
        /// </summary>
        private const float resolutionChangeMoveCameraDuration = 0.15f;

        /// <summary>
        /// Parent transform for every pooled skill VFX and PopInfo spawned here.
        /// </summary>
        public Transform poolRoot;
        public LeanLocalization localizationInst;

        [Header("Prefabs")]
        public PopInfo popInfoPf;

        [Header("摄像机")]
        public float cameraZoomSpeed; //放大倍速
        /// <summary>
        /// x is the minimum and y the maximum; CameraZoom clamps the new orthographicSize between
        /// them.
        /// </summary>
        public Vector2 cameraOrthographicRange; //orthographicSize范围     
        /// <summary>
        /// Restored by EnterBattleWithMissionId before each mission's scene loads, so zoom from a
        /// previous battle does not carry over.
        /// </summary>
        public float cameraDefaultOrthographicSize = 5;


        /// <summary>
        /// Lazy cache; because Unity's == null is true for destroyed objects, a grid unloaded with
        /// its battle scene is looked up again on the next access.
        /// </summary>
        private CellGrid battleCellManager;
        /// <summary>
        /// Can return null when no CellGrid exists in the loaded scenes, which is why HumanPlayer,
        /// IsHumanPlayerTurn and CameraZoom check it.
        /// </summary>
        public CellGrid BattleCellManager
        {
            get
            {
                if (battleCellManager == null)
                {
                    battleCellManager = FindObjectOfType<CellGrid>();
                }
                return battleCellManager;
            }
        }

        /// <summary>
        /// Same lazy FindObjectOfType lookup as the grid, repeated whenever the cached object is
        /// missing or destroyed.
        /// </summary>
        private BattlePrepare battlePrepare;
        public BattlePrepare BattlePrepare
        {
            get
            {
                if (battlePrepare == null)
                {
                    battlePrepare = FindObjectOfType<BattlePrepare>();
                }
                return battlePrepare;
            }
        }

        /// <summary>
        /// Lazy lookup; EnterBattleWithSceneName uses its Execute both directly and as the grid's
        /// battleEventExecute delegate.
        /// </summary>
        private BattleEvents battleEvents;
        public BattleEvents BattleEvents
        {
            get
            {
                if (battleEvents == null)
                {
                    battleEvents = FindObjectOfType<BattleEvents>();
                }
                return battleEvents;
            }
        }

        /// <summary>
        /// Searches the grid's players in order for the first one whose PlayerNumber equals
        /// GameConst.HumanPlayerNumber; null when there is no grid or no such player.
        /// </summary>
        public Player HumanPlayer
        {
            get
            {
                if (BattleCellManager != null)
                {
                    foreach (Player p in BattleCellManager.Players)
                    {
                        if (p.PlayerNumber == GameConst.HumanPlayerNumber)
                        {
                            return p;
                        }
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// True only while the grid exists, the battle is running and the current player is the
        /// human; OnBattleTurnEnd uses it to enable the end-turn button.
        /// </summary>
        public bool IsHumanPlayerTurn
        {
            get
            {
                return BattleCellManager != null
                && BattleCellManager.BattleRunning
                && BattleCellManager.CurrentPlayerNumber == GameConst.HumanPlayerNumber;
            }
        }

        /// <summary>
        /// Set by EnterBattleWithMissionId and kept through restarts; read by reward init,
        /// OnBattleEnd and the city-exit dialogue lookup.
        /// </summary>
        private bool currentMissionIsMain;
        private string currentMissionId;
        /// <summary>
        /// Scenes of the battle now loaded; RestartCurrentBattle reloads them and ExitCurrentBattle
        /// unloads them and sets this back to null.
        /// </summary>
        private string[] currentBattleScenes;

        /// <summary>
        /// Requires both the main-mission flag and the database check, so a side mission sharing
        /// the same id never counts.
        /// </summary>
        public bool CurrentMissionIsFirstMainMission
        {
            get
            {
                return currentMissionIsMain && MonoSingleton<MissionDatabase>.Instance.IsFirstMainMission(currentMissionId);
            }
        }

        /// <summary>
        /// Stored in PlayerPrefs with default 1 (on). Turning it off re-enables camera control at
        /// once, so a camera locked during an auto action is not left disabled.
        /// </summary>
        public bool LockCameraOnBattleUnitAutoAction
        {
            get
            {
                return PlayerPrefs.GetInt("OnBattleUnitAutoActionLockCamera", 1) == 1;
            }
            set
            {
                if (!value)
                {
                    SetCameraMoveState(true);
                }
                PlayerPrefs.SetInt("OnBattleUnitAutoActionLockCamera", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Taken from Camera.main in Awake; every camera method here dereferences it.
        /// </summary>
        private CameraController mainCameraCtrl;
        private EventSystem currentEventSystem;

        /// <summary>
        /// Reflects the same enabled flag that SetCameraMoveState writes.
        /// </summary>
        public bool CameraMovable { get { return mainCameraCtrl.enabled; } }

        /// <summary>
        /// Caches the camera controller and event system before Start or Update can use them.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            mainCameraCtrl = Camera.main.GetComponent<CameraController>();
            currentEventSystem = EventSystem.current;
        }

        private void Start()
        {
            MonoSingleton<UIMain>.Instance.EnterUI(UIType.StartMenu);
        }

        /// <summary>
        /// Runs every frame; CameraZoom returns at once when the scroll delta is zero.
        /// </summary>
        private void Update()
        {
            CameraZoom(Input.GetAxis(MouseScrollWheel));
        }

        /// <summary>
        /// Lets the controller recompute for the new size, then tweens to the current position;
        /// MoveCameraTo clamps it, which pulls the camera back inside the new bounds.
        /// </summary>
        public void AfterResolutionChange(Vector2 newSize)
        {
            mainCameraCtrl.OnResolutionChange(newSize);
            MoveCameraTo(mainCameraCtrl.transform.position, resolutionChangeMoveCameraDuration);

            // The battle UI is gone once a battle ends; ?. would not see a destroyed object.
            if (MonoSingleton<UIMain>.Instance.BattleUIInst != null)
            {
                MonoSingleton<UIMain>.Instance.BattleUIInst.AfterResolutionChange();
            }
            // Dialogue and detail panel may be absent, hence the null-conditional calls.
            MonoSingleton<UIMain>.Instance.DialogueInst?.AfterResolutionChange();
            MonoSingleton<UIMain>.Instance.UnitDetailPanelInst?.HideUnitDetail();
            MonoSingleton<UIMain>.Instance.ClosePopInfo();
        }

        /// <summary>
        /// Creates fresh player data, then enters the main mission id stored in that data, removing
        /// no scenes.
        /// </summary>
        public void StartNewGame(Action onMaskIn = null)
        {
            MonoSingleton<PlayerDatabase>.Instance.CreateData();
            EnterBattleWithMissionId(true, MonoSingleton<PlayerDatabase>.Instance.MainMissionId, null, onMaskIn);
        }

        #region 载入城镇
        /// <summary>
        /// Loads and removes no scenes; reading save slot index and switching to the city UI both
        /// happen inside the third callback, after onMaskIn.
        /// </summary>
        public void LoadGame(int index, Action onMaskIn = null)
        {
            MonoSingleton<SimpleSceneManager>.Instance.LoadScenesWithAnim(null, null, () =>
            {
                onMaskIn?.Invoke();
                MonoSingleton<PlayerDatabase>.Instance.LoadData(index);
                MonoSingleton<UIMain>.Instance.EnterUI(UIType.City);
            }, null);
        }
        #endregion

        #region 进入战斗
        /// <summary>
        /// Mission fields are written before the lookup, so they are updated even when
        /// TryGetMission fails and nothing loads.
        /// </summary>
        public void EnterBattleWithMissionId(bool mainMission, string missionId, string[] removeScenes = null, Action onMaskFadeIn = null)
        {
            currentMissionIsMain = mainMission;
            currentMissionId = missionId;

            if (MonoSingleton<MissionDatabase>.Instance.TryGetMission(currentMissionId, currentMissionIsMain, out var mission))
            {
                //重置为默认正交相机大小
                mainCameraCtrl.cameraRef.orthographicSize = cameraDefaultOrthographicSize;

                // A mission maps to exactly one battle scene, wrapped in a one-element array.
                EnterBattleWithSceneName(new string[] { mission.battleSceneName }, removeScenes, onMaskFadeIn);
            }
        }

        /// <summary>
        /// Reward init reads the mission fields rather than parameters, so a direct call such as
        /// RestartCurrentBattle reuses the last mission's id and flag.
        /// </summary>
        public void EnterBattleWithSceneName(string[] battleScenes, string[] removeScenes = null, Action onMaskFadeIn = null)
        {
            currentBattleScenes = battleScenes;
            MonoSingleton<BattleRewardSystem>.Instance.Init(currentMissionId, currentMissionIsMain);
            // The last callback runs after loading: camera setup, music, battle UI, grid cell
            // init, then start-of-battle events whose callback wires the grid to this class.
            MonoSingleton<SimpleSceneManager>.Instance.LoadScenesWithAnim(battleScenes, removeScenes, onMaskFadeIn, () =>
            {
                //相机设置、重置
                FindObjectOfType<BattleCameraSetter>().Apply();

                //播放音乐（若不是战斗场景调用音乐播放则会突然开始）
                AudioUser audioUser = FindObjectOfType<AudioUser>();
                if (audioUser != null)
                {
                    audioUser.ForcePlayAudio();
                }

                //显示界面
                MonoSingleton<UIMain>.Instance.EnterUI(UIType.BattleUI);

                // Cells are initialised before BattleEvents.Execute, so the event logic and the
                // wiring callback see a ready grid.
                BattleCellManager.InitCell();

                //战斗开始事件
                BattleEvents.Execute(() =>
                {
                    //添加回合开始边界/战斗开始边界(4,15)
                    BattleCellManager.beforeEndTurnEvent = BeforeBattleTurnEnd;
                    // The grid calls these delegates back: the coroutine before a turn ends, the
                    // event executor, and the UI notifier for unit action changes.
                    BattleCellManager.battleEventExecute = BattleEvents.Execute;
                    BattleCellManager.playerUnitActionStateChangedEvent = MonoSingleton<UIMain>.Instance.BattleUIInst.OnPlayerUnitActionStateChanged;

                    // Subscribed inside the Execute callback, so turn-end and game-end
                    // notifications reach this class only once that callback has run.
                    BattleCellManager.TurnEnded += OnBattleTurnEnd;
                    BattleCellManager.GameEnded += OnBattleEnd;

                    // Preparation starts with the player's current money and unit stock from
                    // PlayerDatabase.
                    BattlePrepare.Init(BattleCellManager);
                    MonoSingleton<UIMain>.Instance.BattleUIInst.prepareUI.Init(MonoSingleton<PlayerDatabase>.Instance.GetResourceValue(ResourceType.Money), MonoSingleton<PlayerDatabase>.Instance.UnitResourceInfo);
                });
            });
        }

        /// <summary>
        /// Coroutine the grid runs before a turn ends. On the human turn, each eligible unit has
        /// its cell highlighted, optionally gets a camera pan with a wait, then casts the special
        /// charge skill if it has one, or else its charge ability, before the cell is unmarked. It
        /// ends by re-enabling camera control.
        /// </summary>
        private IEnumerator BeforeBattleTurnEnd()
        {
            // Locks player camera control for the whole auto-action phase when the setting is on.
            if (LockCameraOnBattleUnitAutoAction)
            {
                SetCameraMoveState(false);
            }
            //玩家自动释放技能
            if (BattleCellManager.CurrentPlayerNumber == GameConst.HumanPlayerNumber)
            {
                //记录镜头移动时间
                float cameraMoveDuration = 0.15f;

                var playerUnits = BattleCellManager.GetCurrentPlayerUnits();
                // One WaitForSeconds is reused for every unit's pan.
                WaitForSeconds cameraMoveWFS = new WaitForSeconds(cameraMoveDuration);
                for (int i = 0, unitCount = playerUnits.Count; i < unitCount; i++)
                {
                    // Entries that are not BattleUnit become null through as and are skipped by
                    // the check below.
                    BattleUnit unit = playerUnits[i] as BattleUnit;
                    //AP为0则表示已经使用了技能，保留有自动选择选项（技能依然有效）的仍然会自动使用
                    //不需要遍历到的单位未作行动时携带的UnitAutoBattleMono会加入待遍历列表，unit无MB则不会自己遍历到
                    if (unit != null
                        && unit.ActionPoints > 0
                        && !unit.currentTurnIsMove
                        && unit.WillBeAITarget)
                    {
                        unit.Cell.MarkAsHighlighted();

                        if (LockCameraOnBattleUnitAutoAction)
                        {
                            SetCameraMoveState(false);
                            //镜头移动
                            MoveCameraTo(unit.transform.position, cameraMoveDuration);
                            yield return cameraMoveWFS;
                        }

                        // Array.IndexOf returns -1 when the special charge skill id is absent;
                        // skillIDs must not be null, or it throws.
                        if (Array.IndexOf(unit.skillAbility.skillIDs, MonoSingleton<SkillDatabase>.Instance.specialChargeSkillID) != -1)
                        {
                            yield return MonoSingleton<SkillDatabase>.Instance.UseSkill(unit, unit.Cell, MonoSingleton<SkillDatabase>.Instance.specialChargeSkillID, true, false);
                        }
                        else
                        {
                            yield return unit.chargeAbility.HumanExecute(BattleCellManager);
                        }
                        unit.Cell.UnMark();
                    }
                }
            }
            // Reached after the loop (or at once on an AI turn); enabling also kills any leftover
            // pan tween.
            SetCameraMoveState(true);
        }

        /// <summary>
        /// Refreshes the turn display and enables the end-turn button only when the new turn is the
        /// human's.
        /// </summary>
        private void OnBattleTurnEnd(object sender, EventArgs e)
        {
            //AI回合开始会抛出，避免抛出空错误
            if (MonoSingleton<UIMain>.Instance.BattleUIInst == null)
            {
                return;
            }

            MonoSingleton<UIMain>.Instance.BattleUIInst.UpdateTurnInfo();
            MonoSingleton<UIMain>.Instance.BattleUIInst.endTurnBtn.interactable = IsHumanPlayerTurn;
        }

        /// <summary>
        /// Traced outcomes for resultUI.Show: winning a main mission gives (true, false, true,
        /// false); losing the first main mission gives (false, true, false, false); losing a side
        /// mission gives (false, false, true, true).
        /// </summary>
        private void OnBattleEnd(object sender, GameEndedArgs e)
        {
            bool winGame = e.gameResult.WinningPlayers.Contains(GameConst.HumanPlayerNumber);

            bool mainMissionChapter1 = CurrentMissionIsFirstMainMission;
            // Dialogue-only results happen only when the first main mission is lost; & on bools
            // gives the same value as && here.
            bool dialogueOnly = !winGame & mainMissionChapter1;
            //是否显示详情按钮
            bool showTargetDetailBtn = (winGame && currentMissionIsMain) || (!winGame & mainMissionChapter1);

            // Player camera control stays off while the result screen is up.
            SetCameraMoveState(false);

            // Captured units are merged into the reward before PlayerDatabase.OnBattleEnd and
            // ApplyReward run; Clear runs last, whether the battle was won or lost.
            MonoSingleton<BattleRewardSystem>.Instance.MergeSavedCaptureToUnitReward();

            MonoSingleton<UIMain>.Instance.UnitDetailPanelInst?.HideUnitDetail();
            MonoSingleton<UIMain>.Instance.BattleUIInst.resultUI.Show(winGame, dialogueOnly, !dialogueOnly, !showTargetDetailBtn);
            MonoSingleton<PlayerDatabase>.Instance.OnBattleEnd(winGame, currentMissionIsMain, currentMissionId);

            if (winGame)
            {
                MonoSingleton<BattleRewardSystem>.Instance.ApplyReward();
            }

            MonoSingleton<BattleRewardSystem>.Instance.Clear();
        }

        /// <summary>
        /// Unloads and reloads the same scenes, passing OnExitBattleScene as the mask callback so
        /// the old battle UI and coroutines are torn down first. Camera size is not reset, because
        /// only EnterBattleWithMissionId does that.
        /// </summary>
        public void RestartCurrentBattle()
        {
            EnterBattleWithSceneName(currentBattleScenes, currentBattleScenes, OnExitBattleScene);
        }

        public void ExitCurrentBattleEnterStartMenu()
        {
            ExitCurrentBattle(null, () =>
            {
                MonoSingleton<UIMain>.Instance.EnterUI(UIType.StartMenu);
            });
        }

        /// <summary>
        /// Builds a queue run one step at a time: each post-win dialogue calls onDialogueEnd to
        /// dequeue the next step, and the last step enters the city. For example, with two unlock
        /// infos where only the second plays on reach target, the first is unlocked at once and the
        /// queue becomes [second dialogue, enter city].
        /// </summary>
        public void ExitCurrentBattleEnterCity(bool playMissionWinDialogue)
        {
            //退出战斗动作队列/击败对话解锁处理
            var exitBattleActions = new Queue<Action>();
            if (playMissionWinDialogue && MonoSingleton<MissionDatabase>.Instance.TryGetMissionGroupUnlockInfo(out var unlockInfos))
            {
                Action onDialogueEnd = () =>
                {
                    // Shared by every queued dialogue, so ending one dialogue starts whatever was
                    // queued after it.
                    exitBattleActions.Dequeue().Invoke();
                };

                for (int i = 0, count = unlockInfos.Length; i < count; i++)
                {
                    // Copied into a variable declared inside the loop, so each enqueued closure
                    // captures its own entry.
                    var info = unlockInfos[i];

                    // Entries not meant to play on reach are only unlocked and get no queue step.
                    if (!info.playOnReachTarget)
                    {
                        MonoSingleton<PlayerDatabase>.Instance.UnlockDialogue(info.dialogueName);
                        continue;
                    }

                    exitBattleActions.Enqueue(() =>
                    {
                        MonoSingleton<DialogueDatabase>.Instance.TryStartDialogue(info.dialogueName, true, null, onDialogueEnd);
                    });
                }
            }
            // Always enqueued last, so entering the city follows every queued dialogue.
            exitBattleActions.Enqueue(() =>
            {
                //墙内开花墙外香动作
                Action enterCity = () =>
                {
                    //该句执行时墙内开花
                    MonoSingleton<UIMain>.Instance.EnterUI(UIType.City);
                    MonoSingleton<UIMain>.Instance.CityInst.BuildingDeal();
                    //自动存档
                    MonoSingleton<PlayerDatabase>.Instance.SaveData();
                };


                //执行上边的动作
                bool enterCityNow = true;
                //邪恶的墙外开花系列
                if (playMissionWinDialogue && MonoSingleton<MissionDatabase>.Instance.TryGetMission(currentMissionId, currentMissionIsMain, out var mission))
                {
                    // Delegate combination runs this after the city UI, buildings and autosave
                    // steps above.
                    enterCity += () =>
                    {
                        //城镇播放
                        MonoSingleton<DialogueDatabase>.Instance.TryStartDialogue(mission.dialogueEnterCityOnWin);
                    };
                    //战后对话
                    enterCityNow = !MonoSingleton<DialogueDatabase>.Instance.TryStartDialogue(mission.dialogueOnWin, true, null, () =>
                    {
                        MonoSingleton<UIMain>.Instance.PlayMaskAnim(enterCity, null);
                    });
                }

                if (enterCityNow)
                {
                    enterCity();
                }
            });

            //离开战斗场景
            ExitCurrentBattle(null, () =>
            {
                // The first dequeue happens on load completion; the queue is not empty here, since
                // the city step is always enqueued.
                exitBattleActions.Dequeue().Invoke();
            });
        }

        /// <summary>
        /// When no battle scenes are recorded the method returns early, and neither callback runs.
        /// </summary>
        private void ExitCurrentBattle(Action onMaskFadeIn = null, Action onLoadCompleted = null)
        {
            if (currentBattleScenes == null)
            {
                return;
            }

            MonoSingleton<SimpleSceneManager>.Instance.LoadScenesWithAnim(null, currentBattleScenes, () =>
            {
                //更换显示系统
                OnExitBattleScene();
                //无缝衔接，黑色遮罩渐退时即加载另一场景
                onMaskFadeIn?.Invoke();
            }, onLoadCompleted);
            // Cleared as soon as the unload is requested, so a second exit while unloading stops
            // at the guard above.
            currentBattleScenes = null;
        }

        /// <summary>
        /// Stops coroutines on SkillDatabase and on this component, closes pop info, then leaves
        /// the battle UI.
        /// </summary>
        private void OnExitBattleScene()
        {
            MonoSingleton<SkillDatabase>.Instance.StopAllCoroutines();
            StopAllCoroutines();

            //关闭界面上的tips，不关的话，在对话界面退出战斗，对话界面会显示残留tips
            MonoSingleton<UIMain>.Instance.ClosePopInfo();

            MonoSingleton<UIMain>.Instance.LeaveUI(UIType.BattleUI);
        }
        #endregion

        /// <summary>
        /// Preparation finishes before the grid starts the game; the turn display refreshes only if
        /// the battle UI exists.
        /// </summary>
        public void StartBattle()
        {
            BattlePrepare.OnStartBattle();
            BattleCellManager.StartGame();
            MonoSingleton<UIMain>.Instance.BattleUIInst?.UpdateTurnInfo();
        }

        /// <summary>
        /// Overwrites money and the unit resource table with the given values rather than adding to
        /// them.
        /// </summary>
        public void ApplyPlayerData(int money, Dictionary<string, int> unitInfo)
        {
            MonoSingleton<PlayerDatabase>.Instance.SetResourceValue(ResourceType.Money, money);
            MonoSingleton<PlayerDatabase>.Instance.SetUnitResource(unitInfo);
        }

        //战斗结束，回收士兵
        public void RecoveryUnit()
        {
            // Sums CurrentHeapCount per unitID over every BattleUnit flagged for recovery; for
            // example, two "a" units with 3 and 5 give AddUnitCount("a", 8).
            Dictionary<string, int> recoveryInfos = new Dictionary<string, int>(8);
            var units = FindObjectsOfType<BattleUnit>();
            foreach (var unit in units)
            {
                if (unit.recoveryOnBattleEnd)
                {
                    if (!recoveryInfos.ContainsKey(unit.unitID))
                    {
                        recoveryInfos.Add(unit.unitID, 0);
                    }
                    recoveryInfos[unit.unitID] += unit.CurrentHeapCount;
                }
            }

            foreach (var kv in recoveryInfos)
            {
                MonoSingleton<PlayerDatabase>.Instance.AddUnitCount(kv.Key, kv.Value);
            }
        }

        #region 摄像机位置控制
        /// <summary>
        /// 摄像机放大(控制orthographicSize)
        /// </summary>
        private void CameraZoom(float zoomValue)
        {
            // Ignores frames with no scroll, with the pointer over UI, or with no grid (outside
            // battle).
            if (zoomValue == 0
                || currentEventSystem.IsPointerOverGameObject()
                || BattleCellManager == null)
            {
                return;
            }

            // Positive scroll shrinks orthographicSize, which zooms in. For example, size 5,
            // scroll 0.1, speed 100 and deltaTime 0.02 give 5 - 0.2 = 4.8 before clamping.
            float temp = mainCameraCtrl.cameraRef.orthographicSize - zoomValue * cameraZoomSpeed * Time.deltaTime;
            temp = Mathf.Clamp(temp, cameraOrthographicRange.x, cameraOrthographicRange.y);
            mainCameraCtrl.cameraRef.orthographicSize = temp;

            // The controller recomputes its view for the new size using the current screen
            // dimensions.
            mainCameraCtrl.OnResolutionChange(new Vector2(Screen.width, Screen.height));
        }

        public void ResetCameraPosition()
        {
            // Vector3.forward * -10 gives (0, 0, -10): the origin at the default depth.
            mainCameraCtrl.transform.position = Vector3.forward * CameraDefaultZ;
        }

        //控制桌子大小来调整移动范围     
        public void SetCameraMoveClamp(Vector2 horizontalClamp, Vector2 verticalClamp)
        {
            // New clamps are applied and the edges recomputed, then the current position is
            // re-tweened so it is clamped to the new area.
            mainCameraCtrl.horizontalClamp = horizontalClamp;
            mainCameraCtrl.verticalClamp = verticalClamp;
            mainCameraCtrl.OnEdgeChange();
            MoveCameraTo(mainCameraCtrl.transform.position);
        }

        public void SetCameraMoveState(bool moveable)
        {
            // Disabling the controller is what locks player camera input; CameraMovable reads this
            // flag.
            mainCameraCtrl.enabled = moveable;

            // Once control returns, any running pan tween is stopped.
            if (moveable)
            {
                KillCameraMoveAnim();
            }
        }

        public void MoveCameraTo(Vector3 target, float duration = resolutionChangeMoveCameraDuration)
        {
            // Only one pan runs at a time; a new target replaces the previous tween.
            KillCameraMoveAnim();
            Vector3 temp = new Vector3(target.x, target.y, CameraDefaultZ);
            // The target is clamped by the controller before tweening, so the pan never leaves the
            // allowed area.
            temp = mainCameraCtrl.GetClampPosition(temp);
            cameraMoveTween = mainCameraCtrl.transform.DOMove(temp, duration);
        }

        /// <summary>
        /// Last tween started by MoveCameraTo; KillCameraMoveAnim kills it when set.
        /// </summary>
        private Tween cameraMoveTween;
        private void KillCameraMoveAnim()
        {
            if (cameraMoveTween != null)
            {
                cameraMoveTween.Kill();
            }
        }
        #endregion

        #region VFX
        /// <summary>
        /// Polls once per frame. Each config spawns once, when elapsed time reaches its delayTime,
        /// and its vfxLife is added to extraWaitTime, which shrinks by deltaTime each frame. After
        /// all have spawned, the coroutine waits out the remainder. For example, delays 0 and 0.5
        /// with lives 1 and 2: at 0.5 s the remainder is 0.5 + 2 = 2.5, so it ends near 3 s.
        /// </summary>
        public IEnumerator CreateSkillVFX(SkillVFXConfig[] vfxConfigs, Vector3 userPos, Vector3 targetPos, Action vfxAction)
        {
            int vfxCount = vfxConfigs.Length;
            float timeCounter = 0;
            float extraWaitTime = 0;
            // Indices already spawned, so no config fires twice.
            HashSet<int> usedVFXIndexs = new HashSet<int>(vfxCount);

            while (true)
            {
                for (int i = 0; i < vfxCount; i++)
                {
                    var vfxConfig = vfxConfigs[i];
                    // Skips configs already spawned or not yet due.
                    if (usedVFXIndexs.Contains(i) || timeCounter < vfxConfig.delayTime)
                    {
                        continue;
                    }

                    //生成VFX
                    var vfx = SpawnSkillVFX(vfxConfig.vfxMono, userPos, targetPos, vfxAction);
                    extraWaitTime += vfx.vfxLife;

                    usedVFXIndexs.Add(i);
                }

                // With an empty config array, the loop ends on the first pass and vfxAction is
                // invoked directly, since no VFX exists to call it.
                if (usedVFXIndexs.Count >= vfxCount)
                {
                    if (vfxCount <= 0)
                    {
                        vfxAction?.Invoke();
                    }
                    break;
                }

                //已遍历一次了，计时再拉满了也不会生成VFX了
                yield return null;
                // Time advances only after a frame has passed; extraWaitTime is floored at zero.
                timeCounter += Time.deltaTime;
                extraWaitTime = Mathf.Max(0, extraWaitTime - Time.deltaTime);
            }
            //等待VFX自己播放完
            yield return new WaitForSeconds(extraWaitTime);
        }

        /// <summary>
        /// Spawns from the pool under poolRoot, starts the effect with the positions and callback,
        /// then schedules its return to the pool after vfxLife seconds.
        /// </summary>
        public SkillVFXMono SpawnSkillVFX(SkillVFXMono vfxPf, Vector3 userPos, Vector3 targetPos, Action vfxAction)
        {
            //生成者采集方向和位置信息
            var spawnVfx = LeanPool.Spawn(vfxPf, poolRoot);
            //VFX收到并执行需求
            spawnVfx.OnStart(userPos, targetPos, vfxAction);
            LeanPool.Despawn(spawnVfx, spawnVfx.vfxLife);

            return spawnVfx;
        }
        #endregion

        #region 范围技能操作
        /// <summary>
        /// 顾名思义，和另一个半斤八两，都是用来遍历范围技能对应区域，筛选格子，执行操作的
        /// 只不过入口参数不同，可能大部分情况下传入对应的格子起效更快
        /// </summary>
        public void ForeachRangeCell(Vector3 centerPos, AreaConfig areaConfig, Func<Cell, bool> cellFilter, Action<Cell> foreachCellAction)
        {
            // Returns with no work when there is no action to apply.
            if (foreachCellAction == null)
            {
                return;
            }

            Collider[] cols;
            if (TryGetColliders(centerPos, areaConfig, out cols))
            {
                ForeachCellCollider(cols, cellFilter, foreachCellAction);
            }
        }

        /// <summary>
        /// The physics overlap is only a coarse shape, so the combined filter also drops cells
        /// outside IsCellInRange. In ForeachCellCollider a filter returning true excludes the cell.
        /// </summary>
        public void ForeachRangeCell(Cell centerCell, AreaConfig areaConfig, Func<Cell, bool> cellFilter, Action<Cell> foreachCellAction)
        {
            if (foreachCellAction == null)
            {
                return;
            }

            Collider[] cols;
            if (TryGetColliders(centerCell.transform.position, areaConfig, out cols))
            {
                //Lambda版满足不同需求
                ForeachCellCollider(cols,
                    (c) =>
                    {
                        // Returns true to exclude: the cell is out of range, or the caller's
                        // filter rejects it.
                        return !IsCellInRange(centerCell, c, areaConfig)
                        || (cellFilter != null && cellFilter(c));
                    },
                foreachCellAction);
            }
        }

        /// <summary>
        /// 获取区域中心为center的所有Collider
        /// </summary>
        private bool TryGetColliders(Vector3 center, AreaConfig areaConfig, out Collider[] colliders)
        {
            // Circle uses radius 0.45 + range.y; Rectangle uses half extents ((x - 0.05), (y -
            // 0.05), 2) / 2, so range (3,3) gives (1.475, 1.475, 1). Any other type leaves
            // colliders null and returns false.
            Vector2Int range = areaConfig.actRange;
            colliders = null;
            switch (areaConfig.type)
            {
                case AreaType.Circle:
                    colliders = Physics.OverlapSphere(center, 0.45f + range.y);
                    break;
                case AreaType.Rectangle:
                    colliders = Physics.OverlapBox(center, new Vector3(range.x - 0.05f, range.y - 0.05f, 2) * 0.5f);
                    break;
            }

            return colliders != null && colliders.Length > 0;
        }

        /// <summary>
        /// 遍历cell碰撞体
        /// </summary>
        private void ForeachCellCollider(Collider[] cellCols, Func<Cell, bool> cellFilter, Action<Cell> foreachCellAction)
        {
            // Calls the action for colliders carrying a Cell that is not an obstacle and is not
            // excluded by the filter.
            for (int i = 0, count = cellCols.Length; i < count; i++)
            {
                if (cellCols[i].gameObject.TryGetComponent<Cell>(out var cell)//RangeCell认为不是2D Cell，会报错
                    && !cell.IsObstacle
                    && !(cellFilter != null && cellFilter(cell)))
                {
                    foreachCellAction(cell);
                }
            }
        }

        /// <summary>
        /// 检测目标cell是否在圆心cell的统领范围内
        /// </summary>
        private bool IsCellInRange(Cell center, Cell target, AreaConfig areaConfig)
        {
            // Uses Manhattan distance on OffsetCoord. Circle accepts distances from range.x to
            // range.y inclusive; Rectangle checks each axis against half the size. For example,
            // offset (1, -2) has distance 3: Circle (1,3) accepts it, but Rectangle (3,3) rejects
            // it, because 2 > 1.5.
            Vector2Int range = areaConfig.actRange;
            Vector2 offsetDis = center.OffsetCoord - target.OffsetCoord;

            // The int cast truncates any fractional part of the offsets.
            int absOffsetDisX = (int)Math.Abs(offsetDis.x), absOffsetDisY = (int)Math.Abs(offsetDis.y);
            int totalDis = absOffsetDisX + absOffsetDisY;

            bool result = false;
            switch (areaConfig.type)
            {
                case AreaType.Circle:
                    result = totalDis >= range.x && totalDis <= range.y;
                    break;
                case AreaType.Rectangle:
                    result = absOffsetDisX <= range.x * 0.5f && absOffsetDisY <= range.y * 0.5f;
                    break;
            }

            return result;
        }
        #endregion

        #region PopInfo
        /// <summary>
        /// Spawns a pooled pop-up under poolRoot, initialises it, and schedules its despawn after
        /// its Life.
        /// </summary>
        public PopInfo PopInfo(Vector3 start, string info, Color infoColor)
        {
            var popInfo = LeanPool.Spawn(popInfoPf, poolRoot);
            popInfo.Init(start, info, infoColor);
            LeanPool.Despawn(popInfo, popInfo.Life);

            return popInfo;
        }
        #endregion

        #region Utility 文字基础样式处理   
        /// <summary>
        /// One builder shared by both helpers; each call clears it first and returns a new string
        /// from ToString.
        /// </summary>
        private static StringBuilder tempSB = new StringBuilder();

        public static string GetStringWithColor(string str, Color color)
        {
            // ToHtmlStringRGBA returns hex without '#', which the string overload adds; red gives
            // "<color=#FF0000FF>text</color>".
            string htmlStr = ColorUtility.ToHtmlStringRGBA(color);
            return GetStringWithColor(str, htmlStr);
        }

        public static string GetStringWithColor(string str, string colorHtmlStr)
        {
            tempSB.Clear();
            tempSB.Append("<color=#");
            tempSB.Append(colorHtmlStr);
            tempSB.Append(">");
            tempSB.Append(str);
            tempSB.Append("</color>");

            return tempSB.ToString();
        }

        /// <summary>
        /// Wraps text in a size tag; size 20 gives "&lt;size=20&gt;text&lt;/size&gt;".
        /// </summary>
        public static string GetStringWithSize(string str, int size)
        {
            tempSB.Clear();
            tempSB.Append("<size=");
            tempSB.Append(size);
            tempSB.Append(">");
            tempSB.Append(str);
            tempSB.Append("</size>");

            return tempSB.ToString();
        }
        #endregion
    }


}
