using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// Order configs per type; an order is named by its type and its index in that type's list.
    /// Each list needs more orders than the player holds of that type, or a refresh finds no new
    /// order.
    /// </summary>
    public class OrderDatabase : MonoSingleton<OrderDatabase>
    {
        [Header("订单")]
        public OrderConfig[] normalOrders;
        public OrderConfig[] largeOrders;
        public OrderConfig[] specialOrders;

        [Header("订单冷却（胜利的战斗场数）")]
        public int normalOrderCoolingCD;
        public int largeOrderCoolingCD;
        public int specialOrderCoolingCD;

        OrderConfig[] GetOrders(OrderType type)
        {
            return type switch
            {
                OrderType.Normal => normalOrders,
                OrderType.Large => largeOrders,
                _ => specialOrders,
            };
        }

        public OrderConfig GetOrderConfig(OrderType type, int orderIndex)
        {
            return GetOrders(type)[orderIndex];
        }

        /// <summary>
        /// Returns count distinct order indexes of the type, none of them in exclude (null excludes
        /// nothing). Throws when fewer orders are left than asked for.
        /// </summary>
        public int[] GetRandomOrdersIndex(OrderType type, int count, int[] exclude)
        {
            int length = GetOrders(type).Length;
            List<int> candidates = new List<int>(length);
            for (int i = 0; i < length; i++)
            {
                if (exclude == null || Array.IndexOf(exclude, i) == -1)
                {
                    candidates.Add(i);
                }
            }

            int[] result = new int[count];
            for (int i = 0; i < count; i++)
            {
                // Each pick leaves the candidates, so no index is given twice.
                int pick = UnityEngine.Random.Range(0, candidates.Count);
                result[i] = candidates[pick];
                candidates.RemoveAt(pick);
            }
            return result;
        }
    }
}
