/*
 * Drives the base-building scene through text commands sent with Run ("click", "show"). Each test
 * checks the printed scene lines and reads state straight from GameManager, PlayerDatabase,
 * BaseManager and QuestManager. The constructor calls GameHost.StartBase, and xUnit builds a new
 * instance for every test, so each test starts in a newly started base scene. The Res and SetRes
 * helpers read and write resource quantities, so a test can set up a case such as being one cost
 * short. They also let it compare the resulting numbers with what the panels printed. Several
 * tests end with NoErrors, so a passing assertion still fails if the game logged an error along
 * the way.
 */
using System;
using System.Linq;
using BattleGame;
using Host;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // The older base-building layer (src/*.cs), played in the host's base scene.
    public class BaseLayerTests : GameTest
    {
        public BaseLayerTests() => GameHost.StartBase();

        /// <summary>
        /// Reads the live quantity from GameManager, so it sees every change made by clicks, new
        /// days and quests.
        /// </summary>
        static int Res(ResourceType type) => GameManager.GetResource(type).Quantity;
        /// <summary>
        /// Sets an absolute value by passing the difference to UpdateResource. For example, with
        /// 99999 held, SetRes(x, 19) calls UpdateResource(x, -99980).
        /// </summary>
        static void SetRes(ResourceType type, int value) => GameManager.UpdateResource(type, value - Res(type));
        static int Units(string id) => PlayerDatabase.Instance.GetUnitCount(id);
        static BaseManager Base => BaseManager.Instance;

        [Fact]
        public void ResourcesStartAt99999OnTheBarAndClampAt0()
        {
            // Day 1 already turned 10 prisoners (prison level 1) into slaves.
            var bar = Run("show");
            // The gold and mineral lines show the 99999 starting value, while POW and Slave are
            // already 10 apart from it.
            foreach (var line in new[] { "BaseMoney/Text: Gold", "BaseMoney/Value: 99999", "Mineral/Value: 99999", "Crystal/Value: 99999",
                "POW/Value: 99989", "Slave/Value: 100009" })
                Assert.Contains(line, bar);

            // Subtracting 200000 from 99999 would leave -100001, but the quantity stops at 0. The
            // bar shows that same 0.
            GameManager.UpdateResource(ResourceType.Crystal, -200000);
            Assert.Equal(0, Res(ResourceType.Crystal));
            Assert.Contains("Crystal/Value: 0", Run("show"));
            // UpdateResource throws for this type instead of ignoring it.
            Assert.Throws<IndexOutOfRangeException>(() => GameManager.UpdateResource(ResourceType.LiLiSiDeJiaJiang, 1));
        }

        [Fact]
        public void FacilitiesShowLevelCostsUnitsAndUpgradeOnlyWhenAffordable()
        {
            // The castle lists tier 2's upgrade cost with tier 1's button disabled. "x2" is the P1
            // count held at the start.
            var castle = Run("show");
            Assert.Contains("2/TierInformation/CostText: Gold 20 | Ore 20", castle);
            Assert.Contains("1/TierInformation/Button \"Upgrade\" (disabled)", castle);
            Assert.Contains("button P1 \"x2\"", castle);
            Assert.Contains("Cost/Text: Gold  20        Ore  20", Run("click MineBtn", "show"));
            // Facilities are keyed by these names, so the lookup string must match the facility's
            // key exactly.
            var prison = Base.Facilities["监牢"];
            var shown = Run("click PrisonBtn", "show");
            Assert.Contains("Prisoner: E1", shown);
            Assert.Contains("CostText: Gold 20 Ore 20", shown);

            // One cost short: nothing is paid, the level stays.
            SetRes(ResourceType.Mineral, 19);
            Run("click 监牢/UpgradeBtn");
            // Gold 99999 covers the 20, but 19 ore does not, so the click changes neither resource
            // nor the level.
            Assert.Equal((1, 99999, 19), (prison.Level, Res(ResourceType.BaseMoney), Res(ResourceType.Mineral)));

            // Pays what the panel showed; at MaxLevel (2) it stops.
            SetRes(ResourceType.Mineral, 50);
            Run("click 监牢/UpgradeBtn", "click 监牢/UpgradeBtn");
            // The first click pays 20 gold (99999 to 99979) and 20 ore (50 to 30) and raises the
            // level to 2. The second click finds MaxLevel and pays nothing, so the costs are taken
            // once.
            Assert.Equal((2, 99979, 30), (prison.Level, Res(ResourceType.BaseMoney), Res(ResourceType.Mineral)));
            // At MaxLevel the prison panel no longer prints a next cost.
            Assert.DoesNotContain("Gold 20 Ore 20", Run("show"));
            NoErrors();
        }

        [Fact]
        public void RecruitedWorkersGoDownTheMineAndComeBack()
        {
            // Selects S1 and recruits twice, then opens the mine and sends one worker to each
            // seam.
            Run("click S1", "click 招募", "click 招募", "click MineBtn", "click 矿物/AddMinerBtn", "click 魔石/AddMinerBtn");
            var shown = Run("click 魔石/AddMinerBtn", "show"); // no worker left
            Assert.Contains("矿物/ManPower/TMP: x1", shown);
            Assert.Contains("矿物/Production/Value/Text: Output: 100", shown);
            // The recruits are used up: one miner per seam and no S1 left in the roster.
            Assert.Equal((1, 1, 0), (Base.MineralsMiner, Base.CrystalsMiner, Units("S1")));

            // A removal hands the worker back to the roster, and removing from an empty seam
            // changes nothing.
            Run("click 魔石/RemoveMinerBtn", "click 魔石/RemoveMinerBtn"); // the second finds the seam empty
            Assert.Equal((1, 0, 1), (Base.MineralsMiner, Base.CrystalsMiner, Units("S1")));
            NoErrors();
        }

        [Fact]
        public void IncreaseMiner_StopsAtTheLevelsCapacity()
        {
            // Mineral 30 plus crystal 19 is 49 against a capacity of 50, so exactly one of the two
            // adds below fits.
            PlayerDatabase.Instance.AddUnitCount("S1", 5);
            Base.MineralsMiner = 30;
            Base.CrystalsMiner = 19; // level 1 holds 50
            Run("click MineBtn", "click 矿物/AddMinerBtn", "click 魔石/AddMinerBtn");
            // The mineral add fills the level to 50 and takes one S1 (5 to 4). The crystal add is
            // then refused and keeps the roster at 4.
            Assert.Equal((31, 19, 4), (Base.MineralsMiner, Base.CrystalsMiner, Units("S1")));
        }

        [Fact]
        public void ANewDayMinesAndTurnsPrisonersIntoSlavesAtThePrisonsRate()
        {
            Base.MineralsMiner = 3;
            Base.CrystalsMiner = 2;
            // Output scales with miners: 3 mineral miners give 99999 + 300 = 100299, and 2 crystal
            // miners give 99999 + 40 = 100039.
            var bar = Run("click NewDayBtn", "show");
            Assert.Contains("Mineral/Value: 100299", bar);
            Assert.Contains("Crystal/Value: 100039", bar);
            // Prison level 1 moves 10 a day: POW 99989 to 99979 and Slave 100009 to 100019.
            Assert.Equal((99979, 100019), (Res(ResourceType.POW), Res(ResourceType.Slave)));

            // Fewer prisoners than the rate: only those held move.
            SetRes(ResourceType.POW, 4);
            Run("click NewDayBtn");
            // With only 4 POW the day moves 4, so POW reaches 0 and Slave goes from 100019 to
            // 100023.
            Assert.Equal((0, 100023), (Res(ResourceType.POW), Res(ResourceType.Slave)));
        }

        [Fact]
        public void QuestsRotateOnTheirThreeTimers()
        {
            var shown = Run("show");
            Assert.Contains("Quest2 \"Q1 | BaseMoney 10 -> Mineral 5\"", shown);
            Assert.Contains("Quest4 \"Q2 | Mineral 10 -> Crystal 5\"", shown);
            Assert.Contains("Quest5 \"Q3 | Slave 1 -> BaseMoney 50\"", shown);
            // ReturnQuestTimer gives the live array. The later asserts on this same reference see
            // it change day by day.
            var timers = Object.FindObjectOfType<QuestManager>().ReturnQuestTimer();
            Assert.Equal(new[] { 2, 4, 3 }, timers);
            // A used slot comes back when its own tier refreshes, and only then.
            var slots = Object.FindObjectsOfType<QuestSlot>().Select(q => q.GetComponent<UnityEngine.UI.Button>()).ToArray();
            // Builds a string of the indexes of disabled quest buttons, in FindObjectsOfType
            // order, so "035" means slots 0, 3 and 5 are spent.
            string Used() => string.Concat(slots.Select((b, i) => b.interactable ? "" : i.ToString()));
            // Spends one slot of each tier and then passes two days. Timers go 2,4,3 to 1,3,2 to
            // 0,2,1, and no tier has refreshed yet.
            Run("click Quest0", "click Quest3", "click Quest5", "click NewDayBtn", "click NewDayBtn");
            Assert.Equal("035", Used());
            Run("click NewDayBtn");
            // Each day a timer at 0 refreshes its tier and resets to its start value, and any
            // other timer drops by one. Here normal resets to 2 and slot 0 comes back.
            Assert.Equal(new[] { 2, 1, 0 }, timers); // normal refreshed on day 4
            Assert.Equal("35", Used());
            Run("click NewDayBtn");
            Assert.Equal("3", Used());
            Run("click NewDayBtn");
            // Large hit 0 on the previous day and refreshed to 3, bringing back slot 5, and is 2
            // by now. Special hits its reset here and restores slot 3.
            Assert.Equal(new[] { 0, 4, 2 }, timers); // special on day 5, large on day 6
            Assert.Equal("", Used());
        }

        [Fact]
        public void AQuestSlotTradesOnceAndOnlyWhenAffordable()
        {
            var bar = Run("click Quest5", "show");
            // Quest5 trades 1 slave for 50 gold: 99999 + 50 = 100049 gold and 100009 - 1 = 100008
            // slaves.
            Assert.Contains("BaseMoney/Value: 100049", bar);
            Assert.Contains("Slave/Value: 100008", bar);
            Assert.Contains("Quest5 \"Q3 | Slave 1 -> BaseMoney 50\" (disabled)", bar);
            // A spent slot stays disabled, and clicking it again is refused rather than trading
            // twice.
            Assert.Contains("refused", Run("click Quest5"));

            SetRes(ResourceType.BaseMoney, 9);
            Run("click Quest0");
            // With 9 gold against Quest0's price of 10, neither gold nor mineral moves.
            Assert.Equal((9, 99999), (Res(ResourceType.BaseMoney), Res(ResourceType.Mineral)));
            Assert.DoesNotContain("Quest0 \"Q1 | BaseMoney 10 -> Mineral 5\" (disabled)", Run("show"));
        }

        [Fact]
        public void TheInformationPanelRecruitsHeapCountUnits()
        {
            // Raises the P1 unit info's heapCount to 3, so one recruit click adds three units.
            Object.FindObjectsOfType<InformationIndicator>().First(i => i.name == "P1").UnitInfo.Info.heapCount = 3;
            var info = Run("click P1", "show");
            Assert.Contains("UnitName/Text: UI_P1", info);
            Assert.Contains("Cost: Gold:10", info);
            Assert.Contains("HP：10             TP：100          Squad：3", info);
            Run("click 招募");
            // Recruiting 3 onto the 2 P1 held at the start gives 5.
            Assert.Equal(5, Units("P1"));
            // Going to the mine and back to the castle redraws the castle's unit list with the new
            // count.
            Assert.Contains("button P1 \"x5\"", Run("click MineBtn", "click CastleBtn", "show"));

            // A hero's panel has no recruit button.
            Assert.DoesNotContain("招募", Run("click F1", "show"));
            NoErrors();
        }

        [Fact]
        public void SaveKeepsTheBaseInItsSlotAndLoadBringsItBackInANewSession()
        {
            // Loading the level saved before an upgrade opens that tier's button again.
            Assert.Contains("2/TierInformation/Button \"Upgrade\"\n", Run("click SaveBtn", "click 2/TierInformation/Button", "click LoadBtn", "show"));

            // Builds a state worth saving: tier 2 upgraded, two S1 recruited, the mine raised to
            // level 2, one miner per seam, and a day passed.
            Run("click 2/TierInformation/Button", "click S1", "click 招募", "click 招募", "click MineBtn", "click 升级/UpgradeBtn",
                "click 矿物/AddMinerBtn", "click 魔石/AddMinerBtn", "click NewDayBtn");
            // Renames a current quest so the reload below can show that quest names are saved, not
            // rebuilt.
            QuestManager.CurrentQuest[2][0].Name = "Q9";
            // The save slot's label shows today's date.
            Assert.Contains($"Text0: {DateTime.Now:yyyy.MM.dd}", Run("click SaveBtn", "show"));
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataDir, "SaveFile0")));

            // Starting the base again begins a new session, and its slot list already names the
            // file written above.
            GameHost.StartBase();
            Assert.Contains("Text2: SaveFile0", Run("show"));
            var castle = Run("click LoadBtn", "show");
            Assert.Contains("2/TierInformation/Button \"Upgrade\" (disabled)", castle);
            Assert.Contains("Quest5 \"Q9 | Slave 1 -> BaseMoney 50\"", castle);
            // One day after 2,4,3 the timers read 1,3,2, and the load restores them as saved.
            Assert.Equal(new[] { 1, 3, 2 }, Object.FindObjectOfType<QuestManager>().ReturnQuestTimer());
            var mine = Run("click MineBtn", "show");
            foreach (var line in new[] { "Level/Text: LV:2", "矿物/ManPower/TMP: x1", "魔石/ManPower/TMP: x1" })
                Assert.Contains(line, mine);
            NoErrors();
        }

        [Fact]
        public void LabelsAreTranslatedNewGameStartsAnewAndQuitEndsTheProgram()
        {
            Assert.Contains("Heading: Base", Run("show"));
            // The tier 2 upgrade costs 20 gold (99999 to 99979). The new day leaves gold
            // unchanged.
            Run("click 2/TierInformation/Button", "click NewDayBtn");
            Assert.Equal(99979, Res(ResourceType.BaseMoney));
            // NewGameBtn resets gold to 99999 and re-enables the tier 2 upgrade button.
            var fresh = Run("click NewGameBtn", "show");
            Assert.Contains("BaseMoney/Value: 99999", fresh);
            Assert.Contains("2/TierInformation/Button \"Upgrade\"\n", fresh);
            // A single QuitBtn in the output means the old scene's objects were removed rather
            // than kept alongside the new ones.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(fresh, "QuitBtn")); // the old scene is gone
            NoErrors();
            Assert.False(GameHost.Finished);
            Run("click QuitBtn");
            Assert.True(GameHost.Finished);
        }
    }
}
