/*
 * Serializable level records for a ScriptableObject asset. Main levels carry the heroes and
 * prisoners they unlock; side levels carry, per their tooltips, the main levels at which they
 * appear and disappear.
 */
using UnityEngine;

[System.Serializable]
public class Level
{
    public int LevelID;
    public string Title;
}

[System.Serializable]
public class SubLevel : Level
{
    [Tooltip("第几关开始出现")]
    public int AppearFromLevel;
    [Tooltip("第几关开始消失")]
    public int DisappearFromLevel;

}

[System.Serializable]
public class MainLevel : Level
{

    public UnitInfo UnlockHero;
    public UnitInfo GetPrisoner;
    public UnitInfo[] UnlockFinal;

}

[CreateAssetMenu(menuName = "AllLevelData")]
public class LevelData : ScriptableObject
{    
    public MainLevel[] MainLevels;
    public SubLevel[] SubLevels;
}
