/*
 * Base class for the facility panels. Subclasses draw their panel in UpdateUI, which runs each
 * time the panel is enabled and after each successful Upgrade.
 */
using BattleGame;
using UnityEngine;

public abstract class Facility : MonoBehaviour
{
    [SerializeField]
    protected UpgradeCost UpgradeCost;
    public int Level;

    public abstract void UpdateUI();

    public void OnEnable()
    {
        UpdateUI();
    }
    public void Upgrade()
    {
        if (Level == UpgradeCost.MaxLevel)
        {
            return;
        }

        // Upgrade cost is read from Cost[Level], the cost the panels display.
        var CurrentCost = UpgradeCost.Cost[Level].Cost;
        // Every cost is checked before any is taken, so a shortfall in one resource leaves all
        // resources unchanged.
        foreach (var Cost in CurrentCost)
        {
            if (GameManager.GetResource(Cost.ResourceType).Quantity < Cost.Quantity)
            {
                return;
            }
        }

        foreach (var Cost in CurrentCost)
        {
            GameManager.UpdateResource(Cost.ResourceType, -Cost.Quantity);
        }
        Level++;
        UpdateUI();
    }
}
