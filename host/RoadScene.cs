// The host's battle scene "Battle2" of the side mission X1: a 6x2 road, the deploy cell at one end and a patrolling enemy at the other.
using BattleGame;
using UnityEngine;
using static Host.SceneBuilder;

namespace Host
{
    static class RoadScene
    {
        public const string Name = "Battle2";

        public static void Register() => EngineLoop.RegisterScene(Name, Build);

        static void Build()
        {
            var root = Obj(Name, null, false);
            var cells = BattleScene.Board(root, 6, 2, out var grid);

            var enemy = Object.Instantiate(Content.Units["E1"], grid.unitRoot);
            enemy.transform.position = cells[5, 1].transform.position;
            enemy.PlayerNumber = 1;
            // A patrolman walking between (2,1) and (5,1), turned attacker by a player unit within 3 cells of its way.
            enemy.aiBrain.aiType = UnitAIType.Patrolman;
            enemy.aiBrain.patrolPositions = new[] { cells[2, 1].transform.position, cells[5, 1].transform.position };
            enemy.aiBrain.alarmRange = 3;

            Obj("BattlePrepare", root.transform).AddComponent<BattlePrepare>().cellConfigs = new[]
                { new BattlePrepareCellConfig { unitType = BattleUnitType.Solider, target = cells[0, 0] } };
            // A dialogue over the result screen of a win.
            var ev = Obj("BattleEvents", root.transform);
            var say = ev.AddComponent<BattleDialogueEvent>();
            say.dialogueName = "D1";
            ev.AddComponent<BattleEvents>().events = new[] { new BattleEvents.EventConfig { condition = ev.AddComponent<BattleWinEventCondition>(), action = say } };

            BattleScene.EndCondition(root, 4);

            var cam = Obj("BattleCameraSetter", root.transform).AddComponent<BattleCameraSetter>();
            cam.startPos = new Vector3(2.5f, 0.5f, -10);
            cam.horizontalClamp = new Vector2(-5, 10);
            cam.verticalClamp = new Vector2(-3.5f, 4.5f);
            Add<AudioUser>(Obj("AudioUser", root.transform)).audioClip = Blank<AudioClip>(Name + "Music");
            root.SetActive(true);
        }
    }
}
