/*
 * Owns the player's resource stock and recruited unit counts. Resources is an inspector array of
 * GameResource entries, searched linearly by type. The static UpdateResource and GetResource go
 * through Instance, so this component's Awake must run first. UpdateResource repaints the resource
 * bar through BaseUIManager, but callers that edit a returned GameResource's Quantity directly
 * must repaint it themselves.
 */
using BattleGame;
using System.Collections.Generic;
using UnityEngine;


public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    [SerializeField]
    private GameResource[] Resources;

    //保存获得的单位
    private Dictionary<string, int> RecruitedUnits = new Dictionary<string, int>();
    public int CurrentLevel;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    void Start()
    {
        // Each resource is raised by 99999 on top of its inspector value.
        UpdateResource(ResourceType.BaseMoney, 99999);
        UpdateResource(ResourceType.Mineral, 99999);
        UpdateResource(ResourceType.Crystal, 99999);
        UpdateResource(ResourceType.POW, 99999);
        UpdateResource(ResourceType.Slave, 99999);

    }
    public bool TryGetUnitCount(string unitID, out int unitCount)
    {
        unitCount = 0;
        if (RecruitedUnits.ContainsKey(unitID))
        {
            unitCount = RecruitedUnits[unitID];
            return true;
        }

        return false;
    }
    public void AddUnit(string unitID, int value)
    {
        RecruitedUnits.TryGetValue(unitID, out var currentValue);
        // A missing ID starts from 0, and the total is floored at 0: adding -5 to 3 stores 0.
        RecruitedUnits[unitID] = Mathf.Max(0, currentValue + value);
    }

    public static void UpdateResource(ResourceType ResourceType, int Value)
    {

        // GameResource is a class, so this is the array's own entry, and setting Quantity below
        // changes the stored stock.
        GameResource Resource = GetResource(ResourceType);
        int NewQuantity = Resource.Quantity + Value;
        // Negative results are floored, so 10 minerals minus 25 stores 0.
        if (NewQuantity < 0)
        {
            NewQuantity = 0;
        }
        Resource.Quantity = NewQuantity;

        BaseUIManager.UpdateResource();
    }

    public static GameResource GetResource(ResourceType ResourceType)
    {
        for (int i = 0; i < Instance.Resources.Length; i++)
        {
            if (Instance.Resources[i].ResourceType == ResourceType)
            {
                return Instance.Resources[i];
            }
        }
        Debug.LogError("No This Resource:" + ResourceType.ToString());
        return Instance.Resources[Instance.Resources.Length + 1];
    }
    public static int GetResource(string ResourceType)
    {
        for (int i = 0; i < Instance.Resources.Length; i++)
        {
            // Matches by enum name, the same way the resource bar's item names are compared.
            if (Instance.Resources[i].ResourceType.ToString() == ResourceType)
            {
                return Instance.Resources[i].Quantity;
            }
        }
        Debug.LogError("No This Resource:" + ResourceType);
        return Instance.Resources[Instance.Resources.Length + 1].Quantity;
    }
}

[System.Serializable]
public class GameResource
{
    public ResourceType ResourceType;
    public int Quantity;
    public GameResource(ResourceType ResourceType, int Quantity)
    {
        this.ResourceType = ResourceType;
        this.Quantity = Quantity;
    }
}
