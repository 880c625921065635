/*
 * Stores the main and side missions set in the inspector and answers questions about them. Awake
 * caches the main mission ids in inspector order and both mission sets in dictionaries by id. The
 * ordered list drives the first, final and next-mission checks, while the dictionaries serve
 * lookups of a whole Mission or its preview. Mission.GetRewardInfo builds the localized reward
 * text for a mission. TryGetMissionGroupUnlockInfo asks PlayerDatabase which grouped dialogues are
 * still locked while all their missions are won.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lean.Localization;
using UnityEngine;

namespace BattleGame
{
    [Serializable]
    public struct Mission
    {
        [Header("主线任务和支线任务的id都要是唯一的，不可重复")]
        public string id;
        public Sprite preview;
        public string battleSceneName;

        [Tooltip("进入这场战斗必须拥有的单位")]
        public string[] necessaryUnitsID;

        [Space(5)]
        [Tooltip("战斗胜利时解锁的建筑")]
        public BuildingType[] unlockBuildings;

        [Tooltip("战斗胜利时解锁的监牢处的战斗单位Id")]
        public string[] unlockPrisonUnitsIdOnWin;

        [Tooltip("战斗胜利时解锁的监牢处的战斗单位最终招降CG的单位Id")]
        public string[] unlockPrisonUnitFinalDialogueUnitsIdOnWin;

        [Tooltip("战斗胜利时播放的对话")]
        public string dialogueOnWin;

        [Tooltip("战斗胜利回到城镇时播放的对话")]
        public string dialogueEnterCityOnWin;

        [Tooltip("战斗胜利时删除的支线任务")]
        public string[] onBattleWinDeleteExtraMissionIds;

        [Tooltip("战斗胜利时解锁的支线任务")]
        public string[] onBattleWinUnlockExtraMissionIds;

        [Space(5)]
        [Tooltip("奖励资源")]
        public ResourceInfo[] rewardResources;

        [Tooltip("奖励单位")]
        public UnitResource[] rewardUnits;

        /// <summary>
        /// Builds one line per non-empty section: unlocked buildings, prison units, final dialogues
        /// of prison units, and rewards, with items joined by 、. Every array here must be non-null,
        /// since each Length is read up front. The reward line ends without a line break.
        /// </summary>
        public string GetRewardInfo()
        {
            StringBuilder result = new StringBuilder();

            int unlockPrisonUnitsCount = unlockPrisonUnitsIdOnWin.Length;
            int unlockPrisonUnitFinalDialogueUnitsCount = unlockPrisonUnitFinalDialogueUnitsIdOnWin.Length;
            int onBattleWinDeleteExtraMissionsCount = onBattleWinDeleteExtraMissionIds.Length;
            int onBattleWinUnlockExtraMissionsCount = onBattleWinUnlockExtraMissionIds.Length;
            int unlockBuildingCount = unlockBuildings.Length;
            int rewardResourceCount = rewardResources.Length;
            int rewardUnitCount = rewardUnits.Length;


            if (unlockBuildingCount > 0)
            {
                result.Append(LeanLocalization.GetTranslationText("UnlockBuilding"));
                for (int i = 0; i < unlockBuildingCount; i++)
                {
                    string buildingI18n = unlockBuildings[i].ToLocalizationKey();
                    result.Append(LeanLocalization.GetTranslationText(buildingI18n)).Append("、");
                }
                // Each building is followed by 、, so the last one is cut before the line break:
                // buildings A and B give A、B and then \r\n.
                result.Remove(result.Length - 1, 1).Append("\r\n");
            }

            if (unlockPrisonUnitsCount > 0)
            {
                result.Append(LeanLocalization.GetTranslationText("UnlockPrisonUnit"));
                result.Append(BattleUnitManager.GetBattleUnitsName("、", unlockPrisonUnitsIdOnWin));
                result.Append("\r\n");
            }

            if (unlockPrisonUnitFinalDialogueUnitsCount > 0)
            {
                result.Append(LeanLocalization.GetTranslationText("UnlockPrisonUnitFinalDialogue"));
                result.Append(BattleUnitManager.GetBattleUnitsName("、", unlockPrisonUnitFinalDialogueUnitsIdOnWin));
                result.Append("\r\n");
            }

            if (rewardResourceCount > 0 || rewardUnitCount > 0)
            {
                result.Append(LeanLocalization.GetTranslationText("GetRewardTitle"));
                result.Append(ResourceExt.ToText(rewardResources, "、", "x"));

                // Resources and units are joined by 、 only when both are present.
                if (rewardResourceCount > 0 && rewardUnitCount > 0)
                {
                    result.Append("、");
                }

                for (int i = 0; i < rewardUnitCount; i++)
                {
                    UnitResource info = rewardUnits[i];
                    // A unit reward appears as its name, then x, then the count, then 、. The
                    // trailing 、 is cut after the loop.
                    result.Append(BattleUnitManager.GetBattleUnitName(info.id)).Append("x").Append(info.count).Append("、");
                }
                if (rewardUnitCount > 0)
                {
                    result.Remove(result.Length - 1, 1);
                }
            }

            return result.ToString();
        }
    }

    public class MissionDatabase : MonoSingleton<MissionDatabase>
    {
        [Tooltip("主线任务，需要按照顺序配置")]
        public Mission[] mainMissions;

        [Tooltip("支线任务")]
        public Mission[] extraMissions;

        [Header("合并解锁对话")]
        public MissionGroupUnlockDialogueConfig[] groupUnlockDialogueConfigs;


        /// <summary>
        /// Main mission ids in inspector order; IndexOf on this list gives a mission's place in the
        /// sequence.
        /// </summary>
        private List<string> mainMissionsId;

        /// <summary>
        /// Mission is a struct, so values read from these dictionaries are copies, though their
        /// arrays are still shared with the stored entries.
        /// </summary>
        private Dictionary<string, Mission> mainMissionStore;
        private Dictionary<string, Mission> extraMissionStore;

        public override void Awake()
        {
            base.Awake();

            CacheMission();
        }


        private void CacheMission()
        {
            int mainMissionCount = mainMissions.Length;
            int extraMissionCount = extraMissions.Length;
            mainMissionsId = new List<string>(mainMissionCount);
            mainMissionStore = new Dictionary<string, Mission>(mainMissionCount);
            extraMissionStore = new Dictionary<string, Mission>(extraMissionCount);

            for (int i = 0; i < mainMissionCount; i++)
            {
                Mission mission = mainMissions[i];
                mainMissionsId.Add(mission.id);
                // A repeated id keeps the last mission in the dictionary, while the id list holds
                // both entries and IndexOf finds the first.
                mainMissionStore[mission.id] = mission;
            }

            for (int i = 0; i < extraMissionCount; i++)
            {
                Mission mission = extraMissions[i];
                extraMissionStore[mission.id] = mission;
            }
        }

        public bool TryGetMission(string missionId, bool mainMission, out Mission mission)
        {
            // A battle entered with no mission (TestUI's) has a null id, which finds none.
            return (mainMission ? mainMissionStore : extraMissionStore).TryGetValue(missionId ?? "", out mission);
        }

        /// <summary>
        /// 获取下一个主线任务Id，如果它是最后一个主线任务了，返回的Id还是它
        /// </summary>
        public string GetNextMainMissionId(string mainMissionId)
        {
            // An id not in the list gives -1. Unless the list is empty, IsFinalMainMission is then
            // false, and index + 1 returns the first main mission.
            int index = mainMissionsId.IndexOf(mainMissionId);
            if (IsFinalMainMission(mainMissionId))
            {
                return mainMissionId;
            }

            return mainMissionsId[index + 1];
        }

        public bool IsFirstMainMission(string mainMissionId)
        {
            return mainMissionsId.IndexOf(mainMissionId) == 0;
        }

        public bool IsFinalMainMission(string mainMissionId)
        {
            // For an empty list, Count - 1 is -1, the same as the not-found result of IndexOf, so
            // any id counts as final.
            return mainMissionsId.IndexOf(mainMissionId) == mainMissionsId.Count - 1;
        }

        public bool MainMissionIsNull(string mainMissionId)
        {
            // True for any id not among the main missions, including the id of a side mission.
            return !mainMissionStore.ContainsKey(mainMissionId);
        }

        public Sprite GetMissionPreview(string missionID, bool mainMission = true)
        {
            Sprite result = null;
            // mainMission picks which dictionary is searched; a missing id returns null.
            if ((mainMission ? mainMissionStore : extraMissionStore).TryGetValue(missionID, out Mission config))
            {
                result = config.preview;
            }
            return result;
        }

        /// <summary>
        /// A config qualifies while its dialogue is still locked and every mission it lists is won.
        /// One that lists no missions qualifies on the locked check alone. infos is set on every
        /// call, to an empty array when nothing qualifies.
        /// </summary>
        public bool TryGetMissionGroupUnlockInfo(out MissionGroupUnlockDialogueConfig[] infos)
        {
            List<MissionGroupUnlockDialogueConfig> possibleInfos = new List<MissionGroupUnlockDialogueConfig>();

            for (int i = 0, count = groupUnlockDialogueConfigs.Length; i < count; i++)
            {
                MissionGroupUnlockDialogueConfig info = groupUnlockDialogueConfigs[i];
                if (MonoSingleton<PlayerDatabase>.Instance.DialogueIsLocked(info.dialogueName))
                {
                    bool allMissionwon = true;
                    for (int j = 0, infoCount = info.missionsId.Length; j < infoCount; j++)
                    {
                        string missionId = info.missionsId[j];
                        if (!MonoSingleton<PlayerDatabase>.Instance.IsMissionWon(missionId))
                        {
                            allMissionwon = false;
                            break;
                        }
                    }

                    if (allMissionwon)
                    {
                        possibleInfos.Add(info);
                    }
                }
            }

            infos = possibleInfos.ToArray();
            return possibleInfos.Count > 0;
        }

        #region 静态工具方法
        public static string GetMissionName(string missionID, bool mainMission = true)
        {
            // The key is a prefix plus the id, so a main mission with id M1 reads
            // MainMissionTitle_M1.
            return LeanLocalization.GetTranslationText((mainMission ? "MainMissionTitle_" : "ExtraMissionTitle_") + missionID);
        }

        public static string GetMissionDescription(string missionID, bool mainMission = true)
        {
            return LeanLocalization.GetTranslationText((mainMission ? "MainMissionDescription_" : "ExtraMissionDescription_") + missionID);
        }
        #endregion
    }
}
