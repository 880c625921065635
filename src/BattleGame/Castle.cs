/*
 * Castle pop-up that lets the player pay resources to unlock higher castle tiers. Start wires each
 * button to its tier index and then draws the cost texts, button states and lock overlays from
 * PlayerDatabase. A successful Unlock deducts the cost, records the tier and redraws everything,
 * fading out the overlays of newly unlocked tiers. Cost texts also redraw whenever resources
 * change, until the object is destroyed.
 */
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class Castle : PopUIWithUnitShow
    {
        [Header("Extra")]
        public TextMeshProUGUI[] tiersTitle;
        /// <summary>
        /// Entry 0 holds the cost of tier index 1 and entry 1 the cost of tier index 2.
        /// </summary>
        [Tooltip("不要包含第一栏")]
        public TextMeshProUGUI[] unlockCostTexts;
        public TextMeshProUGUI[] unlockBtnsText;
        public Button[] unlockBtns;
        public GameObject[] unlockedIcons;
        public CanvasGroup[] lockedImages;
        [Tooltip("2级解锁成本")]
        public ResourceInfo[] unlockCost_1;
        [Tooltip("3级解锁成本")]
        public ResourceInfo[] unlockCost_2;

        /// <summary>
        /// One fade tween slot per locked overlay, indexed like lockedImages.
        /// </summary>
        Tween[] lockedAnims;

        protected override void Start()
        {
            base.Start();
            for (int i = 0, length = unlockBtns.Length; i < length; i++)
            {
                // Copies the loop index so that each button's lambda keeps its own tier number,
                // not the final value of i.
                int index = i;
                unlockBtns[index].onClick.AddListener(() =>
                {
                    Unlock(index);
                });
            }

            // Allocated before UpdateLockState, because KillLockAnim loops over this array.
            lockedAnims = new Tween[lockedImages.Length];
            UpdateCostText();
            UpdateUnlockBtnState();
            UpdateLockState();

            PlayerDatabase.Instance.onResourceChanged += UpdateCostText;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            PlayerDatabase.Instance.onResourceChanged -= UpdateCostText;
            KillLockAnim();
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            for (int i = 0, length = tiersTitle.Length; i < length; i++)
            {
                tiersTitle[i].text = LeanLocalization.GetTranslationText("CastleTierTitleStart_" + i.ToString());
            }
            UpdateUnlockBtnText();
        }

        void UpdateCostText()
        {
            // An unlocked tier shows no cost; a locked one lists its cost line by line with the
            // given color.
            unlockCostTexts[0].text = PlayerDatabase.Instance.IsCastleUnlockedIndex(1) ? "" : unlockCost_1.ToText("\r\n", Color.red);
            unlockCostTexts[1].text = PlayerDatabase.Instance.IsCastleUnlockedIndex(2) ? "" : unlockCost_2.ToText("\r\n", Color.red);
        }

        void UpdateUnlockBtnText()
        {
            for (int i = 0, length = unlockBtnsText.Length; i < length; i++)
            {
                bool unlocked = PlayerDatabase.Instance.IsCastleUnlockedIndex(i);
                unlockBtnsText[i].text = LeanLocalization.GetTranslationText(unlocked ? "CastleUnlockedBtnText" : "CastleUnlockBtnText");
            }
        }

        void UpdateUnlockBtnState()
        {
            for (int i = 0, length = unlockBtns.Length; i < length; i++)
            {
                // Enabled only for a tier that is still locked and that PlayerDatabase reports as
                // unlockable.
                unlockBtns[i].interactable = !PlayerDatabase.Instance.IsCastleUnlockedIndex(i) && PlayerDatabase.Instance.CanUnlockCastleIndex(i);
            }
        }

        /// <summary>
        /// Kills any previous fades first. It then fades to zero every overlay that is still active
        /// and whose tier is unlocked, deactivating it when the fade ends. A duration of 0, as used
        /// from Start, hides it at once.
        /// </summary>
        void UpdateLockState(float animDuration = 0f)
        {
            KillLockAnim();
            for (int i = 0, length = unlockedIcons.Length; i < length; i++)
            {
                unlockedIcons[i].SetActive(PlayerDatabase.Instance.IsCastleUnlockedIndex(i));
            }

            for (int i = 0, length = lockedImages.Length; i < length; i++)
            {
                var lockedImage = lockedImages[i];
                if (lockedImage.gameObject.activeSelf && PlayerDatabase.Instance.IsCastleUnlockedIndex(i))
                {
                    lockedAnims[i] = lockedImage.DOFade(0f, animDuration).OnComplete(() =>
                    {
                        lockedImage.gameObject.SetActive(false);
                    });
                }
            }
        }

        void KillLockAnim()
        {
            for (int i = 0, length = lockedAnims.Length; i < length; i++)
            {
                if (lockedAnims[i] != null)
                {
                    // Kill(true) completes the tween before killing it, so its OnComplete still
                    // deactivates the overlay instead of leaving it half faded.
                    lockedAnims[i].Kill(true);
                }
            }
        }

        void Unlock(int index)
        {
            // Index 1 uses the tier-2 cost, and any other index uses the tier-3 cost.
            var costs = (index == 1 ? unlockCost_1 : unlockCost_2);
            if (PlayerDatabase.Instance.ResourceEnough(costs))
            {
                PlayerDatabase.Instance.ReduceResource(costs);
                for (int i = 0, length = costs.Length; i < length; i++)
                {
                    var cost = costs[i];
                    // Shows one floating change per resource, with a negated count because the
                    // resource was spent.
                    PopUpInfoManager.Instance.PopUpMoveResourceInfo(cost.type, -cost.count);
                }
                PlayerDatabase.Instance.UnlockCastleIndex(index);
                UpdateCostText();
                UpdateUnlockBtnText();
                UpdateUnlockBtnState();
                UpdateLockState(0.1f);
            }
            else
            {
                UIMain.Instance.ShowConfirmPanel(LeanLocalization.GetTranslationText("ResourceNotEnough"), null);
            }
        }
    }
}
