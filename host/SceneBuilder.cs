// The host's scene and prefab maker: fills a component's serialized fields the way a Unity scene or prefab file would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Builds objects by reflection. Fill walks a game component's serialized fields. For each
    /// empty reference, FillField supplies a new child, a cached prefab, or a component found on an
    /// ancestor. It sizes listed arrays from Items, and Normalize gives plain data Unity's empty
    /// defaults. Items, Skip, Inactive and Parents are keyed "Type.field" and shape the resulting
    /// hierarchy.
    /// </summary>
    static class SceneBuilder
    {
        /// <summary>
        /// Limit for nested filling. Add starts at depth 0 and each made child adds one, so
        /// children up to depth 6 are filled. At depth 6, MakeRef gives a child only a bare
        /// component with no Fill, which stops chains of types that refer to each other.
        /// </summary>
        const int MaxDepth = 6;
        static readonly Assembly Game = typeof(BattleGame.GameMain).Assembly;
        /// <summary>
        /// One prefab per component type, shared by every field that names that type as a template.
        /// </summary>
        static readonly Dictionary<Type, Component> prefabs = new Dictionary<Type, Component>();

        // Item arrays the scene would fill: a count of children of the element type, or one child per listed type.
        static readonly Dictionary<string, object> Items = new Dictionary<string, object>
        {
            ["PlayerDataPanel.dataSolts"] = 11,
            ["UnitDetailPanel.costItems"] = 3,
            ["Castle.tiersTitle"] = 3,
            ["Castle.unlockCostTexts"] = 2,
            ["Castle.unlockBtns"] = 3,
            ["Castle.unlockBtnsText"] = 3,
            ["Castle.unlockedIcons"] = 3,
            ["Castle.lockedImages"] = 3,
            ["Castle.units"] = 1,
            ["TrainingCamp.units"] = 1,
            ["MineCavity.dealPanels"] = 2,
            ["City.buildingUIs"] = new[] { typeof(BattleGame.Castle), typeof(BattleGame.Gate), typeof(BattleGame.MineCavity), typeof(BattleGame.Prison), typeof(BattleGame.TrainingCamp) },
            ["Prison.prisonBtns"] = new[] { typeof(BattleGame.PrisonButtonWithUnit), typeof(BattleGame.PrisonButtonWithPay), typeof(BattleGame.PrisonButtonWithGetUnit) },
        };

        // Prefab templates not named "...Pf".
        static readonly HashSet<string> PrefabFields = new HashSet<string> { "BattleUnitManager.saveCaptureVFX" };

        // References the scene leaves empty or the content sets (optional, set for some objects only, or not a new child).
        static readonly HashSet<string> Skip = new HashSet<string>
            { "BattleCell.treasureBox", "BattleUnit.aiBrain", "GameMain.localizationInst", "UIMain.uiRectTrans", "BaseManager.QuestManager" };

        // Children placed under another child of the same component ("Type.*": every other field), as the scene nests them.
        static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
        {
            ["UIMain.confirmInfoText"] = "confirmPanel", ["UIMain.confirmBtn"] = "confirmPanel", ["UIMain.cancelBtn"] = "confirmPanel",
            ["UIMain.popFrame"] = "popPanel", ["UIMain.popInfoText"] = "popFrame",
            ["UIMain.loadingProgressImage"] = "sceneLoader", ["UIMain.loadingProgressText"] = "sceneLoader",
            ["BattleUI.commandLayer2Trans"] = "commandPanelRectTrans", ["BattleUI.moveCommandBtn"] = "commandPanelRectTrans",
            ["BattleUI.battleCommandBtn"] = "commandPanelRectTrans", ["BattleUI.chargeCommandBtn"] = "commandPanelRectTrans",
            ["BattleUI.endConditionDetailText"] = "endConditionDetailPanelRect", ["BattleUI.endConditionDetailExtraBtn"] = "endConditionDetailPanelRect",
            ["BattlePrepareUI.titleItem"] = "itemPanelRect", ["BattlePrepareUI.itemRoot"] = "itemPanelRect",
            ["UnitDetailPanel.unitSprite"] = "unitSpriteRectTrans", ["UnitDetailPanel.unitSpriteRectTrans"] = "",
            ["UnitDetailPanel.unitInfoPanelRectTrans"] = "", ["UnitDetailPanel.*"] = "unitInfoPanelRectTrans",
            ["UnitDetailPanel.scaleInBtn"] = "unitSpriteRectTrans", ["UnitDetailPanel.scaleOutBtn"] = "unitSpriteRectTrans",
            ["UnitDetailPanel.buyBtn"] = "buyPanel", ["UnitDetailPanel.costItems"] = "buyPanel", ["UnitDetailPanel.unitCountText"] = "buyPanel",
            ["GameSettingUI.*"] = "settingOptionPanel", ["GameSettingUI.settingOptionPanel"] = "",
            ["BattleMenu.*"] = "root", ["BattleMenu.root"] = "",
            ["BuildingBtn.buildingNameText"] = "actionBtn", ["UnitUIItem.*"] = "actionBtn", ["UnitUIItem.actionBtn"] = "",
            ["BattlePrepareUnitSetterItem.*"] = "actionBtn", ["BattlePrepareUnitSetterItem.actionBtn"] = "",
            ["PlayerDataSoltItem.*"] = "actionBtn", ["PlayerDataSoltItem.actionBtn"] = "",
            ["DialogueBtn.dialoguePreview"] = "enterDialogueBtn",
            ["Dialogue.dialogerNameText"] = "dialogueContentPanel", ["Dialogue.dialogueContentText"] = "dialogueContentPanel",
            ["Prison.prisonBtns"] = "prisonUnitPanel", ["Prison.dialogueBtnRoot"] = "dialoguePanel",
        };

        // Children that start inactive in the scene.
        static readonly HashSet<string> Inactive = new HashSet<string>
        {
            "UIMain.maskImage", "UIMain.totalBlock", "UIMain.sceneLoader", "UIMain.popPanel", "UIMain.confirmPanel", "UIMain.gameFPS",
            "BattleUI.commandPanelRectTrans", "BattleUI.resultUI", "BattleUI.endTurnLight", "UnitDetailPanel.buyPanel", "UnitDetailPanel.scaleInBtn",
            "Prison.dialoguePanel",
        };

        /// <summary>
        /// Asset types that FillField creates as empty objects named after the field. Other
        /// UnityEngine.Object fields that are neither GameObjects nor components stay as they are.
        /// </summary>
        static readonly Type[] Art = { typeof(Sprite), typeof(AudioClip), typeof(RuntimeAnimatorController), typeof(TextAsset) };

        /// <summary>
        /// Called by GameHost.ResetStatics, so a new world builds its own prefabs instead of
        /// getting the previous world's.
        /// </summary>
        internal static void Reset() => prefabs.Clear();

        /// <summary>
        /// When inactive, the object is switched off before anything is added. SetParent with false
        /// keeps the local position, rotation and scale at their defaults under the parent.
        /// </summary>
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (!active) go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        // Adds and fills a component; on an inactive object its Awake waits for activation, as in a loading scene.
        public static T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T), 0);

        /// <summary>
        /// depth counts the MakeRef steps that led to this component and is checked against
        /// MaxDepth.
        /// </summary>
        static Component Add(GameObject go, Type t, int depth)
        {
            var c = go.AddComponent(t);
            Fill(c, depth);
            return c;
        }

        // A scene object built inactive, filled, then activated: its Awake sees every reference set.
        public static T Build<T>(string name, Transform parent = null, Action<T> setup = null) where T : Component
        {
            var go = Obj(name, parent, false);
            var c = Add<T>(go);
            // setup runs after Fill and before activation, so values it writes replace filled ones
            // and are already in place when the object wakes.
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        public static T Prefab<T>() where T : Component => (T)Prefab(typeof(T));

        static Component Prefab(Type t)
        {
            if (prefabs.TryGetValue(t, out var p)) return p;
            var c = EngineLoop.CreatePrefab(t.Name).AddComponent(t);
            // Stored before Fill, so a field of this prefab that leads back to the same type gets
            // this same instance instead of recursing forever.
            prefabs[t] = c;
            Fill(c, 0);
            return c;
        }

        public static void Fill(Component c, int depth = 0)
        {
            var made = new List<Component>();
            // Only components of the game assembly get their fields filled; Unity's own
            // components, such as Button, are left as added.
            if (c.GetType().Assembly == Game)
            {
                string type = c.GetType().Name + ".";
                // Field names that Parents uses as a parent for this type. These are made first,
                // so the parent exists when Parent looks it up. Fields ending in Text come last,
                // after the button they label. Example for UIMain: confirmPanel sorts 0,
                // confirmBtn 1 and confirmInfoText 2, so both land under the panel. OrderBy is
                // stable, so among equal keys the order of Fields decides.
                var targets = Parents.Where(p => p.Key.StartsWith(type)).Select(p => p.Value).ToHashSet();
                foreach (var f in Fields(c.GetType()).OrderBy(f => targets.Contains(f.Name) ? 0 : f.Name.EndsWith("Text") ? 2 : 1))
                    FillField(c, f, depth, made);
            }
            // Only buttons made in this call are checked. The true argument lets an inactive label
            // count, so a button that already has a text child gets no second one.
            foreach (var b in made.OfType<Button>())
                if (b.GetComponentInChildren<TMP_Text>(true) == null) Obj("Text", b.transform).AddComponent<TextMeshProUGUI>();
            // Runs last, once every field and label of c is set.
            Content.After(c);
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            // Base types first, stopping at the first type outside the game assembly (such as
            // MonoBehaviour). DeclaredOnly then yields each field once, in base-to-derived order.
            for (var t = type; t != null && t.Assembly == Game; t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        // "Type.field" by the component's own type when a table names it so, else by the type declaring the field.
        static string Key(Component c, FieldInfo f)
        {
            string own = c.GetType().Name + "." + f.Name;
            // Items, Skip and Inactive are checked under the component's own type, and otherwise
            // the key uses the type that declares the field, so one entry covers every subclass.
            // Parents is not consulted here; Parent looks it up by the own type alone.
            return Items.ContainsKey(own) || Skip.Contains(own) || Inactive.Contains(own) ? own : f.DeclaringType.Name + "." + f.Name;
        }

        static bool IsRef(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        static void FillField(Component c, FieldInfo f, int depth, List<Component> made)
        {
            var t = f.FieldType;
            var value = f.GetValue(c);
            string key = Key(c, f);
            if (IsRef(t))
            {
                // A reference already set, for example by a prefab or an earlier step, is kept.
                // Skip keys stay empty.
                if ((value as Object) != null || Skip.Contains(key)) return;
                var r = MakeRef(c, f.Name, t, depth, key, Parent(c, f, -1));
                if (r is Component rc) made.Add(rc);
                f.SetValue(c, r);
            }
            else if (t.IsArray && IsRef(t.GetElementType()) && (value == null || ((Array)value).Length == 0) && Items.TryGetValue(key, out var spec))
            {
                // Only empty arrays listed in Items are built. An int makes that many children of
                // the element type, named field plus index. A Type[] makes one child per listed
                // type, named after that type. Example: Castle.unlockBtns = 3 gives unlockBtns0 to
                // unlockBtns2.
                var et = t.GetElementType();
                var types = spec as Type[] ?? Enumerable.Repeat(et, (int)spec).ToArray();
                var arr = Array.CreateInstance(et, types.Length);
                for (int i = 0; i < types.Length; i++)
                {
                    var name = spec is Type[] ? types[i].Name : f.Name + i;
                    // The index lets a label array follow its buttons: unlockBtnsText element 2
                    // goes under unlockBtns element 2 when that element is a Selectable.
                    var r = MakeRef(c, name, types[i], depth, key, Parent(c, f, i));
                    if (r is Component rc) made.Add(rc);
                    arr.SetValue(r, i);
                }
                f.SetValue(c, arr);
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                // Empty art fields get a fresh empty asset named after the field.
                if ((value as Object) == null && Art.Contains(t))
                {
                    var art = (Object)Activator.CreateInstance(t);
                    art.name = f.Name;
                    f.SetValue(c, art);
                }
            }
            else f.SetValue(c, Normalize(t, value, 0));
        }

        // A "xxxText" field goes under the button or toggle "xxx" of the same component, as its label; others as Parents says.
        static Transform Parent(Component c, FieldInfo f, int index)
        {
            // The stem is the name without Text. A field named exactly Text has no stem and skips
            // this step.
            var v = f.Name.EndsWith("Text") && f.Name.Length > 4 ? Value(c, f.Name.Substring(0, f.Name.Length - 4)) : null;
            if (index >= 0 && v is Array a && index < a.Length) v = a.GetValue(index);
            if (v is Selectable s && s != null) return s.transform;
            // If the stem is not a set Selectable, Parents is tried: first the exact field, then
            // the type's "*" entry. An entry of "" makes Value return null, so the child falls
            // back to the component's own transform. That is how
            // UnitDetailPanel.unitSpriteRectTrans escapes UnitDetailPanel.*. A named parent field
            // that is still empty also falls back.
            string type = c.GetType().Name;
            if (Parents.TryGetValue(type + "." + f.Name, out var p) || Parents.TryGetValue(type + ".*", out p))
                if (Value(c, p) is Component pc && pc != null) return pc.transform;
                else if (Value(c, p) is GameObject pg && pg != null) return pg.transform;
            return c.transform;
        }

        /// <summary>
        /// Looks the field up on the runtime type. Without DeclaredOnly, GetField returns public
        /// and protected inherited fields but not private fields of a base class, so those give
        /// null.
        /// </summary>
        static object Value(Component c, string field) =>
            field.Length == 0 ? null : c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(c);

        /// <summary>
        /// The first matching check decides. GameObject fields get a bare child, and abstract types
        /// get null. Names ending in Pf or listed in PrefabFields share the cached prefab. A few
        /// standard names reuse or add the component on the owner itself. Transform fields get a
        /// new child's transform. A game type already on the owner or an ancestor is reused, so a
        /// back reference finds its manager instead of a copy. Otherwise a new child gets a new,
        /// filled component.
        /// </summary>
        static object MakeRef(Component owner, string name, Type t, int depth, string key, Transform parent)
        {
            if (t == typeof(GameObject)) return Child(name, parent, key);
            if (t.IsAbstract) return null;
            if (name.EndsWith("Pf") || PrefabFields.Contains(key)) return Prefab(t);
            // Example: a field named animator takes the Animator already on the owner's object, or
            // adds one to that object, never to a child.
            if (name == "rectTransform" || name == "canvasGroup" || name == "toggle" || name == "slider" || name == "dropdown" || name == "animator")
                return Get(owner.gameObject, t) ?? owner.gameObject.AddComponent(t);
            if (t == typeof(Transform) || t == typeof(RectTransform)) return Child(name, parent, key).transform;
            if (t.Assembly == Game)
                for (var a = owner.transform; a != null; a = a.parent)
                    if (Get(a.gameObject, t) is Component found) return found;
            var go = Child(name, parent, key);
            return depth + 1 > MaxDepth ? go.AddComponent(t) : Add(go, t, depth + 1);
        }

        static GameObject Child(string name, Transform parent, string key)
        {
            var go = Obj(name, parent);
            // The child is switched off before MakeRef adds its component, so that component waits
            // for activation like the others in Inactive.
            if (Inactive.Contains(key)) go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Searches only the components on go, inactive ones included. A subclass matches a request
        /// for its base type, and the result is null when nothing matches.
        /// </summary>
        public static Component Get(GameObject go, Type t) => Comps<Component>(go).FirstOrDefault(t.IsInstanceOfType);

        // The components on this object only.
        public static T[] Comps<T>(GameObject go) => go.GetComponentsInChildren<T>(true).Where(c => ((Component)(object)c).gameObject == go).ToArray();

        // Unity's serialized data: strings "", arrays and lists empty, serializable structs and classes filled the same way.
        public static object Normalize(Type t, object value, int depth)
        {
            if (t == typeof(string)) return value ?? "";
            if (t.IsArray)
            {
                var et = t.GetElementType();
                // An existing array is normalized in place and the same array is returned. string
                // is not plain, so null elements of a string[] become "".
                var a = (Array)value ?? Array.CreateInstance(et, 0);
                if (!IsPlain(et)) for (int i = 0; i < a.Length; i++) a.SetValue(Normalize(et, a.GetValue(i), depth + 1), i);
                return a;
            }
            // A list is created only when null; its elements are left untouched.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return value ?? Activator.CreateInstance(t);
            // Stops below depth 4 and returns any type outside the game assembly unchanged,
            // whatever it holds.
            if (IsPlain(t) || depth > 4 || t.Assembly != Game || !t.IsSerializable || t.IsAbstract) return value;
            if (value == null)
            {
                // A class without a parameterless constructor stays null.
                if (t.IsValueType || t.GetConstructor(Type.EmptyTypes) == null) return null;
                value = Activator.CreateInstance(t);
            }
            // For a struct, value is a box, so SetValue writes into the box that is returned.
            // Private fields of base classes are not reached here, unlike in Fields.
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    f.SetValue(value, Normalize(f.FieldType, f.GetValue(value), depth + 1));
            return value;
        }

        /// <summary>
        /// Types Normalize never descends into. Value types count as plain only outside the game
        /// assembly, so game structs are still walked field by field.
        /// </summary>
        static bool IsPlain(Type t) => t.IsPrimitive || t.IsEnum || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
            || t.Assembly != Game && t.IsValueType;

        // Art the project would take from its assets: empty placeholders.
        public static T Blank<T>(string name) where T : Object, new() => new T { name = name };
    }
}
