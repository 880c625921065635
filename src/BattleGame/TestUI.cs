/*
 * Test screen for setting up player data and picking a battle. Start creates the player data,
 * shows money and owned units, and keeps the unit detail panel entered but hidden; it then wires
 * the input fields and buttons. Editing money writes a parsed integer, and entering a unit ID
 * shows its name and opens the detail panel with RecruitUnit as the recruit action. Each battle
 * button enters its configured scenes unless money is negative, and this UI is left once the
 * battle callback runs.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    /// <summary>
    /// 测试UI，选择要进行的战斗场景
    /// </summary>
    public class TestUI : MonoBehaviour
    {
        /// <summary>
        /// Pairs one button with the scene names passed to EnterBattleWithSceneName when that
        /// button is clicked.
        /// </summary>
        [System.Serializable]
        public struct BattleSceneConfig
        {
            public Button enterBtn;
            public string[] battleSceneNames;
        }

        public TMP_InputField moneyIF;
        public TextMeshProUGUI unitInfoText;            // 显示当前拥有的单位
        public TMP_InputField unitIDIF;                  // 要招募的单位编号
        public TMP_InputField unitCountIF;              // 要操作的单位数量

        public Button settingBtn;                       // 游戏设置按钮
        public BattleSceneConfig[] battleSceneConfigs;                 // 可选择的全部战斗场景配置

        /// <summary>
        /// Holds the raw ID as typed, while the field itself is overwritten with the unit's name.
        /// </summary>
        string currentUnitID;                           // 当前识别的单位ID
        StringBuilder tmpSB;                       // 用于拼接动态字符串

        private void Start()
        {
            tmpSB = new StringBuilder();

            // 处理原创建数据
            PlayerDatabase.Instance.CreateData();
            moneyIF.text = PlayerDatabase.Instance.GetResourceValue(ResourceType.Money).ToString();
            UpdateUnitInfoText();
            // 隐藏默认界面
            UIMain.Instance.EnterUI(UIType.UnitDetail);
            UIMain.Instance.UnitDetailPanelInst.HideUnitDetail();

            // 修改不同数值
            moneyIF.onEndEdit.AddListener((string v) =>
            {
                if (string.IsNullOrEmpty(v))
                {
                    return;
                }
                // Text that does not parse as an int is ignored, leaving the stored money
                // unchanged.
                if (int.TryParse(v, out int vi))
                {
                    PlayerDatabase.Instance.SetResourceValue(ResourceType.Money, vi);
                }
            });
            // 输入识别ID
            unitIDIF.onEndEdit.AddListener((string v) =>
            {
                if (string.IsNullOrEmpty(v))
                {
                    currentUnitID = "";
                    return;
                }
                // The field now shows the display name, but currentUnitID keeps the typed ID.
                unitIDIF.text = BattleUnitManager.GetBattleUnitName(v);
                currentUnitID = v;
                // An unknown ID opens no panel but is still kept as the current ID.
                if (BattleUnitManager.Instance.TryGetUnitPf(v, out BattleUnit unitPf))
                {
                    UIMain.Instance.UnitDetailPanelInst.ShowUnitDetail(unitPf, RecruitUnit);
                }
                Debug.Log("当前的单位ID为" + currentUnitID);
            });
            settingBtn.onClick.AddListener(() =>
            {
                GameSettingUI.Instance.SetState(true);
            });
            
            //注册场景跳转按钮
            for (int i = 0, iMax = battleSceneConfigs.Length; i < iMax; i++)
            {
                // Copied into a local on each pass so each listener captures its own config.
                var battleConfig = battleSceneConfigs[i];
                battleConfig.enterBtn.onClick.AddListener(() =>
                {
                    // Negative money blocks entry with a notice that has no confirm action.
                    if(PlayerDatabase.Instance.GetResourceValue(ResourceType.Money) < 0)
                    {
                        UIMain.Instance.ShowConfirmPanel("军费不能为负数", null);
                        return;
                    }
                    GameMain.Instance.EnterBattleWithSceneName(battleConfig.battleSceneNames, null, () => {
                        UIMain.Instance.LeaveUI(UIType.TestUI);
                    });
                });
            }
        }

        void UpdateUnitInfoText()
        {
            unitInfoText.text = GetUnitInfo();
        }

        string GetUnitInfo()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, int> countKV in PlayerDatabase.Instance.UnitResourceInfo)
            {
                // Each line reads as the name, a dash, then the owned count, e.g. "Name - 2" for a
                // unit owned twice.
                sb.Append(BattleUnitManager.GetBattleUnitName(countKV.Key)).Append(" ")
                    .Append("-").Append(" ")
                    .Append(countKV.Value).Append("\r\n");
            }
            return sb.ToString();
        }

        void RecruitUnit(string unitId)
        {
            // The unit is added first, and its cost is taken only if a recruit cost is found, so a
            // unit with no cost entry is recruited for free.
            PlayerDatabase.Instance.AddUnitCount(unitId, 1);
            if (BattleUnitManager.Instance.TryGetUnitRecruitCost(unitId, out ResourceInfo[] cost))
            {
                PlayerDatabase.Instance.ReduceResource(cost);
            }
            UpdateUnitInfoText();
        }

        string RecruitCostStrGetter()
        {
            tmpSB.Clear();
            tmpSB.Append("100<sprite=2> 200<sprite=1> 300<sprite=0>")
                .Append("(此处只做文本演示，无实际功能)");
            return tmpSB.ToString();
        }
    }
}
