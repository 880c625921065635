// The host's battle scene "Battle1", registered with the scene loader: a 4x2 grid and a row below it, players, units, preparation, events, end conditions.
using System.Linq;
using BattleGame;
using TbsFramework.Grid;
using TbsFramework.Players.AI;
using UnityEngine;
using static Host.SceneBuilder;

namespace Host
{
    using ResourceType = BattleGame.ResourceType;

    static class BattleScene
    {
        public const string Name = "Battle1";
        public const int Width = 4, Height = 2;

        public static void Register() => EngineLoop.RegisterScene(Name, Build);

        // The CellGrid with its human player 0 and AI player 1, over a width x height board of cells one unit apart.
        internal static BattleCell[,] Board(GameObject root, int width, int height, out CellGrid grid)
        {
            grid = Obj("CellGrid", root.transform).AddComponent<CellGrid>();
            grid.unitRoot = Obj("Units", grid.transform).transform;
            Obj("HumanPlayer", grid.transform).AddComponent<HumanPlayer>().PlayerNumber = 0;
            var ai = Obj("AIPlayer", grid.transform);
            ai.AddComponent<BattleGame.AIPlayer>().PlayerNumber = 1;
            ai.AddComponent<UnitSelection>();
            var cells = new BattleCell[width, height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    cells[x, y] = Content.Cell(grid.transform, x, y);
            return cells;
        }

        // Won when every enemy died, lost once the fight passes lastTurn (or, with allAllies, once every unit of player 0 fell).
        internal static void EndCondition(GameObject root, int lastTurn, bool allAllies = false)
        {
            var end = Obj("BattleEndCondition", root.transform).AddComponent<BattleEndCondition>();
            end.winConditions = new[] { (BattleWinCondition)Normalize(typeof(BattleWinCondition), new BattleWinCondition { type = BattleWinConditionType.AllEnemiesDied }, 0) };
            end.failConditions = new[] { (BattleFailCondition)Normalize(typeof(BattleFailCondition),
                new BattleFailCondition { type = BattleFailConditionType.FightExceedTargetTurn, targetTurn = lastTurn }, 0) };
            if (allAllies) end.failConditions = end.failConditions.Append((BattleFailCondition)Normalize(typeof(BattleFailCondition),
                new BattleFailCondition { type = BattleFailConditionType.AllAlliesDied }, 0)).ToArray();
        }

        // Built under an inactive root and activated at the end, so every Awake sees the whole scene.
        static void Build()
        {
            var root = Obj(Name, null, false);
            var cells = Board(root, Width, Height, out var grid);
            // A free row below: room to move off the deploy cell without reaching the chest or the captive, and to go round what blocks a path.
            for (int x = 0; x < Width; x++) Content.Cell(grid.transform, x, -1);

            var chest = Add<TreasureBox>(Obj("Chest", cells[0, 1].transform));
            chest.animator.runtimeAnimatorController = new RuntimeAnimatorController
                { animationClips = new[] { new AnimationClip { name = "TreasureBoxOpen", length = 0.3f } } };
            chest.resources = new[] { new ResourceInfo { type = ResourceType.Money, count = 20 } };
            chest.units = new[] { new UnitResource { id = "P1", count = 1 } };
            cells[0, 1].treasureBox = chest;

            var enemy = Place(grid, "E1", cells[2, 0], 1);
            Place(grid, "C1", cells[1, 1], 0);

            var prepare = Obj("BattlePrepare", root.transform).AddComponent<BattlePrepare>();
            prepare.cellConfigs = new[]
            {
                new BattlePrepareCellConfig { unitType = BattleUnitType.Solider, target = cells[0, 0] },
                new BattlePrepareCellConfig { unitType = BattleUnitType.Hero, target = cells[1, 0] },
            };

            var ev = Obj("BattleEvents", root.transform);
            var dialogueTurn = ev.AddComponent<ReachHumanPlayerTargetTurnEventCondition>();
            dialogueTurn.targetTurn = 1;
            var dialogue = ev.AddComponent<BattleDialogueEvent>();
            dialogue.dialogueName = "D1";
            var spawnTurn = ev.AddComponent<ReachRobotPlayerTargetTurnEventCondition>();
            spawnTurn.targetTurn = 2;
            var spawn = ev.AddComponent<BattleUnitCreateEvent>();
            spawn.unitConfigs = new[] { new BattleUnitCreateEvent.UnitConfig { targetCell = cells[3, 1], targetUnit = Content.Units["P1"] } };
            ev.AddComponent<BattleEvents>().events = new[]
            {
                new BattleEvents.EventConfig { condition = dialogueTurn, action = dialogue },
                new BattleEvents.EventConfig { condition = spawnTurn, action = spawn },
            };

            EndCondition(root, 2, true);

            var cam = Obj("BattleCameraSetter", root.transform).AddComponent<BattleCameraSetter>();
            cam.startPos = new Vector3(1.5f, 0.5f, -10);
            // The map around the grid: the default view covers it, a view zoomed in can pan over it.
            cam.horizontalClamp = new Vector2(-6, Width + 5);
            cam.verticalClamp = new Vector2(-3.5f, Height + 2.5f);

            Add<AudioUser>(Obj("AudioUser", root.transform)).audioClip = Blank<AudioClip>(Name + "Music");

            // The debug testers, fired by their inspector flags (e.g. `set SkillTester.useSkill true`).
            var skill = Obj("SkillTester", root.transform).AddComponent<SkillTester>();
            skill.user = enemy;
            skill.targetCell = cells[1, 1];
            var camTester = Add<BattleCameraTester>(Obj("BattleCameraTester", root.transform));
            camTester.targetPos = new Vector3(3, 1, -10);
            camTester.moveDuration = 0.2f;
            var pop = Add<PopInfoTester>(Obj("PopInfoTester", root.transform));
            pop.startPos = cells[1, 0].transform.position;
            pop.info = "Test";
            pop.infoColor = Color.white;
            Add<DialogueTester>(Obj("DialogueTester", root.transform)).targetDialogue = new TextAsset(Program.ReadData("D1.txt"));
            Add<PopUpInfoTester>(Obj("PopUpInfoTester", root.transform));
            root.SetActive(true);
        }

        static BattleUnit Place(CellGrid grid, string id, BattleCell cell, int player)
        {
            var unit = Object.Instantiate(Content.Units[id], grid.unitRoot);
            unit.transform.position = cell.transform.position;
            unit.PlayerNumber = player;
            return unit;
        }

        // The grid of the loaded battle, or null outside a battle.
        public static CellGrid Grid => Object.FindObjectOfType<CellGrid>();
    }
}
