/*
 * Defines three quest categories with fixed values 0, 1, 2.
 */
using UnityEngine;

internal enum QuestType
{
    NormalQuest = 0,
    LargeQuest = 1,
    SpecialQuest = 2
}
