/*
 * Tests battles by starting a fresh main scene for each test, sending command strings to Run and
 * checking the text that a "show" command returns. They also read the grid, cells, units and
 * PlayerDatabase directly. StartBattle and Kill chain the shared Deploy, Begin and Attack
 * sequences into a new game and a finishing attack. The cell and unit helpers look cells up by
 * offset coordinate, so they only work once a battle scene has its grid. Each test finishes by
 * calling NoErrors.
 */
using System.Collections.Generic;
using System.Linq;
using BattleGame;
using Host;
using TbsFramework.Cells;
using TbsFramework.Grid;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A battle from preparation through the player's turn, in the host's scene Battle1, and the grid framework under it.
    public class BattleTests : GameTest
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so every test begins from a freshly started
        /// main scene.
        /// </summary>
        public BattleTests() => GameHost.StartMain();

        /// <summary>
        /// The order is: select the unit on 0,0, run the Attack steps, then target the enemy on
        /// 2,0. Prepend puts the selection first and Append adds the target click last.
        /// </summary>
        static readonly string[] Kill = Attack.Prepend("click @0,0").Append("click @2,0").ToArray();
        /// <summary>
        /// The resulting order is: the new-game click, then Deploy, then Begin. The return value is
        /// Run's output for the whole sequence, so callers can read it or ignore it.
        /// </summary>
        static string StartBattle() => Run(Deploy.Concat(Begin).Prepend("click startNewGameBtn").ToArray());

        /// <summary>
        /// This is read on every access, so it follows the GameMain instance that exists after
        /// StartMain.
        /// </summary>
        static CellGrid Grid => GameMain.Instance.BattleCellManager;
        /// <summary>
        /// This compares exact Vector2 values against each cell's OffsetCoord. First throws if no
        /// cell has that coordinate; for example, Cell(0,-1) finds the cell in the row below the
        /// start.
        /// </summary>
        static BattleCell Cell(int x, int y) => (BattleCell)Grid.Cells.First(c => c.OffsetCoord.Equals(new Vector2(x, y)));
        /// <summary>
        /// This gives null for an empty cell, because casting a null reference gives null.
        /// </summary>
        static BattleUnit UnitAt(int x, int y) => (BattleUnit)Cell(x, y).CurrentUnit;
        static PlayerDatabase Player => PlayerDatabase.Instance;

        [Fact]
        public void EnteringABattleShowsPreparationAtTheStartPosition()
        {
            // The "show" right after entering a new game, with nothing deployed, reports the
            // preparation state, its camera, the goals panel and the starting 100 money.
            var shown = Run("click startNewGameBtn", "show");
            Assert.DoesNotContain("[StartMenu]", shown);
            Assert.Contains("[battle] preparing, CellGridStateOnBattlePrepare, camera 1.5,0.5 size 5", shown);
            // Row y=0 lists its cells left to right: two deployment slots, then the scene's enemy
            // E1, owned by player 1.
            Assert.Contains("y=0: Cell_0_0 {soldier-slot} | Cell_1_0 {hero-slot} | Cell_2_0 E1 p1", shown);
            Assert.Contains("text endConditionDetailText: Win: | - Defeat every enemy | Lose: | - The fight lasts past turn 2", shown);
            Assert.Contains("button startBattleBtn \"Start battle\"", shown);
            Assert.Contains("text totalMoneyText: Money[Money]：100", shown);
            Assert.Contains("text turnText: Preparing...", shown);

            // The item list's spacing animation ends at the end spacing, also when that is below the start.
            var prepare = UIMain.Instance.BattleUIInst.prepareUI;
            prepare.itemEndSpaceY = -10;
            // Clicking a slot opens the item list, and "wait 1" lets its spacing animation run to
            // the end before the spacing is read.
            Run("click Cell_0_0", "wait 1");
            Assert.Equal(-10, prepare.itemRoot.spacing.y);
            NoErrors();
        }

        [Fact]
        public void PlacingAUnitCostsMoneyAndSquadsAndARightClickGivesThemBack()
        {
            var list = Run("click startNewGameBtn", "click Cell_0_0", "show");
            // The list item names the soldier and its cost of 10 money.
            Assert.Contains("button BattlePrepareUnitSetterItem/actionBtn \"Soldier / [Squad]2/1 / [Money]10\"", list);

            // Placing the soldier takes 10 of the 100 money and lowers the player's P1 squad count
            // from 2 to 1.
            var placed = Run("click BattlePrepareUnitSetterItem/actionBtn", "show");
            Assert.Contains("text totalMoneyText: Money[Money]：90", placed);
            Assert.Contains("text usedMoneyText: -10", placed);
            Assert.Contains("Cell_0_0 {hover} P1 p0 hp 10/10", placed);
            Assert.Equal(1, Player.UnitResourceInfo["P1"]);

            // A right click on a unit the scene placed, not on a deployment cell, does nothing.
            Assert.Contains("text totalMoneyText: Money[Money]：90", Run("rclick Cell_2_0", "show"));
            Assert.NotNull(Cell(2, 0).CurrentUnit);
            // A right click on the placed unit undoes both changes: the money returns to 100, the
            // used amount shows -0, the cell is freed and P1 is back to 2.
            var removed = Run("rclick Cell_0_0", "show");
            Assert.Contains("text totalMoneyText: Money[Money]：100", removed);
            Assert.Contains("text usedMoneyText: -0", removed);
            Assert.Null(Cell(0, 0).CurrentUnit);
            Assert.False(Cell(0, 0).IsTaken);
            Assert.Equal(2, Player.UnitResourceInfo["P1"]);
            NoErrors();
        }

        [Fact]
        public void StartingWritesThePlayerDataAndTheObjectivesPanelToggles()
        {
            // The snapshot is joined to the output of the start sequence so that text from either
            // one can match.
            var shown = StartBattle() + Run("show");
            Assert.Contains("text turnText: Turn 1(Player)", shown);
            Assert.Contains("[battle] turn 1, player 0, CellGridStateWaitingForInput", shown);
            Assert.Contains("button endTurnBtn \"End turn\"\n", shown.Replace("\r", ""));
            Assert.DoesNotContain("startBattleBtn", shown);
            // The 10 spent while deploying stays spent once the battle starts, and P1 stays at 1.
            Assert.Equal(90, Player.GetResourceValue(BattleGame.ResourceType.Money));
            Assert.Equal(1, Player.UnitResourceInfo["P1"]);
            // The counts are sorted by id so the comparison does not depend on the dictionary's
            // order.
            Assert.Equal(new[] { ("C1", 1), ("E1", 1), ("P1", 1) }, Grid.currentUnitAmount.OrderBy(e => e.Key).Select(e => (e.Key, e.Value)));

            // The goals panel is open after the start, so the first click hides its text and the
            // second shows it again.
            Assert.DoesNotContain("endConditionDetailText", Run("click endConditionDetailBtn", "show"));
            Assert.Contains("text endConditionDetailText: Win: | - Defeat every enemy | Lose: | - The fight lasts past turn 2",
                Run("click endConditionDetailBtn", "show"));
            NoErrors();
        }

        [Fact]
        public void SelectingOwnUnitOpensItsCommandsAndAnEnemyOpensNone()
        {
            StartBattle();
            // Clicking the enemy on 2,0 opens no command buttons.
            Assert.DoesNotContain("moveCommandBtn", Run("click @2,0", "show"));
            // This selects the own unit, opens the battle command layer and hovers the second
            // skill button to bring up its popup.
            var shown = Run("click @0,0", "click battleCommandBtn/actionBtn", "hover BattleCommandBtn/actionBtn#2", "show");
            // Carriage returns are stripped and each expected line ends in "\n", so a match also
            // proves that no "(disabled)" follows. The first skill is disabled and the second is
            // enabled.
            foreach (var line in new[] { "button moveCommandBtn/actionBtn \"\"\n", "button chargeCommandBtn/actionBtn \"\"\n",
                "button BattleCommandBtn/actionBtn#1 \"\" (disabled)\n", "button BattleCommandBtn/actionBtn#2 \"\"\n", "text popInfoText: Strike | Hits an enemy within 2 cells." })
                Assert.Contains(line, shown.Replace("\r", ""));
            // While the second skill is hovered, its range marks the enemy's cell.
            Assert.Contains("Cell_2_0 {skill-range} E1", shown);

            // On a canvas scaled below 1 the battle command still closes the skill layer it opened.
            UIMain.Instance.transform.localScale = Vector3.one * 0.5f;
            // After the hover ends, a second click on the battle command closes the skill layer;
            // the click after that reopens it.
            Assert.DoesNotContain("BattleCommandBtn/actionBtn#2", Run("leave BattleCommandBtn/actionBtn#2", "click battleCommandBtn/actionBtn", "show"));
            Assert.Contains("BattleCommandBtn/actionBtn#2", Run("click battleCommandBtn/actionBtn", "show"));
            NoErrors();
        }

        [Fact]
        public void AMoveGoesRoundWhatBlocksChargesItsCostAndMovesTheUnitsCell()
        {
            StartBattle();
            var p1 = UnitAt(0, 0);
            // The obstacle is set through the host's set command, after the battle has started.
            Run("set Cell_1_0.IsObstacle true");
            // Round the obstacle (1,0) and the enemy on (2,0), through the row below; destination first, start left out.
            Assert.Equal(new[] { (3, 0), (3, -1), (2, -1), (1, -1), (0, -1) }, p1.FindPath(Grid.Cells, Cell(3, 0)).Select(c => ((int)c.OffsetCoord.x, (int)c.OffsetCoord.y)));

            // While moving, hovering 1,-1 marks the path cells 0,-1 and 1,-1. The unit starts with
            // mp 2.
            var range = Run("click @0,0", "click moveCommandBtn/actionBtn", "hover Cell_1_-1", "show");
            Assert.Contains("y=1: Cell_0_1 {reachable} chest", range);
            // The obstacle cell at 1,0 carries no marker.
            Assert.Contains("y=0: Cell_0_0 P1 p0 hp 10/10 x1 tp 0/100 ap 1 mp 2 states 0:-1 | Cell_1_0 |", range);
            Assert.Contains("y=-1: Cell_0_-1 {path} | Cell_1_-1 {path} | Cell_2_-1 | Cell_3_-1", range);

            // One step to 0,-1 takes mp from 2 to 1, and ap stays 1.
            var moved = Run("leave Cell_1_-1", "click Cell_0_-1", "show");
            Assert.Contains("y=-1: Cell_0_-1 P1 p0 hp 10/10 x1 tp 0/100 ap 1 mp 1", moved);
            // The unit's world position equals the cell's offset coordinate as x,y with z 0.
            Assert.Equal(new Vector3(0, -1, 0), p1.transform.position);
            Assert.True(p1.currentTurnIsMove);
            // The old cell is released and the new one taken, so later lookups and paths see the
            // unit where it now stands.
            Assert.False(Cell(0, 0).IsTaken);
            Assert.Null(Cell(0, 0).CurrentUnit);
            Assert.True(Cell(0, -1).IsTaken);
            // The move stays selected with the points left; charge and skills are closed after a move.
            Assert.Contains("Cell_1_-1 {reachable}", moved);
            // Carriage returns are stripped so the line ending after the move button's label can
            // be matched.
            var panel = Run("click @0,-1", "click battleCommandBtn/actionBtn", "show").Replace("\r", "");
            Assert.Contains("button moveCommandBtn/actionBtn \"\"\n", panel);
            Assert.Contains("button chargeCommandBtn/actionBtn \"\" (disabled)", panel);
            Assert.Contains("button BattleCommandBtn/actionBtn#2 \"\" (disabled)", panel);

            // Spending the last point finishes the unit.
            Run("click moveCommandBtn/actionBtn", "click Cell_1_-1");
            // The second step spends the last movement point (2 to 1 to 0), and both points end at
            // 0, so reselecting the unit offers no commands.
            Assert.Equal((0f, 0), (p1.MovementPoints, p1.ActionPoints));
            Assert.DoesNotContain("moveCommandBtn", Run("click @1,-1", "show"));
            NoErrors();
        }

        [Fact]
        public void ASkillKillsTheLastEnemyAndEndsTheBattleOnce()
        {
            StartBattle();
            // Each GameEnded event adds whether player 0 was among the winners, so the list shows
            // both how many times the event fired and the outcome.
            var ends = new List<bool>();
            Grid.GameEnded += (_, e) => ends.Add(e.gameResult.WinningPlayers.Contains(0));
            // Picking the second skill and hovering the enemy puts the grid in the
            // ability-selected state.
            var aim = Run("click @0,0", "click battleCommandBtn/actionBtn", "click BattleCommandBtn/actionBtn#2", "hover @2,0", "show");
            Assert.Contains("[battle] turn 1, player 0, CellGridStateAbilitySelected", aim);
            // Cell 1,0 is in the skill's range and cell 2,0 is in its area.
            Assert.Contains("Cell_1_0 {skill-range} | Cell_2_0 {skill-area} E1", aim);

            // The hit removes E1, so cell 2,0 is empty. P1's ap drops from 1 to 0 while tp stays
            // at 0.
            var shown = Run("click @2,0", "show");
            Assert.Contains("text resultTitleText: Victory", shown);
            Assert.Contains("y=0: Cell_0_0 P1 p0 hp 10/10 x1 tp 0/100 ap 0 mp 2 states 0:-1 | Cell_1_0 | Cell_2_0 | Cell_3_0", shown);
            Assert.Equal(0, Grid.currentUnitAmount["E1"]);
            Assert.True(Grid.GameFinished);
            // Later checks and a late End turn change nothing.
            Assert.True(Grid.CheckGameFinished());
            Run("click endTurnBtn");
            // The turn stays at 1 with player 0, and a single true entry shows that GameEnded
            // fired once, for a win.
            Assert.Equal((1, 0), (Grid.CurrentTurn, Grid.CurrentPlayerNumber));
            Assert.Equal(new[] { true }, ends);
            NoErrors();
        }

        [Fact]
        public void SkillRules_TheStartAnimationTimeComesBeforeTheHit_SkillsEqualByIdHashAlike()
        {
            StartBattle();
            var skills = SkillDatabase.Instance;
            // Skill 0 is set to take no time for its use animation and 3 seconds for its finish
            // animation.
            skills.skills[0].userAnimConfig = new SkillUserAnimConfig { skillUseAnimTime = 0, skillFinishAnimTime = 3 };
            // UseSkill runs as a coroutine on the SkillDatabase, with the unit on 0,0 aiming at
            // 2,0 with skill index 0, so no UI clicks are involved.
            skills.StartCoroutine(skills.UseSkill(UnitAt(0, 0), Cell(2, 0), 0));
            Run("wait 0.5");
            // After 0.5 seconds the target is already gone, well before the 3-second finish
            // animation could have ended.
            Assert.Null(Cell(2, 0).CurrentUnit);

            // Two skills with the same id and different TP costs collapse into one HashSet entry,
            // so their equality and hash depend on id.
            Assert.Single(new HashSet<Skill> { new Skill { id = 7, tpCost = 1 }, new Skill { id = 7, tpCost = 2 } });
            NoErrors();
        }

        [Fact]
        public void ChargeRaisesTPAndFinishesTheUnit()
        {
            StartBattle();
            // Charge raises tp from 0 to 25 and sets ap from 1 to 0, leaves mp at 2 and returns
            // the grid to waiting for input.
            var shown = Run("click @0,0", "click chargeCommandBtn/actionBtn", "show");
            Assert.Contains("Cell_0_0 P1 p0 hp 10/10 x1 tp 25/100 ap 0 mp 2", shown);
            Assert.Contains("[battle] turn 1, player 0, CellGridStateWaitingForInput", shown);
            // Once finished, the unit is no longer offered the charge command.
            Assert.DoesNotContain("chargeCommandBtn", Run("click @0,0", "show"));
            NoErrors();
        }

        [Fact]
        public void EndTurnChargesIdleUnitsPlaysTheEnemyAndCountsRounds()
        {
            // End turn clicked while preparing does nothing and leaves the button enabled for turn 1.
            Run(Deploy.Concat(Begin).Prepend("click endTurnBtn").Prepend("click startNewGameBtn").ToArray());
            var p1 = UnitAt(0, 0);
            var turns = new List<(int player, int turn)>();
            // The handler reads the player and turn after the event has fired, so player 0 ending
            // turn 1 is recorded as (1, 1).
            Grid.TurnEnded += (_, _) => turns.Add((Grid.CurrentPlayerNumber, Grid.CurrentTurn));
            // The captive's automatic charge asks once whether it may act.
            Assert.Contains("text confirmInfoText: This captive acts once freed. Go on?", Run("click endTurnBtn", "show"));
            // Confirming lets the enemy turn run, and its Skip button appears while it plays.
            Assert.Contains("button jumpBtn \"Skip\"", Run("click confirmBtn", "show"));
            Assert.Equal(new[] { (1, 1) }, turns);

            // Skipping ends the enemy turn, which records (0, 2) and hands turn 2 back to the
            // player.
            var shown = Run("click jumpBtn", "show").Replace("\r", "");
            Assert.Equal(new[] { (1, 1), (0, 2) }, turns);
            Assert.Contains("text turnText: Turn 2(Player)", shown);
            Assert.Contains("button endTurnBtn \"End turn\"\n", shown);
            Assert.Contains("[battle] turn 2, player 0, CellGridStateWaitingForInput", shown);
            // P1 stayed idle through turn 1, so the end of the turn charged it to tp 25 and its
            // points were refreshed to ap 1 and mp 2.
            Assert.Equal((25, 1, 2f), (p1.tp, p1.ActionPoints, p1.MovementPoints));
            NoErrors();
        }

        [Fact]
        public void BattleMenuContinuesOpensSettingsAndRetreatsToTheStartMenu()
        {
            StartBattle();
            // The battle menu offers a retreat; Continue closes it and Settings opens the settings
            // UI.
            Assert.Contains("button exitBattleBtn \"Retreat\"", Run("click battleMenuBtn", "show"));
            Assert.DoesNotContain("exitBattleBtn", Run("click continueBtn", "show"));
            Assert.Contains("[GameSettingUI]", Run("click battleMenuBtn", "click settingBtn", "show"));

            // Retreating from the first battle asks about returning to the main menu.
            Assert.Contains("text confirmInfoText: Give up and return to the main menu?", Run("click battleMenuBtn", "click exitBattleBtn", "show"));
            // Cancelling closes the question and keeps the battle on turn 1.
            var kept = Run("click cancelBtn", "show");
            Assert.DoesNotContain("confirmInfoText", kept);
            Assert.Contains("[battle] turn 1", kept);
            // Confirming the retreat leaves the battle for the start menu.
            var shown = Run("click exitBattleBtn", "click confirmBtn", "show");
            Assert.Contains("button startNewGameBtn \"New Game\"", shown);
            Assert.DoesNotContain("[battle]", shown);

            // The abandoned battle's rewards are not paid with the next one's.
            StartBattle();
            // The reward count shows 50, the amount from the battle just won.
            var won = Run(Kill.Append("show").ToArray());
            Assert.Contains("text resourceCountText#1: 50", won);
            NoErrors();
        }

        [Fact]
        public void RetreatFromALaterMissionBringsTheSquadsBackToTheCity()
        {
            StartBattle();
            // This wins the first battle and returns to the city, where dialogues may follow.
            Run(Kill.Append("click backToCitySceneBtn").ToArray());
            // Up to five Skip clicks are made while a Skip button is shown, so the loop ends even
            // if dialogues keep coming.
            for (int i = 0; i < 5 && Run("show").Contains("jumpBtn"); i++) Run("click jumpBtn");
            // This starts the next main mission from the gate, deploys a soldier (P1 goes from 2
            // to 1), starts the battle and confirms.
            Run("click GateBtn/actionBtn", "click mainMission/startMissionBtn", "click Cell_0_0", "click BattlePrepareUnitSetterItem/actionBtn",
                "click startBattleBtn", "click confirmBtn");
            Assert.Equal(1, Player.UnitResourceInfo["P1"]);

            // A retreat from this mission offers the city instead of the main menu.
            Assert.Contains("text confirmInfoText: Retreat to the city?", Run("click battleMenuBtn", "click exitBattleBtn", "show"));
            var city = Run("click confirmBtn", "show");
            Assert.Contains("button GateBtn/actionBtn \"Gate\"", city);
            Assert.DoesNotContain("[battle]", city);
            // Retreating gives the deployed squad back, so P1 returns from 1 to 2.
            Assert.Equal(2, Player.UnitResourceInfo["P1"]);
            NoErrors();
        }

        [Fact]
        public void HarmlessMistakes_ACellOutOfReachOrASkillWithTooLittleTPDoNothing()
        {
            StartBattle();
            // A click outside the move range changes nothing: the state returns to waiting, the
            // points stay ap 1 and mp 2, and the range is cleared.
            var missed = Run("click @0,0", "click moveCommandBtn/actionBtn", "click Cell_3_0", "show");
            Assert.Contains("[battle] turn 1, player 0, CellGridStateWaitingForInput", missed);
            Assert.Contains("Cell_0_0 P1 p0 hp 10/10 x1 tp 0/100 ap 1 mp 2", missed);
            Assert.DoesNotContain("{reachable}", missed);

            // Freeing the captive gives F1, whose heal costs 25 TP; it has none on its first turn.
            Run("click @0,0", "click moveCommandBtn/actionBtn", "click Cell_1_0", "click endTurnBtn", "click jumpBtn");
            // F1 stands on 1,1 after the soldier moved onto 1,0 and the turn passed.
            var f1 = UnitAt(1, 1);
            Assert.Equal(("F1", 0, 1), (f1.unitID, f1.tp, f1.ActionPoints));
            var shown = Run("click @1,1", "click battleCommandBtn/actionBtn", "click BattleCommandBtn/actionBtn#2", "show");
            // The host refuses a click on a non-interactable button and reports it in the output.
            Assert.Contains("refused: BattleCommandBtn/actionBtn#2 is not interactable", shown);
            Assert.Contains("[battle] turn 2, player 0, CellGridStateWaitingForInput", shown);
            Assert.Equal((0, 1), (f1.tp, f1.ActionPoints));
            NoErrors();
        }
    }
}
