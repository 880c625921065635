/*
 * Keeps three tiers of offered quests drawn from QuestPool: tier 0 has three slots, tier 1 two and
 * tier 2 one. Each TimeMoves call counts down every tier's timer, refills a tier once its timer
 * drops below 0, and resets that timer to the tier's period. CurrentQuest and Pointers are static
 * so the UI and SaveManager can read them.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestManager : MonoBehaviour
{
    private int[] QuestTimer;
    [SerializeField]
    private QuestPool QuestPool;
    public static Quest[][] CurrentQuest;

    //刷新周期：2~4
    readonly int[] RefreshPeriod = new int[] { 2, 4, 3 };

    /// <summary>
    /// Each tier's first UI slot: 0, 3 and 5 follow from the tier sizes 3, 2 and 1.
    /// </summary>
    public static readonly int[] Pointers = new int[] { 0, 3, 5 };

    void Awake()
    {
        CurrentQuest = new Quest[3][];
        for (int i = 0; i < 3; i++)
        {
            CurrentQuest[i] = new Quest[3-i];
        }

        QuestTimer = new int[3];
    }

    public int[] ReturnQuestTimer()
    {
        return QuestTimer;
    }

    public void TimeMoves()
    {
        for (int QuestType = 0; QuestType < 3; QuestType++)
        {
            // Timers start at 0, so the first day refills every tier. After that, a tier with
            // period 2 refreshes on every third call.
            QuestTimer[QuestType]--;

            if (QuestTimer[QuestType] < 0)
            {
                RefreshQuest(QuestType);
            }
        }
    }
    public void RefreshQuest(int QuestType)
    {
        Quest[] Quests = new Quest[0];
        Quest[] CurrentQuests = CurrentQuest[QuestType];
        if (QuestType == 0)
        {
            Quests = QuestPool.NormalQuests;
        }
        if (QuestType == 1)
        {
            Quests = QuestPool.LargeQuests;
        }
        if (QuestType == 2)
        {
            Quests = QuestPool.SpecialQuests;
        }
        for (int i = 0; i < CurrentQuests.Length ; i++)
        {
            var index = Random.Range(0, Quests.Length);
            CurrentQuests[i] = Quests[index];
            // The tier's slot is offered again, used or not.
            BaseUIManager.Instance.QuestUI.GetChild(Pointers[QuestType] + i).GetComponent<Button>().interactable = true;
        }

        BaseUIManager.UpdateQuest();

        //重置刷新时间周期
        QuestTimer[QuestType] = RefreshPeriod[QuestType];
    }
}
