// The host's scene of the older base-building layer (src/*.cs): facilities under PanelCanvas, resources, quests, recruiting.
using System.Linq;
using System.Reflection;
using BattleGame;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host
{
    /// <summary>
    /// Builds the base scene by hand: every object is made through SceneBuilder's Obj and Build,
    /// and private fields of the game's components are filled by reflection through Set and Get.
    /// </summary>
    static class BaseScene
    {
        /// <summary>
        /// The same string is the key Build is registered under and the scene name passed to
        /// LoadScene, so the two must stay equal.
        /// </summary>
        public const string Name = "Base";

        // Registered with the scene loader and loaded as the first scene, so the title's New game can load it again.
        public static void Load()
        {
            // Registration comes first so that the loader already knows Build when LoadScene asks
            // for the scene by this name.
            EngineLoop.RegisterScene(Name, Build);
            UnityEngine.SceneManagement.SceneManager.LoadScene(Name);
        }

        /// <summary>
        /// The order matters: content and databases come first, then the facilities and panels
        /// while still inactive, then the managers, the title and the save slots, and the
        /// facilities are switched on only at the very end.
        /// </summary>
        static void Build()
        {
            MainScene.Common();
            Content.BuildUnits();
            Build<OrderDatabase>("OrderDatabase");
            // The next line reads PlayerDatabase.Instance, so the database is built and its data
            // created before any unit count is added.
            Build<PlayerDatabase>("PlayerDatabase").CreateData();
            PlayerDatabase.Instance.AddUnitCount("E1", 1); // one prisoner held, for the prison's list

            // Facilities start inactive: their OnEnable reads the managers made below.
            var panels = Obj("PanelCanvas").transform;
            // The last argument is each facility's MaxLevel: 3 for the first two, 2 for the third;
            // each gets the same four-entry cost table from Facility.
            var castle = Facility<global::Castle>("城堡", panels, 3);
            var mine = Facility<Mine>("矿坑", panels, 3);
            var prison = Facility<global::Prison>("监牢", panels, 2);
            Obj("Gate", panels).AddComponent<GateManager>();
            Obj("UnitRecruit", panels).AddComponent<UnitRecruit>();
            // Created inactive and never activated here, so the unit information panel starts
            // hidden.
            var info = Obj("UnitInformation", panels, false).transform;
            Obj("Portrait", info).AddComponent<Image>();
            var main = Obj("MainPanel", info).transform;
            Label(Obj("UnitName", main).transform, "");
            var panel = Obj("Panel", main).transform;
            Obj("Cost", panel).AddComponent<Text>();
            Obj("Text", panel).AddComponent<Text>();
            Button(main, "招募", "Recruit");

            // One tier row per castle level, each under the "Main" child that Facility creates.
            for (int tier = 0; tier < 3; tier++)
            {
                var t = Obj(tier.ToString(), castle.transform.Find("Main")).transform;
                var tierInfo = Obj("TierInformation", t).transform;
                Button(tierInfo, "Button", "Upgrade", castle.Upgrade);
                Obj("CostText", tierInfo).AddComponent<Text>();
                var units = Obj("Units", t).transform;
                // The tier picks the unit shown in its row: tier 0 gets P1, tier 1 gets S1 and
                // tier 2 gets F1; only tier 2 is treated as a hero below.
                var id = new[] { "P1", "S1", "F1" }[tier]; // S1: the mine's worker
                // The item is built inactive and switched on at the end of the loop, so its
                // components only start once the indicator, its texts and its button all exist.
                var item = Obj(id, units, false);
                var indicator = item.AddComponent<InformationIndicator>();
                indicator.IsHero = tier == 2;
                indicator.UnitInfo = UnitInfo(id);
                // A hero's own label takes the castle's count; its first child takes its name.
                if (indicator.IsHero) { item.AddComponent<Text>(); Obj("Name", item.transform).AddComponent<Text>(); }
                // Heroes get an Image child named Portrait; other units get a Text child named
                // Count.
                Obj(indicator.IsHero ? "Portrait" : "Count", item.transform).AddComponent(indicator.IsHero ? typeof(Image) : typeof(Text));
                item.AddComponent<Button>().onClick.AddListener(indicator.ShowInfo);
                item.SetActive(true);
            }

            // The mine's worker info uses S1, the same unit as the castle's tier 1 row.
            Set(mine, "UnitInfo", UnitInfo("S1"));
            // Mode 0 and mode 1 pick what the mine's Increase/DecreaseMiner calls act on; each
            // lambda captures its own copy of mode, since a foreach variable is fresh on every
            // pass.
            foreach (var (name, mode) in new[] { ("矿物", 0), ("魔石", 1) })
            {
                var t = Obj(name, mine.transform.Find("Main")).transform;
                var production = Obj("Production", t).transform;
                Label(production, "", mode == 0 ? "Mineral" : "Crystal");
                Label(Obj("Value", production).transform, "");
                Obj("TMP", Obj("ManPower", t).transform).AddComponent<TextMeshProUGUI>();
                // Each with a second persistent call that repaints the panel.
                Button(t, "AddMinerBtn", null, () => { mine.IncreaseMiner(mode); mine.UpdateUI(); }, "+");
                Button(t, "RemoveMinerBtn", null, () => { mine.DecreaseMiner(mode); mine.UpdateUI(); }, "-");
            }
            // The mine's upgrade block: three empty labels that the mine fills, plus its upgrade
            // button.
            var up = Obj("升级", mine.transform.Find("Main")).transform;
            foreach (var n in new[] { "Level", "Capacity", "Cost" }) Label(Obj(n, up).transform, "");
            Button(up, "UpgradeBtn", "Upgrade", mine.Upgrade);

            // The prison gets one text and one UnitInfo, both matching the single E1 prisoner
            // added to the player database at the start of Build.
            var prisoner = Obj("Prisoner", prison.transform).AddComponent<Text>();
            Set(prison, "Texts", new[] { prisoner });
            Set(prison, "PrisonerInfo", new[] { UnitInfo("E1") });
            Set(prison, "CostText", Obj("CostText", prison.transform).AddComponent<Text>());
            Button(prison.transform, "UpgradeBtn", "Upgrade", prison.Upgrade);

            var menu = Obj("Menu", panels).transform;
            // Shared by the menu buttons below and by the final activation, so its order matches
            // the three menu keys zipped with it.
            var facilities = new Facility[] { castle, mine, prison };
            // Each button is named after the facility's type plus "Btn" (for example MineBtn); a
            // click activates that facility and deactivates the other two.
            foreach (var (f, key) in facilities.Zip(new[] { "Castle", "MineCavity", "Prison" }))
                Button(menu, f.GetType().Name + "Btn", key, () => { foreach (var o in facilities) o.gameObject.SetActive(o == f); });

            // The managers, in the order their Awake and Start read each other.
            var game = Build<GameManager>("GameManager", null, g => Set(g, "Resources",
                new[] { ResourceType.BaseMoney, ResourceType.Mineral, ResourceType.Crystal, ResourceType.POW, ResourceType.Slave }
                    .Select(r => new GameResource(r, 0)).ToArray()));
            // ResourcesUI and QuestUI must already be set on the BaseUIManager when this callback
            // runs, since the labels and quest slots are parented under them.
            var ui = Build<BaseUIManager>("BaseUI", null, b =>
            {
                var resources = (Transform)Get(b, "ResourcesUI");
                // Two groups of resource labels; each label's name is also its localization key.
                foreach (var (group, names) in new[] { ("Central", new[] { "BaseMoney", "POW", "Slave" }), ("Mining", new[] { "Mineral", "Crystal" }) })
                {
                    var g = Obj(group, resources).transform;
                    foreach (var n in names)
                    {
                        var item = Obj(n, g).transform;
                        Label(item, n, n);
                        Obj("Value", item).AddComponent<TextMeshProUGUI>();
                    }
                }
                // Six quest slots; a click on a slot calls its QuestSlot.FinishQuest.
                for (int i = 0; i < 6; i++)
                {
                    var slot = Obj("Quest" + i, b.QuestUI);
                    var qs = slot.AddComponent<QuestSlot>();
                    slot.AddComponent<Button>().onClick.AddListener(qs.FinishQuest);
                    Label(slot.transform, "");
                }
            });
            // One quest per pool. For example, Q1 asks for 10 BaseMoney and gives 5 Mineral, and
            // its description reads "BaseMoney 10 -> Mineral 5".
            var pool = new QuestPool
            {
                NormalQuests = new[] { Quest("Q1", ResourceType.BaseMoney, 10, ResourceType.Mineral, 5) },
                LargeQuests = new[] { Quest("Q2", ResourceType.Mineral, 10, ResourceType.Crystal, 5) },
                SpecialQuests = new[] { Quest("Q3", ResourceType.Slave, 1, ResourceType.BaseMoney, 50) },
            };
            // The quest manager is built before the base manager, because the base manager's
            // QuestManager field is set to it.
            var quests = Build<QuestManager>("QuestManager", null, q => Set(q, "QuestPool", pool));
            var baseManager = Build<BaseManager>("BaseManager", null, b => Set(b, "QuestManager", quests));
            // The new-day button sits under the UI's Day object and calls BaseManager.NewDay.
            Button(Obj("Day", ui.transform).transform, "NewDayBtn", "NewDay", baseManager.NewDay);

            var title = Build<TitleControl>("Title");
            // The heading is created inactive and activated only after its translation key is set,
            // so GetTranslationText already holds the key when it starts.
            var heading = Obj("Heading", title.transform, false);
            heading.AddComponent<Text>();
            heading.AddComponent<GetTranslationText>().Key = "BaseTitle";
            heading.SetActive(true);
            Button(title.transform, "NewGameBtn", "StartNewGameBtnText", title.NewGame);
            Button(title.transform, "QuitBtn", "Quit", title.Quit);
            // The save manager object stays inactive until slot 0 and its three texts exist; then
            // it is switched on at the end of this block.
            var save = Obj("SaveManager", null, false);
            var slot0 = Obj("Slot0", save.transform).transform;
            for (int i = 0; i < 3; i++) Obj("Text" + i, slot0).AddComponent<TextMeshProUGUI>();
            var saveManager = save.AddComponent<SaveManager>();
            // Both buttons act on slot 0 only.
            Button(slot0, "SaveBtn", null, () => saveManager.Save(0), "Save");
            Button(slot0, "LoadBtn", null, () => saveManager.Load(0), "Load");
            save.SetActive(true);

            // Switching all three facilities on runs their OnEnable now that the managers exist;
            // the mine and the prison are then hidden again, so the castle is the one shown.
            foreach (var f in facilities) f.gameObject.SetActive(true);
            mine.gameObject.SetActive(false);
            prison.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns an inactive facility at level 1 with an empty "Main" child, which Build fills in
        /// afterwards.
        /// </summary>
        static T Facility<T>(string name, Transform parent, int maxLevel) where T : Facility
        {
            var go = Obj(name, parent, false);
            var f = go.AddComponent<T>();
            f.Level = 1;
            // Four cost entries, with q taking the values 10, 20, 30 and 40; each entry costs q
            // BaseMoney plus q Mineral, so the first costs 10 of each.
            var cost = new UpgradeCost { MaxLevel = maxLevel, Cost = new[] { 10, 20, 30, 40 }.Select(q => new CostList { Cost = new[] { new GameResource(ResourceType.BaseMoney, q), new GameResource(ResourceType.Mineral, q) } }).ToArray() };
            Set(f, "UpgradeCost", cost);
            Obj("Main", go.transform);
            return f;
        }

        /// <summary>
        /// The name is "UI_" plus the id, the portrait is a blank sprite named by the id, and the
        /// recruit cost is a flat 10 BaseMoney.
        /// </summary>
        static UnitInfo UnitInfo(string id) => new UnitInfo
        {
            name = "UI_" + id, Info = Content.Units[id], Portrait = Blank<Sprite>(id), Cost = new[] { new GameResource(ResourceType.BaseMoney, 10) },
        };

        static Quest Quest(string name, ResourceType pay, int payCount, ResourceType reward, int rewardCount) => new Quest
        {
            Name = name, Description = $"{pay} {payCount} -> {reward} {rewardCount}",
            RequiredResource = new[] { new GameResource(pay, payCount) }, RewardResource = new GameResource(reward, rewardCount),
        };

        // A legacy Text child, optionally with a localization key read at its Awake.
        static Text Label(Transform parent, string text, string key = null)
        {
            // Created inactive so GetTranslationText can be added before the object starts, then
            // switched on.
            var go = Obj("Text", parent, false);
            var t = go.AddComponent<Text>();
            t.text = text;
            if (key != null) go.AddComponent<GetTranslationText>().Key = key;
            go.SetActive(true);
            return t;
        }

        // A button wired as the scene's persistent OnClick would be; its label from a localization key or as given.
        static Button Button(Transform parent, string name, string key, UnityAction onClick = null, string text = "")
        {
            // The label is a "Text" child; without a key it shows the given text, which is empty
            // by default.
            var b = Obj(name, parent).AddComponent<Button>();
            Label(b.transform, text, key);
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        /// <summary>
        /// NonPublic is included so private serialized fields of the game's components can be
        /// reached.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// GetField looks only at the object's runtime type; a name it cannot find returns null and
        /// the call throws, which stops the build.
        /// </summary>
        static void Set(object o, string field, object value) => o.GetType().GetField(field, Any).SetValue(o, value);
        static object Get(object o, string field) => o.GetType().GetField(field, Any).GetValue(o);
    }
}
