/*
 * Models a battle unit as a stack of identical members: heapCount members share TotalHitPoints,
 * and HitPoints is the health of the member currently taking hits. Initialize records the
 * editor-set heap and TP as maxima, applies passive state effects, rebuilds the status flags and
 * attack ratios, and refreshes the world-space bars. Damage enters through ApplySkillActResult,
 * which sorts results into pools and sends each damage pool through GetDamage. GetDamage drains HP
 * member by member, removes heap, and either revives or destroys the unit. State effects live in
 * stateEffectStore keyed by id, and UpdateStateStat turns them into the unitStatus flags that the
 * boolean properties read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Lean.Pool;
using TMPro;
using TbsFramework.Cells;
using TbsFramework.Units;
using TbsFramework.Units.UnitStates;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BattleGame
{
    public class BattleUnit : Unit
    {
        #region 属性

        [Header("Custom")]
        [Tooltip("不要再通过此属性将其设置成辅助单位，亦不要通过此属性判断其是否为辅助单位，请使用 auxiliary 属性")] public BattleUnitType unitType;
        public BattleUnitLabel unitLabel;
        /// <summary>
        /// Initialize copies this into TotalHeapCount, so the editor value becomes the maximum;
        /// after that it is the live count, kept within 0..TotalHeapCount by AddHeap and
        /// SetHeapCount.
        /// </summary>
        [Tooltip("编制数，该值是单位当前的编制数。在编辑器中设置为单位的最大编制数即可")][Min(1)] public int heapCount;
        /// <summary>
        /// The editor value becomes TotalTP; in play mode Initialize resets it to 0, so units start
        /// a battle with empty TP.
        /// </summary>
        public int tp;
        [Tooltip("部署花费")] public int cost;

        /// <summary>
        /// With ImmortalHeap the unit counts as full: heapCount 3 of TotalHeapCount 5 reads as 5,
        /// which feeds attack values and the heap loss reported by ApplySkillActResult.
        /// </summary>
        public int CurrentHeapCount => IsImmortalHeap ? TotalHeapCount : heapCount;
        /// <summary>
        /// Builds rich text for the heap label: the real count, coloured by whether it is at
        /// maximum, plus a "+N" part for members that only exist through ImmortalHeap (heapCount 3,
        /// max 5, immortal gives "3+2"); the builder is reused between calls, and the colour
        /// database is fetched here if it has not been set yet.
        /// </summary>
        public string HeapStr
        {
            get
            {
                if (heapSB == null) { heapSB = new StringBuilder(); } else { heapSB.Clear(); }
                if (colorDatabase == null) { colorDatabase = MonoSingleton<GameColorDatabase>.Instance; }
                heapSB.Append(GameMain.GetStringWithColor(heapCount.ToString(), heapCount >= TotalHeapCount ? colorDatabase.unitFullHeapStringColor : colorDatabase.unitNotFullHeapStringColor));
                if (CurrentHeapCount != heapCount) { heapSB.Append("+").Append(GameMain.GetStringWithColor((CurrentHeapCount - heapCount).ToString(), colorDatabase.unitVirtualHeapStringColor)); }
                return heapSB.ToString();
            }
        }
        /// <summary>
        /// Scales the stored attack by the current heap, e.g. physicAttack 4 with 3 members gives
        /// 12.
        /// </summary>
        public int PhysicAttack => physicAttack * CurrentHeapCount;
        public int MagicAttack => magicAttack * CurrentHeapCount;

        [Header("视觉")]
        public SpriteRenderer campSR;
        public SpriteRenderer labelSR;
        public Transform hpValueTrans_1;
        public SpriteRenderer hpValueSR_1;
        public Transform tpValueTrans;
        public TextMeshPro heapText;
        public Transform stateEffectIconRoot;

        [Header("Ability")]
        public MoveAbility moveAbility;
        public SkillAbility skillAbility;
        public ChargeAbility chargeAbility;
        [Tooltip("被动状态ID")] public int[] passiveStateIDs;

        [Header("AI")]
        public UnitAIBrain aiBrain;

        /// <summary>
        /// Set from heapCount in Initialize and changed afterwards only by SetHeapCount with
        /// overlapMaxHeap.
        /// </summary>
        public int TotalHeapCount { get; private set; }
        public int TotalTP { get; private set; }
        /// <summary>
        /// A unit whose base state reports dead still counts as alive while members remain.
        /// </summary>
        public override bool IsDead => base.IsDead && !(heapCount > 0);
        /// <summary>
        /// A counter can happen only once between turn starts (alreadyHitBack) and never during the
        /// owning player's own turn.
        /// </summary>
        public bool WillPreHitBack => unitStatus.HasFlag(BattleUnitStatus.PreHitBack) && !alreadyHitBack && !(gameMain.BattleCellManager.CurrentPlayerNumber == PlayerNumber);
        public bool WillHitBack => unitStatus.HasFlag(BattleUnitStatus.HitBack) && !alreadyHitBack && !(gameMain.BattleCellManager.CurrentPlayerNumber == PlayerNumber);
        public bool AttackAfterMove => unitStatus.HasFlag(BattleUnitStatus.AttackAfterMove);
        public bool Sticked => unitStatus.HasFlag(BattleUnitStatus.Sticked);
        public bool Stun => unitStatus.HasFlag(BattleUnitStatus.Stun);
        public bool IsImmortalHeap => unitStatus.HasFlag(BattleUnitStatus.ImmortalHeap);
        public bool WillReborn => unitStatus.HasFlag(BattleUnitStatus.Reborn);
        public bool ImmueSE => unitStatus.HasFlag(BattleUnitStatus.ImmueSE);

        /// <summary>
        /// Set by HitBack when a counter skill fires and cleared in OnTurnStart.
        /// </summary>
        internal bool alreadyHitBack;
        internal int currentTurnMoveDis;
        /// <summary>
        /// Rebuilt from None by UpdateStateStat every time the set of active effects changes.
        /// </summary>
        internal BattleUnitStatus unitStatus;
        /// <summary>
        /// Multiplying ratios default to 1 and the conversion ratios below default to 0;
        /// UpdateStateStat resets them before applying effects.
        /// </summary>
        internal float physicAttackRatio;
        internal float physicABAttackRatio;
        internal float magicAttackRatio;
        internal float physicToMagicRatio;
        internal float physicABToMagicRatio;

        public float hpChangeDuration = 0.2f;
        override public bool IsHumanPlayerUnit => PlayerNumber == GameConst.HumanPlayerNumber;

        private GameMain gameMain;
        private UIMain uiMain;
        private GameColorDatabase colorDatabase;
        /// <summary>
        /// Keyed by state effect id, so each effect is held at most once; applying it again
        /// refreshes its life instead of stacking.
        /// </summary>
        private Dictionary<int, IStateEffect> stateEffectStore;
        /// <summary>
        /// Pooled icons matched by position to the enumeration order of stateEffectStore;
        /// UpdateStateUI grows and trims this list.
        /// </summary>
        private List<StateEffectWorldUIItem> stateEffectUIItems;
        private Tween hpChangeTween;
        private Tween tpChangeTween;
        private StringBuilder heapSB;
        private Tween getAttackTween;

        #endregion

        #region Unity

        void Awake()
        {
            Initialize();
        }

        private void Start()
        {
            // The null-conditional means a missing sprite database leaves the sprites null instead
            // of throwing.
            campSR.sprite = MonoSingleton<GameSpriteDatabase>.Instance?.GetCampSprite(PlayerNumber);
            labelSR.sprite = MonoSingleton<GameSpriteDatabase>.Instance?.GetUnitLabelSprite(unitLabel);
        }

        protected override void OnMouseEnter()
        {
            // Hovering over UI that covers the unit shows nothing, so detail panels do not flicker
            // under menus.
            if (EventSystem.current.IsPointerOverGameObject()) { return; }
            base.OnMouseEnter();
            uiMain.UnitDetailPanelInst?.ShowUnitDetail(this, null, null);
        }

        protected override void OnMouseExit()
        {
            base.OnMouseExit();
        }
        #endregion

        #region 属性应用与单位基础动作
        /// <summary>
        /// Order matters: the totals must be copied before tp is zeroed, and passive effects must
        /// exist before the stats and icons are computed.
        /// </summary>
        override public void Initialize()
        {
            base.Initialize();
            gameMain = MonoSingleton<GameMain>.Instance;
            uiMain = MonoSingleton<UIMain>.Instance;
            colorDatabase = MonoSingleton<GameColorDatabase>.Instance;
            stateEffectStore = new Dictionary<int, IStateEffect>(4);
            stateEffectUIItems = new List<StateEffectWorldUIItem>(4);

            TotalHeapCount = heapCount;
            TotalTP = tp;
            // Outside play mode tp keeps its editor value and passive effects are not applied.
            if (Application.isPlaying)
            {
                tp = 0;
                // Each passive effect is applied with a life of -1 and with this unit as both user
                // and target.
                for (int i = 0, len = passiveStateIDs.Length; i < len; i++) { ApplyStateEffect(this, passiveStateIDs[i], -1); }
            }

            // Runs even without effects so the ratios and flags get their defaults.
            UpdateStateStat();
            UpdateStateUI();
            UpdateHeapUI();
            UpdateTPUI();
            UpdateHPUI();
        }

        public override void OnDestroyed(Unit aggressor, int damage)
        {
            // Stops hit-shake and other tweens on the transform before the object is torn down.
            transform.DOKill();

            if (gameMain.BattleCellManager != null && gameMain.BattleCellManager.BattleRunning && recoveryOnBattleEnd)
            {
                // Only Solider and Hero units return their full TotalHeapCount to the player's
                // roster, and only while a battle is running and recoveryOnBattleEnd is set.
                if (unitType == BattleUnitType.Solider || unitType == BattleUnitType.Hero) { MonoSingleton<PlayerDatabase>.Instance.AddUnitCount(unitID, TotalHeapCount); }
            }
            // Icons go back to the pool here because the unit will no longer run UpdateStateUI to
            // trim them.
            for (int i = 0, len = stateEffectUIItems.Count; i < len; i++) { LeanPool.Despawn(stateEffectUIItems[i]); }
            stateEffectUIItems.Clear();

            base.OnDestroyed(aggressor, damage);
            // Refreshed after base destruction so the end-condition display sees this unit as
            // gone.
            MonoSingleton<UIMain>.Instance.BattleUIInst.UpdateEndConditionDetail();
        }

        public override void OnUnitSelected()
        {
            // Only units of the player whose turn it is change their visual state; the selection
            // event is raised for any unit.
            if (gameMain.BattleCellManager.IsCurrentPlayerUnit(this)) { SetState(new UnitStateMarkedAsSelected(this)); }
            InvokeUnitSelected();
        }

        public override void OnUnitDeselected()
        {
            if (gameMain.BattleCellManager.IsCurrentPlayerUnit(this)) { SetState(new UnitStateMarkedAsFriendly(this)); }
            InvokeUnitDeselected();
        }

        public override void Move(Cell destinationCell, List<Cell> path)
        {
            base.Move(destinationCell, path);
            // Listeners are told a human unit's action state changed so panels can refresh.
            if (IsHumanPlayerUnit) { gameMain.BattleCellManager.playerUnitActionStateChangedEvent?.Invoke(); }
            MonoSingleton<AudioManager>.Instance.PlayUnitMove();
        }

        protected override void OnMoveFinished()
        {
            base.OnMoveFinished();
            // Once movement is used up the unit's action ends as well, which zeroes its action
            // points.
            if (MovementPoints <= 0) { FinishAction(); }
        }

        public override void OnTurnStart()
        {
            base.OnTurnStart();
            // Stun blocks both moving and acting; Sticked blocks only moving, so a sticked unit
            // keeps TotalActionPoints.
            MovementPoints = Stun || Sticked ? 0 : TotalMovementPoints;
            ActionPoints = Stun ? 0 : TotalActionPoints;
            alreadyHitBack = false;
            currentTurnMoveDis = 0;
        }

        public override void OnTurnEnd()
        {
            base.OnTurnEnd();
            List<int> removeSEIDs = new List<int>();
            // Ids are collected first and removed afterwards because removing from a Dictionary
            // while enumerating it throws.
            foreach (KeyValuePair<int, IStateEffect> kp in stateEffectStore) { if (kp.Value.OnTurnEnd()) { removeSEIDs.Add(kp.Key); } }
            RemoveStateEffect(removeSEIDs);
        }

        /// <summary>
        /// Sorts each result by sign: a negative Total is recovery, routed to HP or TP by
        /// targetStat, with only its magic part counted; other results are damage, split into a
        /// heap-limited pool and an ignoreHeapLimit pool. The limited pool is applied first, the
        /// second only if the unit survived, and recovery only if it is still alive. applyResult
        /// receives the damage actually dealt, and the return value is the heap lost.
        /// </summary>
        public int ApplySkillActResult(BattleUnit attacker, ref SkillActResult applyResult, params SkillActResult[] results)
        {
            int dealtDamage;
            int len = results.Length;
            int oldHeapCount = CurrentHeapCount;
            SkillActResult mergeDamageInHeapLimit = new SkillActResult();
            SkillActResult mergeDamageInHeapLimitIgnore = new SkillActResult();
            SkillActResult mergeRecoveryHP = new SkillActResult();
            SkillActResult mergeRecoveryTP = new SkillActResult();
            for (int i = 0; i < len; i++)
            {
                var result = results[i];
                if (result.Total < 0)
                {
                    switch (result.targetStat)
                    {
                        case Stat.HP: mergeRecoveryHP.magic += result.magic; break;
                        case Stat.TP: mergeRecoveryTP.magic += result.magic; break;
                    }
                }
                else
                {
                    if (!result.ignoreHeapLimit)
                    {
                        mergeDamageInHeapLimit.physic += result.physic;
                        mergeDamageInHeapLimit.physicAB += result.physicAB;
                        mergeDamageInHeapLimit.magic += result.magic;
                    }
                    else
                    {
                        mergeDamageInHeapLimitIgnore.physic += result.physic;
                        mergeDamageInHeapLimitIgnore.physicAB += result.physicAB;
                        mergeDamageInHeapLimitIgnore.magic += result.magic;
                    }
                }
            }
            if (mergeDamageInHeapLimit.Total > 0)
            {
                // The dealt total is handed back in order physic, physicAB, magic: pools 10/5/3
                // with 12 dealt give 10, 2 and 0. This block assigns applyResult, so values the
                // caller put there are replaced.
                dealtDamage = GetDamage(attacker, mergeDamageInHeapLimit.Total);
                applyResult.physic = Mathf.Min(dealtDamage, mergeDamageInHeapLimit.physic);
                dealtDamage -= applyResult.physic;
                applyResult.physicAB = Mathf.Min(dealtDamage, mergeDamageInHeapLimit.physicAB);
                dealtDamage -= applyResult.physicAB;
                applyResult.magic = Mathf.Min(dealtDamage, mergeDamageInHeapLimit.magic);
            }
            if (!IsDead && mergeDamageInHeapLimitIgnore.Total > 0)
            {
                // This block adds to applyResult, so damage from both pools is summed.
                dealtDamage = GetDamage(attacker, mergeDamageInHeapLimitIgnore.Total, true);
                int physicPart = Mathf.Min(dealtDamage, mergeDamageInHeapLimitIgnore.physic);
                applyResult.physic += physicPart;
                dealtDamage -= physicPart;
                int physicABPart = Mathf.Min(dealtDamage, mergeDamageInHeapLimitIgnore.physicAB);
                applyResult.physicAB += physicABPart;
                dealtDamage -= physicABPart;
                applyResult.magic += Mathf.Min(dealtDamage, mergeDamageInHeapLimitIgnore.magic);
            }
            if (!IsDead)
            {
                if (mergeRecoveryHP.Total < 0) { Recovery(Stat.HP, -mergeRecoveryHP.Total); }
                if (mergeRecoveryTP.Total < 0) { Recovery(Stat.TP, -mergeRecoveryTP.Total); }
            }
            // Measured through CurrentHeapCount, so an ImmortalHeap unit reports 0 lost even when
            // members died.
            return oldHeapCount - CurrentHeapCount;
        }

        // 恢复量记为+xx
        void Recovery(Stat target, int value)
        {
            Color popColor = Color.white;
            int correctValue = 0;
            switch (target)
            {
                case Stat.HP:
                    popColor = colorDatabase.unitRecoveryHP;
                    // Recovery is capped at the missing amount: 7 of 10 HP healed by 5 gains 3,
                    // and the popup shows +3; a full unit shows +0.
                    correctValue = Mathf.Min(TotalHitPoints - HitPoints, value);
                    HitPoints += correctValue;
                    break;
                case Stat.TP:
                    popColor = colorDatabase.unitRecoveryTP;
                    correctValue = Mathf.Min(TotalTP - tp, value);
                    tp += correctValue;
                    break;
            }
            gameMain.PopInfo(transform.position + Vector3.up * 0.5f, "+" + correctValue, popColor);
            UpdateHPUI();
            UpdateTPUI();
        }

        /// <summary>
        /// Drains HitPoints from the current member and refills it from the next one while members
        /// remain. Without ignoreHeapLimit, damage beyond the current member's HP is dropped, so at
        /// most one member is lost per call. Tracing 15 damage against 4 of 10 HP: limited deals 4
        /// and loses one member; ignoring the limit deals 4, then 10, then 1, loses two members,
        /// and leaves 9 HP. Returns the damage dealt.
        /// </summary>
        int GetDamage(BattleUnit attacker, int damage, bool ignoreHeapLimit = false)
        {
            int totalDamage = 0;
            int lostHeapCount = 0;
            bool beKilled = false;
            bool destroyRightnow = false;
            List<int> removeSEIDs = new List<int>();

            while (damage > 0)
            {
                int memberDamage = Mathf.Min(HitPoints, damage);
                totalDamage += memberDamage;
                HitPoints -= memberDamage;
                // Subtracting all remaining damage ends the loop after the first pass; subtracting
                // only memberDamage carries the rest to the next member.
                damage -= ignoreHeapLimit ? memberDamage : damage;
                if (HitPoints <= 0)
                {
                    // AddHeap also refreshes the heap and HP bars.
                    AddHeap(-1);
                    // lostHeapCount counts only members lost while others remain; the killing blow
                    // is tracked by beKilled instead.
                    if (heapCount > 0)
                    {
                        lostHeapCount++;
                        HitPoints = TotalHitPoints;
                        continue;
                    }
                    else
                    {
                        beKilled = true;
                        if (WillReborn)
                        {
                            // Reborn restores full HP and heap in place of destruction; beKilled
                            // stays set, so OnUnitDie effects still expire below.
                            HitPoints = TotalHitPoints;
                            heapCount = TotalHeapCount;
                            UpdateHeapUI();
                            break;
                        }
                        else
                        {
                            destroyRightnow = true;
                            // The HP tween is stopped before destruction, and destroyRightnow
                            // skips the later HP bar update.
                            if (hpChangeTween != null) { hpChangeTween.Kill(); }
                            OnDestroyed(attacker, totalDamage);
                            break;
                        }
                    }
                }
            }

            foreach (KeyValuePair<int, IStateEffect> kp in stateEffectStore)
            {
                var condition = kp.Value.GetEffectOverdueCondition();
                // Effects expire on any hit if marked ByAttack, on member loss if marked
                // ByHeapReduce, and on a lethal hit if marked OnUnitDie.
                if (condition.HasFlag(StateEffectOverdueCondition.ByAttack) ||
                    (condition.HasFlag(StateEffectOverdueCondition.ByHeapReduce) && lostHeapCount != 0) ||
                    (condition.HasFlag(StateEffectOverdueCondition.OnUnitDie) && beKilled))
                { removeSEIDs.Add(kp.Key); }
            }
            RemoveStateEffect(removeSEIDs);

            // Damage on an AI patrol unit raises its alarm.
            if (PlayerNumber == GameConst.AIPlayerNumber && aiBrain != null && aiBrain.aiType == UnitAIType.Patrolman) { aiBrain.Alarm(); }
            if (!destroyRightnow) { UpdateHPUI(); }
            gameMain.PopInfo(transform.position + Vector3.up * 0.5f, "-" + totalDamage, MonoSingleton<GameColorDatabase>.Instance.unitGetAttack);
            if (lostHeapCount != 0) { gameMain.PopInfo(heapText.transform.position, "-" + lostHeapCount, MonoSingleton<GameColorDatabase>.Instance.unitHeapLost); }
            // Completing the previous shake returns the unit to where that shake ends before a new
            // one starts, so repeated hits do not drift its position.
            if (getAttackTween != null) { getAttackTween.Kill(true); }
            // The shake strength is a vector of length 0.5 pointing from this unit toward the
            // attacker.
            if (transform != null) { getAttackTween = transform.DOShakePosition(0.2f, (attacker.transform.position - transform.position).normalized * 0.5f); }
            return totalDamage;
        }

        public void OnSkillUse(int skillTPCost)
        {
            // TP is reduced without a floor here, and using a skill always ends the unit's action.
            tp -= skillTPCost;
            FinishAction();
            UpdateTPUI();
        }

        public void FinishAction()
        {
            ActionPoints = 0;
            if (IsHumanPlayerUnit) { gameMain.BattleCellManager.playerUnitActionStateChangedEvent?.Invoke(); }
        }

        protected override Dictionary<Cell, Dictionary<Cell, float>> GetGraphEdges(List<Cell> cells)
        {
            // The cells argument is ignored; every unit shares the movement graph prepared by the
            // cell manager.
            return gameMain.BattleCellManager.graphEdges;
        }

        public void AddHeap(int count)
        {
            // Clamped to 0..TotalHeapCount: heap 2 of 5 plus 4 gives 5, minus 3 gives 0.
            heapCount = Mathf.Clamp(heapCount + count, 0, TotalHeapCount);
            UpdateHeapUI();
            UpdateHPUI();
        }

        public void SetHeapCount(int value, bool overlapMaxHeap = false)
        {
            // Replacing the maximum first lets the new value exceed the old limit.
            if (overlapMaxHeap) { TotalHeapCount = value; }
            heapCount = Mathf.Clamp(value, 0, TotalHeapCount);
            UpdateHeapUI();
            UpdateHPUI();
        }

        /// <summary>
        /// Collects counter skills and then runs each one that can target the attacker's cell,
        /// waiting for each to finish. The special path uses one fixed skill from the database.
        /// Otherwise each effect carrying the HitBack flag, or PreHitBack when preHitBack is set,
        /// offers its extra skill, but only if the attacker's cell lies in that skill's target
        /// area. Several skills can fire in one call.
        /// </summary>
        public IEnumerator HitBack(BattleUnit attacker, bool useSpecialHitBackSkill, bool preHitBack = false)
        {
            List<Skill> validHitBackSkill = new List<Skill>();
            var db = MonoSingleton<SkillDatabase>.Instance;
            if (useSpecialHitBackSkill) { validHitBackSkill.Add(db.preHitBackSkillWhileAttackAfterMove); }
            else
            {
                foreach (var kp in stateEffectStore)
                {
                    if (kp.Value.GetStatus().HasFlag(preHitBack ? BattleUnitStatus.PreHitBack : BattleUnitStatus.HitBack))
                    {
                        bool isHitBackTarget = false;
                        int validHitBackSkillID = kp.Value.GetExtraSkillID();
                        Skill hitBackSkill = db.GetSkillByID(validHitBackSkillID);
                        db.ForeachSkillTargetCell(this, hitBackSkill.targetConfig,
                            (c) => { if (c.Equals(attacker.Cell)) { isHitBackTarget = true; } }
                        );
                        if (isHitBackTarget) { validHitBackSkill.Add(db.GetSkillByID(validHitBackSkillID)); }
                    }
                }
            }
            for (int i = 0, len = validHitBackSkill.Count; i < len; i++)
            {
                var skill = validHitBackSkill[i];
                if (db.IsCellSuitForSkill(this, attacker.Cell, skill.targetConfig.selectTargetType))
                {
                    // Set before the skill runs, so the Will*HitBack properties are already false
                    // while the counter is in progress.
                    alreadyHitBack = true;
                    yield return db.UseSkill(this, attacker.Cell, skill, false, false);
                }
            }
        }

        public void GetAllStateEffectLife(Dictionary<int, int> store)
        {
            if (stateEffectStore == null) { return; }
            // Writes each effect's remaining life into the caller's dictionary, overwriting
            // existing keys; an uninitialized unit adds nothing.
            foreach (KeyValuePair<int, IStateEffect> kp in stateEffectStore) { store[kp.Key] = kp.Value.GetLife(); }
        }
        #endregion

        #region 状态效果
        public int GetStatusExtraSkillID(BattleUnitStatus status)
        {
            // Returns the extra skill of the first matching effect in enumeration order, or 0 when
            // none carries the flag.
            foreach (KeyValuePair<int, IStateEffect> kp in stateEffectStore) { if (kp.Value.GetStatus().HasFlag(status)) { return kp.Value.GetExtraSkillID(); } }
            return 0;
        }

        public void ApplyStateEffect(BattleUnit user, int stateEffectID, int stateEffectLife)
        {
            ApplyStateEffect(user, MonoSingleton<SkillDatabase>.Instance.GetStateEffectByID(stateEffectID), stateEffectLife);
        }

        public void ApplyStateEffect(BattleUnit user, StateEffect stateEffect, int stateEffectLife)
        {
            int id = stateEffect.id;
            // ImmueSE turns away every effect, including refreshes of effects already held.
            if (ImmueSE) { return; }
            // Refreshing an existing effect leaves its stats alone; only a new effect triggers
            // UpdateStateStat.
            if (stateEffectStore.TryGetValue(id, out IStateEffect instance)) { instance.RefreshLife(stateEffectLife); }
            else { instance = new StateEffectInst(user, this, stateEffect, stateEffectLife); stateEffectStore[id] = instance; UpdateStateStat(); }
            UpdateStateUI();
        }

        void RemoveStateEffect(List<int> removeSEIDs)
        {
            var removeSECount = removeSEIDs.Count;
            foreach (int id in removeSEIDs)
            {
                // Every id must be in the store, because the indexer throws on a missing key; the
                // entry is removed before OnRemove runs.
                var instance = stateEffectStore[id];
                stateEffectStore.Remove(id);
                instance.OnRemove();
            }
            if (removeSECount > 0) { UpdateStateStat(); }
            UpdateStateUI();
        }

        /// <summary>
        /// Rebuilds flags and ratios from scratch: each effect applies its status and adds its acts
        /// to a map grouped by operator. Set acts run first, the first Set for a stat wins, and Add
        /// acts on that stat are ignored. Set PhysicAttackRatio 0.5 plus Add 0.2 gives 0.5; Adds of
        /// 0.2 and 0.3 alone give 1.5.
        /// </summary>
        void UpdateStateStat()
        {
            unitStatus = BattleUnitStatus.None;
            physicAttackRatio = 1;
            physicABAttackRatio = 1;
            magicAttackRatio = 1;
            physicToMagicRatio = 0;
            physicABToMagicRatio = 0;

            if (stateEffectStore.Count > 0)
            {
                Dictionary<Operator, List<StateEffectAct>> effectMap = new Dictionary<Operator, List<StateEffectAct>>();
                HashSet<Stat> alreadySetStat = new HashSet<Stat>();
                foreach (KeyValuePair<int, IStateEffect> kp in stateEffectStore)
                {
                    kp.Value.ApplyStatus();
                    kp.Value.GetStateEffectActs(effectMap);
                }
                int effectCount;
                StateEffectAct act;
                Stat targetStat;
                float value;
                // set
                if (effectMap.TryGetValue(Operator.Set, out List<StateEffectAct> setEffectList))
                {
                    effectCount = setEffectList.Count;
                    for (int i = 0; i < effectCount; i++)
                    {
                        act = setEffectList[i];
                        targetStat = act.targetStat;
                        value = act.value;
                        if (!alreadySetStat.Contains(targetStat))
                        {
                            switch (targetStat)
                            {
                                case Stat.PhysicAttackRatio: physicAttackRatio = value; break;
                                case Stat.PhysicABAttackRatio: physicABAttackRatio = value; break;
                                case Stat.MagicAttackRatio: magicAttackRatio = value; break;
                                case Stat.PhysicToMagicRatio: physicToMagicRatio = value; break;
                                case Stat.PhysicABToMagicRatio: physicABToMagicRatio = value; break;
                            }
                            alreadySetStat.Add(targetStat);
                        }
                    }
                }
                // add
                if (effectMap.TryGetValue(Operator.Add, out List<StateEffectAct> addEffectList))
                {
                    effectCount = addEffectList.Count;
                    for (int i = 0; i < effectCount; i++)
                    {
                        act = addEffectList[i];
                        targetStat = act.targetStat;
                        value = act.value;
                        if (!alreadySetStat.Contains(targetStat))
                        {
                            switch (act.targetStat)
                            {
                                case Stat.PhysicAttackRatio: physicAttackRatio += value; break;
                                case Stat.PhysicABAttackRatio: physicABAttackRatio += value; break;
                                case Stat.MagicAttackRatio: magicAttackRatio += value; break;
                                case Stat.PhysicToMagicRatio: physicToMagicRatio += value; break;
                                case Stat.PhysicABToMagicRatio: physicABToMagicRatio += value; break;
                            }
                        }
                    }
                }
            }
        }

        void UpdateHPUI()
        {
            if (hpChangeTween != null) { hpChangeTween.Kill(); }
            // Three of 10 HP scales the bar to 0.3 over hpChangeDuration, recolouring it each
            // frame from its current scale.
            var hpProgress = (float)HitPoints / TotalHitPoints;
            if (hpValueTrans_1 != null)
            {
                hpChangeTween = hpValueTrans_1.DOScaleX(hpProgress, hpChangeDuration);
                // The callbacks check for null because they can run after the bar objects are
                // destroyed.
                hpChangeTween.onUpdate += () => { if (hpValueSR_1 != null && hpValueTrans_1 != null) { hpValueSR_1.color = colorDatabase.GetUnitHPColor(hpValueTrans_1.localScale.x); } };
                hpChangeTween.onComplete += () =>
                {
                    // On completion the bar snaps to the exact fraction and its colour, in case
                    // updates stopped short of it.
                    if (hpValueTrans_1 != null) { hpValueTrans_1.localScale = new Vector3(hpProgress, 1, 1); }
                    if (hpValueSR_1 != null) { hpValueSR_1.color = colorDatabase.GetUnitHPColor(hpProgress); }
                };
            }
        }

        void UpdateTPUI()
        {
            if (tpChangeTween != null) { tpChangeTween.Kill(); }
            // A TotalTP of 0 shows an empty bar.
            tpChangeTween = tpValueTrans.DOScaleX(TotalTP > 0 ? (float)tp / TotalTP : 0, hpChangeDuration);
        }

        void UpdateHeapUI()
        {
            // A TextMeshPro sprite tag is placed before the heap text.
            heapText.text = "<sprite=8>" + HeapStr;
        }

        /// <summary>
        /// Reuses icons by position and spawns more from the pool when there are more effects than
        /// icons. Icons are laid out left to right, each iconWidth apart, and surplus icons go back
        /// to the pool from the end; three effects with five icons despawn the last two.
        /// </summary>
        void UpdateStateUI()
        {
            int count = 0;
            StateEffectWorldUIItem iconItem;
            foreach (var kp in stateEffectStore)
            {
                if (count >= stateEffectUIItems.Count)
                {
                    iconItem = MonoSingleton<SkillDatabase>.Instance.GetStateEffectWorldUIItemInst();
                    iconItem.transform.SetParent(stateEffectIconRoot);
                    stateEffectUIItems.Add(iconItem);
                    // New icons are scaled down after parenting under stateEffectIconRoot.
                    iconItem.transform.localScale = Vector3.one * 0.15f;
                }
                else { iconItem = stateEffectUIItems[count]; }
                iconItem.transform.localPosition = Vector3.right * count * iconItem.iconWidth;
                iconItem.UpdateState(kp.Key, kp.Value.GetLife());
                count++;
            }
            for (int i = stateEffectUIItems.Count - 1; i >= count; i--)
            {
                LeanPool.Despawn(stateEffectUIItems[i]);
                stateEffectUIItems.RemoveAt(i);
            }
        }

        #endregion
    }
}
