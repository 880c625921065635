/*
 * Drives the shared UI panels, audio, dialogue and debug tester components through GameHost text
 * commands, then asserts on the text a "show" command prints. A few tests also call singletons
 * such as PopUpInfoManager, UIMain, DialogueDatabase and PlayerDatabase directly. Most tests begin
 * with NewGame, and the later Run calls in a test keep working on the same scene, so panels, flags
 * and PlayerPrefs set in one step carry into the next. Each test ends with NoErrors.
 */
using System.Linq;
using BattleGame;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The shared panels, audio, dialogue and the debug testers.
    public class SharedPanelTests : GameTest
    {

        // A new game in the first battle's preparation, then the commands.
        static string NewGame(params string[] commands)
        {
            // StartMain rebuilds the main scene, so anything earlier commands built is gone before
            // the new-game click.
            GameHost.StartMain();
            Run("click startNewGameBtn");
            // Only the caller's commands' output is returned; text printed by the new-game click
            // itself is dropped.
            return Run(commands);
        }

        /// <summary>
        /// Unity's FindObjectsOfType skips inactive objects by default, so this counts only visible
        /// UI items of type T.
        /// </summary>
        static int Active<T>() where T : Component => Object.FindObjectsOfType<T>().Length;

        [Fact]
        public void UnitDetail_ShowsTheHoveredUnitAndThePreparedOne_EscapeAndRightClickHideIt()
        {
            // "@x,y" addresses a grid cell; the unit at (2,0) is a Raider with full HP 5/5 and 0
            // TP.
            var hovered = NewGame("hover @2,0", "show");
            Assert.Contains("text unitNameText: Raider", hovered);
            Assert.Contains("text unitHPAndTPText: HP：5/5 | TP：0/100", hovered);
            Assert.Contains("text unitPhysicAttackText: Physical attack：3", hovered);
            Assert.Contains("text unitMoveAndHeapAndCostText: Move：1/1 | Squad：[Squad]1 | Money：0[Money]", hovered);
            // Escape hides the detail panel, so the next listing has no unitNameText at all.
            Assert.DoesNotContain("unitNameText", Run("key Escape", "show"));
            // The detail now shows the deployed Soldier, whose money cost of 10 differs from the
            // Raider's 0.
            var prepared = Run(Deploy.Append("show").ToArray());
            Assert.Contains("text unitNameText: Soldier", prepared);
            Assert.Contains("Money：10[Money]", prepared);
            // Right-clicking the occupied deploy cell also hides the panel.
            Assert.DoesNotContain("unitNameText", Run("rclick Cell_0_0", "show"));
            NoErrors();
        }

        [Fact]
        public void UnitDetail_ListsPassivesSkillsAndStatesWithLives_TheirTipsAndTheCollapseButtons()
        {
            NewGame(Deploy);
            Run("hover @0,0");
            // The hovered Soldier lists two skill items; the following hovers show the first tip
            // reads Veteran and the second Strike.
            Assert.Equal(2, Active<SkillUIItem>());
            Assert.Equal(1, Active<StateEffectUIItem>());
            Assert.Contains("text popInfoText: Veteran", Run("hover SkillUIItem#1", "show"));
            Assert.Contains("text popInfoText: Strike", Run("hover SkillUIItem#2", "show"));
            // Leaving the item removes its tip from the output.
            Assert.DoesNotContain("popInfoText", Run("leave SkillUIItem#2", "show"));

            // The tester's attack leaves the captive 2 HP and Fury for 1 turn; hovering it lists that life.
            var captive = Run("set SkillTester.useSkill true", "hover @1,1", "show");
            // The Captive at (1,1) has 5 max HP and takes 3 from the tester's attack: 5 - 3 = 2,
            // shown as 2/5.
            Assert.Contains("text unitHPAndTPText: HP：2/5", captive);
            Assert.Contains("text lifeText: 1", captive);
            // A state tip shows the state's name followed by its remaining lives in parentheses.
            Assert.Contains("text popInfoText: Fury(1)", Run("hover StateEffectUIItem", "show"));

            // scaleOutBtn collapses the panel so the name text is no longer listed; scaleInBtn
            // restores it for the same hovered unit.
            Assert.DoesNotContain("unitNameText", Run("click scaleOutBtn", "show"));
            Assert.Contains("text unitNameText: Captive", Run("click scaleInBtn", "show"));
            NoErrors();
        }

        [Fact]
        public void UnitDetail_InTheCastle_ShowsCostAndOwnedCount_RightClickHidesItBeforeThePanel()
        {
            // Builds a save straight through PlayerDatabase rather than by play: new data, a
            // battle end for M1, dialogue D2 unlocked, written to slot 1, then loaded from the
            // menu.
            GameHost.StartMain();
            PlayerDatabase.Instance.CreateData();
            PlayerDatabase.Instance.OnBattleEnd(true, true, "M1");
            PlayerDatabase.Instance.UnlockDialogue("D2");
            PlayerDatabase.Instance.SaveData(1);
            Run("click loadBtn", "click dataSolts1/actionBtn", "click CastleBtn/actionBtn");
            var detail = Run("click units0/actionBtn", "show");
            Assert.Contains("unitInfoPanelRectTrans/unitNameText: Soldier", detail);
            Assert.Contains("text costItems0/countText: 10", detail);
            // [Squad]2 matches the two P1 units a new save holds; the test UI test shows P1 is the
            // Soldier.
            Assert.Contains("text buyPanel/unitCountText: [Squad]2", detail);
            // The first right-click closes only the unit detail and leaves the castle panel with
            // its title; the second closes the castle panel itself.
            var first = Run("rclick Castle", "show");
            Assert.DoesNotContain("unitInfoPanelRectTrans", first);
            Assert.Contains("text Castle/titleText: Castle", first);
            Assert.DoesNotContain("Castle/titleText", Run("rclick Castle", "show"));
            NoErrors();
        }

        [Fact]
        public void PopUps_ConfirmCancelAndConfirm_ChestSideLines_FloatingNumbers()
        {
            // Clicking start without confirming leaves the confirm pop-up open, with both its
            // buttons listed.
            var ask = NewGame(Deploy.Concat(new[] { "click startBattleBtn", "show" }).ToArray());
            Assert.Contains("button confirmBtn \"OK\"", ask);
            Assert.Contains("button cancelBtn \"Cancel\"", ask);
            // Cancel keeps the battle in preparation.
            Assert.Contains("[battle] preparing", Run("click cancelBtn", "show"));
            Assert.Contains("[battle] turn 1, player 0", Run(Begin.Append("show").ToArray()));

            // Moving the Soldier from (0,0) to (0,1) opens a chest: two side lines, 20 money and
            // one Soldier.
            var chest = Run("click @0,0", "click moveCommandBtn/actionBtn", "click Cell_0_1", "show");
            Assert.Contains("text infoText#1: [Money]+20", chest);
            Assert.Contains("text infoText#2: Soldier+1", chest);
            // The side lines are gone after 3 seconds.
            Assert.DoesNotContain("infoText", Run("wait 3", "show"));

            // The tester's 3 damage is shown as a floating -3, which disappears within a second.
            Assert.Contains("floating: -3", Run("set SkillTester.useSkill true", "show"));
            Assert.DoesNotContain("floating", Run("wait 1", "show"));
            NoErrors();
        }

        [Fact]
        public void PopUps_AtMostEightSideLinesAtOnce_ConfirmRunsItsCallbackOnce_EmptyLabelsHideButtons()
        {
            GameHost.StartMain();
            var pop = PopUpInfoManager.Instance;
            // Ten lines are requested at once; only eight are created and the other two calls
            // return null.
            var items = Enumerable.Range(0, 10).Select(i => pop.PopUpMoveInfo("line" + i)).ToList();
            Assert.Equal(8, items.Count(i => i != null));
            Assert.Equal(8, Active<PopUpInfoItem>());
            Run("wait 3");
            Assert.Equal(0, Active<PopUpInfoItem>());
            // Once the eight have expired a new request succeeds, so the cap counts live lines
            // only.
            Assert.NotNull(pop.PopUpMoveInfo("again"));

            int confirmed = 0, cancelled = 0;
            UIMain.Instance.ShowConfirmPanel("Sure?", () => confirmed++, () => cancelled++);
            Assert.Contains("button cancelBtn \"Cancel\"", Run("show"));
            // The first click closes the panel, so the second is refused and the confirm callback
            // runs once.
            Assert.Contains("refused: confirmBtn is not on the screen", Run("click confirmBtn", "click confirmBtn"));
            Assert.Equal((1, 0), (confirmed, cancelled));
            UIMain.Instance.ShowConfirmPanel("Sure?", () => confirmed++, () => cancelled++);
            Run("click cancelBtn");
            Assert.Equal((1, 1), (confirmed, cancelled));

            // With a null cancel callback, only the OK button is shown.
            UIMain.Instance.ShowConfirmPanel("Only OK", null);
            var one = Run("show");
            Assert.Contains("button confirmBtn \"OK\"", one);
            Assert.DoesNotContain("cancelBtn", one);
            // In the five-argument form, an empty confirm label hides confirmBtn.
            UIMain.Instance.ShowConfirmPanel("Only no", "", "No", null, null);
            Assert.DoesNotContain("confirmBtn", Run("show"));
            NoErrors();
        }

        [Fact]
        public void Audio_BattleMusicFollowsTheSettings_OneShotsPlayAtSoundVolume_LeavingTheBattleStopsIt()
        {
            // A fresh battle plays its music at volume 1.
            Assert.Contains("[audio] music Battle1Music playing, volume 1", NewGame("show"));
            Run("click battleMenuBtn", "click settingBtn");
            // The music slider sets the music volume directly: 0.4 on the slider gives volume 0.4.
            Assert.Contains("[audio] music Battle1Music playing, volume 0.4", Run("set musicSlider 0.4", "set soundSlider 0.5", "show"));
            // Mute reports volume 0 while the slider value is kept.
            Assert.Contains("[audio] music Battle1Music playing, volume 0", Run("set muteToggle on", "show"));
            Run("set muteToggle off", "click settingOptionPanel/closeBtn");
            Run(Deploy);
            Run(Begin);
            // The move sound plays at the sound slider's 0.5.
            Assert.Contains("sounds: unitMoveSound (0.5)", Run("click @0,0", "click moveCommandBtn/actionBtn", "click Cell_0_1", "show"));
            // Retreating through the battle menu stops the battle music.
            Assert.Contains("[audio] music Battle1Music stopped", Run("click battleMenuBtn", "click exitBattleBtn", "click confirmBtn", "show"));
            // The win talk's music cue keeps no stopped music to bring back in the city.
            Run(Deploy.Concat(Begin).Prepend("click startNewGameBtn").Append("click @0,0").Concat(Attack).Append("click Cell_2_0").ToArray());
            // Back to the city, the win talk is stepped through with jumpBtn, passBtn_1 and
            // jumpBtn.
            var city = Run("click backToCitySceneBtn", "click jumpBtn", "click passBtn_1", "click jumpBtn", "show");
            Assert.Contains("[City]", city);
            Assert.DoesNotContain("Battle1Music playing", city);
            // The default of 0 makes a missing "Music" key fail, rather than match a default.
            Assert.Equal(0.4f, PlayerPrefs.GetFloat("Music", 0));
            NoErrors();
        }

        [Fact]
        public void Dialogue_OfTheBattleEvent_StepsByClickAndKey_HidesItsPanel_EndsOnceAndGivesTheMusicBack()
        {
            NewGame(Deploy);
            Run(Begin);
            // Ending turn 1 starts the battle event's dialogue.
            var first = Run("click endTurnBtn", "click confirmBtn", "show");
            Assert.Contains("text dialogerNameText: Soldier", first);
            Assert.Contains("text dialogueContentText: We hold this line.", first);
            var dialogue = UIMain.Instance.DialogueInst;
            // The left portrait is P1, the Soldier's ID.
            Assert.Equal("P1", dialogue.leftDialoger.sprite.name);

            var second = Run("click passBtn_1", "show");
            Assert.Contains("text dialogueContentText: Then come and take it!", second);
            // The second line carries a music cue that switches to bgm1.
            Assert.Contains("[audio] music bgm1 playing", second);
            Assert.Contains("click (1)", second);
            Assert.Equal("E1", dialogue.rightDialoger.sprite.name);
            // Space advances the dialogue like a click; a narrator line has no speaker name text.
            var narrator = Run("key Space", "show");
            Assert.Contains("text dialogueContentText: The wind turns.", narrator);
            Assert.DoesNotContain("dialogerNameText", narrator);

            // Hiding removes the dialogue text and lists showPanelBtn instead; showing again
            // returns to the same line.
            var hidden = Run("click hidePanelBtn", "show");
            Assert.DoesNotContain("dialogueContentText", hidden);
            Assert.Contains("button showPanelBtn", hidden);
            Assert.Contains("text dialogueContentText: The wind turns.", Run("click showPanelBtn", "show"));
            // The last pass ends the dialogue, moves play to turn 2 and brings back the battle
            // music in place of bgm1.
            var after = Run("click passBtn_2", "show");
            Assert.DoesNotContain("[Dialogue]", after);
            Assert.Contains("[battle] turn 2, player 0", after);
            Assert.Contains("[audio] music Battle1Music playing", after);
            NoErrors();
        }

        [Fact]
        public void Dialogue_AutoPlayIsKeptInPrefs_SkipEndsItOnce_AnUnknownNameCallsBothBack()
        {
            GameHost.StartMain();
            PlayerDatabase.Instance.CreateData();
            // The pref is set before the dialogue starts, so the auto toggle opens already on.
            PlayerPrefs.SetInt("AutoPlayDialogue", 1);
            int started = 0, done = 0;
            Assert.True(DialogueDatabase.Instance.TryStartDialogue("D1", true, () => started++, () => done++));
            Assert.Contains("toggle autoToggle on", Run("show"));
            // With autoplay on, 3.5 seconds move the dialogue on to its second line.
            Assert.Contains("Then come and take it!", Run("wait 3.5", "show"));
            // Turning the toggle off writes 0 to the pref, and 4 more seconds leave the line
            // unchanged.
            Run("set autoToggle off");
            Assert.Equal(0, PlayerPrefs.GetInt("AutoPlayDialogue", 1));
            Assert.Contains("Then come and take it!", Run("wait 4", "show"));
            // Clicking jump twice still runs the end callback once.
            Run("click jumpBtn", "click jumpBtn");
            Assert.Equal((1, 1), (started, done));
            // Finishing D1 unlocks it in the player data.
            Assert.False(PlayerDatabase.Instance.DialogueIsLocked("D1"));
            Assert.DoesNotContain("[Dialogue]", Run("show"));

            // An unknown name returns false but still calls both callbacks, raising each count
            // from 1 to 2.
            Assert.False(DialogueDatabase.Instance.TryStartDialogue("nope", true, () => started++, () => done++));
            Assert.Equal((2, 2), (started, done));

            // Hiding the panel while it still slides in keeps the talk that starts once it is in.
            Assert.True(DialogueDatabase.Instance.TryStartDialogue("D1", true, null, null));
            // The panel is hidden and shown again while it is sliding in, and the first line still
            // appears.
            Assert.Contains("text dialogueContentText: We hold this line.", Run("click hidePanelBtn", "click showPanelBtn", "show"));
            NoErrors();
        }

        [Fact]
        public void Testers_EachFiresOnceWhenItsFlagIsSet()
        {
            NewGame();
            var hit = Run("set SkillTester.useSkill true", "show");
            // The tester's hit leaves C1, owned by player 0, at 2/5 HP.
            Assert.Contains("C1 p0 hp 2/5", hit);
            // The tester resets its own flag after firing, which keeps it to one firing.
            Assert.False(Object.FindObjectOfType<SkillTester>().useSkill);
            Assert.Contains("floating: Test", Run("set PopInfoTester.test true", "show"));
            Assert.Contains("(locked)", Run("set BattleCameraTester.lockCamera true", "set BattleCameraTester.applyLock true", "show"));
            Run("set BattleCameraTester.moveCamera true");
            var cam = Camera.main.transform.position;
            // The camera ends at the controller's clamped form of (3,1,-10), not at that raw
            // point.
            Assert.Equal(Camera.main.GetComponent<CameraController>().GetClampPosition(new Vector3(3, 1, -10)), cam);
            Assert.Contains("We hold this line.", Run("set DialogueTester.startDialogue true", "show"));
            Assert.DoesNotContain("[Dialogue]", Run("set DialogueTester.closeDialogue true", "show"));
            NoErrors();
        }

        [Fact]
        public void TestUI_SetsMoneyAndBuysUnits_AndItsBattleHasNoMissionToRewardOrAdvance()
        {
            // StartTest opens the test UI with 100 money in its input.
            GameHost.StartTest();
            Assert.Contains("input moneyIF \"100\"", Run("show"));
            // Typing P1 as the unit ID shows the Soldier's name and a buy button.
            var detail = Run("set unitIDIF P1", "show");
            Assert.Contains("input unitIDIF \"Soldier\"", detail);
            Assert.Contains("button buyBtn", detail);
            Assert.Contains("text unitInfoText: Soldier - 3", Run("click buyBtn", "show"));
            // A negative amount is refused with its message in a pop-up that has no cancel button.
            var refused = Run("set moneyIF -5", "click enterBattle1Btn", "show");
            Assert.Contains("text confirmInfoText: 军费不能为负数", refused);
            Assert.DoesNotContain("cancelBtn", refused);
            // The pop-up is closed, 50 money is set and the test battle opens.
            Run("click confirmBtn", "set moneyIF 50", "click enterBattle1Btn");
            // The same winning sequence as a new game, but from the test UI's battle.
            Assert.Contains("resultTitleText: Victory", Run(Deploy.Concat(Begin).Append("click @0,0").Concat(Attack).Append("click Cell_2_0").Append("show").ToArray()));
            // 50 less the deployed soldier's 10, no mission reward; the story stays at M1 and no mission is recorded as won.
            Assert.Equal(40, PlayerDatabase.Instance.GetResourceValue(BattleGame.ResourceType.Money));
            Assert.Equal("M1", PlayerDatabase.Instance.MainMissionId);
            Assert.False(PlayerDatabase.Instance.IsMissionWon(null));
            NoErrors();
        }
    }
}
