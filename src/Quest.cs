/*
 * Serializable quest record: the resources the player hands in and one resource given back.
 */
using UnityEngine;

[System.Serializable]
public class Quest
{
    public string Name;
    public string Description;
    public GameResource[] RequiredResource;
    public GameResource RewardResource;
}
