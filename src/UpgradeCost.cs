/*
 * Asset giving a facility's MaxLevel and per-level cost lists; Facility.Upgrade takes Cost[n] to
 * go from level n to n + 1.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="UpgradeCost")]
public class UpgradeCost : ScriptableObject
{
    public int MaxLevel;
    public CostList[] Cost;
}

[System.Serializable]
public class CostList
{
    public GameResource[] Cost;
}
