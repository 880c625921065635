using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using LeanPool = Lean.Pool.LeanPool;

namespace BattleGame
{
    /// <summary>
    /// Live state effect on a unit. It handles its own life countdown, contributes stat modifiers
    /// and reports when it should be removed.
    /// </summary>
    public interface IStateEffect
    {
        /// <summary>
        /// Applies the state's effect to the unit.
        /// </summary>
        void ApplyStatus();

        /// <summary>
        /// Replaces the remaining life with newLife, for example when the same state is applied
        /// again.
        /// </summary>
        void RefreshLife(int newLife);

        /// <summary>
        /// 加到 <paramref name="actStore"/> 中以作为效果数值影响
        /// </summary>
        void GetStateEffectActs(Dictionary<Operator, List<StateEffectAct>> actStore);

        /// <summary>
        /// 在状态结束回合处理之后做处理
        /// <para>用来检查持续回合是否结束</para>
        /// <br> 处理思路：状态效果被附加之后回合倒计时加一(每回合开始刷新一次状态)，之后每回合结束回合倒计时再加一。
        /// 状态持续回合结束时倒计时也会增加，通过获取生命数检测状态是否被移除
        /// </br>
        /// </summary>
        /// <returns>是否要移除状态影响器</returns>
        bool OnTurnEnd();

        /// <summary>
        /// 在状态被移除时调用
        /// </summary>
        void OnRemove();

        /// <summary>
        /// Remaining life, which the turn-end check compares against.
        /// </summary>
        int GetLife();

        /// <summary>
        /// Skill ID granted while this state is active, as configured in StateEffect.extraSkillID.
        /// </summary>
        int GetExtraSkillID();

        /// <summary>
        /// Status this effect represents.
        /// </summary>
        BattleUnitStatus GetStatus();

        /// <summary>
        /// 返回状态效果的移除条件
        /// </summary>
        StateEffectOverdueCondition GetEffectOverdueCondition();
    }
}
