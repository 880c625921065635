/*
 * Prison button bought with money. The first click pays cost from Money and marks the dialogue
 * bought; later clicks play the dialogue. It unlocks when all parents are complete and, if
 * unlockWithTargetUnit is set, the target unit's final dialogue is also unlocked. After a
 * purchase, each child re-runs UpdateState, so dependent buttons can unlock at once. The price
 * label listens for resource changes while the button exists.
 */
using TMPro;
using UnityEngine;

namespace BattleGame
{
    public class PrisonButtonWithPay : PrisonButton
    {
        [Header("Extra")]
        public int cost;

        public string targetUnitId;
        public bool unlockWithTargetUnit;

        private bool bought;

        private void Start()
        {
            MonoSingleton<PlayerDatabase>.Instance.onResourceChanged += UpdateCostText;

            startCGBtn.onClick.AddListener(() =>
            {
                if (bought)
                {
                    StartCG(null);
                }
                else
                {
                    PayToUnlock();
                }
            });
        }

        private void OnDestroy()
        {
            MonoSingleton<PlayerDatabase>.Instance.onResourceChanged -= UpdateCostText;
        }

        public override void Init()
        {
            if (MonoSingleton<DialogueDatabase>.Instance.TryGetDialoguePreview(targetDialogueName, out var sprite))
            {
                dialoguePreview.sprite = sprite;
            }

            bought = MonoSingleton<PlayerDatabase>.Instance.PrisonDialogueIsBought(targetDialogueName);

            UpdateCostText();
            UpdateState();
        }

        public override void UpdateState()
        {
            bool parentStateOK = true;
            for (int i = 0, length = parents.Length; i < length; i++)
            {
                var parent = parents[i];
                parentStateOK &= parent.IsCompletedUnlocked();
            }

            if (parentStateOK && unlockWithTargetUnit)
            {
                // The unit condition applies only once the parents are satisfied, and replaces the
                // result with whether the unit's final dialogue is unlocked.
                parentStateOK = !MonoSingleton<PlayerDatabase>.Instance.PrisonUnitFinalDialogueIsLocked(targetUnitId);
            }

            if (parentStateOK)
            {
                Unlock();
            }
        }

        public override bool IsCompletedUnlocked()
        {
            // Counts as complete for children only when both unlocked and paid; an unlocked but
            // unpaid button still blocks them.
            return !lockPanel.activeSelf && bought;
        }

        public override void PayToUnlock()
        {
            // Having exactly cost is enough; otherwise the player sees the not-enough-resources
            // panel and nothing changes.
            if (MonoSingleton<PlayerDatabase>.Instance.GetResourceValue(ResourceType.Money) >= cost)
            {
                MonoSingleton<PlayerDatabase>.Instance.AddResource(ResourceType.Money, -cost);
                MonoSingleton<PopUpInfoManager>.Instance.PopUpMoveResourceInfo(ResourceType.Money, -cost);
                MonoSingleton<PlayerDatabase>.Instance.BuyPrisonDialogue(targetDialogueName);
                bought = true;
                infoText.text = "";

                for (int i = 0, length = children.Length; i < length; i++)
                {
                    // Children check this button's IsCompletedUnlocked, which is now true if its
                    // lock panel is already hidden.
                    children[i].UpdateState();
                }
            }
            else
            {
                MonoSingleton<UIMain>.Instance.ShowConfirmPanel(Lean.Localization.LeanLocalization.GetTranslationText("ResourceNotEnough"), null);
            }
        }

        public override void Unlock()
        {
            lockPanel.SetActive(false);
        }

        private void UpdateCostText()
        {
            if (bought)
            {
                infoText.text = "";
            }
            else
            {
                var enough = MonoSingleton<PlayerDatabase>.Instance.GetResourceValue(ResourceType.Money) >= cost;
                // The price turns red while Money is below cost and white once it is affordable.
                infoText.text = $"{ResourceType.Money.ToIconText()}{GameMain.GetStringWithColor(cost.ToString(), enough ? Color.white : Color.red)}";
            }
        }
    }
}
