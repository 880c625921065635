/*
 * Spawns popup items from a pool. The public PopUpInfo makes a still item under the caller's root,
 * and the caller must despawn it. The PopUpMove methods make moving items under moveInfoItemRoot,
 * which despawn themselves through DespawnMoveInfoItem when their move ends. moveInfoItemCount
 * tracks live moving items and caps how many can exist.
 */
using Lean.Pool;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class PopUpInfoManager : MonoSingleton<PopUpInfoManager>
    {
        public RectTransform moveInfoItemRoot;
        public PopUpInfoItem stayInfoItemPf;
        public PopUpInfoItem moveInfoItemPf;

        private const int MaxMoveInfoItemCount = 7;
        /// <summary>
        /// Raised on each moving spawn and lowered in DespawnMoveInfoItem. Because the check is
        /// greater-than, spawns pass while the count is 0 through 7, so up to eight moving items
        /// can be live.
        /// </summary>
        private int moveInfoItemCount = 0;

        public PopUpInfoItem PopUpInfo(string info, RectTransform root)
        {
            // All-zero timings pick stayInfoItemPf and no callback, so the item stays until its
            // caller despawns it.
            return PopUpInfo(info, root, 0, 0, 0, null);
        }
        public void PopUpMoveResourceInfo(ResourceInfo resource)
        {
            PopUpMoveResourceInfo(resource.type, resource.count);
        }
        public void PopUpMoveResourceInfo(ResourceType type, int count)
        {
            // Count 5 gives the icon tag then "+5"; -3 gives "-3" and 0 gives "0", since only
            // positive counts get a plus.
            PopUpMoveInfo(type.ToIconText() + (count > 0 ? "+" : "") + count.ToString(), 1, 1, 1);
        }

        public void PopUpMoveUnitInfo(BattleGame.UnitResource resource)
        {
            PopUpMoveUnitInfo(resource.id, resource.count);
        }
        public void PopUpMoveUnitInfo(string unitId, int count)
        {
            PopUpMoveInfo(BattleUnitManager.GetBattleUnitName(unitId) + (count > 0 ? "+" : "") + count.ToString(), 1, 1, 1);
        }
        public PopUpInfoItem PopUpMoveInfo(string info, float stayDuration = 1, float moveSpeed = 1, float moveDuration = 1)
        {
            if (moveInfoItemCount > MaxMoveInfoItemCount)
            {
                // Over the cap the popup is dropped and null is returned; the resource and unit
                // overloads ignore the result.
                return null;
            }
            else
            {
                moveInfoItemCount++;
                return PopUpInfo(info, moveInfoItemRoot, stayDuration, moveSpeed, moveDuration, DespawnMoveInfoItem);
            }
        }

        private PopUpInfoItem PopUpInfo(string info, RectTransform root, float stayDuration, float moveSpeed, float moveDuration, Action<PopUpInfoItem> OnMoveCompleted)
        {
            // The moving prefab is used only when both speed and duration are positive. The item
            // is spawned with worldPositionStays false so it takes the root's local layout.
            PopUpInfoItem spawned = LeanPool.Spawn(moveSpeed > 0 && moveDuration > 0 ? moveInfoItemPf : stayInfoItemPf, root, false);
            spawned.Init(info, stayDuration, moveSpeed, moveDuration, OnMoveCompleted);
            LayoutRebuilder.ForceRebuildLayoutImmediate(root);
            return spawned;
        }
        private void DespawnMoveInfoItem(PopUpInfoItem infoItemInst)
        {
            moveInfoItemCount--;
            LeanPool.Despawn(infoItemInst);
        }
    }
}
