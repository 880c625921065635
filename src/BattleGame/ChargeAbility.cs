/*
 * Charge ability that spends an action to give its own unit TP. Selecting it starts execution at
 * once, and grid input is blocked while Act runs. For a human player's unit, Act may first show a
 * tip through CaptureTip and wait for the answer. It then either applies the TP result and
 * finishes the action, or marks the unit friendly if the tip was refused.
 */
using System.Collections;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using UnityEngine;

namespace BattleGame
{
    public class ChargeAbility : UnitAbility
    {
        protected override void Awake()
        {
            base.Awake();
            // Cached once here so Act and CanPerform need no cast.
            user = UnitReference as BattleUnit;
        }

        public override void OnAbilitySelected(CellGrid cellGrid)
        {
            base.OnAbilitySelected(cellGrid);
            HumanExecute(cellGrid);
        }
        /// <summary>
        /// The first callback swaps the grid into a blocking state and the second puts it back to
        /// waiting for input.
        /// </summary>
        public override Coroutine HumanExecute(CellGrid cellGrid)
        {
            // 进入技能释放状态并禁用其他单位的输入
            return base.Execute(cellGrid, (CellGrid _) =>
            {
                cellGrid.CellGridState = new CellGridStateBlockInput(cellGrid);
            }, (CellGrid _) =>
            {
                cellGrid.CellGridState = new CellGridStateWaitingForInput(cellGrid);
            });
        }
        public override IEnumerator Act(CellGrid cellGrid)
        {
            bool captureTip = false;
            if (user.IsHumanPlayerUnit)
            {
                captureTip = CaptureTip(cellGrid);
                // Polls one frame at a time until the confirmation flag clears.
                while (waittingConfirm)
                {
                    yield return null;
                }
            }
            // Runs the charge when no tip was shown (a non-human unit, or CaptureTip returned
            // false) or when the user confirmed it.
            if (!captureTip || confirmResult)
            {
                // 效果数据
                SkillActResult actResult = new SkillActResult(false, Stat.TP);
                // A negative TP result is a recovery, so the unit gains this TP.
                actResult.magic -= GameConst.TPRecoveryOnCharge;
                SkillActResult userResult = default(SkillActResult);
                // 释放动作
                user.acted = true;
                user.ApplySkillActResult(user, ref userResult, new SkillActResult[] { actResult });
                // 本次操作结束，该单位操作次数减1
                user.FinishAction();
                // Refreshes the detail panel, if one exists, so the new TP is shown at once.
                UIMain.Instance.UnitDetailPanelInst?.UpdateCurrentUnitDetail();
            }
            // 用户拒绝提示
            else {
                user.MarkAsFriendly();
            }
            yield return null;
        }

        public override bool CanPerform(CellGrid cellGrid)
        {
            // Only action points are checked here; no TP or other cost is required.
            return user.ActionPoints > 0;
        }
    }
}
