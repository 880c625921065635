/*
 * ScriptableObject holding the quest lists QuestManager draws from, one per tier.
 */
using UnityEngine;

public class QuestPool : ScriptableObject
{
    public Quest[] NormalQuests;
    public Quest[] LargeQuests;
    public Quest[] SpecialQuests;

    


}
