/*
 * Runs the save/load slot panel. OpenAsSavePanel or OpenAsLoadPanel sets the mode and decides
 * whether slot 0 is shown, then fades the panel in. Slot clicks come back through DataSoltClick,
 * which saves or loads through the PlayerDatabase singleton, asking before it overwrites a filled
 * slot. PlayerDatabase raises onPlayerDataChanged after each save, and the panel then refreshes
 * only that slot. Hiding fades alpha to 0, and the GameObject is deactivated only when that fade
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Lean.Localization;
using TMPro;

namespace BattleGame
{
    public class PlayerDataPanel : MonoSingleton<PlayerDataPanel>
    {
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI titleText;
        public Button clostBtn;
        public PlayerDataSoltItem[] dataSolts;

        private State currentState;

        public override void Awake()
        {
            base.Awake();
            // Starts hidden. A near-instant fade to alpha 0 runs, and its completion callback
            // deactivates the GameObject.
            this.SetActive(false, 0.01f);
        }

        private void Start()
        {
            // The close button hides the panel with the default 0.15 second fade.
            this.clostBtn.onClick.AddListener(() => this.SetActive(false));

            for (int i = 0, length = this.dataSolts.Length; i < length; i++)
            {
                // Each slot gets its array position as its index, so dataSolts[i] shows and acts
                // on save slot i.
                this.dataSolts[i].Init(i, this.DataSoltClick);
            }

            // Refreshes the matching slot whenever PlayerDatabase.SaveData writes one. The handler
            // is removed in OnDestroy.
            MonoSingleton<PlayerDatabase>.Instance.onPlayerDataChanged += this.UpdateDataSolt;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            MonoSingleton<PlayerDatabase>.Instance.onPlayerDataChanged -= this.UpdateDataSolt;
        }

        #region 操作

        /// <summary>
        /// 自动也是0，跳过0位创建手动存档位置，所以手动存档位置从1开始到10
        /// </summary>
        enum State
        {
            Save = 0,
            Load,
        }

        /// <summary>
        /// The save slot index is used directly as the array position, so dataSolts must have an
        /// entry for every index SaveData is called with.
        /// </summary>
        private void UpdateDataSolt(int index) => this.dataSolts[index].UpdateInfo();

        private void DataSoltClick(int soltIndex)
        {
            switch (this.currentState)
            {
                case State.Save:
                    // An empty slot is saved at once. A filled slot first shows a confirm panel
                    // with the localized "CoverDataTips" text, and its cancel action is null.
                    if (MonoSingleton<PlayerDatabase>.Instance.CheckDataIsEmptyByIndex(soltIndex))
                    {
                        this.SaveData(soltIndex);
                    }
                    else
                    {
                        MonoSingleton<UIMain>.Instance.ShowConfirmPanel(LeanLocalization.GetTranslationText("CoverDataTips"),
                            () => this.SaveData(soltIndex), null);//在大框除以外绑定"确定覆盖"操作）
                    }

                    break;
                case State.Load:
                    this.LoadData(soltIndex);
                    break;
            }
        }

        private void SaveData(int soltIndex)
        {
            MonoSingleton<PlayerDatabase>.Instance.SaveData(soltIndex);
        }

        private void LoadData(int soltIndex)
        {
            // In load mode, a click on an empty slot does nothing.
            if (MonoSingleton<PlayerDatabase>.Instance.CheckDataIsEmptyByIndex(soltIndex))
            {
                return;
            }

            // The panel fades out, then GameMain loads the slot with a callback that leaves the
            // start menu and city UI.
            this.SetActive(false, 0.15f);
            MonoSingleton<GameMain>.Instance.LoadGame(soltIndex, () =>
            {
                MonoSingleton<UIMain>.Instance.LeaveUI(UIType.StartMenu);
                MonoSingleton<UIMain>.Instance.LeaveUI(UIType.City);
            });
        }

        #endregion

        #region 可见性

        public void OpenAsSavePanel()
        {
            // The mode is set before SetActive because SetActive calls UpdateTitle, which reads
            // currentState.
            this.currentState = State.Save;
            // In save mode slot 0, the auto-save slot, is hidden, so it can't be written by hand.
            // Load mode shows it again.
            this.dataSolts[0].gameObject.SetActive(false);
            this.SetActive(true, 0.15f);
        }

        public void OpenAsLoadPanel()
        {
            this.currentState = State.Load;
            this.dataSolts[0].gameObject.SetActive(true);
            this.SetActive(true, 0.15f);
        }

        public void SetActive(bool active, float animDuration = 0.15f)
        {
            // Killing the running fade stops an earlier hide fade's callback from deactivating a
            // panel that is now being shown.
            this.KillAnim();

            float targetAlpha;
            if (active)
            {
                this.UpdateTitle();
                // The panel is activated before the fade so it is visible while alpha rises. The
                // title is refreshed first.
                base.gameObject.SetActive(active);
                targetAlpha = 1;
            }
            else
            {
                targetAlpha = 0;
            }

            fadeAnim = this.canvasGroup.DOFade(targetAlpha, animDuration);
            // Only a hide deactivates the object, and only after the fade has finished.
            fadeAnim.onComplete = () =>
            {
                if (!active)
                {
                    base.gameObject.SetActive(active);
                }
            };
        }

        private Tween fadeAnim;

        /// <summary>
        /// fadeAnim is null until the first SetActive call.
        /// </summary>
        private void KillAnim()
        {
            if (this.fadeAnim != null)
            {
                this.fadeAnim.Kill();
            }
        }

        private void UpdateTitle()
        {
            var titleKey = this.currentState == State.Save ? "SaveTitle" : "LoadTitle";
            this.titleText.text = LeanLocalization.GetTranslationText(titleKey);
        }

        #endregion
    }
}
