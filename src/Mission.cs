/*
 * ScriptableObject holding a mission's name, enemy name and description text.
 */
using UnityEngine;

public class Mission : ScriptableObject
{
    public string Name;
    /// <summary>
    /// 敌人名，由Story加载
    /// </summary>
    public string Enemy;
    public string Description;

}
