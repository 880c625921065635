/*
 * Repaints the base screen's resource counters and quest slots from the static state in
 * GameManager and QuestManager. Both update methods are static and go through Instance, so this
 * component's Awake must run before anything calls them. GameManager.UpdateResource calls
 * UpdateResource after every change.
 */
using BattleGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseUIManager : MonoBehaviour
{
    public static BaseUIManager Instance;

    [SerializeField]
    private Transform ResourcesUI;
    [SerializeField]
    public Transform QuestUI;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

    }

    void Start()
    {
        UpdateResource();
    }
    public static void UpdateResource()
    {
        // ResourcesUI's first two children are groups whose items are named after ResourceType
        // values; each item's second child holds the number text.
        Transform CentralUI = Instance.ResourcesUI.GetChild(0);
        Transform MiningUI = Instance.ResourcesUI.GetChild(1);
        foreach (Transform Item in CentralUI)
        {
            TextMeshProUGUI Text = Item.GetChild(1).GetComponent<TextMeshProUGUI>();
            Text.text = GameManager.GetResource(Item.name).ToString();
        }
        foreach (Transform item in MiningUI)
        {
            TextMeshProUGUI Text = item.GetChild(1).GetComponent<TextMeshProUGUI>();
            Text.text = GameManager.GetResource(item.name).ToString();
        }
    }
    public static void UpdateQuest()
    {

        for (int QuestType = 0; QuestType < 3; QuestType++)
        {
            for (int i = 0; i < 3 - QuestType; i++)
            {
                //订单序号 = 基础序号 + 偏移
                QuestSlot CurrentSlot = Instance.QuestUI.GetChild(QuestManager.Pointers[QuestType] + i).GetComponent<QuestSlot>();
                // Slots for tier t start at Pointers[t], so tier 0 uses children 0 to 2, tier 1
                // uses 3 and 4, and tier 2 uses 5.
                CurrentSlot.Quest = QuestManager.CurrentQuest[QuestType][i];
    
                Quest CurrentQuest = CurrentSlot.Quest;
                if(CurrentQuest != null)
                {
                    CurrentSlot.transform.GetComponentInChildren<Text>().text = CurrentQuest.Name + "\n" + CurrentQuest.Description;
                }
            }
        }
    }
}
