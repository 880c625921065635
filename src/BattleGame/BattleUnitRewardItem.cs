/*
 * Shows one unit entry in the battle reward list. Init fills in the frame, the unit's sprite and
 * the count, then grows the item from zero to full scale; OnDestroy kills that tween if the item
 * is removed mid-animation.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class BattleUnitRewardItem : MonoBehaviour
    {
        public Image bgFrame;
        public Image unitIncon;
        public TextMeshProUGUI unitCountText;
        public float scaleInAnimDuration = 0.1f;
        private Tween scaleInAnim;

        private void OnDestroy()
        {
            if (scaleInAnim != null)
            {
                scaleInAnim.Kill();
            }
        }
        public void Init(string unitID,int count)
        { 
            bgFrame.sprite = MonoSingleton<GameSpriteDatabase>.Instance.unitRewardFrame;
            unitIncon.sprite = MonoSingleton<GameSpriteDatabase>.Instance.GetUnitWorldSprite(unitID);
            unitCountText.text = count.ToString();
            // Starting from zero scale makes each item pop in as the result screen spawns it.
            transform.localScale = Vector3.zero;
            scaleInAnim = transform.DOScale(Vector3.one, scaleInAnimDuration);
        }
    }
}
