using UnityEngine;
using UnityEngine.UI;

public class QuestSlot : MonoBehaviour
{
    public Quest Quest;
    /// <summary>
    /// Requirements are all checked before any is paid.
    /// </summary>
    public void FinishQuest()
    {
        foreach (var RequiredResource in Quest.RequiredResource)
        {
            if (RequiredResource.Quantity > GameManager.GetResource(RequiredResource.ResourceType).Quantity)
            {
                return;
            }
        }
        foreach (var RequiredResource in Quest.RequiredResource)
        {
            // Changes quantities directly (the check above keeps them from going below 0), then
            // repaints the resource bar once.
            GameManager.GetResource(RequiredResource.ResourceType).Quantity -= RequiredResource.Quantity;
        }
        GameManager.GetResource(Quest.RewardResource.ResourceType).Quantity += Quest.RewardResource.Quantity;
        BaseUIManager.UpdateResource();
        // The slot is used once, until its tier's next refresh (QuestManager.RefreshQuest).
        GetComponent<Button>().interactable = false;
    }
}
