/*
 * Side-mission panel that keeps one toggle per mission name, adding or destroying toggles so the
 * count matches the list it is given. All toggles share a ToggleGroup. A toggle reports its
 * position through onMissionSelected when it is switched on, and that position is the index of the
 * name passed to UpdateMissionsName.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class ExtraMissionPanel : MissionPanel
    {
        [Header("支线任务选择框")]
        public ExtraMissionToggle extraMissionTogglePf;
        public RectTransform extraMissionToggleRoot;
        public Scrollbar toggleScrollbar;
        public ToggleGroup toggleGroup;

        internal Action<int> onMissionSelected;

        List<ExtraMissionToggle> toggleInsts;

        public void UpdateMissionsName(ICollection<string> extraMissionsName)
        {
            int index = 0;
            // Sizes the toggle list before writing names, so every index reached by the loop
            // exists.
            EnsureToggleCount(extraMissionsName.Count);
            foreach (var missionName in extraMissionsName)
            {
                toggleInsts[index].UpdateName(missionName);
                index++;
            }
        }

        /// <summary>
        /// The list is created lazily on first use. Missing toggles are added at the end, each
        /// capturing its own index. Surplus toggles are destroyed from the back, so RemoveAt never
        /// shifts an index still to be visited. Going from 5 to 3 removes indices 4 and then 3.
        /// </summary>
        void EnsureToggleCount(int count)
        {
            if (toggleInsts == null)
            {
                toggleInsts = new List<ExtraMissionToggle>(count);
            }

            int currentCount = toggleInsts.Count;
            for (int i = currentCount; i < count; i++)
            {
                int missionIndex = i;
                var inst = Instantiate<ExtraMissionToggle>(extraMissionTogglePf, extraMissionToggleRoot);
                inst.toggle.group = toggleGroup;
                inst.onToggleChanged = b =>
                {
                    // Only the toggle turned on reports its mission.
                    if (b) { onMissionSelected?.Invoke(missionIndex); }
                };
                toggleInsts.Add(inst);
            }
            for (int i = currentCount - 1; i >= count; i--)
            {
                Destroy(toggleInsts[i].gameObject);
                toggleInsts.RemoveAt(i);
            }
            // The layout is rebuilt immediately so that the scrollbar reset applies to the new
            // content size.
            LayoutRebuilder.ForceRebuildLayoutImmediate(extraMissionToggleRoot);
            toggleScrollbar.value = 1f;
        }
    }
}
