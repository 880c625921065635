/*
 * A treasure box that plays its opening animation, then adds its configured resources and units to
 * the battle rewards and pops up each one. StartDialogue and OpenBox are separate calls, and
 * OpenBox returns its coroutine so a caller can yield on it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BattleGame
{
    public class TreasureBox : MonoBehaviour
    {
        const string OpenAnimName = "TreasureBoxOpen";

        public Animator animator;
        public string dialogueName;

        [Header("Reward")]
        public ResourceInfo[] resources;
        public UnitResource[] units;

        /// <summary>
        /// Stops the opening coroutine if the box is destroyed in the middle of the animation, so
        /// rewards are not granted afterward.
        /// </summary>
        private void OnDestroy() => StopAllCoroutines();

        public bool StartDialogue(Action onDialogueEnd)
        {
            // Returns whether the dialogue started, and passes onDialogueEnd on as the callback
            // for when it ends.
            return MonoSingleton<DialogueDatabase>.Instance.TryStartDialogue(dialogueName, true, null, onDialogueEnd);
        }

        public Coroutine OpenBox() => StartCoroutine(OpenBoxIE());
        private IEnumerator OpenBoxIE()
        {
            if (MonoSingleton<GameMain>.Instance.LockCameraOnBattleUnitAutoAction)
            {
                MonoSingleton<GameMain>.Instance.SetCameraMoveState(false);
                MonoSingleton<GameMain>.Instance.MoveCameraTo(transform.position, 0.15f);
            }
            // Waits for the clip's length plus 0.3 s before granting any rewards.
            animator.Play(OpenAnimName);
            // 等待动画
            yield return new WaitForSeconds(animator.GetAnimDuration(OpenAnimName) + 0.3f);
            // 弹出兵
            for (int i = 0, length = resources.Length; i < length; i++)
            {
                var resource = resources[i];
                MonoSingleton<BattleRewardSystem>.Instance.AddResourceReward(resource);
                MonoSingleton<PopUpInfoManager>.Instance.PopUpMoveResourceInfo(resource);
            }
            for (int i = 0, length = units.Length; i < length; i++)
            {
                var unitResource = units[i];
                MonoSingleton<BattleRewardSystem>.Instance.AddUnitReward(unitResource);
                MonoSingleton<PopUpInfoManager>.Instance.PopUpMoveUnitInfo(unitResource);
            }
            // Camera movement is turned back on at the end, even when it was never turned off
            // above.
            MonoSingleton<GameMain>.Instance.SetCameraMoveState(true);
        }
    }
}
