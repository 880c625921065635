/*
 * Runs the dialogue overlay for scripted conversations, feeding an RPGTalk instance its speaker
 * names, localized lines and pass input while animating portraits, the background and the text
 * panel. StartDialogue caches the battle units, fades the background in and slides the panel up,
 * and the talk starts only once that slide finishes. Each new line goes through OnNextDialogue,
 * which runs the sound cues after the speaker sign and swaps the speaking portrait between the two
 * sides. OnDialogueEnd restores music, slides everything out and calls Clear, which deactivates
 * the object and resets the per-dialogue state that StartDialogue fills again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;

namespace BattleGame
{
    public class Dialogue : MonoBehaviour
    {
        public RPGTalk rpgTalk;
        [Header("Control")]
        public float hideModiftExtraHeight;
        public Button passBtn_1;
        public Button passBtn_2;
        public Button showPanelBtn;
        public Button hidePanelBtn;
        public Button jumpBtn;
        public Toggle autoToggle;
        public TextMeshProUGUI jumpBtnText;
        public TextMeshProUGUI autoToggleText;

        [Header("Elements")]
        public Image leftDialoger;
        public Image rightDialoger;
        public Image dialogueBGColorImage;
        public Image dialogueBG;
        public Animator dialogueBGAnimCtrl;
        public RectTransform dialogueContentPanel;
        public TextMeshProUGUI dialogerNameText;
        public TextMeshProUGUI dialogueContentText;

        [Header("Anim setting")]
        public float dialogerAnimDuration = 0.15f;
        public float dialogueBGAnimDuration = 0.15f;
        public float dialogueContentPanelAnimDuration = 0.2f;

        private RectTransform leftDialogerRect;
        private RectTransform rightDialogerRect;

        /// <summary>
        /// One-shot latch set by either pass button and read once by RPGTalk through
        /// passKeyDownEvent.
        /// </summary>
        private bool passing;

        private float dialogueContentPanelHalfHeight;
        private float dialoguePanelExtraModifyHeight;

        private Tween leftDialogerMoveTween;
        private Tween rightDialogerMoveTween;
        private Tween dialogueBGColorImageTween;
        private Tween dialogueBGTween;
        private Tween dialogueContentPanelTween;
        /// <summary>
        /// Callback still owed by a panel slide that may be killed before it completes; see
        /// SetDialoguePanelState.
        /// </summary>
        private Action dialogueContentPanelOnComplete;

        private bool dialogueing;

        private string lastDialogerSign;
        private string currentDialogerSign;
        private string currentDialogueSign;

        /// <summary>
        /// Battle units keyed by unitID, used to move the camera to whoever is speaking.
        /// </summary>
        private Dictionary<string, BattleUnit> units;

        private Image lastDialoger;
        private Image currentDialoger;
        private Tween lastDialogerFadeTween;
        private Tween currentDialogerFadeTween;

        internal Action onDialogueStartFade;
        internal Action onDialogueFadeCompleted;

        /// <summary>
        /// Set by the first BGM cue of a dialogue; it makes later cues switch music differently and
        /// makes OnDialogueEnd restore the cached BGM.
        /// </summary>
        private bool alreadyPlayBGM;

        private void Awake()
        {
            // 配置 Control
            rpgTalk.passKeyDownEvent = () =>
            {
                // Reading the latch also resets it, so one click passes one line only.
                var pass = passing;
                passing = false;
                return pass;
            };
            rpgTalk.dialogerNameGetter = DialogerNameGetter;
            rpgTalk.dialogueContentGetter = DialogueContentGetter;
            rpgTalk.onNextDialogue = OnNextDialogue;
            rpgTalk.onDialogueEnd = OnDialogueEnd;

            // The auto-play choice is stored in PlayerPrefs under "AutoPlayDialogue" as 1 or 0 and
            // restored here before any dialogue runs.
            autoToggle.isOn = PlayerPrefs.GetInt("AutoPlayDialogue", 0) == 1;
            rpgTalk.autoPass = autoToggle.isOn;

            passBtn_1.onClick.AddListener(() => { passing = true; });
            passBtn_2.onClick.AddListener(() => { passing = true; });
            showPanelBtn.onClick.AddListener(() =>
            {
                dialoguePanelExtraModifyHeight = 0;
                // Collapsing or expanding re-slides the panel with the current state, so while no
                // dialogue is running it stays hidden and only the offset changes.
                SetDialoguePanelState(dialogueing);
                showPanelBtn.gameObject.SetActive(false);
                hidePanelBtn.gameObject.SetActive(true);
            });
            hidePanelBtn.onClick.AddListener(() =>
            {
                dialoguePanelExtraModifyHeight = hideModiftExtraHeight;
                SetDialoguePanelState(dialogueing);
                showPanelBtn.gameObject.SetActive(true);
                hidePanelBtn.gameObject.SetActive(false);
            });
            jumpBtn.onClick.AddListener(CloseDialogue);
            autoToggle.onValueChanged.AddListener((on) =>
            {
                PlayerPrefs.SetInt("AutoPlayDialogue", on ? 1 : 0);
                rpgTalk.autoPass = on;
            });
            showPanelBtn.gameObject.SetActive(false);
            hidePanelBtn.gameObject.SetActive(true);
            UpdateAutoAndJumpText();

            // init
            leftDialoger.TryGetComponent(out leftDialogerRect);
            rightDialoger.TryGetComponent(out rightDialogerRect);
            // The half height is read once here, so later changes to the panel's size are not
            // picked up by the slide positions.
            dialogueContentPanelHalfHeight = dialogueContentPanel.sizeDelta.y * 0.5f;
            dialoguePanelExtraModifyHeight = 0;

            LeanLocalization.OnLocalizationChanged += OnLanguageChange;
        }

        private void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= OnLanguageChange;
        }

        /// <summary>
        /// 分辨率改变后重新设置
        /// </summary>
        public void AfterResolutionChange()
        {
            // Portrait and panel positions are worked out from the UI size, so they must be
            // recomputed; a side with no sprite is moved off screen.
            SetDialogerState(true, dialogueing && leftDialoger.sprite != null);
            SetDialogerState(false, dialogueing && rightDialoger.sprite != null);
            SetDialoguePanelState(dialogueing);
        }

        private string DialogerNameGetter(string dialogerSign)
        {
            // A sign looks like "Name|B_track|S_2_clip"; only the part before the first "|" names
            // the speaker, so "A|B_x" looks up "A".
            var signParts = dialogerSign.Split("|");
            if (signParts.Length > 1)
            {
                dialogerSign = signParts[0];
            }

            if (!string.IsNullOrEmpty(dialogerSign))
            {
                return BattleUnitManager.GetBattleUnitName(dialogerSign);
            }

            return "";
        }

        private string DialogueContentGetter(string dialogueSign)
        {
            // Stored so OnLanguageChange can look the same key up again.
            currentDialogueSign = dialogueSign;
            return LeanLocalization.GetTranslationText(dialogueSign, dialogueSign + " 未设置");
        }

        private void OnNextDialogue(string dialogerSign)
        {
            // 非说话者事件
            var signParts = dialogerSign.Split("|");
            // Cues start at index 1 because index 0 is the speaker; every cue runs even when the
            // speaker does not change.
            for (int i = 1, count = signParts.Length; i < count; i++)
            {
                var cueParts = signParts[i].Split("_");
                var eventType = cueParts[0];
                if (string.Equals(eventType, "B"))
                {
                    // 语法: |B_...
                    var bgm = cueParts[1];
                    if (AudioManager.Instance.TryGetBGM(bgm, out var bgmAudio))
                    {
                        // Only the first BGM cue of a dialogue passes true as the second argument.
                        AudioManager.Instance.PlayBGM(bgmAudio, !alreadyPlayBGM);
                        alreadyPlayBGM = true;
                    }
                }
                else if (string.Equals(eventType, "S"))
                {
                    // 语法: |S_(播放次数)_...
                    var playCount = int.Parse(cueParts[1]);
                    var sound = cueParts[2];
                    if (AudioManager.Instance.TryGetSound(sound, out var soundAudio))
                    {
                        StartCoroutine(DialogueSoundIE(playCount, soundAudio));
                    }
                }
            }
            lastDialogerSign = currentDialogerSign;

            // 说话者事件
            currentDialogerSign = signParts[0];

            // An empty sign or the same speaker as before keeps the portraits as they are.
            if (string.IsNullOrEmpty(currentDialogerSign) ||
                string.Equals(lastDialogerSign, currentDialogerSign)) return;

            // 说话者渐变替换
            lastDialoger = currentDialoger;
            // The outgoing speaker's own fade is stopped before it is dimmed, so the two tweens
            // don't fight over its color.
            lastDialogerFadeTween = currentDialogerFadeTween;
            lastDialogerFadeTween?.Kill();
            if (lastDialoger != null)
            {
                lastDialogerFadeTween = lastDialoger.DOColor(GameColorDatabase.Instance.dialogerLostFocus, dialogerAnimDuration);
            }
            var currentDialogerSprite = GameSpriteDatabase.Instance.GetUnitPortrait(currentDialogerSign);
            // A new speaker takes the side opposite the previous one: the first goes left, the
            // next right, the third back to the left slot.
            var left = lastDialoger == null || lastDialoger == rightDialoger;
            currentDialoger = left ? leftDialoger : rightDialoger;
            // If that slot already shows this portrait it is only brought forward and brightened;
            // otherwise it fades out in half the time, swaps its sprite, fades in and slides on
            // screen.
            if (currentDialoger.sprite == currentDialogerSprite)
            {
                currentDialoger.transform.SetAsLastSibling();
                currentDialoger.SetNativeSize();
                currentDialogerFadeTween = currentDialoger.DOColor(Color.white, dialogerAnimDuration);
            }
            else
            {
                currentDialogerFadeTween = currentDialoger.DOFade(0, dialogerAnimDuration * 0.5f);
                currentDialogerFadeTween.onComplete += () =>
                {
                    currentDialoger.sprite = currentDialogerSprite;
                    currentDialoger.transform.SetAsLastSibling();
                    currentDialoger.SetNativeSize();
                    currentDialogerFadeTween = currentDialoger.DOColor(Color.white, dialogerAnimDuration * 0.5f);
                    SetDialogerState(left, true);
                };
            }

            // units is filled by CacheAllUnit at dialogue start; a destroyed unit compares equal
            // to null and is skipped.
            if (units.TryGetValue(currentDialogerSign, out var unit) && unit != null)
            {
                // 聚焦到单位
                GameMain.Instance.MoveCameraTo(unit.transform.position, 0.15f);
            }

            // 说话者改变播放音效
            AudioManager.Instance.PlayDialoguerChange();
        }

        private IEnumerator DialogueSoundIE(int playCount, AudioClip sound)
        {
            int playCounter = 0;
            // Repeats are spaced by the clip's length; a count of 0 or less plays nothing, and
            // StopAllCoroutines in OnDialogueEnd cuts off remaining repeats.
            WaitForSeconds soundWFS = new(sound.length);
            while (playCounter < playCount)
            {
                AudioManager.Instance.PlaySound(sound);
                playCounter++;
                yield return soundWFS;
            }
        }

        public void StartDialogue(TextAsset dialogueContent, RuntimeAnimatorController bgAnim)
        {
            StartDialogue(dialogueContent, bgAnim, 0, 0);
        }

        public void StartDialogue(TextAsset dialogueContent, RuntimeAnimatorController bgAnim, int startLine, int endLine)
        {
            gameObject.SetActive(true);

            dialogueing = true;

            CacheAllUnit();

            SetDialogueBGAnim(bgAnim);
            // Text is handed to RPGTalk only when the panel has finished sliding in.
            SetDialoguePanelState(true, () =>
            {
                rpgTalk.txtToParse = dialogueContent;
                // 传入行限制
                rpgTalk.lineToStart = startLine.ToString();
                rpgTalk.lineToBreak = endLine.ToString();
                rpgTalk.NewTalk();
            });
        }

        public void CloseDialogue()
        {
            // Moves RPGTalk to its last element before ending, which is how the skip button ends
            // the conversation at once.
            rpgTalk.cutscenePosition = rpgTalk.rpgtalkElements.Count - 1;
            rpgTalk.EndTalk(false);
        }

        private void OnDialogueEnd()
        {
            // 音乐播放
            if (alreadyPlayBGM)
            {
                AudioManager.Instance.StopAndClearCurrentBGM();
                AudioManager.Instance.PlayCacheBGM();
            }

            // anim clean
            dialogueing = false;
            currentDialoger = null;
            alreadyPlayBGM = false;
            StopAllCoroutines();
            leftDialoger.DOKill();
            rightDialoger.DOKill();
            SetDialogerState(true, false);
            SetDialogerState(false, false);
            SetDialogueBGAnim(null);
            // onDialogueStartFade fires as the slide-out begins; onDialogueFadeCompleted fires
            // after it ends and Clear has deactivated the object.
            SetDialoguePanelState(false, () =>
            {
                Clear();
                // 对话结束时的回调
                onDialogueFadeCompleted?.Invoke();
            });
            onDialogueStartFade?.Invoke();
        }

        private void Clear()
        {
            gameObject.SetActive(false);
            leftDialoger.sprite = null;
            rightDialoger.sprite = null;
            // With zero widths, a later SetDialogerState parks portraits at exactly the UI edge.
            leftDialogerRect.sizeDelta = Vector2.zero;
            rightDialogerRect.sizeDelta = Vector2.zero;
            dialogerNameText.text = "";
            dialogueContentText.text = "";
            lastDialogerSign = "";
            currentDialogerSign = "";
            currentDialogueSign = "";
            units.Clear(); // 这里只是清空了索引，并没有清除原来索引里的object数据
            lastDialoger = null;
            currentDialoger = null;
            lastDialogerFadeTween = null;
            currentDialogerFadeTween = null;
        }

        private void CacheAllUnit()
        {
            units ??= new Dictionary<string, BattleUnit>();
            var us = FindObjectsOfType<BattleUnit>();
            for (int i = 0, count = us.Length; i < count; i++)
            {
                // A repeated unitID keeps the last unit found.
                units[us[i].unitID] = us[i];
            }
        }

        /// <summary>
        /// 设置说话者状态
        /// </summary>
        /// <param name="left"></param>
        /// <param name="active">是否激活</param>
        private void SetDialogerState(bool left, bool active)
        {
            var uiWidthHalf = UIMain.Instance.UIWidth * 0.5f;
            var dialogerWidthHalf = (left ? leftDialogerRect.sizeDelta.x : rightDialogerRect.sizeDelta.x) * 0.5f;
            // With UIWidth 1920 and a 400-wide portrait, the right one moves to 760 when active
            // and to 1160 when not; the left side uses -760 and -1160.
            var modifyX = active ? uiWidthHalf - dialogerWidthHalf : uiWidthHalf + dialogerWidthHalf;
            if (left) modifyX *= -1;

            if (left)
            {
                leftDialogerMoveTween?.Kill();
                leftDialogerMoveTween = leftDialogerRect.DOLocalMoveX(modifyX, dialogerAnimDuration);
            }
            else
            {
                rightDialogerMoveTween?.Kill();
                rightDialogerMoveTween = rightDialogerRect.DOLocalMoveX(modifyX, dialogerAnimDuration);
            }
        }

        public void SetDialogueBGAnim(RuntimeAnimatorController animatorController)
        {
            dialogueBGAnimCtrl.runtimeAnimatorController = animatorController;
            dialogueBGTween?.Kill();
            dialogueBGColorImageTween?.Kill();

            // A null controller fades both background images out; any controller fades them in.
            dialogueBGColorImageTween = dialogueBGColorImage.DOFade(animatorController == null ? 0 : 1, dialogueBGAnimDuration);
            dialogueBGTween = dialogueBG.DOFade(animatorController == null ? 0 : 1, dialogueBGAnimDuration);
        }

        private void SetDialoguePanelState(bool active, Action onComplete = null)
        {
            var uiHeightHalf = UIMain.Instance.UIHeight * 0.5f;
            // With UIHeight 1080 and a 300-high panel, active gives y = -390 (minus the collapse
            // offset), and inactive gives -890, 200 units further off screen.
            var modifyY = active ? uiHeightHalf - dialogueContentPanelHalfHeight + dialoguePanelExtraModifyHeight : uiHeightHalf + dialogueContentPanelHalfHeight + 200;
            // A slide with no callback of its own carries on the one an interrupted slide still owes.
            if (onComplete == null) { onComplete = dialogueContentPanelOnComplete; }
            dialogueContentPanelOnComplete = onComplete;
            dialogueContentPanelTween?.Kill();
            dialogueContentPanelTween = dialogueContentPanel.DOLocalMoveY(-modifyY, dialogueContentPanelAnimDuration);
            // DOTween's Kill does not fire onComplete, so only the last slide invokes the callback
            // carried over to it.
            dialogueContentPanelTween.onComplete += () => { dialogueContentPanelOnComplete = null; onComplete?.Invoke(); };
        }

        /// <summary>
        /// 语言修改时更新文本
        /// </summary>
        private void OnLanguageChange()
        {
            if (!string.IsNullOrEmpty(currentDialogerSign))
            {
                dialogerNameText.text = DialogerNameGetter(currentDialogerSign);
            }
            if (!string.IsNullOrEmpty(currentDialogueSign))
            {
                // 跳过动画
                rpgTalk.PassCurrent();
                // Literal "\n" sequences in the translation become real line breaks, since the
                // text is set here directly rather than through RPGTalk.
                dialogueContentText.text = DialogueContentGetter(currentDialogueSign).Replace("\\n", "\r\n");
            }
            UpdateAutoAndJumpText();
        }

        private void UpdateAutoAndJumpText()
        {
            autoToggleText.text = LeanLocalization.GetTranslationText("AutoPlayDialogueText");
            jumpBtnText.text = LeanLocalization.GetTranslationText("JumpDialogueText");
        }
    }
}
