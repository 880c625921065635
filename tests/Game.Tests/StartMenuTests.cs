/*
 * Boots the main scene through GameHost and checks the start menu, new-game data, save slots,
 * settings, resolution filtering, camera control, exit, the fade mask and localization fallbacks.
 * A second StartMain in one test stands for a restart: the scene and singletons are rebuilt, while
 * the save files under DataDir and PlayerPrefs carry over. SavedMoney reads a slot file from disk
 * through DataTool decryption and JsonUtility, so save assertions check what was written, not what
 * is held in memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleGame;
using DigitalRuby.SoundManagerNamespace;
using Host;
using Lean.Localization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using ResourceType = BattleGame.ResourceType;

    // The start menu, saves, settings and quit.
    public class StartMenuTests : GameTest
    {
        /// <summary>
        /// A property, so each access reads the current singleton, which is the rebuilt one after
        /// StartMain.
        /// </summary>
        static PlayerDatabase Db => PlayerDatabase.Instance;

        // Money in a save file as the game wrote it.
        int SavedMoney(int slot) => JsonUtility.FromJson<PlayerData>(DataTool.DecryptString(File.ReadAllText(Path.Combine(DataDir, "SaveData_" + slot))))
            .resourceInfos.First(r => r.type == ResourceType.Money).count;

        [Fact]
        public void Boot_ShowsTheStartMenuWithItsFourButtons()
        {
            GameHost.StartMain();
            var s = Run("show");
            // Replace strips carriage returns so the newline-joined block matches; the four
            // buttons must be listed together and in this order.
            Assert.Contains("[StartMenu]\n  button startNewGameBtn \"New Game\"\n  button loadBtn \"Load\"\n  button settingBtn \"Settings\"\n  button exitBtn \"Exit\"", s.Replace("\r", ""));
            Assert.DoesNotContain("PlayerDataPanel", s);
            Assert.DoesNotContain("GameSettingUI", s);

            // A second instance of a singleton takes its place and keeps it when the replaced one is destroyed.
            var colors = new GameObject("colors").AddComponent<GameColorDatabase>();
            // A short wait lets the engine run the new component's startup before Instance is
            // checked.
            Run("wait 0.1");
            // Checks both that Instance moved to the new component and that Unity has not
            // destroyed it.
            Assert.True(GameColorDatabase.Instance == colors && colors != null);
            NoErrors();
        }

        [Fact]
        public void NewGame_CreatesPlayerDataAndEntersTheFirstMissionInPreparation()
        {
            GameHost.StartMain();
            var s = Run("click startNewGameBtn", "show");
            Assert.DoesNotContain("[StartMenu]", s);
            Assert.Contains("[battle] preparing", s);
            Assert.Contains("button startBattleBtn", s);
            Assert.Equal("M1", Db.MainMissionId);
            // A new game starts with 100 money and two P1 units.
            Assert.Equal(100, Db.GetResourceValue(ResourceType.Money));
            Assert.Equal(2, Db.GetUnitCount("P1"));
            // Expected order counts: three Normal, one Large and one Special.
            Assert.Equal(new[] { 3, 1, 1 }, new[] { OrderType.Normal, OrderType.Large, OrderType.Special }.Select(t => Db.GetOrdersIndex(t).Length));
            NoErrors();
        }

        // A save written by PlayerDatabase.SaveData is read by the next program's PlayerDatabase.Awake; an empty slot does nothing.
        [Fact]
        public void LoadFromStartMenu_AfterRestart_EntersTheCityWithTheSave()
        {
            GameHost.StartMain();
            Run("click startNewGameBtn");
            // Money becomes 100 + 23 = 123, the value the city shows after loading.
            Db.AddResource(ResourceType.Money, 23);
            Db.SetUnitCount("S1", 4);
            Db.SaveData(3);

            // Restart: only the slot 3 file links this run to the next.
            GameHost.StartMain();
            var s = Run("click loadBtn", "show");
            Assert.Contains("text titleText: Load", s);
            Assert.Matches("button dataSolts0/actionBtn \"Empty / Auto save\"", s);
            Assert.Matches("button dataSolts3/actionBtn \"The Border Fort / .+-Manual save\"", s);
            // Slot 1 is empty, so clicking it leaves the start menu and its panel open and no city
            // built.
            s = Run("click dataSolts1/actionBtn", "show");
            Assert.Contains("[StartMenu]", s);
            Assert.Contains("[PlayerDataPanel]", s);
            Assert.Null(UIMain.Instance.CityInst);

            s = Run("click dataSolts3/actionBtn", "show");
            Assert.DoesNotContain("[StartMenu]", s);
            Assert.DoesNotContain("[PlayerDataPanel]", s);
            Assert.Contains("[City]", s);
            Assert.Contains("[Money]123", s);
            Assert.Equal("M1", Db.MainMissionId);
            Assert.Equal(new[] { 2, 4 }, new[] { Db.GetUnitCount("P1"), Db.GetUnitCount("S1") });
            NoErrors();
        }

        // The autosave on entering the city, then manual saves from its save button.
        [Fact]
        public void SaveInCity_WritesAnEmptySlotAtOnce_AndOverwritesOnlyOnConfirm()
        {
            GameHost.StartMain();
            // Wins the first battle by attacking the Raider at (2,0), then goes to the city, which
            // writes the autosave to slot 0.
            Run("click startNewGameBtn", "click Cell_0_0", "click BattlePrepareUnitSetterItem/actionBtn", "click startBattleBtn", "click confirmBtn",
                "click @0,0", "click battleCommandBtn/actionBtn", "click BattleCommandBtn/actionBtn#2", "click Cell_2_0", "click backToCitySceneBtn",
                "click jumpBtn", "click jumpBtn");
            Assert.Equal(140, SavedMoney(0));

            var s = Run("click saveBtn", "show");
            Assert.Contains("text PlayerDataPanel/titleText: Save", s);
            // The save panel leaves out slot 0, the autosave slot.
            Assert.DoesNotContain("dataSolts0", s);
            Assert.Contains("button dataSolts1/actionBtn \"Empty / Manual save\"", s);
            // Writing an empty slot asks for no confirmation.
            s = Run("click dataSolts1/actionBtn", "show");
            Assert.DoesNotContain("confirmBtn", s);
            Assert.Matches("button dataSolts1/actionBtn \"The Last Stand / .+-Manual save\"", s);
            Assert.Equal(140, SavedMoney(1));

            // The added 7 shows up only after confirming: cancel keeps 140 on disk, confirm writes
            // 140 + 7 = 147.
            Db.AddResource(ResourceType.Money, 7);
            s = Run("click dataSolts1/actionBtn", "show");
            Assert.Contains("text confirmInfoText: Overwrite this save?", s);
            Assert.Contains("button cancelBtn \"Cancel\"", s);
            Run("click cancelBtn");
            Assert.Equal(140, SavedMoney(1));
            Run("click dataSolts1/actionBtn", "click confirmBtn");
            Assert.Equal(147, SavedMoney(1));

            // clostBtn closes the save panel before the city's settings are opened.
            Run("click clostBtn", "click settingBtn");
            Assert.Contains("[GameSettingUI]", Run("show"));
            Run("click closeBtn");
            Assert.DoesNotContain("[GameSettingUI]", Run("show"));
            NoErrors();
        }

        // Every setting reaches its target, the open texts switch language, and all survive a restart.
        [Fact]
        public void Settings_ApplyAtOnce_AndSurviveARestart()
        {
            GameHost.StartMain();
            var s = Run("click settingBtn", "show");
            Assert.Contains("slider musicSlider 1 \"Music\"", s);
            Assert.Contains("dropdown resolutionDropdown 0: 1920 x 1200", s);
            Assert.Contains("dropdown qualityDropdown 2: High [Low | Medium | High | Ultra] \"Quality\"", s);
            Assert.Contains("text settingOptionPanel/titleText: SETTINGS", s);
            // Option 6 of the resolution list is 1280 x 720; the next assertions expect it in a
            // window.
            Run("set musicSlider 0.3", "set soundSlider 0.4", "set muteToggle on", "set resolutionDropdown 6", "set fullScreenToggle off",
                "set qualityDropdown 0", "set showFPSToggle on", "set languageDropdown 1");

            // The same checks run before and after a restart, showing that every setting is both
            // applied and kept.
            void Applied()
            {
                Assert.Equal((0.3f, 0.4f, true), (SoundManager.MusicVolume, SoundManager.SoundVolume, SoundManager.Mute));
                Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
                Assert.Equal(0, QualitySettings.GetQualityLevel());
                Assert.True(UIMain.Instance.gameFPS.gameObject.activeInHierarchy);
                // After the language switch the load panel's slot text is in the new language too.
                Assert.Contains("button dataSolts1/actionBtn \"空 / 手动存档\"", Run("click loadBtn", "show"));
                Run("click clostBtn");
                var shown = Run("click settingBtn", "show");
                Assert.Contains("button startNewGameBtn \"新游戏\"", shown);
                Assert.Contains("button exitBtn \"退出\"", shown);
                Assert.Contains("slider musicSlider 0.3 \"音乐\"", shown);
                Assert.Contains("dropdown qualityDropdown 0: 低 [低 | 中 | 高 | 极高] \"画质\"", shown);
                Assert.Contains("dropdown languageDropdown 1: 中文", shown);
                Assert.Contains("text fpsText: 50", shown);
            }
            Applied();
            Assert.DoesNotContain("[GameSettingUI]", Run("click closeBtn", "show"));

            // After the restart the settings are read back from stored preferences.
            GameHost.StartMain();
            Applied();
            NoErrors();
        }

        // Only 16:10 to 16:9 sizes, not both under 800x600, each once, are offered; an option sets its own size.
        [Fact]
        public void Resolution_OffersTheAcceptedSizesOnly()
        {
            // The real list is kept and restored in finally, so later tests see the original
            // resolutions.
            var all = Screen.resolutions;
            Resolution R(int w, int h) => new Resolution { width = w, height = h };
            // Worked case: 640x400 is under 800x600 on both sides, 1280x1024 is taller than 16:10,
            // 2560x1080 is wider than 16:9, and the second 1920x1080 is a duplicate; all four are
            // dropped.
            Screen.resolutions = new[] { R(640, 400), R(800, 500), R(1280, 1024), R(1600, 900), R(1920, 1080), R(1920, 1080), R(2560, 1080) };
            try
            {
                GameHost.StartMain();
                Assert.Contains("dropdown resolutionDropdown 0: 1920 x 1080 [1920 x 1080 | 1600 x 900 | 800 x 500] \"Resolution\"", Run("click settingBtn", "show"));
                // Option 0, the largest accepted size, is applied at boot.
                Assert.Equal((1920, 1080), (Screen.width, Screen.height));
                Run("set resolutionDropdown 2");
                Assert.Equal((800, 500), (Screen.width, Screen.height));
                NoErrors();
            }
            finally { Screen.resolutions = all; }
        }

        // Zoom in battle only and within range, panning while the controller is on, the auto-action lock kept in PlayerPrefs.
        [Fact]
        public void Camera_ZoomsAndPansInBattle_AndTheLockIsKept()
        {
            GameHost.StartMain();
            var cam = Camera.main;
            // Scrolling on the start menu leaves the size at 5, since zoom works in battle only.
            Run("scroll 1");
            Assert.Equal(5f, cam.orthographicSize);

            // Scroll 50 stops at size 3, and the two arrow keys pan to 1.7,0.7.
            Run("click startNewGameBtn", "scroll 50", "key RightArrow", "key UpArrow");
            Assert.Contains("camera 1.7,0.7 size 3", Run("show"));
            // Scroll -100 stops at size 8, and the position is pulled back to 1.5,0.5 as the view
            // widens.
            Run("scroll -100");
            Assert.Contains("camera 1.5,0.5 size 8", Run("show"));
            Assert.Contains("toggle lockCameraToggle on", Run("show"));
            Run("set lockCameraToggle off", "click battleMenuBtn", "click settingBtn");
            Assert.Contains("[GameSettingUI]", Run("show"));
            Run("click closeBtn");

            // Retreating turns the controller off: the arrows no longer move the camera.
            Run("scroll 50", "click battleMenuBtn", "click exitBattleBtn", "click confirmBtn");
            // The camera position is recorded after the retreat; the arrow key must leave it
            // unchanged.
            var pos = cam.transform.position;
            Run("key RightArrow");
            Assert.Equal(pos, cam.transform.position);

            // Restart: the toggle's off state comes back from PlayerPrefs.
            GameHost.StartMain();
            Assert.Contains("toggle lockCameraToggle off", Run("click startNewGameBtn", "show"));
            NoErrors();
        }

        [Fact]
        public void Exit_EndsTheProgram()
        {
            GameHost.StartMain();
            Assert.False(GameHost.Finished);
            Run("click exitBtn");
            Assert.True(GameHost.Finished);
        }

        // The mask calls its fade-in callback once the screen is black, the fade-out one after it clears.
        [Fact]
        public void PlayMaskAnim_CallsBothCallbacksInOrder()
        {
            GameHost.StartMain();
            var calls = new List<string>();
            // Both callbacks wait for the animation, so none runs at the call itself.
            UIMain.Instance.PlayMaskAnim(() => calls.Add("in"), () => calls.Add("out"));
            Assert.Empty(calls);
            // After 0.3 s the fade-in callback has run and the mask is visible; after another 0.3
            // s the fade-out callback has run and the mask is hidden.
            Run("wait 0.3");
            Assert.Equal(new[] { "in" }, calls);
            Assert.True(UIMain.Instance.maskImage.gameObject.activeSelf);
            Run("wait 0.3");
            Assert.Equal(new[] { "in", "out" }, calls);
            Assert.False(UIMain.Instance.maskImage.gameObject.activeSelf);
        }

        // A missing key: the unit name gives its fallback, the start menu's button (no fallback) goes blank, nothing throws.
        [Fact]
        public void MissingLocalizationKey_GivesTheFallback()
        {
            GameHost.StartMain();
            // Both keys are removed from the English table while English is current.
            LeanLocalization.CurrentLanguages["English"].Remove("BattleUnitName_P1");
            LeanLocalization.CurrentLanguages["English"].Remove("StartNewGameBtnText");
            // Switching the language away and back makes the open texts read the table again, now
            // without the removed keys.
            Run("click settingBtn", "set languageDropdown 1", "set languageDropdown 0", "click closeBtn");
            Assert.Contains("button startNewGameBtn \"\"", Run("show"));
            // Selecting the deploy cell needs the unit name, so the fallback text appears in the
            // output.
            Assert.Contains("未设置该ID的单位", Run("click startNewGameBtn", "click Cell_0_0", "show"));
            NoErrors();
        }
    }
}
