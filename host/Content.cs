// The host's content: the least data that lets every job of the game run once (units, skills, missions, orders, ...).
using System.Collections.Generic;
using System.Linq;
using BattleGame;
using TbsFramework.Cells.Highlighters;
using TbsFramework.Players.AI.Actions;
using TbsFramework.Players.AI.Evaluators;
using TbsFramework.Units.Highlighters;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host
{
    using Mission = BattleGame.Mission;
    using ResourceType = BattleGame.ResourceType;

    static class Content
    {
        /// <summary>
        /// Prefabs keyed by unit id. BuildUnits fills it through Unit, and After reads it for the
        /// BattleUnitManager and GameSpriteDatabase cases. BuildUnits must run before those
        /// components reach After, or Units["C1"] throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, BattleUnit> Units = new Dictionary<string, BattleUnit>();

        /// <summary>
        /// Builds a one-entry resource amount. For example, R(ResourceType.Money, 10) is the price
        /// of a P1 recruit or of the first castle unlock.
        /// </summary>
        static ResourceInfo R(ResourceType type, int count) => new ResourceInfo { type = type, count = count };
        /// <summary>
        /// Runs the value through Normalize and casts the result back to T, so callers keep the
        /// static type they built.
        /// </summary>
        static T N<T>(T value) => (T)Normalize(typeof(T), value, 0);

        // The unit prefabs: a BattleUnit with its three abilities, highlighters and visual children.
        public static void BuildUnits()
        {
            // Clears the table so a repeated call starts from an empty table. Without it, entries
            // that the calls below do not add again would survive.
            Units.Clear();
            // P1 is the only unit with a cost and a passive. Its passive id 0 matches the
            // StateEffect with id 0 built in the SkillDatabase case. Its skill id 0 is Attack.
            Unit("P1", BattleUnitType.Solider, hp: 10, mp: 2, atk: 10, cost: 10, skills: new[] { 0 }, passives: new[] { 0 }, mine: true);
            // E1 is the only unit given an AI brain. The prison buttons, the M1 win unlocks and
            // the prison dialogues all target it.
            Unit("E1", BattleUnitType.Solider, hp: 5, mp: 1, atk: 3, skills: new[] { 0 }, ai: true);
            // C1 cannot damage, with atk 0, and is flagged for capture. BattleUnitManager uses it
            // as capturePf, paired with F1 as captureBySavedPf.
            Unit("C1", BattleUnitType.Solider, hp: 5, mp: 1, atk: 0, capture: true);
            // F1 owns both skills, Attack (0) and Mend (1), so it is the only unit that can use
            // Mend.
            Unit("F1", BattleUnitType.Hero, hp: 5, mp: 1, atk: 10, skills: new[] { 0, 1 });
            // S1 is the only Auxiliary unit. It is the slave unit id, the training camp unit, a
            // recruit option and the M1 reward unit.
            Unit("S1", BattleUnitType.Auxiliary, hp: 1, mp: 1, atk: 0, mine: true);
        }

        /// <summary>
        /// Builds one prefab from its stats and stores it in Units. A null skills or passives
        /// argument becomes an empty array, so neither list is ever null on the unit.
        /// </summary>
        static void Unit(string id, BattleUnitType type, int hp, int mp, int atk, int cost = 0, int[] skills = null, int[] passives = null,
            bool capture = false, bool ai = false, bool mine = false)
        {
            var go = EngineLoop.CreatePrefab(id);
            go.AddComponent<BoxCollider>();
            go.AddComponent<MoveAbility>();
            go.AddComponent<SkillAbility>().skillIDs = skills ?? new int[0];
            go.AddComponent<ChargeAbility>();
            var u = go.AddComponent<BattleUnit>();
            u.unitID = id;
            u.unitType = type;
            // Derived from the type rather than passed in, so only a BattleUnitType.Auxiliary unit
            // (S1 here) gets true.
            u.auxiliary = type == BattleUnitType.Auxiliary;
            u.heapCount = 1;
            u.tp = 100;
            u.cost = cost;
            u.HitPoints = hp;
            u.MovementPoints = mp;
            // Every unit gets exactly one action point per turn.
            u.ActionPoints = 1;
            u.physicAttack = atk;
            u.capture = capture;
            u.belongHumanPlayerData = mine;
            u.passiveStateIDs = passives ?? new int[0];
            Fill(u);
            // The sprite child is created before the highlighters because each call to H captures
            // this renderer.
            var sprite = Obj("sprite", go.transform).AddComponent<SpriteRenderer>();
            // Each call adds a separate BattleUnitHighlighter component to the same object and
            // wraps it in a one-item list. The four mark lists therefore hold four components that
            // all tint the one shared sprite.
            List<UnitHighlighter> H(BattleUnitHighlighterType t)
            {
                var h = go.AddComponent<BattleUnitHighlighter>();
                h.unitSR = sprite;
                h.highlighterType = t;
                return new List<UnitHighlighter> { h };
            }
            u.UnMarkFn = H(BattleUnitHighlighterType.None);
            u.MarkAsFriendlyFn = H(BattleUnitHighlighterType.Friendly);
            u.MarkAsFinishedFn = H(BattleUnitHighlighterType.Finished);
            u.MarkAsSelectedFn = H(BattleUnitHighlighterType.Selected);
            if (ai)
            {
                // The brain and the unit reference each other: aiBrain on the unit, unit on the
                // brain.
                var brain = u.aiBrain = go.AddComponent<UnitAIBrain>();
                brain.unit = u;
                brain.aiType = UnitAIType.Attacker;
                // The order matters. Index 0 must be the MoveAIAction, because the chase
                // evaluators below go to aiActions[0].
                brain.aiActions = new AIAction[] { go.AddComponent<MoveAIAction>(), go.AddComponent<SkillAIAction>(), go.AddComponent<ChargeAIAction>() };
                // Every action starts with an empty, non-null evaluator array. Only the move
                // action is given real evaluators afterwards, so skill and charge keep none.
                foreach (var a in brain.aiActions) a.cellEvaluators = new CellEvaluator[0];
                // An attacker walks toward the nearest player unit up to 8 cells away and stays when one is within its reach (2);
                // a patrolman walks toward its patrol point.
                var chase = go.AddComponent<AttackerCellEvaluator>();
                chase.maxScoreDistance = 3;
                chase.maxFollowDistance = 8;
                // Caps the score a cell can earn from this evaluator at 1.
                chase.maxScore = 1;
                // Replaces the move action's empty array. The chase evaluator and the patrol
                // evaluator both score the candidate cells.
                brain.aiActions[0].cellEvaluators = new CellEvaluator[] { chase, go.AddComponent<PatrolCellEvaluator>() };
            }
            // Keyed by id. A repeated id replaces the earlier entry in the table.
            Units[id] = u;
        }

        // A cell of a battle scene: mask sprite, one highlighter per mark, a box collider.
        public static BattleCell Cell(Transform parent, int x, int y)
        {
            // The name carries the coordinates, and the cell sits at world position (x, y, 0), so
            // one grid step is one world unit. For example, Cell(p, 3, 2) is "Cell_3_2" at (3, 2,
            // 0).
            var go = Obj($"Cell_{x}_{y}", parent);
            go.transform.position = new Vector3(x, y, 0);
            go.AddComponent<BoxCollider>();
            var cell = Add<BattleCell>(go);
            cell.spriteSize = new Vector2(100, 100);
            // Reads cell.maskSR at the moment it is called, after Add has run. Each highlighter
            // keeps the renderer that field held then, and a later reassignment of maskSR would
            // not reach them.
            List<CellHighlighter> H(BattleCellHighlighterType t)
            {
                var h = go.AddComponent<BattleCellHighlighter>();
                h.cellSpriter = cell.maskSR;
                h.highlighterType = t;
                return new List<CellHighlighter> { h };
            }
            // Nine mark lists, each backed by its own BattleCellHighlighter component on this
            // object and all pointing at the same mask sprite.
            cell.UnMarkFn = H(BattleCellHighlighterType.None);
            cell.MarkAsReachableFn = H(BattleCellHighlighterType.Reachable);
            cell.MarkAsPathFn = H(BattleCellHighlighterType.Path);
            cell.MarkAsHighlightedFn = H(BattleCellHighlighterType.MouseHover);
            cell.MarkAsSkillAreaFn = H(BattleCellHighlighterType.Skill);
            cell.MarkAsSkillActAreaFn = H(BattleCellHighlighterType.SkillAct);
            cell.MarkAsHearoAreaFn = H(BattleCellHighlighterType.Hero);
            cell.MarkAsSoliderAreaFn = H(BattleCellHighlighterType.Solider);
            cell.MarkAsAuxiliaryAreaFn = H(BattleCellHighlighterType.Auxiliary);
            return cell;
        }

        /// <summary>
        /// An expression-bodied property, so each read builds and normalizes a new Skill. The
        /// skills array and preHitBackSkillWhileAttackAfterMove therefore hold two separate
        /// objects. The act multiplies the caster's PhysicAttack by 1 against the target's HP: cast
        /// by P1 (atk 10) it works with 10, cast by E1 (atk 3) with 3. It also applies state 1 for
        /// a life of 1.
        /// </summary>
        static Skill Attack => N(new Skill
        {
            id = 0,
            targetConfig = new SkillTargetConfig
            {
                targetRange = new Vector2Int(1, 2),
                selectTargetMode = SkillTargetSelectMode.Manual,
                selectTargetType = SkillTargetType.EnemyUnit,
                actTargetType = SkillTargetType.EnemyUnit,
                targetCount = 1,
                workCount = 1,
            },
            mainTargetActs = new[] { new SkillAct { mod = new SkillStatMod { statOp = Operator.Multiply, value = 1, baseSubject = Subject.Self,
                baseSubjectStat = Stat.PhysicAttack, targetSubject = Subject.Target, targetSubjectStat = Stat.HP } } },
            actWorkArea = new AreaConfig(0),
            stateEffectConfigs = new[] { new SkillStateEffectConfig { applyChange = 1, stateLife = 1, stateID = 1 } },
        });

        // A heal: 5 HP to a friendly unit within 1 cell (or itself), for 25 TP.
        static Skill Mend => N(new Skill
        {
            id = 1,
            tpCost = 25,
            targetConfig = new SkillTargetConfig
            {
                targetRange = new Vector2Int(0, 1),
                selectTargetMode = SkillTargetSelectMode.Manual,
                selectTargetType = SkillTargetType.FriendlyUnit,
                actTargetType = SkillTargetType.FriendlyUnit,
                targetCount = 1,
                workCount = 1,
            },
            mainTargetActs = new[] { new SkillAct { mod = new SkillStatMod { statOp = Operator.Add, value = -5, targetSubject = Subject.Target, targetSubjectStat = Stat.HP } } },
            actWorkArea = new AreaConfig(0),
        });

        /// <summary>
        /// Shared mission builder. It gives the mission a blank preview sprite named after the id
        /// and the battle scene by default. unlockBuildings stays null when no buildings are
        /// passed, as for M2 and X1.
        /// </summary>
        static Mission Mission(string id, BuildingType[] buildings = null) => N(new Mission
        {
            id = id,
            preview = Blank<Sprite>(id),
            battleSceneName = BattleScene.Name,
            unlockBuildings = buildings,
        });

        /// <summary>
        /// The alpha defaults to 0.5, so cell tints are half transparent unless a caller passes a
        /// fourth value, as cellNormal does with 0.
        /// </summary>
        static Color C(float r, float g, float b, float a = 0.5f) => new Color(r, g, b, a);

        // The values a scene or prefab file would hold, by component.
        internal static void After(Component c)
        {
            // Matches on the component's runtime type. The first matching case fills in the
            // fields, and a component that matches no case is left unchanged.
            switch (c)
            {
                case GameMain g:
                    g.cameraZoomSpeed = 20;
                    g.cameraOrthographicRange = new Vector2(3, 8);
                    // FindObjectOfType returns null when no LeanLocalization exists yet, so that
                    // object has to be in the scene before GameMain reaches this point.
                    g.localizationInst = Object.FindObjectOfType<Lean.Localization.LeanLocalization>();
                    break;
                case UIMain u:
                    u.uiRectTrans = (RectTransform)u.transform;
                    u.uiRectTrans.sizeDelta = new Vector2(1920, 1080);
                    // Half of the 1920×1080 size, so the canvas rect sits centered on (960, 540).
                    u.uiRectTrans.position = new Vector3(960, 540, 0);
                    u.popFrame.sizeDelta = new Vector2(400, 200);
                    break;
                case Dialogue d:
                    // Points the talk component at this dialogue's own name and content text
                    // objects.
                    d.rpgTalk.dialogerObj = d.dialogerNameText;
                    d.rpgTalk.textUIObj = d.dialogueContentText;
                    d.dialogueContentPanel.sizeDelta = new Vector2(1920, 300);
                    d.hideModiftExtraHeight = 300;
                    break;
                case BattleUI b:
                    b.endConditionDetailPanelRect.sizeDelta = new Vector2(400, 300);
                    b.endConditionPanelAnimDuration = 0.2f;
                    b.turnTextChangeAnimDuration = 0.2f;
                    break;
                case BattlePrepareUI p:
                    p.itemPanelRect.sizeDelta = new Vector2(400, 600);
                    p.itemStartSpaceY = 0;
                    p.itemEndSpaceY = 10;
                    p.itemAnimDuration = 0.2f;
                    break;
                case UnitDetailPanel d:
                    d.unitSpriteRectTrans.sizeDelta = new Vector2(400, 600);
                    d.unitInfoPanelRectTrans.sizeDelta = new Vector2(900, 400);
                    d.detailPanelAnimDuration = 0.2f;
                    break;
                case GameSettingUI s:
                    s.settingOptionPanel.sizeDelta = new Vector2(600, 800);
                    break;
                case PopInfo p:
                    p.fadeInDuration = 0.1f;
                    p.fadeOutDuration = 0.2f;
                    p.fadeOutDelay = 0.3f;
                    break;
                case SkillVFXMono v:
                    v.behaviorMode = SkillVFXBehaviorMode.StickOnEnd;
                    v.vfxLife = 0.2f;
                    v.vfxActionTimePercent = 0.5f;
                    break;
                case StateEffectWorldUIItem w:
                    w.iconWidth = 1;
                    w.gameObject.AddComponent<BoxCollider>();
                    break;
                case City city:
                    // One button per BuildingType value, named from the value: Castle gives
                    // "CastleBtn".
                    foreach (BuildingType t in System.Enum.GetValues(typeof(BuildingType)))
                    {
                        var btn = Add<BuildingBtn>(Obj(t + "Btn", city.transform));
                        btn.type = t;
                    }
                    Add<ResourceInfoLittlePanel>(Obj("ResourceInfoLittlePanel", city.transform)).connectSign = "  ";
                    break;
                case BattleGame.Castle castle:
                    castle.type = BuildingType.Castle;
                    // Two unlock stages, costing 10 money and then 20. The line below needs units
                    // to have at least one entry.
                    castle.unlockCost_1 = new[] { R(ResourceType.Money, 10) };
                    castle.unlockCost_2 = new[] { R(ResourceType.Money, 20) };
                    castle.units[0].unitID = "P1";
                    break;
                case TrainingCamp camp:
                    camp.type = BuildingType.TrainingCamp;
                    camp.units[0].unitID = "S1";
                    break;
                case Gate gate:
                    gate.type = BuildingType.Gate;
                    break;
                case MineCavity mine:
                    mine.type = BuildingType.MineCavity;
                    // Per-level arrays of length 2: level 0 costs an empty group and level 1 costs
                    // 10 mineral. The cooldowns are 1 and 1, and the capacities 5 and 10.
                    mine.levelUpCosts = new[] { new ResourceInfoGroup(), new ResourceInfoGroup { mineral = 10 } };
                    mine.dealCDs = new uint[] { 1, 1 };
                    mine.maxCapacitys = new[] { 5, 10 };
                    mine.dealPanels[0].targetResource = ResourceType.Mineral;
                    mine.dealPanels[1].targetResource = ResourceType.MagicPower;
                    // Both panels share the same per-level slave output pair, 1 then 2. One panel
                    // yields mineral and the other magic power.
                    foreach (var d in mine.dealPanels) d.slaveOutputs = new uint[] { 1, 2 };
                    break;
                case BattleGame.Prison prison:
                    prison.type = BuildingType.Prison;
                    prison.upgradeCosts = new[] { new ResourceInfoGroup { money = 10 } };
                    prison.dealSpeed = new[] { 1, 2 };
                    prison.dealCycle = new uint[] { 1, 1 };
                    // The prison converts Capture into Slave. Speeds are 1 and 2 per level and
                    // each cycle is 1.
                    prison.dealOriginal = ResourceType.Capture;
                    prison.dealTarget = ResourceType.Slave;
                    prison.dialoguesName = new[] { "D1" };
                    // Both toggles join one ToggleGroup, so switching one on switches the other
                    // off.
                    prison.prisonToggle.group = prison.dialogueToggle.group = Obj("toggleGroup", prison.transform).AddComponent<ToggleGroup>();
                    // The casts require buttons 0, 1 and 2 to be exactly these subtypes. A
                    // different layout throws InvalidCastException here.
                    var b0 = (PrisonButtonWithUnit)prison.prisonBtns[0];
                    var b1 = (PrisonButtonWithPay)prison.prisonBtns[1];
                    var b2 = (PrisonButtonWithGetUnit)prison.prisonBtns[2];
                    b0.targetUnitId = b1.targetUnitId = b2.targetUnitId = "E1";
                    b0.lockPanel.SetActive(false); // its lock is shown by its unit icon; nothing opens a lock panel on it
                    // The final scene has its own dialogue: its "bought" flag tells whether the unit was claimed.
                    foreach (var b in prison.prisonBtns) b.targetDialogueName = b == b2 ? "D3" : "D1";
                    // Only the pay button has a price, 10.
                    b1.cost = 10;
                    // Links the three buttons into a chain: b0 is the parent of b1, and b1 is the
                    // parent of b2. The links are set on b1 both ways, while b0 gets no children
                    // and b2 gets no children.
                    b1.parents = new PrisonButton[] { b0 };
                    b1.children = new PrisonButton[] { b2 };
                    b2.parents = new PrisonButton[] { b1 };
                    break;
                case TestUI test:
                    // One config and one labeled button per scene name. ToArray forces the lazy
                    // Select, so the buttons are created right here.
                    test.battleSceneConfigs = new[] { BattleScene.Name, RoadScene.Name }.Select(name =>
                    {
                        var enter = Obj("enter" + name + "Btn", test.transform).AddComponent<Button>();
                        Obj("Text", enter.transform).AddComponent<TextMeshProUGUI>().text = name;
                        return new TestUI.BattleSceneConfig { enterBtn = enter, battleSceneNames = new[] { name } };
                    }).ToArray();
                    break;
                case PlayerDatabase p:
                    p.playerDefaultMainMissionId = "M1";
                    // A new player starts with two P1 units and mission M1.
                    p.playerDefaultUnitResourceInfo = new[] { new UnitResource { id = "P1", count = 2 } };
                    p.playerDefaultMoney = 100;
                    p.playerDefaultMineral = 20;
                    p.playerDefaultCapture = 10;
                    break;
                case OrderDatabase o:
                    // Wraps a single pay and a single reward into one order. The normal orders
                    // form opposite pairs: 10 money for 5 mineral, and 5 mineral back for 10
                    // money.
                    OrderConfig O(ResourceInfo pay, ResourceInfo reward) => new OrderConfig { pay = new[] { pay }, reward = new[] { reward } };
                    o.normalOrders = new[]
                    {
                        O(R(ResourceType.Money, 10), R(ResourceType.Mineral, 5)), O(R(ResourceType.Mineral, 5), R(ResourceType.Money, 10)),
                        O(R(ResourceType.Money, 15), R(ResourceType.Capture, 1)), O(R(ResourceType.Capture, 1), R(ResourceType.Money, 15)),
                    };
                    o.largeOrders = new[] { O(R(ResourceType.Mineral, 10), R(ResourceType.MagicPower, 5)), O(R(ResourceType.Slave, 1), R(ResourceType.Money, 30)) };
                    o.specialOrders = new[] { O(R(ResourceType.Capture, 1), R(ResourceType.LiLiSiReward, 1)), O(R(ResourceType.Money, 50), R(ResourceType.HeKaDiReward, 1)) };
                    // The normal, large and special order kinds all use a cooldown of 1.
                    o.normalOrderCoolingCD = o.largeOrderCoolingCD = o.specialOrderCoolingCD = 1;
                    break;
                case MissionDatabase m:
                    // M1 unlocks the five named building types.
                    var m1 = Mission("M1", new[] { BuildingType.Castle, BuildingType.Gate, BuildingType.MineCavity, BuildingType.Prison, BuildingType.TrainingCamp });
                    // Both fields receive the same array instance, so a change to one element
                    // shows in both.
                    m1.unlockPrisonUnitsIdOnWin = m1.unlockPrisonUnitFinalDialogueUnitsIdOnWin = new[] { "E1" };
                    m1.dialogueOnWin = "D1";
                    // X1 is defined below. It uses the road scene and requires a P1 unit.
                    m1.onBattleWinUnlockExtraMissionIds = new[] { "X1" };
                    m1.rewardResources = new[] { R(ResourceType.Money, 50), R(ResourceType.Mineral, 20), R(ResourceType.Capture, 5) };
                    m1.rewardUnits = new[] { new UnitResource { id = "S1", count = 3 } };
                    var x1 = Mission("X1");
                    x1.battleSceneName = RoadScene.Name;
                    x1.necessaryUnitsID = new[] { "P1" };
                    m.mainMissions = new[] { m1, Mission("M2") };
                    m.extraMissions = new[] { x1 };
                    // Plays D2 once the group made of M1 reaches its target.
                    m.groupUnlockDialogueConfigs = new[] { new MissionGroupUnlockDialogueConfig { missionsId = new[] { "M1" }, dialogueName = "D2", playOnReachTarget = true } };
                    break;
                case DialogueDatabase d:
                    // Reads each dialogue's text from "<name>.txt" through Program.ReadData. Only
                    // D1 gets a background animator, and the others keep null.
                    DialogueDatabase.DialogueConfig D(string name, bool bg) => new DialogueDatabase.DialogueConfig
                    {
                        name = name, preview = Blank<Sprite>(name), file = new TextAsset(Program.ReadData(name + ".txt")),
                        bgAnim = bg ? Blank<RuntimeAnimatorController>(name) : null,
                    };
                    d.dialogues = new[] { D("D1", true), D("D2", false), D("D3", false) };
                    break;
                case BattleUnitManager m:
                    m.slaveUnitID = "S1";
                    // Takes every prefab that BuildUnits stored, so this case depends on
                    // BuildUnits having run.
                    m.battleUnitPfs = Units.Values.ToArray();
                    m.captureConfigs = new[] { new BattleUnitManager.CaptureConfig { capturePf = Units["C1"], captureBySavedPf = Units["F1"] } };
                    // P1 costs 10 money, the same as its unit cost, and S1 costs 5.
                    m.unitRecruitInfos = new[]
                    {
                        new BattleUnitManager.UnitRecruitConfig { unitPf = Units["P1"], cost = new[] { R(ResourceType.Money, 10) } },
                        new BattleUnitManager.UnitRecruitConfig { unitPf = Units["S1"], cost = new[] { R(ResourceType.Money, 5) } },
                    };
                    break;
                case SkillDatabase s:
                    // An id no unit owns: the default 0 would make every owner of skill 0 cast it at each turn end.
                    s.specialChargeSkillID = 99;
                    // The array positions match the skill ids, 0 for Attack and 1 for Mend. The
                    // next line builds its own fresh copy of Attack.
                    s.skills = new[] { Attack, Mend };
                    s.preHitBackSkillWhileAttackAfterMove = Attack;
                    // State 1 is the one Attack applies. It adds 0.1 to PhysicAttackRatio and is
                    // removed when its life runs out, after 1 for Attack. State 0 has defaults
                    // only.
                    s.stateEffects = new[]
                    {
                        N(new StateEffect { id = 0 }),
                        N(new StateEffect { id = 1, removeCondition = StateEffectOverdueCondition.LifeOut,
                            effectActs = new[] { new StateEffectAct { op = Operator.Add, value = 0.1f, targetStat = Stat.PhysicAttackRatio } } }),
                    };
                    break;
                case GameSpriteDatabase s:
                    // One portrait config per stored unit, with a blank portrait and a blank world
                    // sprite named after the unit id.
                    s.unitPortraitConfigs = Units.Values.Select(u => new BattleUnitPortraitConfig
                        { unitPf = u, portrait = Blank<Sprite>(u.unitID), worldSprite = Blank<Sprite>(u.unitID) }).ToArray();
                    // The sprites are listed in id order, matching skills 0 and 1 and states 0 and
                    // 1.
                    s.skills = new[] { Blank<Sprite>("skill0"), Blank<Sprite>("skill1") };
                    s.stateEffects = new[] { Blank<Sprite>("state0"), Blank<Sprite>("state1") };
                    // One camp sprite for each of player ids 0 and 1.
                    s.campSpriteConfigs = new[]
                    {
                        new GameSpriteDatabase.CampSpriteConfig { playerID = 0, sprite = Blank<Sprite>("camp0") },
                        new GameSpriteDatabase.CampSpriteConfig { playerID = 1, sprite = Blank<Sprite>("camp1") },
                    };
                    break;
                case GameColorDatabase k:
                    k.normalOrderFrame = k.normalOrderIcon = Color.white;
                    k.largeOrderFrame = k.largeOrderIcon = new Color(0.3f, 0.6f, 1, 1);
                    k.SpecialOrderFrame = k.SpecialOrderIcon = new Color(1, 0.8f, 0.2f, 1);
                    // Fully transparent, so an unmarked cell shows nothing, while the highlight
                    // colors below use the default half alpha.
                    k.cellNormal = C(1, 1, 1, 0);
                    k.cellReachable = C(0, 0.6f, 1);
                    k.cellPath = C(0, 1, 0);
                    k.cellMouseHover = C(1, 1, 0);
                    k.cellSkill = C(1, 0.5f, 0);
                    k.cellSkillAct = C(1, 0, 0);
                    k.cellHero = C(0.6f, 0, 1);
                    k.cellSolider = C(0, 0.8f, 0.4f);
                    k.cellAuxiliary = C(0.5f, 0.5f, 0.5f);
                    k.battleWinTargetCell = C(1, 0.84f, 0);
                    k.playerUnitNormal = k.unitFriendly = Color.white;
                    k.enemyUnitNormal = new Color(1, 0.6f, 0.6f, 1);
                    k.unitFinished = Color.gray;
                    k.unitSelected = new Color(0.6f, 1, 0.6f, 1);
                    k.unitIsReachableEnemy = Color.red;
                    k.unitRecoveryHP = new Color(0, 1, 0, 1);
                    k.unitRecoveryTP = new Color(0, 1, 1, 1);
                    k.unitGetAttack = Color.red;
                    k.unitHeapLost = new Color(0.6f, 0, 0, 1);
                    k.lowHPColor = Color.red;
                    k.fullHPColor = new Color(0, 1, 0, 1);
                    k.stateEffectRemainLife = k.unitFullHeapStringColor = Color.white;
                    k.dialogerLostFocus = Color.gray;
                    k.unitNotFullHeapStringColor = Color.red;
                    k.unitVirtualHeapStringColor = new Color(1, 1, 0, 1);
                    break;
                case AudioManager a:
                    // Each list holds one named entry, "bgm1" for music and "click" for sound,
                    // each with a blank clip.
                    a.bgmData = new[] { new AudioManager.AudioData { name = "bgm1", audio = Blank<AudioClip>("bgm1") } };
                    a.soundData = new[] { new AudioManager.AudioData { name = "click", audio = Blank<AudioClip>("click") } };
                    break;
            }
        }
    }
}
