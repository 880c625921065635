/*
 * City gate pop-up with a main-mission panel and a side-mission panel. Start reads the mission IDs
 * from PlayerDatabase and wires the panels' callbacks. OnLanguageChanged fills both panels and
 * caches the side-mission texts, and OnShow picks an initial side mission. Starting a mission
 * first checks that the player owns every required unit, then enters battle and leaves the city
 * UI.
 */
using System.Collections.Generic;
using Lean.Localization;
using UnityEngine;

namespace BattleGame
{
    public class Gate : PopUI
    {
        public MissionPanel mainMission;
        public ExtraMissionPanel extraMission;

        PlayerDatabase playerDatabase;
        MissionDatabase missionDatabase;

        string mainMissionId;
        string[] extraMissionsId;

        /// <summary>
        /// -1 means no side mission is selected; otherwise it indexes extraMissionsId and the
        /// cached lists.
        /// </summary>
        int currentSelectedExtraMissionIndex = -1;

        List<string> extraMissionsTitle;
        List<string[]> extraMissionsInfo;

        bool MainMissionIsCompleted
        {
            get
            {
                // Counts as completed when the main mission ID has no mission, or when it is the
                // final main mission and the player has won it.
                return missionDatabase.MainMissionIsNull(mainMissionId) || (missionDatabase.IsFinalMainMission(mainMissionId) && playerDatabase.WinFinalMission);
            }
        }

        protected override void Start()
        {
            playerDatabase = PlayerDatabase.Instance;
            missionDatabase = MissionDatabase.Instance;

            mainMission.onMissionStart = StartMainMission;
            extraMission.onMissionStart = StartExtraMission;
            extraMission.onMissionSelected = SelectExtraMission;

            mainMissionId = playerDatabase.MainMissionId;
            // Side mission IDs with no mission entry are left out, so indices match the cached list.
            extraMissionsId = System.Array.FindAll(playerDatabase.ExtraMissionsId, id => missionDatabase.TryGetMission(id, false, out _));

            int length = extraMissionsId.Length;
            mainMission.startMissionBtn.interactable = !MainMissionIsCompleted;
            // With no valid side missions the start button stays disabled, so StartExtraMission is
            // never reached with index -1.
            extraMission.startMissionBtn.interactable = (length > 0);

            // Everything that OnLanguageChanged reads is set up before base.Start is called.
            extraMissionsTitle = new List<string>(length);
            extraMissionsInfo = new List<string[]>(length);

            base.Start();
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            mainMission.UpdatePanelTitle(LeanLocalization.GetTranslationText("MainMissionTitle"));
            if (missionDatabase.TryGetMission(mainMissionId, true, out var mission))
            {
                var missionInfo = GetMissionInfo(mainMissionId, true, mission);
                mainMission.UpdateMissionInfo(missionInfo[0], missionInfo[1], missionInfo[2]);
            }

            CacheExtraMissionInfo();
            extraMission.UpdatePanelTitle(LeanLocalization.GetTranslationText("ExtraMissionTitle"));
            extraMission.UpdateMissionsName(extraMissionsTitle);
            // Reselects the current side mission so that its details are redrawn in the new
            // language.
            if (currentSelectedExtraMissionIndex != -1 && extraMissionsId.Length > 0)
            {
                SelectExtraMission(currentSelectedExtraMissionIndex);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Keeps an existing selection. When side missions exist but none is selected it picks
            // the first, and when there are none it clears the panel.
            if (extraMissionsId.Length > 0)
            {
                if (currentSelectedExtraMissionIndex == -1)
                {
                    SelectExtraMission(0);
                }
            }
            else
            {
                SelectExtraMission(-1);
            }
        }

        void StartMainMission()
        {
            StartMission(true, mainMissionId);
        }

        void StartExtraMission()
        {
            StartMission(false, extraMissionsId[currentSelectedExtraMissionIndex]);
        }

        /// <summary>
        /// Does nothing if the mission cannot be found. Every required unit with a count of zero or
        /// less is gathered into one message. For example, missing units A and B give "A、B、", and
        /// the trailing separator is then cut off to give "A、B".
        /// </summary>
        void StartMission(bool mainMission, string missionID)
        {
            if (missionDatabase.TryGetMission(missionID, mainMission, out var mission))
            {
                bool unitOwned = true;
                string unitId;
                string unownedUnitNames = "";
                for (int i = 0, length = mission.necessaryUnitsID.Length; i < length; i++)
                {
                    unitId = mission.necessaryUnitsID[i];
                    if (playerDatabase.GetUnitCount(unitId) <= 0)
                    {
                        unitOwned = false;
                        unownedUnitNames += (BattleUnitManager.GetBattleUnitName(unitId) + "、");
                    }
                }  
                if (unitOwned)
                {
                    GameMain.Instance.EnterBattleWithMissionId(mainMission, missionID, null, () =>
                    {
                        // The city UI is left only through the battle entry's callback.
                        UIMain.Instance.LeaveUI(UIType.City);
                    });
                }
                else
                {
                    unownedUnitNames = unownedUnitNames.Remove(unownedUnitNames.Length - 1, 1);
                    UIMain.Instance.ShowConfirmPanel(LeanLocalization.GetTranslationText("UnitNotOwn") + "：" + unownedUnitNames, null);
                }
            }
        }

        /// <summary>
        /// -1 blanks the panel; any other value must be a valid index into the cached info.
        /// </summary>
        void SelectExtraMission(int index)
        {
            currentSelectedExtraMissionIndex = index;

            if (currentSelectedExtraMissionIndex == -1)
            {
                extraMission.UpdateMissionInfo("", "", "");
                return;
            }

            // Indexes the cached list, which holds one entry per extraMissionsId.
            var missionInfo = extraMissionsInfo[currentSelectedExtraMissionIndex];
            extraMission.UpdateMissionInfo(missionInfo[0], missionInfo[1], missionInfo[2]);
        }

        void CacheExtraMissionInfo()
        {
            int length = extraMissionsId.Length;
            extraMissionsTitle.Clear();
            extraMissionsInfo.Clear();
            for (int i = 0; i < length; i++)
            {
                if (missionDatabase.TryGetMission(extraMissionsId[i], false, out var mission))
                {
                    var missionInfo = GetMissionInfo(extraMissionsId[i], false, mission);
                    extraMissionsTitle.Add(missionInfo[0]);
                    extraMissionsInfo.Add(missionInfo);
                }
            }
        }

        /// <summary>
        /// Returns title, description and reward text, in that order. For a completed main mission
        /// the title is empty and the description is the all-finished message. The reward text
        /// always comes from the mission.
        /// </summary>
        string[] GetMissionInfo(string missionId, bool mainMission, Mission mission)
        {
            return new string[] {
                (mainMission && MainMissionIsCompleted) ? "" : MissionDatabase.GetMissionName(missionId, mainMission),
                (mainMission && MainMissionIsCompleted) ? LeanLocalization.GetTranslationText("FinishedAllMainMission") : MissionDatabase.GetMissionDescription(missionId, mainMission),
                mission.GetRewardInfo()
            };
        }
    }
}
