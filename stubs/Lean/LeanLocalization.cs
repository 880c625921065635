// Stand-in for Lean Localization, which no registry serves: key -> text tables per language, loaded from CSV by the host.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        public static event Action OnLocalizationChanged;
        // Language name -> (key -> text), in the CSV's column order.
        public static Dictionary<string, Dictionary<string, string>> CurrentLanguages { get; } = new Dictionary<string, Dictionary<string, string>>();
        static string current;

        public static string GetTranslationText(string name, string fallback = null, bool replaceTokens = true) =>
            name != null && current != null && CurrentLanguages.TryGetValue(current, out var texts) && texts.TryGetValue(name, out var text) ? text : fallback;

        public static void SetCurrentLanguageAll(string newLanguage)
        {
            current = newLanguage;
            OnLocalizationChanged?.Invoke();
        }

        // Host hook. Header "Key,<lang1>,<lang2>...", then one row per key (RFC 4180 quoting); an empty cell is a
        // missing translation. Replaces all tables; the first language becomes current. Raises no event.
        public void LoadCsv(string csvText)
        {
            var rows = ParseCsv(csvText);
            CurrentLanguages.Clear();
            for (int c = 1; c < rows[0].Count; c++) CurrentLanguages[rows[0][c]] = new Dictionary<string, string>();
            foreach (var row in rows.GetRange(1, rows.Count - 1))
                for (int c = 1; c < row.Count && c < rows[0].Count; c++)
                    if (row[c].Length > 0) CurrentLanguages[rows[0][c]][row[0]] = row[c];
            current = rows[0].Count > 1 ? rows[0][1] : null;
        }

        static List<List<string>> ParseCsv(string s)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = s.Length > 0 && s[0] == '\uFEFF' ? 1 : 0; i <= s.Length; i++)
            {
                char ch = i < s.Length ? s[i] : '\n';
                if (quoted)
                {
                    if (ch != '"' || i == s.Length) cell.Append(ch);
                    else if (i + 1 < s.Length && s[i + 1] == '"') { cell.Append('"'); i++; }
                    else quoted = false;
                }
                else if (ch == '"') quoted = true;
                else if (ch == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (ch == '\r') { }
                else if (ch == '\n')
                {
                    row.Add(cell.ToString()); cell.Clear();
                    if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
                    row = new List<string>();
                }
                else cell.Append(ch);
            }
            return rows;
        }
    }
}
