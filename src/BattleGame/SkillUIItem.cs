using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace BattleGame
{
    /// <summary>
    /// Hover tooltip for an icon that stands for either a skill or a status effect; UpdateIcon must
    /// run first so isSkill and id are set.
    /// </summary>
    public class SkillUIItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image skillIcon;

        private bool isSkill;
        private int id;

        /// <summary>
        /// The id is looked up in the skill tables or the effect tables, depending on the isSkill
        /// flag.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (isSkill)
            {
                UIMain.Instance.PopInfo(SkillDatabase.GetSkillName(id),
                    SkillDatabase.GetSkillDescription(id),
                   skillIcon.transform.position, false);
            }
            else
            {
                UIMain.Instance.PopInfo(SkillDatabase.GetStateEffectName(id),
                    SkillDatabase.GetStateEffectDescription(id),
                    skillIcon.transform.position, false);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            UIMain.Instance.ClosePopInfo();
        }

        //技能和状态都可以公用这个方法
        public void UpdateIcon(bool isSkill, int id)
        {
            this.isSkill = isSkill;
            this.id = id;
            skillIcon.sprite = isSkill ? GameSpriteDatabase.Instance.GetSkillIcon(id) : GameSpriteDatabase.Instance.GetStateEffectIcon(id);
        }
    }
}
