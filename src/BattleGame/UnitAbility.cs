/*
 * Base for unit abilities that adds a one-time capture confirmation. A subclass calls CaptureTip,
 * polls waittingConfirm each frame while it is true, and then reads confirmResult only if a prompt
 * was shown.
 */
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Units;
using TbsFramework.Units.Abilities;
using Lean.Localization;

namespace BattleGame
{
    /// <summary>
    /// 单位行为能力
    /// </summary>
    public class UnitAbility : Ability
    {
        internal BattleUnit user;

        //-----------智能体捕获处理-----------
        /// <summary>
        /// 捕获智能体时，等待玩家确认提示
        /// </summary>
        protected bool waittingConfirm;
        /// <summary>
        /// 捕获智能体时，玩家确认的结果
        /// </summary>
        protected bool confirmResult;

        /// <summary>
        /// 外部功能接口，在捕获流程前，执行这个提示逻辑
        /// </summary>
        protected virtual bool CaptureTip(CellGrid cellGrid)
        {
            waittingConfirm = false;
            // The prompt appears once per grid, only for capture units; CaptureActTiped is set
            // before showing it, so later actions skip it.
            if (!cellGrid.CaptureActTiped && UnitReference.capture)
            {
                cellGrid.CaptureActTiped = true;

                waittingConfirm = true;
                UIMain.Instance.ShowConfirmPanel(LeanLocalization.GetTranslationText("CaptureActTipInfo", null, true), ConfirmCaptureTip, CancelCaptureTip);
            }

            // True only when a prompt was opened; confirmResult is left unchanged when no prompt
            // is shown.
            return waittingConfirm;
        }

        private void ConfirmCaptureTip()
        {
            waittingConfirm = false;
            confirmResult = true;
        }

        private void CancelCaptureTip()
        {
            waittingConfirm = false;
            confirmResult = false;
        }
    }
}
