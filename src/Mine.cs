/*
 * Mine facility panel that shows output and worker counts for the two mining fields. It moves
 * recruited worker units between PlayerDatabase and BaseManager's miner counts, which BaseManager
 * turns into daily resources. IncreaseMiner and DecreaseMiner take a mode: 0 for minerals and 1
 * for crystals.
 */
using BattleGame;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Mine : Facility
{
    [SerializeField]
    private UnitInfo UnitInfo;
    public override void UpdateUI()
    {
        Transform Transform = transform.Find("Main").Find("矿物");
        // The shown output is miners times rate, the same figure BaseManager pays each day.
        Transform.Find("Production").GetChild(1).GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("Productivity") 
            + (BaseManager.Instance.MineralsMiner * BaseManager.MineralsProductionRate);
        Transform.Find("ManPower").GetComponentInChildren<TextMeshProUGUI>().text = "x" + BaseManager.Instance.MineralsMiner;

        Transform = transform.Find("Main").Find("魔石");
        Transform.Find("Production").GetChild(1).GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("Productivity") 
            + (BaseManager.Instance.CrystalsMiner * BaseManager.CrystalsProductionRate);
        Transform.Find("ManPower").GetComponentInChildren<TextMeshProUGUI>().text = "x" + BaseManager.Instance.CrystalsMiner;

        Transform = transform.Find("Main").Find("升级");
        Transform.Find("Level").GetComponentInChildren<Text>().text = "LV:" + Level;
        // Shows the next level's limit, clamped to MaxLevel - 1: at Level 1 it shows
        // MaxMinerNumber[2], which is 80.
        Transform.Find("Capacity").GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("MinerCapacity") + BaseManager.MaxMinerNumber[Mathf.Clamp(Level + 1, 0, UpgradeCost.MaxLevel - 1)];
        Text CostText = Transform.Find("Cost").GetComponentInChildren<Text>();
        CostText.text = "";
        foreach (var Cost in UpgradeCost.Cost[Level].Cost)
        {
            CostText.text += "    " + LeanLocalization.GetTranslationText(Cost.ResourceType.ToString()) + "  " + Cost.Quantity + "    ";
        }
    }

    public void IncreaseMiner(int Mode)
    {
        // Counts the miner about to be added. With 49 placed and a capacity of 50 at level 1, the
        // 50th is allowed but a 51st is not.
        int CurrentMinerNumber = BaseManager.Instance.MineralsMiner + BaseManager.Instance.CrystalsMiner + 1;
        string UnitId = UnitInfo.Info.unitID;
        //容量不足
        if (CurrentMinerNumber > BaseManager.MaxMinerNumber[Level])
        {
            return;
        }
        //人手不足
        if (PlayerDatabase.Instance.GetUnitCount(UnitId) <= 0)
        {
            return;
        }
        if (Mode == 0)
        {
            BaseManager.Instance.MineralsMiner++;
        }
        else if (Mode == 1)
        {
            BaseManager.Instance.CrystalsMiner++;
        }
        // A placed miner leaves the player's unit pool; DecreaseMiner gives it back.
        PlayerDatabase.Instance.AddUnitCount(UnitId, -1);

    }
    public void DecreaseMiner(int Mode)
    {
        // A field already at 0 stays at 0, so its count never goes negative.
        if ((Mode == 0 && BaseManager.Instance.MineralsMiner <= 0) || (Mode == 1 && BaseManager.Instance.CrystalsMiner <= 0))
        {
            return;
        }
        if (Mode == 0)
        {
            BaseManager.Instance.MineralsMiner--;
        }
        else if (Mode == 1)
        {
            BaseManager.Instance.CrystalsMiner--;
        }
        PlayerDatabase.Instance.AddUnitCount(UnitInfo.Info.unitID, 1);

    }


}
