/*
 * Turns a ResourceInfoGroup's eight counts into a list of ResourceInfo entries, and those lists
 * into rich text with sprite icons. A single group goes through a shared static list. The
 * multi-group overload copies each result into a dictionary keyed by the order of non-empty
 * groups. Text building uses one static StringBuilder. Both shared buffers are reused on every
 * call, so a single-group result must be copied before the next call, and calls from more than one
 * thread would share them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BattleGame
{
    public static class ResourceExt
    {
        /// <summary>
        /// Shared by both ToText overloads. It is cleared at the start of each call and turned into
        /// a new string at the end, so the returned string does not change afterward.
        /// </summary>
        static StringBuilder TempSB = new StringBuilder();

        /// <summary>
        /// Created lazily with room for eight entries, one per field of ResourceInfoGroup, and
        /// cleared on each later call; the same list object is returned every time.
        /// </summary>
        static List<ResourceInfo> TempStore;
        public static List<ResourceInfo> ToResourceInfos(this ResourceInfoGroup infoGroup)
        {
            if (TempStore == null)
            {
                TempStore = new List<ResourceInfo>(8);
            }
            else
            {
                TempStore.Clear();
            }
            // The gate is the signed sum. Money 5 with mineral -10 gives Total -5 and an empty
            // list, even though money alone is positive.
            if (infoGroup.Total > 0)
            {
                // Only positive fields are added, in a fixed order from money to heKaDiReward, so
                // a group with money 3 and slave 2 yields two entries in that order.
                if (infoGroup.money > 0)
                {
                    TempStore.Add(new ResourceInfo()
                    {
                        type = ResourceType.Money,
                        count = infoGroup.money,
                    });
                }
                if (infoGroup.mineral > 0)
                {
                    TempStore.Add(new ResourceInfo()
                    {
                        type = ResourceType.Mineral,
                        count = infoGroup.mineral,
                    });
                }
                if (infoGroup.magicPower > 0)
                {
                    TempStore.Add(new ResourceInfo()
                    {
                        type = ResourceType.MagicPower,
                        count = infoGroup.magicPower,
                    });
                }
                if (infoGroup.capture > 0)
                {
                    TempStore.Add(new ResourceInfo()
                    {
                        type = ResourceType.Capture,
                        count = infoGroup.capture,
                    });
                }
                if (infoGroup.slave > 0)
                {
                    TempStore.Add(new ResourceInfo()
                    {
                        type = ResourceType.Slave,
                        count = infoGroup.slave,
                    });
                }
                if (infoGroup.liLiSiReward > 0)
                {
                    TempStore.Add(new ResourceInfo()
                    {
                        type = ResourceType.LiLiSiReward,
                        count = infoGroup.liLiSiReward,
                    });
                }
                if (infoGroup.naiFuDiSiReward > 0)
                {
                    TempStore.Add(new ResourceInfo()
                    {
                        type = ResourceType.NaiFuDiSiReward,
                        count = infoGroup.naiFuDiSiReward,
                    });
                }
                if (infoGroup.heKaDiReward > 0)
                {
                    TempStore.Add(new ResourceInfo()
                    {
                        type = ResourceType.HeKaDiReward,
                        count = infoGroup.heKaDiReward,
                    });
                }
            }
            return TempStore;
        }
        /// <summary>
        /// Keys count only non-empty groups. For groups [empty, money 3, mineral 2], key 0 holds
        /// the money list and key 1 holds the mineral list.
        /// </summary>
        public static Dictionary<int, List<ResourceInfo>> ToResourceInfos(this IEnumerable<ResourceInfoGroup> infoGroups)
        {
            Dictionary<int, List<ResourceInfo>> resourceInfoGroups = new Dictionary<int, List<ResourceInfo>>();
            List<ResourceInfo> resourceInfos;
            int groupIndex = 0;
            foreach (var infoGroup in infoGroups)
            {
                resourceInfos = infoGroup.ToResourceInfos();
                if (resourceInfos.Count > 0)
                {
                    // The list is copied because ToResourceInfos returns the shared TempStore,
                    // which the next iteration clears.
                    resourceInfoGroups[groupIndex] = new List<ResourceInfo>(resourceInfos);
                    groupIndex++;
                }
            }
            return resourceInfoGroups;
        }
        /// <summary>
        /// Maps each resource type to a TextMeshPro sprite tag. Unknown types give an empty string,
        /// so the count shows without an icon.
        /// </summary>
        public static string ToIconText(this ResourceType type)
        {
            switch (type)
            {
                case ResourceType.Money:
                    return "<sprite=3>";
                case ResourceType.Mineral:
                    return "<sprite=5>";
                case ResourceType.MagicPower:
                    return "<sprite=6>";
                case ResourceType.Capture:
                    return "<sprite=4>";
                case ResourceType.Slave:
                    return "<sprite=7>";
                case ResourceType.LiLiSiReward:
                    return "<sprite=1>";
                case ResourceType.NaiFuDiSiReward:
                    return "<sprite=0>";
                case ResourceType.HeKaDiReward:
                    return "<sprite=2>";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Each entry adds its icon, countConnect, count and resourceTypeConnect, and then the
        /// trailing separator is cut. Money 5 and mineral 2 with separator " " and countConnect "x"
        /// give "&lt;money icon&gt;x5 &lt;mineral icon&gt;x2".
        /// </summary>
        public static string ToText(this IEnumerable<ResourceInfo> infos, string resourceTypeConnect, string countConnect = "")
        {
            int connectLength = resourceTypeConnect.Length;
            TempSB.Clear();
            if (infos.Count() > 0)
            {
                foreach (var info in infos)
                {
                    TempSB.Append(info.type.ToIconText()).Append(countConnect).Append(info.count).Append(resourceTypeConnect);
                }
                // Removes exactly one trailing resourceTypeConnect. An empty separator removes
                // nothing, and an empty sequence skips the loop and returns an empty string.
                TempSB.Remove(TempSB.Length - connectLength, connectLength);
            }
            return TempSB.ToString();
        }
        public static string ToText(this IEnumerable<ResourceInfo> infos, string resourceTypeConnect, Color notEnough, string countConnect = "")
        {
            int connectLength = resourceTypeConnect.Length;
            TempSB.Clear();
            if (infos.Count() > 0)
            {
                foreach (var info in infos)
                {
                    ResourceType type = info.type;
                    int count = info.count;
                    // Each count is white when the player's stored value is at least the count and
                    // notEnough otherwise; a cost of 10 against 8 held is tinted.
                    bool enough = MonoSingleton<PlayerDatabase>.Instance.GetResourceValue(type) >= count;
                    TempSB.Append(type.ToIconText()).Append(countConnect).Append(GameMain.GetStringWithColor(count.ToString(), enough ? Color.white : notEnough)).Append(resourceTypeConnect);
                }
                TempSB.Remove(TempSB.Length - connectLength, connectLength);
            }
            return TempSB.ToString();
        }
    }

    [Serializable]
    public struct ResourceInfoGroup
    {
        public int money;
        [Tooltip("矿物")]
        public int mineral;
        [Tooltip("魔能")]
        public int magicPower;
        [Tooltip("俘虏")]
        public int capture;
        [Tooltip("奴隶")]
        public int slave;
        [Tooltip("莉莉丝的嘉奖")]
        public int liLiSiReward;
        [Tooltip("奈芙蒂斯的嘉奖")]
        public int naiFuDiSiReward;
        [Tooltip("赫卡蒂的嘉奖")]
        public int heKaDiReward;

        /// <summary>
        /// Plain signed sum of all eight fields, used by ToResourceInfos to decide whether any
        /// entries are produced.
        /// </summary>
        public int Total => money + mineral +
            magicPower + capture + slave +
            liLiSiReward + naiFuDiSiReward + heKaDiReward;
    }
}
