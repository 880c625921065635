/*
 * Plays battles through text commands and checks the AI turn, battle events, the chest and
 * captive, win and loss screens, rewards, and what each result leads to. The constructor calls
 * GameHost.StartMain for every test, and tests that need a second fresh game call it again partway
 * through. Helpers chain into each other: Start opens a new game, deploys and begins battle 1,
 * WinFirst builds on Start, and Road builds on WinFirst to reach side mission X1. State is then
 * read from the scene with FindObjectOfType and from PlayerDatabase and BattleRewardSystem. Play
 * makes any refused, unknown or failing command fail the test, so every step must succeed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleGame;
using Host;
using TbsFramework.Cells;
using TbsFramework.Grid;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    using ResourceType = BattleGame.ResourceType;

    // A battle's second half: the AI turn, battle events, chest, captives, win and loss, rewards, and what follows.
    public class BattleEndTests : GameTest
    {
        public BattleEndTests() => GameHost.StartMain();


        // Commands that must all be taken: none refused, no name unknown, no error of the game.
        static string Play(params string[] commands)
        {
            // The pattern is a regular expression, so any of the four words anywhere in the output
            // fails the test, even inside a longer word.
            var output = Run(commands);
            Assert.DoesNotMatch("refused|no object|no unit|error", output);
            return output;
        }

        /// <summary>
        /// Prepend puts the new-game click first, ahead of Deploy and then Begin.
        /// </summary>
        static string Start() => Play(Deploy.Concat(Begin).Prepend("click startNewGameBtn").ToArray());
        /// <summary>
        /// Flattens the groups in order, so shared command arrays such as Attack can sit between
        /// literal C(...) groups.
        /// </summary>
        static string Do(params string[][] steps) => Play(steps.SelectMany(s => s).ToArray());
        static string[] C(params string[] commands) => commands;

        // Battle1 won in turn 1: P1 hits E1 (10 damage against 5 HP).
        static string WinFirst() => Start() + Do(C("click @0,0"), Attack, C("click Cell_2_0"));

        // Side mission X1 from the city ("Battle2": P1 on (0,0), the patrolman E1 on (5,1)).
        static void Road()
        {
            // Battle 1 must be won before the city, and its side mission, can be reached.
            WinFirst();
            Play("click backToCitySceneBtn", "click jumpBtn", "click jumpBtn", "click GateBtn/actionBtn", "click extraMission/startMissionBtn");
            // The side mission opens in preparation, so it needs its own deploy and begin.
            Play(Deploy.Concat(Begin).ToArray());
        }

        static CellGrid Grid => Object.FindObjectOfType<CellGrid>();
        /// <summary>
        /// Units without a cell are skipped. SingleOrDefault returns null for an empty cell and
        /// throws if two units report the same one.
        /// </summary>
        static BattleUnit At(int x, int y) => Object.FindObjectsOfType<BattleUnit>().SingleOrDefault(u => u.Cell != null && u.Cell.OffsetCoord.Equals(new Vector2(x, y)));
        /// <summary>
        /// Single throws unless exactly one player-1 unit exists, so this only suits battles with
        /// one enemy.
        /// </summary>
        static BattleUnit Enemy => Object.FindObjectsOfType<BattleUnit>().Single(u => u.PlayerNumber == 1);
        static PlayerDatabase Player => PlayerDatabase.Instance;
        static int Money => Player.GetResourceValue(ResourceType.Money);

        static Dictionary<string, int> Rewards()
        {
            // Resource rewards are keyed by type name and unit rewards by unit id. If an id equals
            // a type name, the later write wins.
            var all = new Dictionary<string, int>();
            BattleRewardSystem.Instance.ForeachResourceReward((t, n) => all[t.ToString()] = n);
            BattleRewardSystem.Instance.ForeachUnitReward((id, n) => all[id] = n);
            return all;
        }

        [Fact]
        public void TheEnemyWalksTowardThePlayerWhenOutOfReachAndAttacksWhenInIt()
        {
            // Battle1: P1 and the captive are within E1's reach, so it attacks one of them and stays.
            Start();
            Play("click endTurnBtn", "click confirmBtn", "click jumpBtn");
            Assert.Equal(new Vector2(2, 0), Enemy.Cell.OffsetCoord);
            // E1 may pick either target, so the assert accepts a hit on P1 (10 HP) or on the
            // captive (5 HP).
            Assert.True(At(0, 0).HitPoints < 10 || At(1, 1).HitPoints < 5);
            NoErrors();

            // The attacker scores a cell by the nearest path of an enemy; an enemy with no path to the cell is not near it.
            // Obstacles on (1,0), (2,1), (3,0) wall in the captive and the corner (3,1); P1 reaches E1 in 4 cells, (2,-1) in 3.
            GameHost.StartMain();
            Start();
            foreach (var (x, y) in new[] { (1, 0), (2, 1), (3, 0) }) Play($"set Cell_{x}_{y}.IsObstacle true");
            var chase = Enemy.GetComponent<AttackerCellEvaluator>();
            // Evaluate is only called after Precalculate has run for the same unit, player and
            // grid.
            chase.Precalculate(Enemy, Grid.Players[1], Grid);
            float Score(int x, int y) => chase.Evaluate(Grid.Cells.First(c => c.OffsetCoord.Equals(new Vector2(x, y))), Enemy, Grid.Players[1], Grid);
            Assert.Equal((1f, 0f), (Score(2, -1), Score(3, 1)));

            // The road: E1 patrols toward (2,1); P1 coming within 3 cells of it raises its alarm, and as an attacker
            // (MoveAIAction scored by AttackerCellEvaluator) it walks up to P1, to its attack reach.
            NoErrors();
            GameHost.StartMain();
            Road();
            var p1 = At(0, 0);
            // On its first enemy turn the patrolman steps from (5,1) to (4,1).
            Play("click endTurnBtn");
            Assert.Equal(new Vector2(4, 1), Enemy.Cell.OffsetCoord);
            Assert.Equal(UnitAIType.Patrolman, Enemy.aiBrain.aiType);
            // P1 on (2,0) is 2 + 1 = 3 cells from E1 on (4,1), which is enough to raise the alarm.
            Play("click @0,0", "click moveCommandBtn/actionBtn", "click Cell_2_0");
            Assert.Equal(UnitAIType.Attacker, Enemy.aiBrain.aiType);
            Play("click endTurnBtn");
            // E1 stops 2 cells from P1 but does not strike this turn, so P1 keeps all 10 HP.
            Assert.Equal(2, Enemy.Cell.GetDistance(p1.Cell));
            Assert.Equal(10, p1.HitPoints);
            Assert.Contains("turn 3, player 0, CellGridStateWaitingForInput", Play("show"));
            NoErrors();

            // Unalarmed, E1 reaches its patrol point (2,1) and then heads for the next one, its start (5,1).
            GameHost.StartMain();
            Road();
            // With alarmRange 0, P1 never alerts it. Three enemy turns walk it (4,1), (3,1),
            // (2,1), one cell each.
            Play("set E1.alarmRange 0", "click endTurnBtn", "click endTurnBtn", "click endTurnBtn");
            Assert.Equal(new Vector2(2, 1), Enemy.Cell.OffsetCoord);
            Play("click endTurnBtn");
            // Having reached (2,1), it turns back toward (5,1) and steps to (3,1).
            Assert.Equal(new Vector2(3, 1), Enemy.Cell.OffsetCoord);
            NoErrors();
        }

        [Fact]
        public void EventsPlayADialogueOnTheEnemyTurnAndSpawnAUnitOnTurn2()
        {
            Start();
            var enemyTurn = Play("click endTurnBtn", "click confirmBtn", "show");
            Assert.Contains("turnText: Turn 1(Enemy)", enemyTurn);
            Assert.Contains("dialogueContentText: We hold this line.", enemyTurn);
            // The spawn cell (3,1) is still empty during the enemy's turn 1.
            Assert.Null(At(3, 1));

            var turn2 = Play("click jumpBtn", "show");
            Assert.Contains("turnText: Turn 2(Player)", turn2);
            Assert.Equal(0, At(3, 1).PlayerNumber);
            // The spawned unit belongs to player 0.
            Assert.Equal("P1", At(3, 1).unitID);
            // Events fire once: the enemy's turn 2 shows no dialogue.
            Assert.DoesNotContain("dialogueContentText", Play("click endTurnBtn", "show"));
            NoErrors();
        }

        [Fact]
        public void AMoveOntoTheChestOpensItAndFreesTheCaptiveNextToIt()
        {
            Start();
            var prompt = Play("click @1,1", "click chargeCommandBtn/actionBtn", "show");
            Assert.Contains("confirmInfoText: This captive acts once freed. Go on?", prompt);
            Play("click confirmBtn");
            // Confirming lets the captive act, which raises its tp to 25.
            Assert.Equal(25, At(1, 1).tp);

            var moved = Play("click @0,0", "click moveCommandBtn/actionBtn", "click Cell_0_1", "show");
            Assert.Contains("infoText#1: [Money]+20", moved);
            Assert.Contains("infoText#2: Soldier+1", moved);
            Assert.Null(((BattleCell)At(0, 1).Cell).treasureBox);
            // Stepping onto the chest opens it, removes it from the cell and uses up P1's action
            // points.
            Assert.Equal(0, At(0, 1).ActionPoints);
            // C1 gave way to its freed form F1, finished for this turn.
            var freed = At(1, 1);
            Assert.Equal("F1", freed.unitID);
            Assert.Equal(0, freed.ActionPoints);
            // These are the mission's base rewards (Money 50, Mineral 20, Capture 5, S1 3) plus
            // the chest's Money 20 and one P1.
            Assert.Equal(new Dictionary<string, int> { ["Money"] = 70, ["Mineral"] = 20, ["Capture"] = 5, ["S1"] = 3, ["P1"] = 1 }, Rewards());
            NoErrors();
        }

        [Fact]
        public void TheCaptivePromptComesOncePerBattleAndCancelSkipsTheAction()
        {
            Start();
            Play("click @1,1", "click chargeCommandBtn/actionBtn", "click cancelBtn");
            var captive = At(1, 1);
            // Cancel leaves the captive's tp at 0 and its action point unspent, but still marks
            // the prompt as shown.
            Assert.Equal(0, captive.tp);
            Assert.Equal(1, captive.ActionPoints);
            Assert.True(Grid.CaptureActTiped);

            var again = Play("click @1,1", "click chargeCommandBtn/actionBtn", "show");
            // Because the flag is set, the second charge acts at once with no prompt and spends
            // the point.
            Assert.DoesNotContain("confirmInfoText", again);
            Assert.Equal(25, captive.tp);
            Assert.Equal(0, captive.ActionPoints);
            NoErrors();
        }

        [Fact]
        public void ASideMissionWinPlaysItsWinEventOverTheResultAndOffersCityAndRestart()
        {
            Road();
            // E1 patrols a step, P1 walks up and alarms it, E1 comes within 2 cells; P1 strikes it down.
            Play("click endTurnBtn", "click @0,0", "click moveCommandBtn/actionBtn", "click Cell_2_0", "click endTurnBtn");
            // E1's stopping cell depends on its AI move, so the attack target is read instead of
            // being fixed.
            var e = Enemy.Cell.OffsetCoord;
            var end = Do(C("click @2,0"), Attack, C($"click @{e.x},{e.y}", "show"));
            Assert.Contains("resultTitleText: Victory", end);
            Assert.Contains("dialogueContentText: We hold this line.", end);
            // Closing the win dialogue reveals the result buttons.
            var buttons = Play("click jumpBtn", "show");
            Assert.Contains("button backToCitySceneBtn \"Back to city\"", buttons);
            Assert.Contains("button restartBtn \"Restart\"", buttons);
            Assert.DoesNotContain("backToStartMenuBtn", buttons);
            // The win is recorded against X1 in PlayerDatabase.
            Assert.True(Player.IsMissionWon("X1"));
            NoErrors();
        }

        [Fact]
        public void TheFirstBattleIsLostWhenEveryAllyFalls()
        {
            // With nothing deployed, the battle starts straight from the start menu.
            Assert.Contains("Lose: | - The fight lasts past turn 2 | - Every ally falls", Play("click startNewGameBtn", "click startBattleBtn", "click confirmBtn", "show"));
            // Nothing deployed: the captive is player 0's only unit, and two shots fell it.
            Assert.Contains("resultTitleText: Defeat", Play("set SkillTester.useSkill true", "set SkillTester.useSkill true", "show"));
            NoErrors();
        }

        [Fact]
        public void AWinPaysMissionChestAndCaptiveRewardsOnce()
        {
            Start();
            Play("click @1,1", "click chargeCommandBtn/actionBtn", "click confirmBtn", "click @0,0", "click moveCommandBtn/actionBtn", "click Cell_0_1",
                "click endTurnBtn", "click jumpBtn", "click @1,1", "click battleCommandBtn/actionBtn", "click BattleCommandBtn/actionBtn#1", "click @2,0", "wait 1");
            var result = Play("show");
            Assert.Contains("resultTitleText: Victory", result);
            // 100 - 10 (deploy) + 50 (mission) + 20 (chest); the chest's P1, the freed F1 and the mission's S1 join the roster.
            Assert.Equal(160, Money);
            Assert.Equal(40, Player.GetResourceValue(ResourceType.Mineral));
            Assert.Equal(15, Player.GetResourceValue(ResourceType.Capture));
            Assert.Equal((2, 1, 3), (Player.GetUnitCount("P1"), Player.GetUnitCount("F1"), Player.GetUnitCount("S1")));
            Assert.Equal(3, Object.FindObjectsOfType<BattleResourceRewardItem>().Length);
            // The rewards are paid on victory and then emptied, so they cannot be paid again.
            Assert.Empty(Rewards());
            // While the result screen is up, board clicks are refused.
            Assert.Contains("refused: the result screen covers the battle", Run("click @3,1"));
            NoErrors();
        }

        [Fact]
        public void BackToTheCityPlaysTheWinDialoguesThenOpensTheCityAndAutosaves()
        {
            WinFirst();
            Assert.Contains("dialogerNameText: Freed Knight", Play("click backToCitySceneBtn", "show"));
            Assert.Contains("dialogueContentText: We hold this line.", Play("click jumpBtn", "show"));
            // The autosave is not written during the win dialogues; it appears only once the city
            // opens.
            Assert.False(File.Exists(Path.Combine(DataDir, PlayerDatabase.SaveDataFileNameStart + "0")));
            var city = Play("click jumpBtn", "show");
            Assert.Contains("[City]", city);
            // 100 - 10 for the deploy + 50 for the mission = 140. Reaching the city by WinFirst
            // never touches the chest.
            Assert.Contains("[Money]140", city);
            // P1 came back from the field; the first mission's win moved the story on and was saved.
            Assert.Equal(2, Player.GetUnitCount("P1"));
            Assert.Equal("M2", Player.MainMissionId);
            Assert.True(File.Exists(Path.Combine(DataDir, PlayerDatabase.SaveDataFileNameStart + "0")));
            NoErrors();
        }

        [Fact]
        public void LosingTheFirstMissionLeadsOnlyBackToTheStartMenu()
        {
            Start();
            var result = Play("click endTurnBtn", "click confirmBtn", "click jumpBtn", "click endTurnBtn", "show");
            Assert.Contains("resultTitleText: Defeat", result);
            Assert.Contains("button backToStartMenuBtn \"Main menu\"", result);
            Assert.DoesNotContain("backToCitySceneBtn", result);
            Assert.DoesNotContain("restartBtn", result);
            // A loss leaves the main mission at M1.
            Assert.Equal("M1", Player.MainMissionId);

            var menu = Play("click backToStartMenuBtn", "show");
            Assert.Contains("[StartMenu]", menu);
            Assert.DoesNotContain("[battle]", menu);
            // A new game starts clean: no reward left over, the default money.
            Assert.Contains("totalMoneyText: Money[Money]：100", Play("click startNewGameBtn", "show"));
            Assert.Equal(new Dictionary<string, int> { ["Money"] = 50, ["Mineral"] = 20, ["Capture"] = 5, ["S1"] = 3 }, Rewards());
            NoErrors();
        }

        [Fact]
        public void RestartAfterASideMissionLossReloadsItInPreparationWithTheSquadBack()
        {
            Road();
            // After WinFirst, P1 stood at 2 (see the city test), and deploying one for the side
            // mission leaves 1.
            Assert.Equal(1, Player.GetUnitCount("P1"));
            var result = Play("click endTurnBtn", "click endTurnBtn", "click endTurnBtn", "click endTurnBtn", "show");
            Assert.Contains("resultTitleText: Defeat", result);
            Assert.Contains("button backToCitySceneBtn", result);

            var again = Play("click restartBtn", "show");
            Assert.Contains("[battle] preparing, CellGridStateOnBattlePrepare", again);
            Assert.Contains("Cell_5_1 E1 p1 hp 5/5", again);
            // Money stays at 140 - 10 = 130, the deploy spent on the lost run, while P1 returns to
            // 2.
            Assert.Contains("totalMoneyText: Money[Money]：130", again);
            Assert.Equal(2, Player.GetUnitCount("P1"));
            // Restarting replaces the battle grid rather than adding a second one.
            Assert.Single(Object.FindObjectsOfType<CellGrid>());
            Assert.Contains("turn 1, player 0", Play(Deploy.Concat(Begin).Append("show").ToArray()));
            NoErrors();
        }

        [Fact]
        public void ForeachRangeCellPicksTheCellsOfACircleAndOfARectangle()
        {
            Play("click startNewGameBtn");
            var centre = Grid.Cells.Single(c => c.OffsetCoord.Equals(new Vector2(2, 1)));
            string Pick(AreaConfig area, System.Func<Cell, bool> skip = null)
            {
                var picked = new List<string>();
                GameMain.Instance.ForeachRangeCell(centre, area, skip, c => picked.Add(c.name));
                // Names are sorted, so the result does not depend on the order in which cells are
                // visited.
                return string.Join(" ", picked.OrderBy(n => n));
            }
            // Radius 1 around (2,1) includes the centre itself and its neighbours on the grid.
            Assert.Equal("Cell_1_1 Cell_2_0 Cell_2_1 Cell_3_1", Pick(new AreaConfig(1)));
            // The filter names cells to skip: the taken ones here (E1 on (2,0), the captive on (1,1)).
            Assert.Equal("Cell_2_1 Cell_3_1", Pick(new AreaConfig(1), c => c.IsTaken));
            // actRange.x spans columns and actRange.y spans rows, centred on the cell: 3 by 1
            // gives (1,1), (2,1), (3,1).
            Assert.Equal("Cell_1_1 Cell_2_1 Cell_3_1", Pick(new AreaConfig { type = AreaType.Rectangle, actRange = new Vector2Int(3, 1) }));
            Assert.Equal("Cell_2_0 Cell_2_1", Pick(new AreaConfig { type = AreaType.Rectangle, actRange = new Vector2Int(1, 3) }));
        }

        [Fact]
        public void EventConditionsFollowThePreparationTheUnitCountsAndTheResult()
        {
            Play("click startNewGameBtn");
            var go = new GameObject("conditions");
            var before = go.AddComponent<BeforeBattlePrepareEventCondition>();
            var after = go.AddComponent<AfterBattlePrepareEventCondition>();
            var die = go.AddComponent<TargetUnitDieEventCondition>();
            die.unitConfigs = new[] { new TargetUnitDieEventCondition.UnitConfig { targetUnitID = "E1" }, new TargetUnitDieEventCondition.UnitConfig { targetUnitID = "X9" } };
            // Before deployment, only the before-prepare condition holds.
            Assert.True(before.CheckCondition());
            Assert.False(after.CheckCondition() || die.CheckCondition());

            Play(Deploy.Concat(Begin).ToArray());
            // Once battle begins, both prepare conditions are false.
            Assert.False(before.CheckCondition() || after.CheckCondition());
            // Every target must be gone (triggerUnitCount 0) and E1 lives; one of two is enough with 1, an unknown id counting as gone,
            // but not before the trigger turn.
            Assert.False(die.CheckCondition());
            die.triggerUnitCount = 1;
            Assert.True(die.CheckCondition());
            die.triggerTurn = 2;
            Assert.False(die.CheckCondition());
            die.triggerTurn = 0;
            // Restores the defaults so that the E1 check below needs every target gone again.
            die.triggerUnitCount = 0;
            var end = go.AddComponent<BattleEndEventCondition>();
            var win = go.AddComponent<BattleWinEventCondition>();
            var fail = go.AddComponent<BattleFailEventCondition>();
            // While E1 lives, no end, win or fail condition holds.
            Assert.False(end.CheckCondition() || win.CheckCondition() || fail.CheckCondition());

            Do(C("click @0,0"), Attack, C("click Cell_2_0"));
            // Killing E1 satisfies the die condition (X9 counts as gone), ends the battle and
            // marks it won.
            Assert.True(die.CheckCondition() && end.CheckCondition() && win.CheckCondition());
            Assert.False(fail.CheckCondition());
        }

        [Fact]
        public void AUnitCreateEventPushesTheOccupantAsideWithoutSpendingItsTurn()
        {
            Start();
            var p1 = At(0, 0);
            var cell = p1.Cell;
            BattleUnitManager.Instance.TryGetUnitPf("F1", out var f1);
            var spawn = new GameObject("spawn").AddComponent<BattleUnitCreateEvent>();
            spawn.unitConfigs = new[] { new BattleUnitCreateEvent.UnitConfig { targetCell = cell, targetUnit = f1 } };
            // The event runs as a coroutine, and the "wait 2" that follows lets it finish before
            // the checks.
            GameMain.Instance.StartCoroutine(spawn.Run());
            Play("wait 2");
            Assert.Equal("F1", At(0, 0).unitID);
            Assert.Equal(1, Grid.currentUnitAmount["F1"]);
            // P1 moved to another cell, and that cell's CurrentUnit points back to it.
            Assert.NotEqual(cell, p1.Cell);
            Assert.Same(p1, p1.Cell.CurrentUnit);
            // P1 keeps 1 action point, 2 movement points and an unset move flag, so being pushed
            // spent none of its turn.
            Assert.Equal((1, 2f, false), (p1.ActionPoints, p1.MovementPoints, p1.currentTurnIsMove));
            NoErrors();
        }
    }
}
