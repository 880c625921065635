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
    /// Unity does not serialize DateTime and jagged arrays: SaveManager keeps the Timestamp as the
    /// file's write time and writes the CurrentQuests after the JSON, one quest a line.
    /// </summary>
    public DateTime Timestamp;
    public int CurrentLevel;


}
