/*
 * Extension that gives a clip's length in seconds by its name, scanning the controller's clips in
 * order; when two clips share a name, the first one wins.
 */
using UnityEngine;

namespace BattleGame
{
    public static class AnimatorExt
    {
        // 获取动画片段时长，找不到该名称的片段时返回 0
        public static float GetAnimDuration(this Animator animator, string animName)
        {
            var clips = animator.runtimeAnimatorController.animationClips;
            for (int i = 0, length = clips.Length; i < length; i++)
            {
                if (clips[i].name == animName)
                {
                    return clips[i].length;
                }
            }
            return 0;
        }
    }
}
