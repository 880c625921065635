using System;
using UnityEngine;

/// <summary>
/// Save-slot data: facility levels, miners, quest state and progress.
/// </summary>
public class SaveFile : ScriptableObject
{


    //Module
    public int BarracksLevel;
    public int PrisonLevel;
    public int MineLevel;


    //Fields
    public int MineralsMiner;
    public int CrystalsMiner;


    //Quest
    public Quest[][] CurrentQuests;
    public int[] QuestTimer;



    /// <summary>
    /// DateTime and jagged arrays are not serialized by Unity.
    /// </summary>
    public DateTime Timestamp;
    public int CurrentLevel;


}
