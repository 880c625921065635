/*
 * Base behaviour for a building popup. It provides a scale tween in and out, a localized title
 * from type, and a stack of right-click actions. SetActive pushes a close action when the popup is
 * shown and clears the stack when it is hidden. RightClickEvent pops and runs the top action only
 * after the tween has stopped. UIMain's total block is switched on while a tween runs and off in
 * its onComplete.
 */
using Lean.Localization;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace BattleGame
{
    public class PopUI : MonoBehaviour
    {
        public BuildingType type;
        public TextMeshProUGUI titleText;
        public Button closeBtn;
        public float popAnimDuration = 0.15f;

        /// <summary>
        /// 关闭之后执行的方法
        /// </summary>
        internal Action<BuildingType> onDisactive;

        private Tween popAnim;
        /// <summary>
        /// Created in Start before the first SetActive, which pushes to it or clears it.
        /// </summary>
        protected Stack<Action> rightClickEvents;

        protected virtual void Start()
        {
            if (this.closeBtn != null)
            {
                this.closeBtn.onClick.AddListener(() => this.SetActive(false));
            }

            LeanLocalization.OnLocalizationChanged += this.OnLanguageChanged;
            this.OnLanguageChanged();

            this.rightClickEvents = new Stack<Action>(2);
            // The popup starts hidden by scaling to zero and is deactivated when that finishes.
            this.SetActive(false);
        }

        protected virtual void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= this.OnLanguageChanged;
        }

        protected virtual void Update()
        {
            
        }

        public virtual void Deal()
        {

        }

        public virtual void RightClickEvent()
        {
            // Right-clicks are ignored while the tween is playing or the stack is empty.
            if (this.popAnim != null && !this.popAnim.IsPlaying() && this.rightClickEvents != null && this.rightClickEvents.Count > 0)
            {
                this.rightClickEvents.Pop()();
            }
        }
        

        public virtual void SetActive(bool active)
        {
            // A killed tween's onComplete doesn't run, so the block stays on until the new tween's
            // onComplete turns it off.
            if (this.popAnim != null) this.popAnim.Kill();

            var newScale = active ? Vector3.one : Vector3.zero;

            if (active)
            {
                // OnShow runs before the object is activated.
                OnShow();

                base.gameObject.SetActive(true);

                // Every show pushes another close action, so showing twice without hiding leaves
                // two on the stack.
                this.rightClickEvents.Push(() => this.SetActive(false));
            }
            else
            {
                this.rightClickEvents.Clear();
            }

            MonoSingleton<UIMain>.Instance.SetTotalBlockActive(true);

            this.popAnim = this.transform.DOScale(newScale, popAnimDuration);
            this.popAnim.onComplete = () =>
            {
                if (!active)
                {
                    this.gameObject.SetActive(false);

                    // Listeners are told which building's popup closed, after it has been
                    // deactivated.
                    this.onDisactive?.Invoke(this.type);
                }

                MonoSingleton<UIMain>.Instance.SetTotalBlockActive(false);
            };
        }

        protected virtual void OnShow()
        {

        }

        protected virtual void OnLanguageChanged()
        {
            if (this.titleText != null)
            {
                // The title key comes from the building type's ToLocalizationKey.
                this.titleText.text = LeanLocalization.GetTranslationText(this.type.ToLocalizationKey());
            }
        }
    }
}
