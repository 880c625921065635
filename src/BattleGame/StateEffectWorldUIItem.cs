/*
 * World-space icon for one state effect on a unit, showing its sprite and the turns left. Hovering
 * opens a pop-up through UIMain with the effect's name, remaining life and description, and
 * leaving or disabling the icon closes it. The showing flag lets UpdateState refresh a pop-up that
 * is already open with the new data.
 */
using UnityEngine;
using TMPro;
using System.Text;

namespace BattleGame
{
    public class StateEffectWorldUIItem : MonoBehaviour
    {
        public SpriteRenderer effectIcon;
        public TextMeshPro remainTimeText;
        [Tooltip("图片宽度加状态间空白")]
        public float iconWidth;

        int stateID;
        int remainLife;
        bool showing;

        void OnMouseOver()
        {
            ShowStateInfo();
        }

        void OnMouseExit()
        {
            HideStateInfo();
        }

        void OnDisable()
        {
            // Closes a pop-up this item opened, so it does not stay on screen after the icon is
            // hidden.
            if(showing)
            {
                HideStateInfo();
            }
        }

        /// <summary>
        /// 查找并更新图标
        /// </summary>
        /// <param name="stateID"></param>
        /// <param name="remainLife">-1表示永久</param>
        public void UpdateState(int stateID, int remainLife)
        {
            this.stateID = stateID;
            this.remainLife = remainLife;
            effectIcon.sprite = GameSpriteDatabase.Instance.GetStateEffectIcon(stateID);
            // Zero or negative life, including -1 for permanent, shows no number.
            remainTimeText.text = remainLife > 0 ? remainLife.ToString() : "";
            if (showing)
            {
                // Pops up again so an open pop-up shows the new state and life.
                ShowStateInfo();
            }
        }

        void ShowStateInfo()
        {
            showing = true;
            UIMain.Instance.PopInfo(SkillDatabase.GetStateEffectName(stateID) + RemainLifeStr(), 
                SkillDatabase.GetStateEffectDescription(stateID), transform.position);
        }

        void HideStateInfo()
        {
            showing = false;
            UIMain.Instance.ClosePopInfo();
        }

        string RemainLifeStr() {
            // E.g. life 3 gives "(3)" with the digit coloured; a permanent effect gives an empty
            // suffix.
            if(remainLife > 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("(");
                sb.Append(GameMain.GetStringWithColor(remainLife.ToString(), GameColorDatabase.Instance.stateEffectRemainLife));
                sb.Append(")");
                return sb.ToString();
            }
            else {
                return "";
            }
        }
    }
}
