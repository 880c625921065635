/*
 * Tests the city, set up in one of two ways: WinFirstBattle plays a new game through its first
 * battle, and LoadCity writes fresh data changed by a setup delegate to slot 1 and loads it from
 * the start menu. WonM1 is the usual setup, applied straight to PlayerDatabase without playing.
 * Each test then drives the city's buildings through Run commands and checks the "show" text and
 * the values in PlayerDatabase, which is the state the battles and the city share. Most tests
 * start their city through LoadCity.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BattleGame;
using Host;
using UnityEngine;
using Xunit;
using static BattleGame.OrderType;

namespace Game.Tests
{
    using ResourceType = BattleGame.ResourceType;

    // The city, reached by winning the first battle or by loading a save that PlayerDatabase wrote.
    public class CityTests : GameTest
    {
        /// <summary>
        /// This is read on every access, so it reaches the PlayerDatabase instance that exists
        /// after each StartMain.
        /// </summary>
        static PlayerDatabase Db => PlayerDatabase.Instance;
        static int Res(ResourceType t) => Db.GetResourceValue(t);
        /// <summary>
        /// These short names keep the resource arithmetic in the assertions readable.
        /// </summary>
        const ResourceType Money = ResourceType.Money, Mineral = ResourceType.Mineral, Capture = ResourceType.Capture, Slave = ResourceType.Slave;

        // Deploy a soldier, start, kill the one enemy, back to the city.
        static readonly string[] WinBattle = Deploy.Concat(Begin).Append("click @0,0").Concat(Attack).Append("click Cell_2_0").Append("click backToCitySceneBtn").ToArray();

        // New game, the first battle won and its two dialogues skipped.
        static void WinFirstBattle()
        {
            GameHost.StartMain();
            Run("click startNewGameBtn");
            Run(WinBattle);
            Run("click jumpBtn", "click jumpBtn");
        }

        // What winning M1 leaves in the save (its rewards aside): every building, M2, X1, E1 in the prison, D2 seen.
        static void WonM1()
        {
            // The battle end is recorded directly, so no battle is played for this state.
            Db.OnBattleEnd(true, true, "M1");
            Db.UnlockDialogue("D2");
        }

        // A new game's data changed by setup, saved to slot 1 by PlayerDatabase and loaded from the start menu.
        static string LoadCity(Action setup)
        {
            // StartMain comes first so that Db refers to the new instance that CreateData then
            // resets.
            GameHost.StartMain();
            Db.CreateData();
            setup();
            // The setup's changes are saved to slot 1, and the load clicks read them back through
            // the start menu's slot button "dataSolts1".
            Db.SaveData(1);
            return Run("click loadBtn", "click dataSolts1/actionBtn", "show");
        }

        [Fact]
        public void FirstWinOpensTheCity_OneBuildingPopsUpAtATime_RightClickAndCloseButtonCloseIt()
        {
            WinFirstBattle();
            var city = Run("show");
            // Matching a line end right after the label proves that no "(disabled)" follows, with
            // either line ending.
            foreach (var (name, label) in new[] { ("Castle", "Castle"), ("Gate", "Gate"), ("MineCavity", "Mine"), ("Prison", "Prison"), ("TrainingCamp", "Training camp") })
                Assert.Matches($"button {name}Btn/actionBtn \"{label}\"\r?\n", city);
            // The first win leaves 140 money and 40 mineral.
            Assert.Contains("text normalResource: [Money]140  [Mineral]40", city);
            Assert.Contains("text Castle/titleText: Castle", Run("click CastleBtn/actionBtn", "show"));
            // Opening the gate closes the castle panel, so only one building panel is shown at a
            // time.
            var gate = Run("click GateBtn/actionBtn", "show");
            Assert.Contains("text Gate/titleText: Gate", gate);
            Assert.DoesNotContain("Castle/titleText", gate);
            Assert.DoesNotContain("Gate/titleText", Run("rclick Gate", "show"));
            Assert.Contains("Prison/titleText", Run("click PrisonBtn/actionBtn", "show"));
            Assert.DoesNotContain("Prison/titleText", Run("click closeBtn", "show"));
            NoErrors();
        }

        // The buttons of buildings not yet unlocked
        [Fact]
        public void LockedBuildingsCannotBeOpened()
        {
            // Only the castle and the gate are unlocked in this save.
            var city = LoadCity(() => Db.UnlockBuilding(BuildingType.Castle, BuildingType.Gate));
            Assert.Contains("button CastleBtn/actionBtn \"Castle\"\n", city.Replace("\r", ""));
            Assert.Contains("button MineCavityBtn/actionBtn \"Mine\" (disabled)", city);
            // Clicking a locked building's button is refused by the host.
            Assert.Contains("refused", Run("click TrainingCampBtn/actionBtn"));
            NoErrors();
        }

        // The deals run once on the way back, the resource strip shows them, then the autosave
        [Fact]
        public void AWonBattlePaysTheMineAndPrisonOnceCoolsTheOrdersAndAutosaves()
        {
            WinFirstBattle();
            // This pushes twice into the mine's first slot, starts the prison conversion and deals
            // the first order, which puts that order's slot at cooling 1.
            Run("click MineCavityBtn/actionBtn", "click dealPanels0/pushBtn", "click dealPanels0/pushBtn", "click PrisonBtn/actionBtn", "click startDealBtn", "click dealBtn#1");
            Assert.Equal(1, Db.GetOrderCoolingCDByArrayIndex(Normal, 0));
            // The values are read after these deals, so the checks below measure only what the
            // next battle pays.
            int mineral = Res(Mineral), capture = Res(Capture), slave = Res(Slave);
            Run("click GateBtn/actionBtn", "click mainMission/startMissionBtn");
            Run(WinBattle);
            var city = Run("show");
            // The return pays 2 mineral, and the prison turns 1 capture into 1 slave.
            Assert.Equal(mineral + 2, Res(Mineral));
            Assert.Equal(capture - 1, Res(Capture));
            Assert.Equal(slave + 1, Res(Slave));
            // Each deal's line appears exactly once in the resource strip.
            Assert.Single(Regex.Matches(city, @"Mine：2\[Mineral\]"));
            Assert.Single(Regex.Matches(city, @"Prison：\[Capture\]-1、\[Slave\]\+1"));
            Assert.Contains($"[Mineral]{mineral + 2}  [MagicPower]0  [Capture]{capture - 1}  [Slave]{slave + 1}", city);
            // The battle cooled the first order from 1 to 0.
            Assert.Contains("text coolingText#1: Cooling：0", city);
            GameHost.StartMain();
            // Slot 0 holds the autosave made on the return, and the mineral gain survives a
            // restart and reload.
            Run("click loadBtn", "click dataSolts0/actionBtn");
            Assert.Equal(mineral + 2, Res(Mineral));
            NoErrors();
        }

        // Cycles overdue pay that many times; the prison converts no more than it holds
        [Fact]
        public void OverdueDealsPayPerCycleAndThePrisonIsLimitedByItsStock()
        {
            LoadCity(() =>
            {
                // Both deals are due (CD 0), the mine has one slave, and the prison holds only 1
                // capture.
                WonM1();
                Db.MineCavityDealCD = 0;
                Db.MineCavityMineSlaveCount = 1;
                Db.PrisonDealing = true;
                Db.PrisonDealCD = 0;
                Db.SetResourceValue(Capture, 1);
            });
            int mineral = Res(Mineral), slave = Res(Slave);
            Run("click GateBtn/actionBtn", "click mainMission/startMissionBtn");
            Run(WinBattle);
            // One slave still yields 2 mineral here; the prison converts just the 1 capture it
            // has, leaving 0, and both cooldowns restart at 1.
            Assert.Equal(mineral + 2, Res(Mineral));
            Assert.Equal(0, Res(Capture));
            Assert.Equal(slave + 1, Res(Slave));
            Assert.Equal(1, Db.MineCavityDealCD);
            Assert.Equal(1, Db.PrisonDealCD);
            NoErrors();
        }

        [Fact]
        public void CastleTierUnlocksInOrderForItsCost_AndIsRefusedWhenShort()
        {
            // With 15 money, tier 2 stays disabled until tier 1 is bought.
            LoadCity(() => { WonM1(); Db.SetResourceValue(Money, 15); });
            Assert.Contains("button unlockBtns2 \"Unlock\" (disabled)", Run("click CastleBtn/actionBtn", "show"));
            // Tier 1 costs 10, so money goes from 15 to 5.
            var tier1 = Run("click unlockBtns1", "show");
            Assert.Contains("button unlockBtns1 \"Unlocked\" (disabled)", tier1);
            Assert.Contains("text normalResource: [Money]5 ", tier1);
            Assert.True(Db.IsCastleUnlockedIndex(1));
            // Tier 2 costs more than the 5 left, so it is refused and neither the money nor the
            // lock changes.
            Assert.Contains("Not enough resources.", Run("click unlockBtns2", "show"));
            Assert.Equal(5, Res(Money));
            Assert.False(Db.IsCastleUnlockedIndex(2));
            NoErrors();
        }

        // Castle and training camp rows; a right click hides the detail before the panel
        [Fact]
        public void RecruitingFromCastleAndCampAddsTheUnitForItsCost_AndTheBuyButtonIsOffWhenShort()
        {
            LoadCity(() => { WonM1(); Db.SetResourceValue(Money, 17); });
            // Selecting the first castle row opens the soldier's detail panel.
            var detail = Run("click CastleBtn/actionBtn", "click units0/actionBtn", "show");
            Assert.Contains("text unitInfoPanelRectTrans/unitNameText: Soldier", detail);
            // Buying a soldier raises P1 to 3 and takes money from 17 to 7, a cost of 10, after
            // which the buy button is disabled.
            Assert.Contains("text buyPanel/unitCountText: [Squad]3", Run("click buyBtn", "show"));
            Assert.Equal(3, Db.GetUnitCount("P1"));
            Assert.Equal(7, Res(Money));
            Assert.Contains("button buyBtn \"\" (disabled)", Run("show"));
            // The first right click hides only the detail; the second closes the castle panel.
            Assert.DoesNotContain("unitNameText: Soldier", Run("rclick Castle", "show"));
            Assert.DoesNotContain("Castle/titleText", Run("rclick Castle", "show"));
            // A camp recruit of S1 takes money from 7 to 2, which disables its buy button as well.
            Run("click TrainingCampBtn/actionBtn", "click units0/actionBtn", "click buyBtn");
            Assert.Equal(1, Db.GetUnitCount("S1"));
            Assert.Equal(2, Res(Money));
            Assert.Contains("button buyBtn \"\" (disabled)", Run("show"));
            NoErrors();
        }

        [Fact]
        public void GateStartsTheCurrentMainMission_AndClosesOnceTheLastIsWon()
        {
            LoadCity(WonM1);
            // After M1 the gate offers the next main mission, and starting it moves from the city
            // to preparation.
            Assert.Contains("text mainMission/missionTitleText: The Last Stand", Run("click GateBtn/actionBtn", "show"));
            var battle = Run("click mainMission/startMissionBtn", "show");
            Assert.Contains("[battle] preparing", battle);
            Assert.DoesNotContain("[City]", battle);
            // With M2 won as well, no main mission is left and the start button is disabled.
            LoadCity(() => { WonM1(); Db.OnBattleEnd(true, true, "M2"); });
            var gate = Run("click GateBtn/actionBtn", "show");
            Assert.Contains("Every main mission is done.", gate);
            Assert.Contains("button mainMission/startMissionBtn \"Start\" (disabled)", gate);
            NoErrors();
        }

        // X1 needs a soldier
        [Fact]
        public void ExtraMissionIsRefusedWithoutItsUnit_AndStartsOnceOneIsRecruited()
        {
            // WonM1 unlocks X1, but with no soldiers left its start is refused and the missing
            // unit is named.
            LoadCity(() => { WonM1(); Db.SetUnitCount("P1", 0); });
            var gate = Run("click GateBtn/actionBtn", "click ExtraMissionToggle", "show");
            Assert.Contains("text extraMission/missionTitleText: Patrol", gate);
            Assert.Contains("You do not own：Soldier", Run("click extraMission/startMissionBtn", "show"));
            // This confirms the message, buys one soldier at the castle and returns to the gate,
            // after which the mission starts.
            Run("click confirmBtn", "click CastleBtn/actionBtn", "click units0/actionBtn", "click buyBtn", "click GateBtn/actionBtn");
            Assert.Contains("[battle] preparing", Run("click extraMission/startMissionBtn", "show"));
            NoErrors();
        }

        // A side mission id with no mission is left out of the gate's list, before X1 or alone.
        [Fact]
        public void ExtraMissionIdsWithNoMissionAreLeftOut()
        {
            // The default ids are set before CreateData so the new data takes "X9". WonM1 then
            // adds X1, which is the one that starts.
            LoadCity(() => { Db.playerDefaultExtraMissionsId = new[] { "X9" }; Db.CreateData(); WonM1(); });
            Run("click GateBtn/actionBtn", "click ExtraMissionToggle");
            Assert.Contains("[battle] preparing", Run("click extraMission/startMissionBtn", "show"));

            // Without WonM1 only "X9" is listed and the gate is the only building unlocked, so
            // there is no mission to start.
            LoadCity(() => { Db.playerDefaultExtraMissionsId = new[] { "X9" }; Db.CreateData(); Db.UnlockBuilding(BuildingType.Gate); });
            Assert.Contains("button extraMission/startMissionBtn \"Start\" (disabled)", Run("click GateBtn/actionBtn", "show"));
            NoErrors();
        }

        [Fact]
        public void MineLevelsUpForItsCostUntilTheLastLevel()
        {
            // The setup gives 25 mineral and one slave for the mine.
            LoadCity(() => { WonM1(); Db.SetResourceValue(Mineral, 25); Db.SetUnitCount("S1", 1); });
            // Level 2 costs 10 mineral (25 to 15), doubles each slave's yield to 2 and raises the
            // capacity to 10.
            var mine = Run("click MineCavityBtn/actionBtn", "click dealPanels0/pushBtn", "click levelUpBtn", "show");
            Assert.Contains("text levelText: Lv 2", mine);
            Assert.Contains("text dealPanels0/dealInfoText: x1(1[Slave] x 2[Mineral] = 2[Mineral])", mine);
            Assert.Contains("text maxCapacityText: Capacity：10", mine);
            Assert.Contains("button levelUpBtn \"Max level\"", mine);
            Assert.Equal(15, Res(Mineral));
            // At the last level a further click changes neither the level nor the mineral.
            Run("click levelUpBtn");
            Assert.Equal(2, Db.MineCavityLevel);
            Assert.Equal(15, Res(Mineral));
            NoErrors();
        }

        // Shift moves ten at a time, limited by the capacity
        [Fact]
        public void SlavesGoToTheMineWithinItsCapacityAndComeBack()
        {
            LoadCity(() => { WonM1(); Db.SetUnitCount("S1", 7); });
            Run("click MineCavityBtn/actionBtn");
            // With Shift held, one push moves 5 of the 7 slaves, stopped by the mine's limit,
            // leaving 2 owned; the second slot's push is then disabled.
            var mine = Run("key LeftShift", "click dealPanels0/pushBtn", "show");
            Assert.Contains("text dealPanels0/dealInfoText: x5(5[Slave] x 1[Mineral] = 5[Mineral])", mine);
            Assert.Contains("button dealPanels1/pushBtn \"+\" (disabled)", mine);
            Assert.Equal(2, Db.GetUnitCount("S1"));
            // Popping returns one slave: 4 stay in the mine and 3 are owned.
            Assert.Contains("x4(4[Slave] x 1[Mineral] = 4[Mineral])", Run("click dealPanels0/popBtn", "show"));
            Assert.Equal(4, Db.MineCavityMineSlaveCount);
            Assert.Equal(3, Db.GetUnitCount("S1"));
            NoErrors();
        }

        [Fact]
        public void PrisonUpgradesForItsCostUntilTheLastLevel()
        {
            LoadCity(() => { WonM1(); Db.SetResourceValue(Money, 10); });
            // The upgrade costs all 10 money.
            var prison = Run("click PrisonBtn/actionBtn", "click upgradeBtn", "show");
            Assert.Contains("text levelText: Level 2", prison);
            Assert.Equal(0, Res(Money));
            // At level 2 a further upgrade with confirmation leaves the level at 2.
            Run("click upgradeBtn", "click confirmBtn");
            Assert.Equal(2, Db.PrisonLevel);
            NoErrors();
        }

        // A saved "on" is shown without restarting the cycle
        [Fact]
        public void PrisonConversionStartsAndStops_AndASavedStateKeepsItsCycle()
        {
            LoadCity(WonM1);
            // Starting the conversion shows the toggle on and sets PrisonDealing; stopping clears
            // it.
            Assert.Contains("toggle dealStateToggle on", Run("click PrisonBtn/actionBtn", "click startDealBtn", "show"));
            Assert.True(Db.PrisonDealing);
            Assert.Contains("button startDealBtn", Run("click endDealBtn", "show"));
            Assert.False(Db.PrisonDealing);
            // The save has dealing on with CD 0, and opening the panel shows Stop while leaving
            // the CD at 0.
            LoadCity(() => { WonM1(); Db.PrisonDealing = true; Db.PrisonDealCD = 0; });
            Assert.Contains("button endDealBtn \"Stop\"", Run("click PrisonBtn/actionBtn", "show"));
            Assert.Equal(0, Db.PrisonDealCD);
            NoErrors();
        }

        [Fact]
        public void CaptiveScenesArePaidForReplayedAndTheFinalOneGivesTheUnitOnce()
        {
            LoadCity(WonM1);
            Run("click PrisonBtn/actionBtn");
            // The scene that gives the unit is locked at first, while the paid scene plays and
            // takes 10 money (100 to 90).
            Assert.Contains("is locked", Run("click PrisonButtonWithGetUnit/startCGBtn"));
            Run("click PrisonButtonWithPay/startCGBtn");
            Assert.Equal(90, Res(Money));
            // A later visit: M2 won (10 for the deployed soldier), back in the city.
            Run(WinBattle.Prepend("click mainMission/startMissionBtn").Prepend("click GateBtn/actionBtn").Prepend("rclick Prison").Append("click PrisonBtn/actionBtn").ToArray());
            // After M2 the unit scene opens, and skipping it reports one more Raider.
            Assert.Contains("[Dialogue]", Run("click PrisonButtonWithGetUnit/startCGBtn", "show"));
            Assert.Contains("Raider+1", Run("click jumpBtn", "show"));
            Assert.Contains("[Dialogue]", Run("click PrisonButtonWithPay/startCGBtn", "show"));
            // Both scenes replay, yet E1 stays at 1, so the unit is given only once.
            Run("click jumpBtn", "click PrisonButtonWithGetUnit/startCGBtn", "click jumpBtn");
            Assert.Equal(1, Db.GetUnitCount("E1"));
            Assert.Equal(80, Res(Money));
            NoErrors();
        }

        [Fact]
        public void RecollectionsReplayAnUnlockedDialogue_AndALockedOneIsNotClickable()
        {
            LoadCity(WonM1);
            // D1 is still locked after M1, so entering it is refused.
            Assert.Contains("is locked", Run("click PrisonBtn/actionBtn", "click dialogueToggle", "click enterDialogueBtn"));
            LoadCity(() => { WonM1(); Db.UnlockDialogue("D1"); });
            // Once D1 is unlocked, its line plays; skipping and a right click close the prison.
            Assert.Contains("text dialogueContentText: We hold this line.", Run("click PrisonBtn/actionBtn", "click dialogueToggle", "click enterDialogueBtn", "show"));
            Assert.DoesNotContain("Prison/titleText", Run("click jumpBtn", "rclick Prison", "show"));
            NoErrors();
        }

        [Fact]
        public void DealingAnOrderTradesAndCoolsItsSlot_RefreshKeepsOrdersDistinct_AndAShortDealPaysNothing()
        {
            LoadCity(WonM1);
            // The config of the first normal order gives the expected amounts: the pay resource
            // drops by its count and the reward resource rises by its count.
            var config = OrderDatabase.Instance.GetOrderConfig(Normal, Db.GetOrdersIndex(Normal)[0]);
            ResourceInfo pay = config.pay[0], reward = config.reward[0];
            int paid = Res(pay.type) - pay.count, got = Res(reward.type) + reward.count;
            var city = Run("click dealBtn#1", "show");
            Assert.Equal(paid, Res(pay.type));
            Assert.Equal(got, Res(reward.type));
            // The dealt slot is disabled and cools to 1.
            Assert.Contains("button dealBtn#1 \"Deal\" (disabled)", city);
            Assert.Contains("text coolingText#1: Cooling：1", city);
            // Refreshing slot 2 (array index 1) cools it too, and the three order indices stay
            // distinct.
            Run("click refreshBtn#2");
            Assert.Equal(1, Db.GetOrderCoolingCDByArrayIndex(Normal, 1));
            Assert.Equal(3, Db.GetOrdersIndex(Normal).Distinct().Count());
            // With every resource at 0, the deal is refused.
            LoadCity(() => { WonM1(); foreach (var t in PlayerDatabase.PlayerResourceTypes) Db.SetResourceValue(t, 0); });
            int held = Db.GetOrdersIndex(Normal)[0];
            Assert.Contains("Not enough resources.", Run("click dealBtn#1", "show"));
            // A refused deal keeps the same order, does not cool the slot and takes nothing from
            // any resource.
            Assert.Equal(held, Db.GetOrdersIndex(Normal)[0]);
            Assert.Equal(0, Db.GetOrderCoolingCDByArrayIndex(Normal, 0));
            Assert.All(PlayerDatabase.PlayerResourceTypes, t => Assert.Equal(0, Res(t)));
            NoErrors();
        }

        // A resolution change in the city after a battle: the battle UI is gone, yet the new size applies and is kept.
        [Fact]
        public void ResolutionChangesInTheCityAfterABattle()
        {
            WinFirstBattle();
            // The battle UI is gone by this point; the change must raise no error and store index
            // 2 under "Resolution" in PlayerPrefs.
            Run("click settingBtn", "set resolutionDropdown 2");
            NoErrors();
            Assert.Equal(2, PlayerPrefs.GetInt("Resolution", 0));
        }

        [Fact]
        public void CityMenuSavesToASlotLoadsItOpensSettingsAndGoesBackToTheStartMenu()
        {
            LoadCity(WonM1);
            // Saving to slot 3 labels the slot with the mission title and writes SaveData_3 in
            // DataDir.
            Assert.Contains("button dataSolts3/actionBtn \"The Last Stand /", Run("click saveBtn", "click dataSolts3/actionBtn", "show"));
            Assert.True(File.Exists(Path.Combine(DataDir, "SaveData_3")));
            // A second click on the filled slot asks before overwriting it.
            Assert.Contains("Overwrite this save?", Run("click dataSolts3/actionBtn", "show"));
            // After overwriting, the panel is closed with "clostBtn" and castle tier 1 is bought
            // for 10, taking money from 100 to 90.
            Run("click confirmBtn", "click clostBtn", "click CastleBtn/actionBtn", "click unlockBtns1");
            Assert.Equal(90, Res(Money));
            // Loading slot 3 restores the saved 100 money.
            Assert.Contains("[Money]100", Run("click loadBtn", "click dataSolts3/actionBtn", "show"));
            Assert.Equal(100, Res(Money));
            Assert.Contains("[GameSettingUI]", Run("click settingBtn", "show"));
            // The settings panel closes, and the city menu returns to the start menu, leaving the
            // city.
            var menu = Run("click settingOptionPanel/closeBtn", "click backToStartMenuBtn", "show");
            Assert.Contains("button startNewGameBtn", menu);
            Assert.DoesNotContain("[City]", menu);
            NoErrors();
        }
    }
}
