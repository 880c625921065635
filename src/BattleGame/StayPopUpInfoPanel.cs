/*
 * Keeps a scrolling log of still popup items, capped at maxInfoItemCount with the oldest despawned
 * first, and fades the whole panel with DOTween. New info or the wake button fades the panel in
 * and resets an idle timer. When fadeOutAfterIdle is on and the panel has stayed fully visible for
 * fadeOutAfterIdleDuration seconds, it fades out.
 */
using DG.Tweening;
using Lean.Pool;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BattleGame
{
    public class StayPopUpInfoPanel : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public ScrollRect scrollView;
        public Button wakeUpBtn;

        [Header("动画配置")]
        public bool fadeOutAfterIdle;
        public int maxInfoItemCount = 30;
        public float fadeOutAfterIdleDuration = 5;
        public float fadeOutDuration = 0.75f;
        public float fadeInDuration = 0.25f;

        /// <summary>
        /// Holds items in arrival order. The panel owns them and despawns them, since still items
        /// never despawn themselves.
        /// </summary>
        private Queue<PopUpInfoItem> infoItems;

        private EventSystem eventSystem;

        private float idleCounter;

        private Tween panelFadeAnim;

        private void Start()
        {
            wakeUpBtn.onClick.AddListener(() =>
            {
                idleCounter = 0;
                PanelFade(false);
            });
            infoItems = new Queue<PopUpInfoItem>(maxInfoItemCount);
            eventSystem = EventSystem.current;
        }
        private void OnDestroy()
        {
            while (infoItems.Count > 0)
            {
                LeanPool.Despawn(infoItems.Dequeue());
            }
        }
        private void Update()
        {
            // The timer only runs while alpha is exactly 1, so it pauses during fades and while
            // the panel is hidden.
            if (!fadeOutAfterIdle || canvasGroup.alpha != 1)
            {
                return;
            }
            // While the wake button is selected the panel counts as in use, and the timer stays at
            // zero.
            if (eventSystem.currentSelectedGameObject == wakeUpBtn.gameObject)
            {
                idleCounter = 0;
                return;
            }
            idleCounter += Time.deltaTime;
            if (idleCounter >= fadeOutAfterIdleDuration)
            {
                PanelFade(true);
            }
        }

        public void PopInfo(string info)
        {
            // Read before adding the new item. 0 is the bottom of a vertical ScrollRect, so a view
            // within 10% of the bottom follows new lines.
            bool wasAtBottom = scrollView.verticalNormalizedPosition <= 0.1f;
            if (infoItems.Count >= maxInfoItemCount)
            {
                LeanPool.Despawn(infoItems.Dequeue());
            }
            infoItems.Enqueue(MonoSingleton<PopUpInfoManager>.Instance.PopUpInfo(info, scrollView.content));
            LayoutRebuilder.ForceRebuildLayoutImmediate(scrollView.content);
            if (wasAtBottom)
            {
                // Set after the rebuild so the position applies to the new content height; the
                // near-zero value keeps the view at the bottom.
                scrollView.verticalNormalizedPosition = 0.0001f;
            }
            idleCounter = 0;
            PanelFade(false);
        }

        private void PanelFade(bool fadeOut)
        {
            // Killing the running tween stops two fades from driving alpha at once, such as a
            // fade-in started during a fade-out.
            if (panelFadeAnim != null)
            {
                panelFadeAnim.Kill();
            }
            panelFadeAnim = canvasGroup.DOFade(fadeOut ? 0 : 1, fadeOut ? fadeOutDuration : fadeInDuration);
        }
    }
}
