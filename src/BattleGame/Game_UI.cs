/*
 * UI pieces used during a battle. BattleCommandBtn is one command button: UpdateBtn binds a unit,
 * a skill or state-effect id and a click handler, and hovering shows the name and description
 * popup and marks the skill's range cells, which are cleared on exit or click. BattleMenu is the
 * pause panel with continue, setting and retreat buttons, localized labels, and DOTween show and
 * hide animations that start from and return to a corner. BattleResourceRewardItem shows one
 * resource reward and scales it in.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using TbsFramework.Units;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BattleGame
{
    public class BattleCommandBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Button actionBtn;
        public Image commandIcon;
        public RectTransform rectTransform;

        /// <summary>
        /// Bound by UpdateBtn; hovering before the first UpdateBtn uses the default values.
        /// </summary>
        Unit targetUnit;
        bool passiveSkill;
        int skillID;
        /// <summary>
        /// Tracks hover so UpdateBtn can refresh the popup and marked cells while the pointer is
        /// still over the button.
        /// </summary>
        bool showingSkillInfo;
        Action clickEvent;
        /// <summary>
        /// Cells this button has marked; HideSkillSelectedCells unmarks them and empties the list.
        /// </summary>
        List<TbsFramework.Cells.Cell> markCells;

        private void Awake()
        {
            markCells = new List<TbsFramework.Cells.Cell>(8);
        }

        private void Start()
        {
            actionBtn.onClick.AddListener(OnCommandBtnClick);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            showingSkillInfo = true;
            ShowSkillInfo();
            ShowSkillSelectedCells();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            showingSkillInfo = false;
            HideSkillInfo();
            HideSkillSelectedCells();
        }

        public void UpdateBtn(Unit commandTarget, bool passiveSkill, int skillID, bool interactable, Action onClick)
        {
            SetState(interactable);
            // passiveSkill switches the icon, name and description lookups from skill data to
            // state-effect data for the same id.
            commandIcon.sprite = passiveSkill ? MonoSingleton<GameSpriteDatabase>.Instance.GetStateEffectIcon(skillID) : MonoSingleton<GameSpriteDatabase>.Instance.GetSkillIcon(skillID);
            this.targetUnit = commandTarget;
            this.passiveSkill = passiveSkill;
            this.skillID = skillID;
            this.clickEvent = onClick;

            if (showingSkillInfo)
            {
                ShowSkillInfo();
                // Hides before showing again; otherwise the old skill's cells would stay marked
                // and the new ones would be appended to markCells.
                HideSkillSelectedCells();
                ShowSkillSelectedCells();
            }
        }

        public void SetState(bool interactable)
        {
            actionBtn.interactable = interactable;
        }

        private void OnCommandBtnClick()
        {
            // Clears the hover state first, so the popup and marks are gone before the click
            // handler runs. A null handler only closes them.
            showingSkillInfo = false;
            HideSkillInfo();
            HideSkillSelectedCells();
            clickEvent?.Invoke();
        }

        private void ShowSkillInfo()
        {
            string name = passiveSkill ? SkillDatabase.GetStateEffectName(skillID) : SkillDatabase.GetSkillName(skillID);
            string description = passiveSkill ? SkillDatabase.GetStateEffectDescription(skillID) : SkillDatabase.GetSkillDescription(skillID);
            MonoSingleton<UIMain>.Instance.PopInfo(name, description, transform.position, false);
        }

        private void HideSkillInfo()
        {
            MonoSingleton<UIMain>.Instance.ClosePopInfo();
        }

        private void ShowSkillSelectedCells()
        {
            // Passive skills, the charge skill and the battle command mark no cells, and the move
            // skill passes these checks but marks nothing either.
            if (passiveSkill)
                return;

            if(skillID == MonoSingleton<SkillDatabase>.Instance.chargeSkillID 
                || skillID == MonoSingleton<SkillDatabase>.Instance.battleCommandID
                )
            {
                return;
            }

            if (skillID != MonoSingleton<SkillDatabase>.Instance.moveSkillID)
            {
                Skill skill = MonoSingleton<SkillDatabase>.Instance.GetSkillByID(skillID);
                // The range is measured from the bound unit's current cell.
                MonoSingleton<SkillDatabase>.Instance.ForeachSkillRangeCells(targetUnit.Cell, skill.targetConfig, (c) =>
                {
                    markCells.Add(c);
                });
                for (int i = 0, length = markCells.Count; i < length; i++)
                {
                    markCells[i].MarkAsSkillArea();
                }
            }
        }

        private void HideSkillSelectedCells()
        {
            for (int i = 0, length = markCells.Count; i < length; i++)
            {
                markCells[i].UnMark();
            }
            markCells.Clear();
        }
    }

    public class BattleMenu : MonoBehaviour
    {
        public RectTransform root;
        public Button continueBtn;
        public Button settingBtn;
        public Button exitBattleBtn;

        TextMeshProUGUI continueBtnText;
        TextMeshProUGUI settingBtnText;
        TextMeshProUGUI exitBattleBtnText;

        /// <summary>
        /// Kept so that a new Show or Hide can kill a running tween before starting its own.
        /// </summary>
        Tween scaleAnim;
        Tween moveAnim;

        /// <summary>
        /// Hidden rest position, recomputed on each Hide from the UI size. For example, a 1920 by
        /// 1080 UI gives startX 910 and startY -440, near the bottom-right corner.
        /// </summary>
        float startX;
        float startY;

        private void Start()
        {
            // Continue shrinks the panel back to the corner. Setting slides it off to the left at
            // full size and opens the settings panel.
            continueBtn.onClick.AddListener(() => Hide(true));
            settingBtn.onClick.AddListener(() =>
            {
                Hide(false);
                MonoSingleton<GameSettingUI>.Instance.SetState(true, 0.15f);
            });
            exitBattleBtn.onClick.AddListener(() =>
            {
                // The first main mission gets its own confirmation text and returns to the start
                // menu instead of the city.
                string info = LeanLocalization.GetTranslationText(MonoSingleton<GameMain>.Instance.CurrentMissionIsFirstMainMission ? "RetreatConfirmInfoOnFirstMainMission" : "RetreatConfirmInfo");
                Action confirmEvent = () =>
                {
                    // Camera movement is turned off before the battle is left.
                    MonoSingleton<GameMain>.Instance.SetCameraMoveState(false);
                    // The abandoned battle's rewards are dropped, as at a battle end, so the next battle starts clean.
                    MonoSingleton<BattleRewardSystem>.Instance.Clear();
                    if (MonoSingleton<GameMain>.Instance.CurrentMissionIsFirstMainMission)
                    {
                        MonoSingleton<GameMain>.Instance.ExitCurrentBattleEnterStartMenu();
                    }
                    else
                    {
                        // RecoveryUnit runs only on the city path, and before the battle is left.
                        MonoSingleton<GameMain>.Instance.RecoveryUnit();
                        MonoSingleton<GameMain>.Instance.ExitCurrentBattleEnterCity(false);
                    }
                };
                MonoSingleton<UIMain>.Instance.ShowConfirmPanel(info, confirmEvent, null);
            });

            continueBtnText = continueBtn.GetComponentInChildren<TextMeshProUGUI>();
            settingBtnText = settingBtn.GetComponentInChildren<TextMeshProUGUI>();
            exitBattleBtnText = exitBattleBtn.GetComponentInChildren<TextMeshProUGUI>();
            // Unsubscribed in OnDestroy, so the handler is not called on a destroyed menu.
            LeanLocalization.OnLocalizationChanged += OnLanguageChange;

            OnLanguageChange();
            // A duration of 0 hides the panel at once when it starts.
            Hide(true, 0);
        }

        private void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= OnLanguageChange;
        }

        void OnLanguageChange()
        {
            continueBtnText.text = LeanLocalization.GetTranslationText("Continue");
            settingBtnText.text = LeanLocalization.GetTranslationText("Setting");
            exitBattleBtnText.text = LeanLocalization.GetTranslationText("Retreat");
        }

        /// <summary>
        /// Kills any running tween, then grows the panel to full scale at the local origin.
        /// </summary>
        public void Show(float animDuration = 0.15f)
        {
            KillPanelAnim();
            this.gameObject.SetActive(true);
            scaleAnim = root.DOScale(Vector3.one, animDuration);
            moveAnim = root.DOLocalMove(Vector3.zero, animDuration);
        }

        public void Hide(bool backToStart = true, float animDuration = 0.15f)
        {
            KillPanelAnim();

            startX = MonoSingleton<UIMain>.Instance.UIWidth * 0.5F - 50;
            startY = MonoSingleton<UIMain>.Instance.UIHeight * -0.5F + 100;
            // Off-screen to the left: a 1920 UI width and a 400 root width give -960 - 200 =
            // -1160, fully past the left edge.
            float endPosX = backToStart ? startX : MonoSingleton<UIMain>.Instance.UIWidth * -0.5F - root.sizeDelta.x * 0.5F;
            float endPosY = backToStart ? startY : 0;

            if (backToStart)
            {
                scaleAnim = root.DOScale(Vector3.zero, animDuration);
            }
            moveAnim = root.DOLocalMove(new Vector3(endPosX, endPosY, 0), animDuration);
            // Only the move tween deactivates the panel. After either kind of hide, the panel is
            // reset to zero scale at the corner, so the next Show always grows from there.
            moveAnim.onComplete = OnHideAnimComplete;
        }

        private void OnHideAnimComplete()
        {
            this.gameObject.SetActive(false);
            root.localScale = Vector3.zero;
            root.localPosition = new Vector3(startX, startY, 0);
        }

        /// <summary>
        /// DOTween's Kill does not fire onComplete by default, so a hide cut short by Show never
        /// deactivates the panel.
        /// </summary>
        void KillPanelAnim()
        {
            if (scaleAnim != null) scaleAnim.Kill();
            if (moveAnim != null) moveAnim.Kill();
        }
    }

    public class BattleResourceRewardItem : MonoBehaviour
    {
        public Image bgFrame;
        public TextMeshProUGUI resourceIconText;
        public TextMeshProUGUI resourceCountText;
        public float scaleInAnimDuration = 0.1f;

        Tween scaleInAnim;

        /// <summary>
        /// Kills the tween so it stops animating the transform of a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            if (scaleInAnim != null)
                scaleInAnim.Kill();
        }

        /// <summary>
        /// Starts at zero scale and grows to full size over scaleInAnimDuration.
        /// </summary>
        public void Init(ResourceType type, int count)
        {
            bgFrame.sprite = MonoSingleton<GameSpriteDatabase>.Instance.GetBattleRewardResourceFrame(type);
            resourceIconText.text = type.ToIconText();
            resourceCountText.text = count.ToString();
            this.transform.localScale = Vector3.zero;
            scaleInAnim = transform.DOScale(Vector3.one, scaleInAnimDuration);
        }
    }


}
