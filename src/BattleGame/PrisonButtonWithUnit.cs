/*
 * Unit portrait slot in the prison grid. It unlocks when PlayerDatabase says the unit is not
 * locked in the prison, and then shows the unit's world sprite. UpdateState and PayToUnlock do
 * nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class PrisonButtonWithUnit : PrisonButton
    {
        [Header("Extra")]
        public string targetUnitId;
        public Image unitIcon;

        public override void Init()
        {
            if (!MonoSingleton<PlayerDatabase>.Instance.PrisonUnitIsLocked(targetUnitId))
            {
                Unlock();
            }
        }

        public override void UpdateState()
        {

        }

        public override bool IsCompletedUnlocked()
        {
            // The visible icon is the completion signal that children check, since Unlock is what
            // turns it on.
            return unitIcon.gameObject.activeSelf;
        }

        public override void PayToUnlock()
        {
            
        }

        public override void Unlock()
        {
            infoText.text = "";
            unitIcon.sprite = MonoSingleton<GameSpriteDatabase>.Instance.GetUnitWorldSprite(targetUnitId);
            unitIcon.gameObject.SetActive(true);
        }
    }
}
