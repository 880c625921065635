// The host's typed commands in place of mouse, keyboard and screen: show, click, rclick, hover, leave, key, scroll, set, wait, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BattleGame;
using TbsFramework.Grid.GridStates;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Each typed line is parsed into a command and carried out through EngineLoop and Input; every
    /// command that acted is then followed by Settle, so the next line sees a quiet game.
    /// </summary>
    static class Commands
    {
        /// <summary>
        /// Every message and show listing goes to this writer.
        /// </summary>
        public static TextWriter Out = Console.Out;
        /// <summary>
        /// Set by quit; nothing in this class sets it back.
        /// </summary>
        public static bool QuitTyped;
        /// <summary>
        /// SettleTime is the run after every acting command; MaxSettle caps, in seconds of
        /// simulated frames, how long Settle waits on a busy game.
        /// </summary>
        const float SettleTime = 0.5f, MaxSettle = 30f;
        /// <summary>
        /// Indexed by the number in "&lt;sprite=N&gt;" when Clean turns tags into text: 3 becomes
        /// [Money], and any index from 9 upward is dropped.
        /// </summary>
        static readonly string[] Icons = { "NaiFuDiSi", "LiLiSi", "HeKaDi", "Money", "Capture", "Mineral", "MagicPower", "Slave", "Squad" };

        // Shift typed with `key` stays held through the next command, as a player holds it while clicking.
        static KeyCode? heldModifier;

        /// <summary>
        /// The modifier is taken and cleared before the line runs, so it lasts for exactly one
        /// command. For example, "key LeftShift" sets it, then "click X" runs with Shift held and
        /// releases it in finally, even if the click throws.
        /// </summary>
        public static void Execute(string line)
        {
            var modifier = heldModifier;
            heldModifier = null;
            try { ExecuteLine(line); }
            finally { if (modifier is KeyCode held) Input.SetKeyHeld(held, false); }
        }

        static void ExecuteLine(string line)
        {
            // Only the first space splits the line, so the argument keeps its inner spaces, such
            // as an input field's text.
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            bool acted;
            // Command words are case-insensitive.
            switch (parts[0].ToLowerInvariant())
            {
                // Show only reads the game, so it returns without settling.
                case "show": Show(); return;
                case "click": acted = Click(arg, 0); break;
                case "rclick": acted = Click(arg, 1); break;
                case "hover": acted = Hover(arg, true); break;
                case "leave": acted = Hover(arg, false); break;
                case "key": acted = Key(arg); break;
                case "scroll": acted = Scroll(arg); break;
                case "set": acted = Set(arg); break;
                case "wait":
                    // Invariant culture means "0.5" parses the same on any locale; negative or
                    // unparsable values are refused.
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) || s < 0) { Out.WriteLine("usage: wait SECONDS"); return; }
                    EngineLoop.Run(s);
                    return;
                case "quit": QuitTyped = true; return;
                default: Out.WriteLine($"unknown command: {parts[0]} (show, click, rclick, hover, leave, key, scroll, set, wait, quit)"); return;
            }
            // A refused or failed command does not advance the game at all.
            if (acted) Settle();
        }

        // A few frames so tweens end, then on while a scene changes or the battle plays by itself (AI turn, automatic actions).
        static void Settle()
        {
            // Always runs 0.5 s. Only while Busy does it step frame by frame, up to MaxSettle, and
            // then it runs another 0.5 s so the end of that activity also settles.
            EngineLoop.Run(SettleTime);
            if (!Busy()) return;
            for (float t = 0; t < MaxSettle && Busy(); t += EngineLoop.FrameTime) EngineLoop.Step();
            EngineLoop.Run(SettleTime);
        }

        /// <summary>
        /// Busy while a fade or a scene load is visible. In a running, unfinished battle it is also
        /// busy while input is blocked, a turn is ending or battle events execute, but not while a
        /// dialogue or the confirm panel waits for the player.
        /// </summary>
        static bool Busy()
        {
            var ui = UIMain.Instance;
            if (ui == null) return false;
            if (ui.maskImage.gameObject.activeInHierarchy || ui.sceneLoader.activeInHierarchy) return true;
            var grid = BattleScene.Grid;
            if (grid == null || !grid.BattleRunning || grid.GameFinished || DialogueOpen(ui) || ui.confirmPanel.activeInHierarchy) return false;
            return grid.CellGridState is CellGridStateBlockInput || grid.EndingTurn
                || Object.FindObjectOfType<BattleEvents>() is BattleEvents e && e.Executing;
        }

        static bool DialogueOpen(UIMain ui) => ui.DialogueInst != null && ui.DialogueInst.gameObject.activeInHierarchy;

        // ---- finding objects ----

        static string Strip(string name) => name.Replace("(Clone)", "");

        /// <summary>
        /// Compares segments from the last one backwards against the object and its parents, so a
        /// path may start anywhere: "Panel/Cost" matches .../Main/Panel/Cost. Each segment matches
        /// the name with or without "(Clone)".
        /// </summary>
        static bool Matches(GameObject go, string[] segments)
        {
            var t = go.transform;
            for (int i = segments.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != segments[i] && Strip(t.name) != segments[i]) return false;
            return true;
        }

        static GameObject Find(string name, bool visibleOnly = true)
        {
            if (name.Length == 0) { Out.WriteLine("a name is needed"); return null; }
            if (name.StartsWith("@")) return UnitAt(name);
            var m = Regex.Match(name, @"^(.+)#(\d+)$");
            var segments = (m.Success ? m.Groups[1].Value : name).Trim('/').Split('/');
            var all = EngineLoop.AllGameObjects().Where(g => Matches(g, segments)).ToList();
            var shown = all.Where(Visible).OrderBy(Order).ToList();
            if (m.Success)
            {
                int k = int.Parse(m.Groups[2].Value);
                if (k >= 1 && k <= shown.Count) return shown[k - 1];
                Out.WriteLine($"no object named {name}");
                return null;
            }
            // With visibleOnly false, a single match anywhere is returned even when hidden; one
            // visible match still wins over several hidden ones.
            if (shown.Count == 1 || !visibleOnly && all.Count == 1) return shown.Count == 1 ? shown[0] : all[0];
            if (shown.Count > 1) Out.WriteLine($"ambiguous name {name}: {name}#1 to {name}#{shown.Count}, or a longer path");
            else if (all.Count > 0) Out.WriteLine($"refused: {name} is not on the screen");
            else Out.WriteLine($"no object named {name}");
            return null;
        }

        // "@x,y": the unit standing on the battle cell (x, y).
        static GameObject UnitAt(string name)
        {
            // The coordinates are compared as text after trimming, so "@1, 0" finds cell 1,0;
            // anything but exactly two parts finds nothing.
            var xy = name.Substring(1).Split(',');
            var cell = Cells().FirstOrDefault(c => xy.Length == 2 && $"{c.OffsetCoord.x},{c.OffsetCoord.y}" == $"{xy[0].Trim()},{xy[1].Trim()}");
            if (cell?.CurrentUnit != null) return cell.CurrentUnit.gameObject;
            Out.WriteLine($"no unit at {name.Substring(1)}");
            return null;
        }

        /// <summary>
        /// The full path from the root, with "(Clone)" removed from every name.
        /// </summary>
        static string Path(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Insert(0, Strip(t.name));
            return string.Join("/", names);
        }

        // Hierarchy order: sibling indices from the root, roots in creation order.
        static string Order(GameObject go)
        {
            // Builds keys such as "000002/000000/000003/", one six-digit index per level from the
            // root down, so plain string order equals hierarchy order.
            var key = "";
            for (var t = go.transform; t != null; t = t.parent)
            {
                // Root objects are numbered by their position in EngineLoop.AllGameObjects, and
                // children by their sibling index.
                int i = t.parent == null ? EngineLoop.AllGameObjects().ToList().IndexOf(t.gameObject) : IndexIn(t);
                key = i.ToString("D6") + "/" + key;
            }
            return key;
        }

        /// <summary>
        /// Returns -1 only if t is not found among its parent's children.
        /// </summary>
        static int IndexIn(Transform t)
        {
            for (int i = 0; i < t.parent.childCount; i++) if (t.parent.GetChild(i) == t) return i;
            return -1;
        }

        // The shortest end of the path that names this object alone among the objects on the screen ("#k": k-th of equal paths).
        static string ShortName(GameObject go, List<GameObject> shown)
        {
            // Tries the last 1, 2, ... segments and keeps the first suffix that matches no more
            // shown objects than the full path does. When several objects share the full path,
            // "#k" follows the same Order that Find uses for "#k", so the name given back resolves
            // to this object.
            var names = Path(go).Split('/');
            var same = shown.Where(g => Matches(g, names)).OrderBy(Order).ToList();
            for (int k = 1; k <= names.Length; k++)
            {
                var seg = names.Skip(names.Length - k).ToArray();
                if (shown.Count(g => Matches(g, seg)) == same.Count)
                    return string.Join("/", seg) + (same.Count > 1 ? "#" + (same.IndexOf(go) + 1) : "");
            }
            return string.Join("/", names);
        }

        // Active, not scaled to nothing, and not slid off the screen (UI positions are screen pixels, as on an overlay canvas,
        // whose size is kept whatever the resolution).
        static bool Visible(GameObject go)
        {
            // Inactive objects are never visible.
            if (!go.activeInHierarchy) return false;
            var ui = UIMain.Instance;
            // The bounds are the larger of the screen size and the UI's own size.
            float width = Math.Max(Screen.width, ui != null ? ui.UIWidth : 0), height = Math.Max(Screen.height, ui != null ? ui.UIHeight : 0);
            for (var t = go.transform; t != null; t = t.parent)
            {
                // Any ancestor scaled below 0.01 on x or y hides the object.
                if (Math.Abs(t.localScale.x) < 0.01f || Math.Abs(t.localScale.y) < 0.01f) return false;
                // Only RectTransforms with a positive size are checked. For example, with a width
                // of 1920, a rect 100 wide centred at x 2000 starts at 1950, which is at least
                // 1919.5, so it is off screen.
                if (t is RectTransform r && (r.sizeDelta.x > 0 || r.sizeDelta.y > 0))
                {
                    var p = r.position;
                    float hw = r.sizeDelta.x / 2 * Math.Abs(r.lossyScale.x), hh = r.sizeDelta.y / 2 * Math.Abs(r.lossyScale.y);
                    if (r.sizeDelta.x > 0 && (p.x - hw >= width - 0.5f || p.x + hw <= 0.5f)) return false;
                    if (r.sizeDelta.y > 0 && (p.y - hh >= height - 0.5f || p.y + hh <= 0.5f)) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Objects with a Collider are treated as world objects: they get simulated pointer presses
        /// instead of UI events.
        /// </summary>
        static bool IsWorld(GameObject go) => go.GetComponent<Collider>() != null;

        static bool Under(GameObject go, GameObject root)
        {
            for (var t = go.transform; t != null; t = t.parent) if (t.gameObject == root) return true;
            return false;
        }

        // The game's full-screen blockers, modal panels and lock overlays.
        static bool Refused(GameObject target, string name)
        {
            // The checks run in order and the first reason found is reported. The confirm panel
            // and a dialogue still allow targets inside themselves.
            string why = null;
            var ui = UIMain.Instance;
            if (ui != null)
            {
                if (ui.maskImage.gameObject.activeInHierarchy) why = "the screen is fading";
                else if (ui.sceneLoader.activeInHierarchy) why = "a scene is loading";
                else if (ui.totalBlock.activeInHierarchy) why = "the screen is blocked by an animation";
                else if (ui.confirmPanel.activeInHierarchy && !Under(target, ui.confirmPanel)) why = "the confirm panel is open";
                else if (DialogueOpen(ui) && !Under(target, ui.DialogueInst.gameObject)) why = "a dialogue is playing";
                // The battle's result screen covers the field and the battle's buttons.
                else if (!ui.confirmPanel.activeInHierarchy && !DialogueOpen(ui) && ui.BattleUIInst != null
                    && ui.BattleUIInst.resultUI.gameObject.activeInHierarchy && !Under(target, ui.BattleUIInst.resultUI.gameObject)) why = "the result screen covers the battle";
            }
            // Locks and interactability are checked only when no screen-wide blocker applies.
            if (why == null && Locked(target)) why = name + " is locked";
            if (why == null && target.GetComponent<Selectable>() is Selectable s && !s.IsInteractable()) why = name + " is not interactable";
            if (why != null) Out.WriteLine("refused: " + why);
            return why != null;
        }

        // A lock overlay ("lockPanel" of a component here or above) covers the object.
        static bool Locked(GameObject target)
        {
            // Walks from the target up to the root; on each object, any MonoBehaviour with a
            // public lockPanel field holding an active GameObject counts as a lock.
            for (var t = target.transform; t != null; t = t.parent)
                foreach (var c in SceneBuilder.Comps<MonoBehaviour>(t.gameObject))
                    if (c.GetType().GetField("lockPanel")?.GetValue(c) is GameObject l && l != null && l.activeInHierarchy) return true;
            return false;
        }

        // ---- input ----

        static bool Click(string name, int button)
        {
            // A refused target prints its reason in Refused and makes the command a no-op.
            var target = Find(name);
            if (target == null || Refused(target, name)) return false;
            // A world click sets the pointer over the target and presses the button, leaving the
            // game's own input handling to react during Settle.
            if (IsWorld(target))
            {
                EngineLoop.PointerOverUI = false;
                EngineLoop.PointerOver = target;
                Input.PressMouseButton(button);
                return true;
            }
            // As Unity's event system: the click goes to the first object up the hierarchy that takes clicks.
            var handlers = new IPointerClickHandler[0];
            // Stops at the first object going up that has any click handler; every handler on that
            // object gets the event.
            for (var t = target.transform; t != null && handlers.Length == 0; t = t.parent) handlers = SceneBuilder.Comps<IPointerClickHandler>(t.gameObject);
            // A right click on the UI needs no handler: it presses mouse button 1 with the pointer
            // over the UI.
            if (button == 0 && handlers.Length == 0) { Out.WriteLine($"refused: {name} is not a button or toggle"); return false; }
            if (button == 0 && handlers[0] is Selectable sel && !sel.IsInteractable()) { Out.WriteLine($"refused: {name} is not interactable"); return false; }
            EngineLoop.PointerOver = null;
            EngineLoop.PointerOverUI = true;
            if (button == 1) Input.PressMouseButton(1);
            else Guard(() => { foreach (var h in handlers) h.OnPointerClick(new PointerEventData(EventSystem.current)); });
            return true;
        }

        static bool Hover(string name, bool enter)
        {
            // Leaving also accepts a hidden object, since an object may vanish while the pointer
            // is over it.
            var target = Find(name, enter);
            if (target == null) return false;
            if (IsWorld(target))
            {
                EngineLoop.PointerOverUI = false;
                // Leaving only clears the pointer target when it is this object.
                if (enter) EngineLoop.PointerOver = target;
                else if (EngineLoop.PointerOver == target) EngineLoop.PointerOver = null;
                return true;
            }
            EngineLoop.PointerOver = null;
            // After an enter the pointer stays over the UI until a leave.
            EngineLoop.PointerOverUI = enter;
            Guard(() =>
            {
                // Entering an object enters its parents too, as in Unity's event system.
                for (var t = target.transform; t != null; t = t.parent)
                    if (enter) foreach (var h in SceneBuilder.Comps<IPointerEnterHandler>(t.gameObject)) h.OnPointerEnter(new PointerEventData(EventSystem.current));
                    else foreach (var h in SceneBuilder.Comps<IPointerExitHandler>(t.gameObject)) h.OnPointerExit(new PointerEventData(EventSystem.current));
            });
            return true;
        }

        static bool Key(string name)
        {
            // Enum.TryParse also accepts numbers, so an all-digit name is rejected; digit keys go
            // by their KeyCode names, such as Alpha5.
            if (!Enum.TryParse<KeyCode>(name, true, out var key) || name.All(char.IsDigit))
            {
                Out.WriteLine($"unknown key {name} ({string.Join(", ", Enum.GetNames(typeof(KeyCode)))})");
                return false;
            }
            // Only LeftShift is held until the next command; every other key is a single press.
            if (key == KeyCode.LeftShift) { Input.SetKeyHeld(key, true); heldModifier = key; }
            else Input.PressKey(key);
            return true;
        }

        static bool Scroll(string amount)
        {
            // The pointer is taken off the UI, so the wheel goes to the world view.
            if (!float.TryParse(amount, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) { Out.WriteLine("usage: scroll AMOUNT"); return false; }
            EngineLoop.PointerOverUI = false;
            Input.SetAxis("Mouse ScrollWheel", v);
            return true;
        }

        // A slider, toggle, dropdown or input field as a player would set it; or OBJECT.field for an inspector value.
        static bool Set(string arg)
        {
            // The value keeps its inner spaces, so an input field can be given a whole sentence.
            var parts = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) { Out.WriteLine("usage: set NAME VALUE"); return false; }
            string name = parts[0], value = parts[1].Trim();
            int dot = name.LastIndexOf('.');
            // A dotted name means OBJECT.field only when no object's path matches the whole name.
            // For example, "SkillTester.useSkill" goes to SetField("SkillTester", "useSkill",
            // ...), and "A.B.c" looks for object "A.B".
            if (dot > 0 && !EngineLoop.AllGameObjects().Any(g => Matches(g, name.Trim('/').Split('/'))))
                return SetField(name.Substring(0, dot), name.Substring(dot + 1), value);
            var target = Find(name);
            // Controls face the same refusals as clicks, while inspector fields do not.
            if (target == null || Refused(target, name)) return false;
            EngineLoop.PointerOverUI = true;
            bool ok = true;
            Guard(() =>
            {
                // The first control found whose value parses wins, checked in the order slider,
                // toggle, dropdown, input field; a value no control accepts ends in a refusal.
                if (target.GetComponent<Slider>() is Slider slider && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) slider.value = f;
                else if (target.GetComponent<Toggle>() is Toggle toggle && Bool(value) is bool b) toggle.isOn = b;
                else if (target.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown && Option(dropdown, value) is int i) dropdown.value = i;
                else if (target.GetComponent<TMP_InputField>() is TMP_InputField input) { input.text = value; input.onEndEdit.Invoke(value); }
                else ok = false;
            });
            if (!ok) Out.WriteLine($"refused: {name} takes no value {value}");
            return ok;
        }

        static bool SetField(string objectName, string field, string value)
        {
            // Hidden objects are allowed. The first component with a public field of that name is
            // used: bools go through Bool, enums are parsed ignoring case, and other types go
            // through Convert in invariant culture.
            var target = Find(objectName, false);
            if (target == null) return false;
            foreach (var c in SceneBuilder.Comps<MonoBehaviour>(target))
            {
                var f = c.GetType().GetField(field);
                if (f == null) continue;
                try { f.SetValue(c, f.FieldType == typeof(bool) ? Bool(value) : f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value, true)
                    : Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture)); }
                catch (Exception) { Out.WriteLine($"refused: {objectName}.{field} takes no value {value}"); return false; }
                return true;
            }
            Out.WriteLine($"no field {field} on {objectName}");
            return false;
        }

        /// <summary>
        /// Accepts on, true or 1 and off, false or 0 in any case; anything else gives null.
        /// </summary>
        static bool? Bool(string v) => v.ToLowerInvariant() switch { "on" or "true" or "1" => true, "off" or "false" or "0" => false, _ => null };

        static int? Option(TMP_Dropdown d, string v)
        {
            // A number in range is taken as an index before any option text, so on a three-option
            // dropdown "2" picks index 2 even if an option's text is "2".
            if (int.TryParse(v, out var i) && i >= 0 && i < d.options.Count) return i;
            int k = d.options.FindIndex(o => string.Equals(o.text, v, StringComparison.OrdinalIgnoreCase));
            return k >= 0 ? k : null;
        }

        // An exception in a click handler is logged and the game goes on, as in Unity.
        static void Guard(Action a)
        {
            // The exception is added to EngineLoop.Errors and printed to standard error, and the
            // command still counts as having acted.
            try { a(); }
            catch (Exception e) { EngineLoop.Errors.Add(e); Console.Error.WriteLine(e); }
        }

        // ---- show ----

        static string Clean(string text) => Regex.Replace(Regex.Replace(text ?? "", @"<sprite=(\d+)>", m =>
                int.TryParse(m.Groups[1].Value, out var i) && i < Icons.Length ? $"[{Icons[i]}]" : ""), "<[^>]*>", "")
            .Replace("\r\n", " | ").Replace("\n", " | ").Trim();

        /// <summary>
        /// Lists the visible controls and texts under each visible root, printing a section header
        /// each time the section changes, and then the battle and audio summaries.
        /// </summary>
        static void Show()
        {
            var shown = EngineLoop.AllGameObjects().Where(Visible).ToList();
            var lines = new List<(string section, string line)>();
            // Each text component is printed once: a control's label uses up the texts of its
            // children, so they are not listed again as separate text lines.
            var used = new HashSet<Component>();
            foreach (var root in shown.Where(g => g.transform.parent == null)) Walk(root, Strip(root.name), lines, used, shown);
            string last = null;
            foreach (var (section, line) in lines)
            {
                if (section != last) Out.WriteLine($"[{last = section}]");
                Out.WriteLine("  " + line);
            }
            ShowBattle();
            ShowAudio();
        }

        /// <summary>
        /// UI Text and screen TMP texts count; world-space TextMeshPro does not.
        /// </summary>
        static bool IsText(Component c) => c is Text || c is TMP_Text && !(c is TextMeshPro);
        static string TextOf(Component c) => Clean(c is Text t ? t.text : ((TMP_Text)c).text);

        // The controls and texts of an object and its children, in hierarchy order; a child of a "...Layer" opens a section.
        static void Walk(GameObject go, string section, List<(string, string)> lines, HashSet<Component> used, List<GameObject> shown)
        {
            if (!Visible(go)) return;
            // The direct children of an object whose name ends in "Layer" start a new section
            // named after the child.
            if (go.transform.parent != null && go.transform.parent.name.EndsWith("Layer")) section = Strip(go.name);
            string name = null;
            // Computed lazily, so ShortName runs only for objects that print a line.
            string Name() => name ??= ShortName(go, shown);
            // Joins with " / " every visible, not yet used, non-empty text in this object and its
            // children.
            string Label() => string.Join(" / ", go.GetComponentsInChildren<Component>().Where(c => IsText(c) && Visible(c.gameObject) && used.Add(c))
                .Select(TextOf).Where(t => t.Length > 0));
            string Off(Selectable sel) => (sel.IsInteractable() ? "" : " (disabled)") + (Locked(go) ? " (locked)" : "");
            string line = null;
            // An object with several controls is listed once, as the first in the order button,
            // toggle, slider, dropdown, input field.
            if (go.GetComponent<Button>() is Button b) line = $"button {Name()} \"{Label()}\"{Off(b)}";
            else if (go.GetComponent<Toggle>() is Toggle tg) line = $"toggle {Name()} {(tg.isOn ? "on" : "off")} \"{Label()}\"{Off(tg)}";
            else if (go.GetComponent<Slider>() is Slider sl) line = $"slider {Name()} {sl.value.ToString("0.##", CultureInfo.InvariantCulture)} \"{Label()}\"{Off(sl)}";
            else if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dd)
                line = $"dropdown {Name()} {dd.value}: {(dd.value < dd.options.Count ? Clean(dd.options[dd.value].text) : "")} "
                    + $"[{string.Join(" | ", dd.options.Select(o => Clean(o.text)))}] \"{Label()}\"{Off(dd)}";
            else if (go.GetComponent<TMP_InputField>() is TMP_InputField inf) line = $"input {Name()} \"{inf.text}\" \"{Label()}\"{Off(inf)}";
            if (line != null) lines.Add((section, line));
            // Texts on the object itself that no label took are printed as separate text lines.
            foreach (var c in SceneBuilder.Comps<Component>(go))
                if (IsText(c) && used.Add(c) && TextOf(c) is string text && text.Length > 0) lines.Add((section, $"text {Name()}: {text}"));
            // Children are visited in sibling order, so the listing follows the hierarchy.
            foreach (Transform child in go.transform) Walk(child.gameObject, section, lines, used, shown);
        }

        static List<BattleCell> Cells()
        {
            var grid = BattleScene.Grid;
            return grid == null ? new List<BattleCell>() : grid.GetComponentsInChildren<BattleCell>().ToList();
        }

        /// <summary>
        /// Prints nothing outside a battle; before the battle runs the line says "preparing".
        /// </summary>
        static void ShowBattle()
        {
            var grid = BattleScene.Grid;
            if (grid == null) return;
            var cells = Cells();
            string state = grid.CellGridState?.GetType().Name ?? "none";
            var cam = Camera.main;
            string view = FormattableString.Invariant($", camera {cam.transform.position.x:0.##},{cam.transform.position.y:0.##} size {cam.orthographicSize:0.##}")
                + (GameMain.Instance.CameraMovable ? "" : " (locked)");
            Out.WriteLine(grid.BattleRunning
                ? $"[battle] turn {grid.CurrentTurn}, player {grid.CurrentPlayerNumber}, {state}{(grid.GameFinished ? ", finished" : "")}{view}"
                : $"[battle] preparing, {state}{view}");
            // Rows are printed from the highest y down and cells from left to right, so a row at
            // y=-1 comes last.
            foreach (var row in cells.GroupBy(c => (int)c.OffsetCoord.y).OrderByDescending(g => g.Key))
                Out.WriteLine($"  y={row.Key}: " + string.Join(" | ", row.OrderBy(c => c.OffsetCoord.x).Select(Describe)));
            // The floating numbers over the field (world texts, which the screen list leaves out).
            var floating = Object.FindObjectsOfType<PopInfo>().Select(p => Clean(p.infoText.text)).ToList();
            if (floating.Count > 0) Out.WriteLine("  floating: " + string.Join(", ", floating));
        }

        // The music that plays and the one-shot sounds played since the last show.
        static void ShowAudio()
        {
            // Prints nothing when there is no audio manager, or when there is no music and no
            // sound was played.
            var audio = AudioManager.Instance;
            var played = DigitalRuby.SoundManagerNamespace.SoundManager.Played;
            if (audio == null || audio.bgmPlayer.clip == null && played.Count == 0) return;
            var music = audio.bgmPlayer.clip == null ? "none" : $"{audio.bgmPlayer.clip.name} {(audio.bgmPlayer.isPlaying ? "playing" : "stopped")}"
                + FormattableString.Invariant($", volume {audio.bgmPlayer.volume:0.##}");
            Out.WriteLine($"[audio] music {music}" + (played.Count == 0 ? "" : "; sounds: "
                + string.Join(", ", played.Select(p => p.clip.name + FormattableString.Invariant($" ({p.volume:0.##})")))));
            // Clearing the list means each show only reports sounds played since the last one.
            played.Clear();
        }

        /// <summary>
        /// A mark is added when the cell mask's colour lies within 0.02 of a palette colour, summed
        /// over r, g and b; palette colours that close together can add several marks.
        /// </summary>
        static string Describe(BattleCell cell)
        {
            var parts = new List<string> { cell.name };
            var db = GameColorDatabase.Instance;
            var marks = new (Color, string)[]
            {
                (db.cellReachable, "reachable"), (db.cellPath, "path"), (db.cellMouseHover, "hover"), (db.cellSkill, "skill-range"),
                (db.cellSkillAct, "skill-area"), (db.cellHero, "hero-slot"), (db.cellSolider, "soldier-slot"), (db.cellAuxiliary, "auxiliary-slot"),
            };
            var col = cell.maskSR.color;
            foreach (var (c, mark) in marks)
                if (Math.Abs(c.r - col.r) + Math.Abs(c.g - col.g) + Math.Abs(c.b - col.b) < 0.02f) parts.Add("{" + mark + "}");
            if (BattleScene.Grid.GameEndCondition != null && BattleScene.Grid.GameEndCondition.IsBattleWinCell(cell)) parts.Add("{target}");
            if (cell.treasureBox != null) parts.Add("chest");
            // When the cell holds no units, battle units without a cell whose x and y equal the
            // cell's position are shown instead.
            var units = cell.CurrentUnits.Count > 0 ? cell.CurrentUnits : new List<TbsFramework.Units.Unit>(Object.FindObjectsOfType<BattleUnit>()
                .Where(u => u.Cell == null && u.transform.position.x == cell.transform.position.x && u.transform.position.y == cell.transform.position.y));
            foreach (BattleUnit u in units.OfType<BattleUnit>())
            {
                var states = new Dictionary<int, int>();
                // Filled with each state's key and its remaining life, printed as "key:value".
                u.GetAllStateEffectLife(states);
                parts.Add($"{u.unitID} p{u.PlayerNumber} hp {u.HitPoints}/{u.TotalHitPoints} x{u.heapCount} tp {u.tp}/{u.TotalTP} ap {u.ActionPoints} mp {u.MovementPoints}"
                    + (u.capture ? " captive" : "") + (states.Count > 0 ? " states " + string.Join(",", states.Select(e => $"{e.Key}:{e.Value}")) : ""));
            }
            return string.Join(" ", parts);
        }
    }
}
