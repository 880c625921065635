/*
 * Shows one status-effect icon with its remaining duration and a hover popup. UpdateInfo must run
 * before any hover, because it fills the title and description the popup shows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace BattleGame
{
    public class StateEffectUIItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image icon;
        public TextMeshProUGUI lifeText;

        private string title, description;
        
        public void UpdateInfo(int id, int life)
        {
            // A negative life means no duration: the title gets no suffix and the text is empty.
            // For example, life 3 gives the title "Name(3)", with the 3 colored, and the label
            // "3".
            var noDuration = life < 0;
            var lifeSuffix = noDuration ? "" : "(" + GameMain.GetStringWithColor(life.ToString(),GameColorDatabase.Instance.stateEffectRemainLife) + ")";
            title = SkillDatabase.GetStateEffectName(id) + lifeSuffix;
            description = SkillDatabase.GetStateEffectDescription(id);
            icon.sprite = GameSpriteDatabase.Instance.GetStateEffectIcon(id);
            lifeText.text = noDuration ? "" : life.ToString();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            UIMain.Instance.PopInfo(title, description, icon.transform.position, false);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            UIMain.Instance.ClosePopInfo();
        }
    }
}
