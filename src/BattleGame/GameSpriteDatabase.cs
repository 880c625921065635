/*
 * Holds the sprites set in the inspector and answers lookups for them. After the base singleton
 * Awake, Awake turns the unit portrait, label, camp and reward-frame configs into dictionaries,
 * and the getters for those return null when a key is missing. Skill and state effect icons are
 * read straight from arrays by id. Three skill ids taken from SkillDatabase are mapped to their
 * own sprites first.
 */
using System;
using System.Collections.Generic;
using Lean.Localization;
using UnityEngine;

namespace BattleGame
{
    public class GameSpriteDatabase : MonoSingleton<GameSpriteDatabase>
    {
        #region Unit

        [Header("Unit")]
        public BattleUnitPortraitConfig[] unitPortraitConfigs;
        public BattleUnitLabelSpriteConfig[] labelSpriteConfigs;

        /// <summary>
        /// Both dictionaries are keyed by the unitID of each config's unitPf and filled in the same
        /// loop, so a unit has either both entries or neither.
        /// </summary>
        private Dictionary<string, Sprite> unitPortraits;
        private Dictionary<string, Sprite> unitWorldSprite;
        private Dictionary<BattleUnitLabel, Sprite> labelSprites;

        #endregion

        #region Skill
        [Header("Skill")]
        public Sprite moveSkill, chargeSkill, battleCommand;
        public Sprite[] skills;

        #endregion

        #region StateEffect
        [Header("State effect")]
        public Sprite[] stateEffects;

        #endregion


        #region 阵营

        [Header("阵营图片")]
        public CampSpriteConfig[] campSpriteConfigs;

        /// <summary>
        /// One inspector entry pairing a player id with the sprite GetCampSprite returns for it.
        /// </summary>
        [Serializable]
        public struct CampSpriteConfig
        {
            public int playerID;
            public Sprite sprite;
        }

        private Dictionary<int, Sprite> campSprites;

        #endregion



        #region BattleReward
        [Header("战利品奖励")]
        public Sprite moneyRewardFrame;
        public Sprite mineralRewardFrame;
        public Sprite magicPowerRewardFrame;
        public Sprite captureRewardFrame;
        public Sprite slaveRewardFrame;

        [Space(5)]
        public Sprite liLisiRewardFrame;
        public Sprite naiFuDiRewardFrame;
        public Sprite heKaDiRewardFrame;

        [Space(5)]
        public Sprite unitRewardFrame;

        private Dictionary<ResourceType, Sprite> resourceRewardFrameStore = null;

        #endregion

        public override void Awake()
        {
            base.Awake();
            int unitCount = unitPortraitConfigs.Length;
            int labelCount = labelSpriteConfigs.Length;
            unitPortraits = new Dictionary<string, Sprite>(unitCount);
            unitWorldSprite = new Dictionary<string, Sprite>(unitCount);
            for (int i = 0; i < unitCount; i++)
            {
                BattleUnitPortraitConfig portraitConfig = unitPortraitConfigs[i];
                string idKey = portraitConfig.unitPf.unitID;
                // Indexer assignment means a repeated unitID keeps the sprites of the last config
                // rather than throwing as Add would.
                unitPortraits[idKey] = portraitConfig.portrait;
                unitWorldSprite[idKey] = portraitConfig.worldSprite;
            }

            labelSprites = new Dictionary<BattleUnitLabel, Sprite>(labelCount);
            for (int i = 0; i < labelCount; i++)
            {
                BattleUnitLabelSpriteConfig labelConfig = labelSpriteConfigs[i];
                labelSprites[labelConfig.unitLabel] = labelConfig.lableSprite;
            }


            int campCount = campSpriteConfigs.Length;
            campSprites = new Dictionary<int, Sprite>(campCount);
            for (int i = 0; i < campCount; i++)
            {
                var config = campSpriteConfigs[i];
                // As with units, a repeated playerID keeps the sprite of the last config.
                campSprites[config.playerID] = config.sprite;
            }



            // Eight resource types get a frame; for any other ResourceType,
            // GetBattleRewardResourceFrame returns null.
            resourceRewardFrameStore = new Dictionary<ResourceType, Sprite>(8);
            resourceRewardFrameStore[ResourceType.Money] = moneyRewardFrame;
            resourceRewardFrameStore[ResourceType.Mineral] = mineralRewardFrame;
            resourceRewardFrameStore[ResourceType.MagicPower] = magicPowerRewardFrame;
            resourceRewardFrameStore[ResourceType.Capture] = captureRewardFrame;
            resourceRewardFrameStore[ResourceType.Slave] = slaveRewardFrame;
            resourceRewardFrameStore[ResourceType.LiLiSiReward] = liLisiRewardFrame;
            resourceRewardFrameStore[ResourceType.NaiFuDiSiReward] = naiFuDiRewardFrame;
            resourceRewardFrameStore[ResourceType.HeKaDiReward] = heKaDiRewardFrame;
        }

        #region Unit
        public Sprite GetUnitPortrait(string unitID)
        {
            // A missing id gives null instead of throwing; a null unitID still throws, because
            // Dictionary rejects null keys.
            Sprite result;
            if (unitPortraits.TryGetValue(unitID, out result))
            {
                return result;
            }
            return null;
        }

        public Sprite GetUnitWorldSprite(string unitID)
        {
            Sprite result;
            if (unitWorldSprite.TryGetValue(unitID, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// A label with no entry in labelSpriteConfigs gives null.
        /// </summary>
        public Sprite GetUnitLabelSprite(BattleUnitLabel unitLabel)
        {
            Sprite result;
            if (labelSprites.TryGetValue(unitLabel, out result))
            {
                return result;
            }
            return null;
        }
        #endregion

        #region Skill
        public Sprite GetSkillIcon(int skillID)
        {
            // The three special ids return before skills is indexed. Every other id is used
            // directly as an index into skills and must lie within its length.
            if (skillID == MonoSingleton<SkillDatabase>.Instance.moveSkillID)
            {
                return moveSkill;
            }
            else if (skillID == MonoSingleton<SkillDatabase>.Instance.chargeSkillID)
            {
                return chargeSkill;
            }
            else if (skillID == MonoSingleton<SkillDatabase>.Instance.battleCommandID)
            {
                return battleCommand;
            }
            else
            {
                return skills[skillID];
            }
        }

        #endregion


        #region StateEffect
        public Sprite GetStateEffectIcon(int stateEffectID)
        {
            // The id is the array index; an id outside stateEffects throws
            // IndexOutOfRangeException rather than returning null.
            return stateEffects[stateEffectID];
        }

        #endregion



        #region 阵营
        public Sprite GetCampSprite(int playerID)
        {
            Sprite result;
            if (campSprites.TryGetValue(playerID, out result))
            {
                return result;
            }
            return null;
        }


        #endregion

        #region BattleReward
        public Sprite GetBattleRewardResourceFrame(ResourceType type)
        {
            Sprite result;
            if (resourceRewardFrameStore.TryGetValue(type, out result))
            {
                return result;
            }

            return null;
        }
        #endregion
    }
}
