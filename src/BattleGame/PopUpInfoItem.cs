/*
 * Shows one pooled text popup. Init fills the text, resets alpha and the counters, and stores the
 * timings. Update then waits stayDuration seconds of unscaled time, moves the item upward while
 * fading it, and after moveUpDuration seconds hands it to the completion callback. An item with
 * zero speed or zero duration never moves or fades, and it stays until its owner removes it.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class PopUpInfoItem : MonoBehaviour
    {
        public RectTransform rectTransform;
        public TextMeshProUGUI infoText;
        public CanvasGroup canvasGroup;

        private float stayDuration;
        private float moveUpSpeed;
        private float moveUpDuration;

        /// <summary>
        /// Called once with this item when the move ends; Update stops after that because
        /// moveUpCounter has reached moveUpDuration.
        /// </summary>
        private Action<PopUpInfoItem> onMoveCompleted;

        private float stayCounter;
        private float moveUpCounter;
        private void Update()
        {
            if (moveUpSpeed == 0 || moveUpDuration == 0 || moveUpCounter >= moveUpDuration)
            {
                return;
            }
            stayCounter += Time.unscaledDeltaTime;
            if (stayCounter >= stayDuration)
            {
                // Once the stay ends, the item is reparented to the UIMain root so it leaves the
                // layout it was spawned under. SetParent keeps world position by default, so the
                // move starts from where the item sat.
                if (transform.parent != UIMain.Instance.transform)
                {
                    transform.SetParent(UIMain.Instance.transform);
                }
                transform.localPosition += Vector3.up * moveUpSpeed;
                // Alpha drops by elapsed seconds, so with moveUpDuration 1 it goes from 1 to about
                // 0 as the move ends. The upward offset is added per frame, not per second.
                canvasGroup.alpha -= Time.unscaledDeltaTime;
                moveUpCounter += Time.unscaledDeltaTime;
                if (moveUpCounter >= moveUpDuration)
                {
                    onMoveCompleted?.Invoke(this);
                }
            }
        }

        public void Init(string info, float stayDuration = 1, float moveUpSpeed = 1, float moveUpDuration = 1, Action<PopUpInfoItem> onMoveCompleted = null)
        {
            infoText.text = info;
            canvasGroup.alpha = 1;
            // Rebuilt so the item's size fits the new text before the parent layout is rebuilt.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            this.stayDuration = stayDuration;
            this.moveUpSpeed = moveUpSpeed;
            this.moveUpDuration = moveUpDuration;
            this.onMoveCompleted = onMoveCompleted;
            // Both counters are reset so that a pooled instance reused from an earlier popup plays
            // its timing from the start.
            stayCounter = 0;
            moveUpCounter = 0;
        }
    }
}
