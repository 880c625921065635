/*
 * Writes and reads numbered save files under Application.persistentDataPath and shows each slot's
 * date, level and file name on this object's children. Save gathers facility levels, miner counts,
 * quests, quest timers and the current level into a SaveFile. Load writes these back into
 * BaseManager, QuestManager and GameManager, then repaints the quest and facility panels. Each
 * file holds the SaveFile JSON on its first line, then one quest JSON per line.
 */
using BattleGame;
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

public class SaveManager : MonoBehaviour
{

    Transform[] SaveSlotList;
    void Awake()
    {
        // The slots are this object's children: child i shows save file i.
        SaveSlotList = transform.Cast<Transform>().ToArray();
    }
    private void OnEnable()
    {
        UpdateSaveUI();
    }

    void UpdateSaveUI()
    {

        for (int Index = 0; Index < SaveSlotList.Length; Index++)
        {
            // An empty slot keeps the texts the scene gave it.
            if (!File.Exists(SavePath(Index)))
            {
                continue;
            }
            SaveFile SaveFile = ReadSaveFile(Index);
            var SlotTexts = SaveSlotList[Index].GetComponentsInChildren<TextMeshProUGUI>();
            // Assumes the slot's TextMeshPro texts come in hierarchy order: date, level, name.
            var TimestampUI = SlotTexts[0];
            var LevelUI = SlotTexts[1];
            var FileNameUI = SlotTexts[2];

            TimestampUI.text = SaveFile.Timestamp.ToString("yyyy.MM.dd");
            LevelUI.text = SaveFile.CurrentLevel.ToString();
            // Shows the name ReadSaveFile assigns, such as SaveFile2, not any text from the file.
            FileNameUI.text = SaveFile.name;
        }

    }
    public void Load(int Index)
    {
        SaveFile SaveFile = ReadSaveFile(Index);
        // Facilities are looked up by the panel names BaseManager indexed; the "城堡" level is
        // stored as BarracksLevel.
        BaseManager.Instance.Facilities["城堡"].Level = SaveFile.BarracksLevel;
        BaseManager.Instance.Facilities["监牢"].Level = SaveFile.PrisonLevel;
        BaseManager.Instance.Facilities["矿坑"].Level = SaveFile.MineLevel;
        BaseManager.Instance.MineralsMiner = SaveFile.MineralsMiner;
        BaseManager.Instance.CrystalsMiner = SaveFile.CrystalsMiner;
        QuestManager.CurrentQuest = SaveFile.CurrentQuests;
        // The timers are copied into QuestManager's own array rather than replacing it.
        SaveFile.QuestTimer.CopyTo(FindObjectOfType<QuestManager>().ReturnQuestTimer(), 0);
        GameManager.Instance.CurrentLevel = SaveFile.CurrentLevel;
        BaseUIManager.UpdateQuest();
        // Hidden panels repaint when they are shown (Facility.OnEnable).
        foreach (var Facility in FindObjectsOfType<Facility>())
        {
            Facility.UpdateUI();
        }
    }

    public void Save(int Index)
    {
        SaveFile SaveFile = ScriptableObject.CreateInstance<SaveFile>();
        SaveFile.BarracksLevel = BaseManager.Instance.Facilities["城堡"].Level;
        SaveFile.PrisonLevel = BaseManager.Instance.Facilities["监牢"].Level;
        SaveFile.MineLevel = BaseManager.Instance.Facilities["矿坑"].Level;
        SaveFile.MineralsMiner = BaseManager.Instance.MineralsMiner;
        SaveFile.CrystalsMiner = BaseManager.Instance.CrystalsMiner;
        SaveFile.CurrentQuests = QuestManager.CurrentQuest;
        // This stores QuestManager's live timer array itself, not a copy.
        SaveFile.QuestTimer = FindObjectOfType<QuestManager>().ReturnQuestTimer();
        SaveFile.Timestamp = DateTime.Now;
        SaveFile.CurrentLevel = GameManager.Instance.CurrentLevel;
        // The JSON, then each quest on a line of its own, tier after tier; the Timestamp is the file's
        // write time (see SaveFile).
        File.WriteAllLines(SavePath(Index), SaveFile.CurrentQuests.SelectMany(Quests => Quests).Select(Quest => JsonUtility.ToJson(Quest, false))
            .Prepend(JsonUtility.ToJson(SaveFile, false)));
        // Sets the write time to the recorded Timestamp, which ReadSaveFile reads back as the save
        // date.
        File.SetLastWriteTime(SavePath(Index), SaveFile.Timestamp);
        UpdateSaveUI();
    }

    string SavePath(int Index)
    {
        return Application.persistentDataPath + "/SaveFile" + Index;
    }

    SaveFile ReadSaveFile(int Index)
    {
        SaveFile SaveFile = ScriptableObject.CreateInstance<SaveFile>();
        string[] Lines = File.ReadAllLines(SavePath(Index));
        // Only the first line is the SaveFile JSON; the Timestamp and quests are set from the file
        // time and the later lines.
        JsonUtility.FromJsonOverwrite(Lines[0], SaveFile);
        SaveFile.name = "SaveFile" + Index;
        SaveFile.Timestamp = File.GetLastWriteTime(SavePath(Index));
        // Tier t's quests are lines 1 + Pointers[t] onwards, 3 - t of them.
        SaveFile.CurrentQuests = QuestManager.Pointers.Select((Pointer, QuestType) => Lines.Skip(1 + Pointer).Take(3 - QuestType).Select(JsonUtility.FromJson<Quest>).ToArray()).ToArray();
        return SaveFile;
    }
}
