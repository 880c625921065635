// Replacement for TbsFramework, written from this project's calls
using System;
using System.Collections;
using TbsFramework.Cells;
using TbsFramework.Grid;
using UnityEngine;

namespace TbsFramework.Units.Abilities
{
    // An action of the unit this component sits on (or under). Every member has a working default.
    public class Ability : MonoBehaviour
    {
        public Unit UnitReference { get; private set; }

        protected virtual void Awake()
        {
            for (var t = transform; UnitReference == null && t != null; t = t.parent) UnitReference = t.GetComponent<Unit>();
        }

        public virtual IEnumerator Act(CellGrid cellGrid) { yield break; }

        protected Coroutine Execute(CellGrid cellGrid, Action<CellGrid> preAction, Action<CellGrid> postAction)
            => StartCoroutine(Run(cellGrid, preAction, postAction));

        IEnumerator Run(CellGrid cellGrid, Action<CellGrid> preAction, Action<CellGrid> postAction)
        {
            preAction(cellGrid);
            yield return StartCoroutine(Act(cellGrid));
            postAction(cellGrid);
        }

        /// <summary>
        /// Input is not blocked while Act runs here; TbsFramework's HumanExecute puts the grid in a
        /// block-input state around it.
        /// </summary>
        public virtual Coroutine HumanExecute(CellGrid cellGrid) => Execute(cellGrid, _ => { }, _ => { });
        public virtual Coroutine AIExecute(CellGrid cellGrid) => StartCoroutine(Act(cellGrid));

        public virtual void OnAbilitySelected(CellGrid cellGrid) { }
        public virtual void OnAbilityDeselected(CellGrid cellGrid) { }
        public virtual void Display(CellGrid cellGrid) { }
        public virtual void CleanUp(CellGrid cellGrid) { }
        public virtual void OnCellClicked(Cell cell, CellGrid cellGrid) { }
        public virtual void OnCellSelected(Cell cell, CellGrid cellGrid) { }
        public virtual void OnCellDeselected(Cell cell, CellGrid cellGrid) { }
        public virtual void OnUnitClicked(Unit unit, CellGrid cellGrid) => OnCellClicked(unit.Cell, cellGrid);
        public virtual bool CanPerform(CellGrid cellGrid) => true;
    }
}
