/*
 * Final button for a prison unit. It unlocks once the unit's final dialogue is not locked and
 * every parent reports IsCompletedUnlocked, and clicking it plays the dialogue. The first time
 * through, before bought is set, PayToUnlock runs after the dialogue ends and grants one copy of
 * targetUnitId.
 */
using TMPro;
using UnityEngine;

namespace BattleGame
{
    public class PrisonButtonWithGetUnit : PrisonButton
    {
        [Header("Extra")]
        public string targetUnitId;
        public TextMeshProUGUI getUnitBtnText;
        public GameObject alreadyGetUnitIcon;

        private bool bought;
        private void Start()
        {
            startCGBtn.onClick.AddListener(() =>
            {
                System.Action unitGetEvent = null;
                if (!bought)
                {

                    // Added as the extra end callback, so the unit is granted only after the
                    // dialogue finishes.
                    unitGetEvent += PayToUnlock;
                }
                StartCG(unitGetEvent);
            });
        }

        public override void Init()
        {
            bought = MonoSingleton<PlayerDatabase>.Instance.PrisonDialogueIsBought(targetDialogueName);
            UpdateState();
        }

        public override bool IsCompletedUnlocked()
        {
            // Complete means both unlocked and the unit already granted.
            return !lockPanel.activeSelf && bought;
        }

        public override void PayToUnlock()
        {
            bought = true;
            MonoSingleton<PlayerDatabase>.Instance.BuyPrisonDialogue(targetDialogueName);
            MonoSingleton<PlayerDatabase>.Instance.AddUnitCount(targetUnitId, 1);
            MonoSingleton<PopUpInfoManager>.Instance.PopUpMoveUnitInfo(targetUnitId, 1);
            UpdateFinalDialogueState();
        }

        public override void Unlock()
        {
            lockPanel.SetActive(false);
        }

        public override void UpdateState()
        {
            // While the database still reports the final dialogue locked, the lock panel and grant
            // text are left untouched.
            if (MonoSingleton<PlayerDatabase>.Instance.PrisonUnitFinalDialogueIsLocked(targetUnitId))
            {
                return;
            }

            bool parentStateOK = true;
            for (int i = 0, length = parents.Length; i < length; i++)
            {
                // With no parents, the result stays true and the button unlocks.
                parentStateOK &= parents[i].IsCompletedUnlocked();
            }

            if (parentStateOK)
            {
                Unlock();
                UpdateFinalDialogueState();
            }
        }

        private void UpdateFinalDialogueState()
        {
            getUnitBtnText.text = bought ? "" : Lean.Localization.LeanLocalization.GetTranslationText("PrisonFinalGetUnitBtnText");
            alreadyGetUnitIcon.SetActive(bought);
        }
    }
}
