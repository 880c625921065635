/*
 * Lets a unit use one of several skills stored by ID. A caller sets the selected skill, and
 * selecting the ability caches that skill's range cells. Hovering a range cell shows the effect
 * area for that center, and a left click on a suitable cell runs the skill. Automatic-targeting
 * skills are centered on the user's cell and run as soon as they are selected. Execution is a
 * coroutine hosted on the skill database: optional capture confirmation, a pre-action, the skill
 * itself, a wait for battle events, then a post-action. Human and AI execution differ only in
 * those two actions.
 */
using System.Collections;
using System.Collections.Generic;
using TbsFramework.Cells;
using TbsFramework.Grid;
using TbsFramework.Grid.GridStates;
using TbsFramework.Units;
using TbsFramework.Units.Abilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BattleGame
{
    /*
        使用技能的处理器，
        可以同时装载多个技能
        选区选择流程：
            选择技能，技能选区展出，可用的技能区可点击
            选择点击，点击后地图中显示点击范围和技能攻击范围
            点击范围可更选，确认后视为选择使用技能
    */
    public class SkillAbility : UnitAbility
    {
        /// <summary>
        /// 技能id数组
        /// 保存此单位可以执行的技能，以及这个技能在动作单位UI按钮上的出现位置
        /// </summary>
        public int[] skillIDs;

        /// <summary>
        /// 暂存的区域
        /// </summary>
        private List<Cell> cellsCache;
        /// <summary>
        /// Effect-area cells for the hovered center; they are added in OnCellSelected and cleared
        /// in OnCellDeselected and CleanUp.
        /// </summary>
        private List<Cell> actCellsCache;

        /// <summary>
        /// Must be set through SetSelectedSkill before OnAbilitySelected, which reads its
        /// targetConfig at once.
        /// </summary>
        private Skill selectedSkill;
        /// <summary>
        /// The center handed to UseSkill; set by a click or, for automatic skills, to the user's
        /// own cell.
        /// </summary>
        private Cell selectedCell;

        private GameMain gameMain;
        private SkillDatabase skillDatabase;

        //-------多个可用技能-------
        public int Count => skillIDs.Length;

        public Skill SelectedSkill => selectedSkill;

        //---------------核心方法-------------

        protected override void Awake()
        {
            base.Awake();
            user = UnitReference as BattleUnit;
            cellsCache = new List<Cell>(8);
            actCellsCache = new List<Cell>(8);
        }

        private void Start()
        {
            gameMain = GameMain.Instance;
            skillDatabase = SkillDatabase.Instance;
        }

        /// <summary>
        /// 获取此单位可以用的技能ID数组
        /// </summary>
        public void GetSkillIDs(ICollection<int> store)
        {
            // Appends to the store without clearing it first, so the caller decides whether old
            // entries stay.
            for (int i = 0, imax = skillIDs.Length; i < imax; i++)
            {
                store.Add(skillIDs[i]);
            }
        }

        public void GetSkills(ICollection<Skill> skillStore)
        {
            for (int i = 0, imax = skillIDs.Length; i < imax; i++)
            {
                skillStore.Add(skillDatabase.GetSkillByID(skillIDs[i]));
            }
        }

        /// <summary>
        /// 获取可用技能
        /// </summary>
        public bool TryGetAvailableSkills(out List<Skill> availableSkills)
        {
            //每个技能都有 技能中心点 和 技能有效区域，以及技能作用区域，这样三个区域，
            //这样就会造成，所有释放的中心点区域，同时包含所有的scv区域，和技能作用区域，而本方法判定为成立需要两个条件：
            //1，汇集的结果的数量大于0，2，汇集的结果中至少有一个的作用区域内有攻击对象
            //所以我应该返回一个结果列表，让后续的技能选择过程在进行判断
            //这个可选择列表，必须满足最低限度，能产生最低限度的伤害

            Unit targetCellUnit;
            //该技能是否有可攻击对象
            bool hasAttackTarget;

            // A cell counts as a target only if it holds a unit whose WillBeAITarget is true.
            System.Func<Cell, bool> cellWillBeAttack = c =>
            {
                return c.CurrentUnit != null && c.CurrentUnit.WillBeAITarget;
            };

            // A new list on every call, so the out value is never null; it may be empty.
            availableSkills = new List<Skill>();
            for (int i = 0, imax = skillIDs.Length; i < imax; i++)
            {
                var skill = skillDatabase.GetSkillByID(skillIDs[i]);
                // Reset for each skill, so one skill's hit cannot make the next one available.
                hasAttackTarget = false;

                // Skills costing more than the unit's current tp are skipped without checking
                // their areas.
                if (user.tp >= skill.tpCost)
                {
                    // Each candidate center is tested. An empty center counts if any cell in its
                    // effect or extra area holds a target. An occupied center counts only by its
                    // own unit.
                    skillDatabase.ForeachSkillTargetCell(user, skill.targetConfig, skillCenter =>
                    {
                        targetCellUnit = skillCenter.CurrentUnit;
                        if (targetCellUnit == null)
                        {
                            //技能范围的中心格 为空的情况
                            //此时判定，中心点的作用区域，是否有可攻击对象
                            skillDatabase.ForeachSkillActAreaCell(user,
                                skillCenter, skill.targetConfig, skill.actWorkArea, actCell =>
                            {
                                // The OR-assignment keeps the flag true once any cell has matched.
                                hasAttackTarget |= cellWillBeAttack(actCell);
                            }, extraActCell =>
                            {
                                hasAttackTarget |= cellWillBeAttack(extraActCell);
                            });
                        }
                        else
                        {
                            //技能范围的中心格 有单位的情况
                            hasAttackTarget |= targetCellUnit.WillBeAITarget;
                        }
                    });

                    //如果 这个技能的区域，范围判定都有效，那么加入可用技能
                    if (hasAttackTarget)
                    {
                        availableSkills.Add(skill);
                    }
                }
            }

            //反正要查出技能，查表就应该是正确的操作
            return availableSkills.Count > 0;
        }

        public void SetSelectedSkill(int skillID)
        {
            SetSelectedSkill(skillDatabase.GetSkillByID(skillID));
        }

        public void SetSelectedSkill(Skill skill)
        {
            selectedSkill = skill;
        }

        public void SetSkillCenter(Cell center)
        {
            selectedCell = center;
        }

        /// <summary>
        /// 选择之后，必定调用一次
        /// 将SelectedSkill的有效范围 设置为攻击范围，进入选择范围
        /// 并立即执行
        /// </summary>
        public override void OnAbilitySelected(CellGrid cellGrid)
        {
            // Appends to cellsCache without clearing it; CleanUp empties the cache, so it must run
            // between selections or the cells pile up.
            skillDatabase.ForeachSkillRangeCells(user.Cell, selectedSkill.targetConfig, c => cellsCache.Add(c));
            if (selectedSkill.targetConfig.selectTargetMode == SkillTargetSelectMode.Automatic)
            {
                SetSkillCenter(user.Cell);
                // Automatic skills skip cell picking and run at once, centered on the user.
                HumanExecute(cellGrid);
            }
        }

        public override void Display(CellGrid cellGrid)
        {
            for (int i = 0, imax = cellsCache.Count; i < imax; i++)
            {
                cellsCache[i].MarkAsSkillArea();
            }
        }

        /// <summary>
        /// 点击可用技能范围格子
        /// 用于暂时显示技能作用范围
        /// </summary>
        public override void OnCellSelected(Cell cell, CellGrid cellGrid)
        {
            // Cells outside the skill's range show no effect area.
            if (!cellsCache.Contains(cell))
            {
                return;
            }

            var skillCenterPos = cell.transform.position;

            // The effect area around the hovered center, plus the extra cells along the skill's
            // special directions from the user toward that center.
            gameMain.ForeachRangeCell(cell, selectedSkill.actWorkArea, null, c => actCellsCache.Add(c));
            skillDatabase.ForeachSkillExtraCell(user.Cell, skillCenterPos, selectedSkill.targetConfig.specialTargetDirs,
                c => actCellsCache.Contains(c), c => actCellsCache.Add(c));

            for (int i = 0, imax = actCellsCache.Count; i < imax; i++)
            {
                actCellsCache[i].MarkAsSkillActArea();
            }
        }

        /// <summary>
        /// 移除显示技能作用范围
        /// </summary>
        public override void OnCellDeselected(Cell cell, CellGrid cellGrid)
        {
            if (!cellsCache.Contains(cell))
            {
                return;
            }

            // The effect cells are unmarked first, then Display marks the range again, because
            // effect cells that overlap the range would otherwise lose their range marking.
            for (int i = 0, imax = actCellsCache.Count; i < imax; i++)
            {
                actCellsCache[i].UnMark();
            }
            Display(cellGrid);

            actCellsCache.Clear();
        }

        public override void OnCellClicked(Cell cell, CellGrid cellGrid)
        {
            // A left click this frame, not over UI, inside the cached range, on a cell the skill's
            // target type accepts; any other click drops back to waiting for input.
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()
                && cellsCache.Contains(cell) && skillDatabase.IsCellSuitForSkill(user, cell, selectedSkill.targetConfig.selectTargetType))
            {
                SetSkillCenter(cell);
                HumanExecute(cellGrid);
            }
            else
            {
                cellGrid.CellGridState = new CellGridStateWaitingForInput(cellGrid);
            }
        }

        //额外命令执行方法
        public override Coroutine HumanExecute(CellGrid cellGrid)
        {
            //为了保险，技能执行后理应让这个单位回合直接结束
            user.MarkAsFinished();
            // The unit's turn is marked finished before the coroutine starts. The pre-action
            // blocks input, and the post-action runs pending battle events and then waits for
            // input again.
            return Execute(cellGrid, _ =>
            {
                cellGrid.CellGridState = new CellGridStateBlockInput(cellGrid);
                return null;
            }, _ =>
            {
                return gameMain.BattleEvents.Execute(() =>
                {
                    cellGrid.CellGridState = new CellGridStateWaitingForInput(cellGrid);
                });
            });
        }

        public override Coroutine AIExecute(CellGrid cellGrid)
        {
            // The AI path changes no grid state before the skill and passes a null callback to the
            // battle events.
            return Execute(cellGrid, _ =>
            {
                return null;
            }, _ =>
            {
                return gameMain.BattleEvents.Execute(null);
            });
        }

        public Coroutine Execute(CellGrid cellGrid, System.Func<CellGrid, Coroutine> preAction, System.Func<CellGrid, Coroutine> postAction)
        {
            return skillDatabase.StartCoroutine(Act(cellGrid, preAction, postAction));
        }

        public IEnumerator Act(CellGrid cellGrid, System.Func<CellGrid, Coroutine> preAction, System.Func<CellGrid, Coroutine> postAction)
        {
            var captureTip = false;
            if (user.IsHumanPlayerUnit)
            {
                // The same capture confirmation as in MoveAbility; only human units can be asked.
                captureTip = CaptureTip(cellGrid);
                while (waittingConfirm)
                {
                    yield return null;
                }
            }

            if (!captureTip || confirmResult)
            {
                user.acted = true;

                yield return preAction(cellGrid);
                // Uses the previously set selectedCell and selectedSkill, so both must be assigned
                // before execution.
                yield return skillDatabase.StartCoroutine(skillDatabase.UseSkill(user, selectedCell, selectedSkill, true, false));
                UIMain.Instance.UnitDetailPanelInst?.UpdateCurrentUnitDetail();
                yield return null;

                // The post-action waits until battle events raised by the skill have finished.
                while (gameMain.BattleEvents.Executing)
                {
                    yield return null;
                }

                yield return postAction(cellGrid);
            }
        }

        /// <summary>
        /// 使用技能，重置回合状态，并重置技能显示状态
        /// </summary>
        public override void CleanUp(CellGrid cellGrid)
        {
            // Both caches are unmarked and then emptied, ready for the next selection.
            for (int i = 0, imax = cellsCache.Count; i < imax; i++)
            {
                cellsCache[i].UnMark();
            }

            for (int i = 0, imax = actCellsCache.Count; i < imax; i++)
            {
                actCellsCache[i].UnMark();
            }
            cellsCache.Clear();
            actCellsCache.Clear();
        }

        public override bool CanPerform(CellGrid cellGrid)
        {
            // Only action points matter here; tp and targets are checked separately in
            // TryGetAvailableSkills.
            return user.ActionPoints > 0;
        }
    }
}
