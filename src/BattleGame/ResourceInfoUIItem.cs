/*
 * Displays one resource as its sprite icon plus a count tinted with the given color; Clear blanks
 * both texts so the slot can be reused.
 */
using TMPro;
using UnityEngine;

namespace BattleGame
{
    public class ResourceInfoUIItem : MonoBehaviour
    {
        public TextMeshProUGUI iconText;
        public TextMeshProUGUI countText;

        public void UpdateInfo(ResourceType type, int count, Color countColor)
        {
            iconText.text = type.ToIconText();
            countText.text = GameMain.GetStringWithColor(count.ToString(), countColor);
        }
        public void Clear()
        {
            iconText.text = "";
            countText.text = "";
        }
    }
}
