/*
 * Runtime instance of one state effect that a user unit placed on a target unit, holding the
 * config data and the turns left. ApplyStatus writes the effect's status flags into the target,
 * OnTurnEnd counts life down and reports expiry, and RefreshLife extends life when the effect is
 * applied again. Visuals are spawned from user to target at the moment the config's action
 * condition names: apply or refresh, turn end, or removal. GetStateEffectActs hands out the
 * effect's acts grouped by operator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BattleGame
{
    public class StateEffectInst: IStateEffect
    {
        BattleUnit user;                            // 施加者（或许需要在UI上显示）
        BattleUnit target;                          // 被施加者
        StateEffect data;                           // 实例数据
        int life;                                   // 剩余时长（或由配置数据的初始值得到）

        /// <param name="user">施加者</param>
        /// <param name="target">状态效果目标</param>
        /// <param name="life">剩余时长</param>
        public StateEffectInst(BattleUnit user, BattleUnit target, StateEffect data, int life)
        {
            this.user = user;
            this.target = target;
            this.data = data;
            this.life = life;

            if(data.vfxConfig.actionCondition == StateEffectVFXActionCondition.OnApply)
            {
                CreateVFX();
            }
        }
        public void ApplyStatus()
        {
            // Flags are OR-ed in, so statuses set by other effects on the target stay set.
            target.unitStatus |= data.status;
            if (data.status.HasFlag(BattleUnitStatus.Sticked))
            {
                target.MovementPoints = 0;
            }
            if (data.status.HasFlag(BattleUnitStatus.Stun))
            {
                // Stun zeroes action points, and a unit of the current player is also marked
                // finished at once.
                target.ActionPoints = 0;

                if (GameMain.Instance.BattleCellManager.IsCurrentPlayerUnit(target))
                {
                    target.MarkAsFinished();
                }
            }
        }

        public void RefreshLife(int newLife)
        {
            // 仅保存时长最大值
            if(newLife > life)
            {
                life = newLife;
            }

            if (data.vfxConfig.actionCondition == StateEffectVFXActionCondition.OnApply)
            {
                CreateVFX();
            }
        }

        public bool OnTurnEnd()
        {
            if(data.vfxConfig.actionCondition == StateEffectVFXActionCondition.OnTrunEnd)
            {
                CreateVFX();
            }

            // Only effects with the LifeOut flag count down; the others never expire through this
            // method.
            if (data.removeCondition.HasFlag(StateEffectOverdueCondition.LifeOut))
            {
                life--;
                // Expiry is reported only when the count lands exactly on zero: life 2 returns
                // false, then true on the next turn end.
                return life == 0;
            }

            return false;
        }

        public void OnRemove()
        {
            if (data.vfxConfig.actionCondition == StateEffectVFXActionCondition.OnRemove)
            {
                CreateVFX();
            }
        }

        public void GetStateEffectActs(Dictionary<Operator, List<StateEffectAct>> actStore)
        {
            for (int i = 0, iMax = data.effectActs.Length; i < iMax; i++)
            {
                StateEffectAct act = data.effectActs[i];
                Operator op = act.op;
                // The list is created the first time an operator is seen; later acts, including
                // those from other effects that share the store, are appended to it.
                if (!actStore.TryGetValue(op, out List<StateEffectAct> actList))
                {
                    actStore[op] = new List<StateEffectAct>();
                }
                actStore[op].Add(act);
            }
        }

        public int GetLife()
        {
            return life;
        }
        public int GetExtraSkillID()
        {
            return data.extraSkillID;
        }
        public BattleUnitStatus GetStatus()
        {
            return data.status;
        }
        public StateEffectOverdueCondition GetEffectOverdueCondition()
        {
            return data.removeCondition;
        }

        void CreateVFX()
        {
            // Spawned from the user's position to the target's, with no key-point callback.
            GameMain.Instance.SpawnSkillVFX(data.vfxConfig.vfxMono, user.transform.position, target.transform.position, null);
        }
    }
}
