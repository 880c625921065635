using BattleGame;
using TMPro;
using UnityEngine;

public class SaveManager : MonoBehaviour
{

    Transform[] SaveSlotList;
    void Awake()
    {
        // GetComponentsInChildren includes this object's own Transform as well as every nested
        // child.
        SaveSlotList = GetComponentsInChildren<Transform>();
    }
    private void OnEnable()
    {
    }

    void UpdateSaveUI()
    {

        // ScriptableObjects are meant to be built with ScriptableObject.CreateInstance rather than
        // new.
        SaveFile SaveFile = new SaveFile();
        foreach (var SaveSlot in SaveSlotList)
        {
            var temp = SaveSlot.GetComponentsInChildren<TextMeshProUGUI>();
            var TimestampUI = temp[0];
            var LevelUI = temp[1];
            var FileNameUI = temp[2];

            TimestampUI.text = SaveFile.Timestamp.ToString("yyyy.MM.dd");
            LevelUI.text = SaveFile.CurrentLevel.ToString();
            FileNameUI.text = SaveFile.name;
        }

    }
    public void Load(int Index)
    {

    }

    public void Save(int Index)
    {

    }
}
