/*
 * Extends PopUI so that opening a unit's detail panel pushes one right-click handler that hides
 * the detail. The openUnitDetail flag keeps this to one handler at a time.
 */
using UnityEngine;

namespace BattleGame
{
    public class PopUIWithUnitShow : PopUI
    {
        [Header("显示的单位")]
        public UnitUIItem[] units;
        private bool openUnitDetail;

        protected override void Start()
        {
            base.Start();

            for (int i = 0, length = units.Length; i < length; i++)
            {
                var unitUI = units[i];
                unitUI.onUnitClick += () => 
                {
                    if (!openUnitDetail)
                    {
                        openUnitDetail = true;
                        rightClickEvents.Push(() =>
                        {
                            openUnitDetail = false;
                            MonoSingleton<UIMain>.Instance.UnitDetailPanelInst.HideUnitDetail();
                        });
                    }
                };
                // If the detail closes some other way, OnUnitDetailHide clears the flag and pops
                // the top right-click handler, if there is one.
                unitUI.onDetailPanelHide += OnUnitDetailHide;
            }
        }

        public override void SetActive(bool active)
        {
            base.SetActive(active);

            if (!active)
            {
                // Closing the popup also closes any open unit detail.
                MonoSingleton<UIMain>.Instance.UnitDetailPanelInst.HideUnitDetail();
            }
        }

        private void OnUnitDetailHide()
        {
            if (openUnitDetail)
            {
                openUnitDetail = false;
                if (rightClickEvents.Count > 0)
                {
                    rightClickEvents.Pop();
                }
            }
        }
    }
}
