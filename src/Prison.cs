/*
 * Prison facility panel that names each prisoner type PlayerDatabase already holds in the matching
 * Text slot. It lists the next upgrade's cost until the top level is reached.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class Prison : Facility
{
    [SerializeField]
    private Text[] Texts;
    [SerializeField]
    private UnitInfo[] PrisonerInfo;
    [SerializeField]
    private Text CostText;
    public override void UpdateUI()
    {
        for (int i = 0; i < PrisonerInfo.Length; i++)
        {
            if (BattleGame.PlayerDatabase.Instance.UnitResourceInfo.ContainsKey(PrisonerInfo[i].Info.unitID))
            {
                Texts[i].text = PrisonerInfo[i].Info.name;
            }


        }
        // At MaxLevel the cost text is blanked instead of reading Cost[Level].
        if (Level != UpgradeCost.MaxLevel)
        {
            CostText.text = "";
            foreach (var Cost in UpgradeCost.Cost[Level].Cost)
            {
                CostText.text += LeanLocalization.GetTranslationText(Cost.ResourceType.ToString()) + " " + Cost.Quantity + " ";
            }
        }
        else
        {
            CostText.text = "";
        }
    }
}
