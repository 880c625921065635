/*
 * Castle facility panel that repaints one tier row per level under its Main child. Only the row
 * for the next level gets an enabled upgrade button, and rows at or above it list their costs.
 * Every row's unit icons show how many of that unit PlayerDatabase holds.
 */
using BattleGame;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class Castle : Facility
{
    public override void UpdateUI()
    {
        Transform Main = transform.Find("Main");
        for (int i = 0; i < UpgradeCost.MaxLevel; i++)
        {
            Transform TierUI = Main.GetChild(i);
            // With Level 1, only row 2's button is interactable; rows 0 and 1 stay disabled.
            TierUI.Find("TierInformation").Find("Button").GetComponent<Button>().interactable = i == Level + 1;
            if (i >= Level + 1)
            {
                Text CostText = TierUI.Find("TierInformation").Find("CostText").GetComponent<Text>();
                CostText.fontSize = 25;
                CostText.text = "";
                // Row i reads Cost[i - 1].
                foreach (GameResource Cost in UpgradeCost.Cost[i - 1].Cost)
                {
                    CostText.text += LeanLocalization.GetTranslationText(Cost.ResourceType.ToString()) + " " + Cost.Quantity + '\n';
                    TierUI.Find("TierInformation").Find("Button").GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("Upgrade");
                }

            }
            foreach (Transform Item in TierUI.Find("Units"))
            {
                UnitInfo UnitInfo = Item.GetComponent<InformationIndicator>().UnitInfo;
                if (UnitInfo != null)
                {
                    Item.GetComponentInChildren<Text>().text = "x" + PlayerDatabase.Instance.GetUnitCount(UnitInfo.Info.unitID);
                }
            }

        }

    }

}
