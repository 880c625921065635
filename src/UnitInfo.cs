/*
 * Asset pairing a battle unit's data with its portrait and the cost list the info panel shows.
 */
using BattleGame;
using UnityEngine;
[CreateAssetMenu(menuName = "UnitInfo")]
public class UnitInfo : ScriptableObject
{
    public BattleUnit Info;
    public Sprite Portrait;
    public GameResource[] Cost;
}
