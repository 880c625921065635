// Stand-in for RPGTalk, which no registry serves: steps through the lines of a dialogue text through the project's callbacks.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RpgtalkElement
{
    public string speakerName;
    public string dialogText;
}

// Text format: one line per dialogue line, "<speaker sign>:<content key>" split at the first ':' (both trimmed;
// no ':' means no speaker). Blank lines are skipped. lineToStart/lineToBreak are 1-based file line numbers
// (inclusive); "0" means no limit.
public class RPGTalk : MonoBehaviour
{
    public TextAsset txtToParse;
    public string lineToStart = "0";
    public string lineToBreak = "0";
    public bool autoPass;
    public TextMeshProUGUI dialogerObj;
    public TextMeshProUGUI textUIObj;
    public Func<bool> passKeyDownEvent;
    public Func<string, string> dialogerNameGetter;
    public Func<string, string> dialogueContentGetter;
    public Action<string> onNextDialogue;
    public Action onDialogueEnd;
    public List<RpgtalkElement> rpgtalkElements = new List<RpgtalkElement>();
    public int cutscenePosition;

    bool talking;
    float shownFor;

    public void NewTalk()
    {
        rpgtalkElements.Clear();
        var lines = txtToParse.text.Split('\n');
        int start = Math.Max(int.Parse(lineToStart), 1), end = int.Parse(lineToBreak);
        for (int n = start; n <= lines.Length && (end <= 0 || n <= end); n++)
        {
            var line = lines[n - 1].Trim();
            if (line.Length == 0) continue;
            int colon = line.IndexOf(':');
            rpgtalkElements.Add(new RpgtalkElement
            {
                speakerName = colon < 0 ? "" : line.Substring(0, colon).Trim(),
                dialogText = line.Substring(colon + 1).Trim()
            });
        }
        talking = true;
        cutscenePosition = -1;
        PassCurrent();
    }

    public void PassCurrent()
    {
        if (!talking) return;
        if (++cutscenePosition >= rpgtalkElements.Count) { EndTalk(); return; }
        var e = rpgtalkElements[cutscenePosition];
        shownFor = 0;
        onNextDialogue?.Invoke(e.speakerName);
        var speaker = dialogerNameGetter != null ? dialogerNameGetter(e.speakerName) : e.speakerName;
        var content = (dialogueContentGetter != null ? dialogueContentGetter(e.dialogText) : e.dialogText).Replace("\\n", "\r\n");
        if (dialogerObj != null) dialogerObj.text = speaker;
        // Sets the whole line at once, whereas RPGTalk types it out letter by letter at its text
        // speed.
        if (textUIObj != null) textUIObj.text = content;
    }

    public void EndTalk(bool forceEnd = false)
    {
        if (!talking) return;
        talking = false;
        onDialogueEnd?.Invoke();
    }

    void Update()
    {
        if (!talking) return;
        shownFor += Time.deltaTime;
        bool pass = passKeyDownEvent != null && passKeyDownEvent();
        if (pass || Input.GetKeyDown(KeyCode.Space) || autoPass && shownFor >= 3f) PassCurrent();
    }
}
