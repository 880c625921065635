/*
 * Runs the base's daily economy. On Awake it indexes each Facility component found on a direct
 * child of the PanelCanvas object, keyed by that child's GameObject name. Each NewDay call pays
 * miner output into GameManager's resources and then advances QuestManager's timers. The miner
 * counts are public fields that Mine changes and SaveManager writes and restores.
 */
using BattleGame;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseManager : MonoBehaviour
{
    public static BaseManager Instance;
    public Dictionary<string, Facility> Facilities;
    [SerializeField]
    private QuestManager QuestManager;

    /// <summary>
    /// Indexed by the "监牢" facility's Level: at level 2, up to 13 prisoners of war become slaves
    /// each day.
    /// </summary>
    public static readonly int[] PrisonTransformRate = new int[] { 7, 10, 13, 16, 19 };
    public static readonly int[] MaxMinerNumber = new int[] { 30, 50, 80, 120,180 };
    public const int MineralsProductionRate = 100, CrystalsProductionRate = 20;
    public int MineralsMiner, CrystalsMiner;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        //收集设施信息面板
        Facilities = new Dictionary<string, Facility>();
        Transform PanelCanvas = GameObject.Find("PanelCanvas").transform;
        for (int i = 0; i < PanelCanvas.childCount; i++)
        {
            Facility Facility = PanelCanvas.GetChild(i).GetComponent<Facility>();
            if(Facility != null)
            {
                Facilities.Add(Facility.name, Facility);
            }
        }

    }

    public void Start()
    {
        NewDay();
    }
    public void NewDay()
    {
        ReceiveProductionReward();
        QuestManager.TimeMoves();
    }

    public void ReceiveProductionReward()
    {
        // Output is miners times rate: 12 mineral miners yield 1200 minerals a day.
        GameManager.UpdateResource(ResourceType.Mineral, MineralsMiner * MineralsProductionRate);
        GameManager.UpdateResource(ResourceType.Crystal, CrystalsMiner * CrystalsProductionRate);

        //Transform,feild
        int TransformCount = Mathf.Clamp(GameManager.GetResource(ResourceType.POW).Quantity, 0, PrisonTransformRate[Facilities["监牢"].Level]);
        // TransformCount is POW clamped to the prison's daily rate. For example, 20 POW at level 0
        // gives 7 and leaves 13. Because it never exceeds the stock, the subtraction is never
        // floored at 0.
        GameManager.UpdateResource(ResourceType.POW, -TransformCount);
        GameManager.UpdateResource(ResourceType.Slave, TransformCount);
    }



}
