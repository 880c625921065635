/*
 * Unit icon that fills a shared detail panel with its UnitInfo's portrait, cost and battle stats
 * when ShowInfo is called. It also wires that panel's recruit button to this unit. The panel is
 * the sixth child of PanelCanvas, found at the first indicator's Awake and kept in a static field
 * that all indicators share. Hero icons draw their own name and portrait when enabled, and heroes
 * get no recruit button.
 */
using BattleGame;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class InformationIndicator : MonoBehaviour
{
    static Transform UnitInformation;
    public UnitInfo UnitInfo;
    public bool IsHero;

    void Awake()
    {

        // The static field persists across indicators, so only the first one pays for
        // GameObject.Find.
        if (UnitInformation == null)
        {
            UnitInformation = GameObject.Find("PanelCanvas").transform.GetChild(5);
        }
    }

    private void OnEnable()
    {
        if (IsHero)
        {
            transform.GetChild(0).GetComponent<Text>().text = UnitInfo.Info.name;
            transform.GetChild(1).GetComponent<Image>().sprite = UnitInfo.Portrait;
        }
    }
    public void ShowInfo()
    {
        UnitInformation.gameObject.SetActive(true);
        Transform Main = UnitInformation.Find("MainPanel");
        UnitInformation.Find("Portrait").GetComponent<Image>().sprite = UnitInfo.Portrait;

        Main.Find("UnitName").GetComponentInChildren<Text>().text = UnitInfo.name;
        Text CostText = Main.Find("Panel").Find("Cost").GetComponent<Text>();
        CostText.text = "";
        foreach (var Cost in UnitInfo.Cost)
        {
            CostText.text += LeanLocalization.GetTranslationText(Cost.ResourceType.ToString()) + ":" + Cost.Quantity + " ";
        }
        Text Info = Main.Find("Panel").Find("Text").GetComponent<Text>();
        BattleUnit unit = UnitInfo.Info;
        Info.text = "HP：" + unit.HitPoints + "             TP：" + unit.tp + "          " 
            + LeanLocalization.GetTranslationText("Heap") + "：" + unit.heapCount + '\n' 
            + LeanLocalization.GetTranslationText("PhysicAttack") + "：" + unit.physicAttackRatio + "/ "
            + LeanLocalization.GetTranslationText("MagicAttack") + unit.magicAttackRatio + "\n" 
            + LeanLocalization.GetTranslationText("PhysicDefence") + "：" + unit.physicDefence + "/ " 
            + LeanLocalization.GetTranslationText("MagicDefence") + unit.magicDefence + '\n' 
            + LeanLocalization.GetTranslationText("MovePoint") + "：" + unit.MovementPoints + "  " 
            + LeanLocalization.GetTranslationText("Money") + "：" + unit.cost;

        //关联招募按钮。取代UnitRecruit.cs
        GameObject RecruitButton = Main.Find("招募").gameObject;
        if(!IsHero)
        {
            RecruitButton.SetActive(true);
            // The panel is shared, so old listeners are removed first; otherwise one click would
            // recruit every unit shown before.
            RecruitButton.GetComponent<Button>().onClick.RemoveAllListeners();
            RecruitButton.GetComponent<Button>().onClick.AddListener(() => ClickEvent(UnitInfo));
        }
        else
        {
            RecruitButton.SetActive(false);
        }
        
    }

    public void ClickEvent(UnitInfo UnitInfo)
    {
        //载入玩家数据库，保存获得的单位。
        print(UnitInfo.name + " is added");
        // Recruiting adds heapCount units to PlayerDatabase: a unit whose heapCount is 5 adds 5
        // per click. No resources are taken here.
        PlayerDatabase.Instance.AddUnitCount(UnitInfo.Info.unitID, UnitInfo.Info.heapCount);
    }


}
