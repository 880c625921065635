/*
 * Maps building types to localization keys, each key matching the enum member's name.
 */
using UnityEngine;

namespace BattleGame
{
    public static class BuildingTypeExt
    {
        public static string ToLocalizationKey(this BuildingType type)
        {
            switch (type)
            {
                case BuildingType.Castle:
                    return "Castle";
                case BuildingType.Gate:
                    return "Gate";
                case BuildingType.MineCavity:
                    return "MineCavity";
                case BuildingType.Prison:
                    return "Prison";
                case BuildingType.TrainingCamp:
                    return "TrainingCamp";
                // Any type not listed gives an empty key.
                default:
                    return "";
            }
        }
    }
}
