using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// 单个对话触发条件
    /// </summary>
    [System.Serializable]
    public struct MissionGroupUnlockDialogueConfig
    {
        /// <summary>
        /// 任务组内组内的任务ID集合，
        /// 当满足要求的ID集合的的任务都完成之后
        /// </summary>
        public string[] missionsId;
        /// <summary>
        /// ## 要播放的对话名称
        /// </summary>
        public string dialogueName;
        /// <summary>
        /// ## 在指定ID的集合里所有的任务完成之后是否播放对话
        /// </summary>
        [Tooltip("当所有要求通关的任务通关之后是否播放对话")]public bool playOnReachTarget;
    }
}
