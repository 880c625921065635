using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    /// <summary>
    /// City screen: the five building pop-ups (opened by their BuildingBtn children), the player's
    /// orders and the save, load, setting and back-to-start-menu buttons. One pop-up is open at a
    /// time, and a right click goes to it.
    /// </summary>
    public class City : MonoBehaviour
    {
        [Header("建筑")]
        [Tooltip("Castle、Gate、MineCavity、Prison、TrainingCamp，按各自的type打开")]
        public PopUI[] buildingUIs;

        [Header("UnitDetail")]
        [Tooltip("城堡和训练营的单位详情面板挂在这里，要在建筑弹窗之上")]
        public Transform unitDetailPanelRoot;

        [Header("订单")]
        public OrderItem orderItemPf;
        public RectTransform orderItemRoot;

        [Header("菜单")]
        public Button saveBtn;
        public Button loadBtn;
        public Button settingBtn;
        public Button backToStartMenuBtn;
        public TextMeshProUGUI saveBtnText;
        public TextMeshProUGUI loadBtnText;
        public TextMeshProUGUI settingBtnText;
        public TextMeshProUGUI backToStartMenuBtnText;

        /// <summary>
        /// The open pop-up, or null. It is cleared only when that same pop-up reports it closed.
        /// </summary>
        PopUI currentBuildingUI;

        void Awake()
        {
            // Castle and TrainingCamp hide the unit detail panel in their Start, so the panel must
            // exist before them. It is a child of the city and dies with it.
            MonoSingleton<UIMain>.Instance.EnterUI(UIType.UnitDetail, unitDetailPanelRoot);

            for (int i = 0, length = buildingUIs.Length; i < length; i++)
            {
                buildingUIs[i].onDisactive += OnBuildingUIDisactive;
            }
        }

        void Start()
        {
            saveBtn.onClick.AddListener(() =>
            {
                PlayerDataPanel.Instance.OpenAsSavePanel();
            });
            loadBtn.onClick.AddListener(() =>
            {
                PlayerDataPanel.Instance.OpenAsLoadPanel();
            });
            settingBtn.onClick.AddListener(() =>
            {
                GameSettingUI.Instance.SetState(true);
            });
            backToStartMenuBtn.onClick.AddListener(() =>
            {
                // There is no battle scene to unload here, so only the panels are swapped behind
                // the mask.
                UIMain.Instance.PlayMaskAnim(() =>
                {
                    UIMain.Instance.LeaveUI(UIType.City);
                    UIMain.Instance.EnterUI(UIType.StartMenu);
                }, null);
            });

            // One order item per held order, kept at its position in the player's order array.
            for (var type = OrderType.Normal; type <= OrderType.Special; type++)
            {
                for (int i = 0, length = PlayerDatabase.Instance.GetOrdersIndex(type).Length; i < length; i++)
                {
                    Instantiate(orderItemPf, orderItemRoot).Init(type, i);
                }
            }

            OnLanguageChanged();
            LeanLocalization.OnLocalizationChanged += OnLanguageChanged;
        }

        void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= OnLanguageChanged;
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(1) && currentBuildingUI != null)
            {
                currentBuildingUI.RightClickEvent();
            }
        }

        void OnLanguageChanged()
        {
            saveBtnText.text = LeanLocalization.GetTranslationText(GameConst.CitySaveBtnTextKey);
            loadBtnText.text = LeanLocalization.GetTranslationText(GameConst.CityLoadBtnTextKey);
            settingBtnText.text = LeanLocalization.GetTranslationText(GameConst.CitySettingBtnTextKey);
            backToStartMenuBtnText.text = LeanLocalization.GetTranslationText(GameConst.CityBackToStartMenuBtnTextKey);
        }

        /// <summary>
        /// Opens the pop-up of that building; another open pop-up closes first.
        /// </summary>
        public void PopUpBuildingUI(BuildingType type)
        {
            for (int i = 0, length = buildingUIs.Length; i < length; i++)
            {
                var buildingUI = buildingUIs[i];
                if (buildingUI.type == type)
                {
                    if (currentBuildingUI != null && currentBuildingUI != buildingUI)
                    {
                        currentBuildingUI.SetActive(false);
                    }
                    currentBuildingUI = buildingUI;
                    buildingUI.SetActive(true);
                    return;
                }
            }
        }

        /// <summary>
        /// 战斗结束回到城镇时，各建筑结算（矿洞产出、监牢转换）
        /// </summary>
        public void BuildingDeal()
        {
            for (int i = 0, length = buildingUIs.Length; i < length; i++)
            {
                buildingUIs[i].Deal();
            }
        }

        /// <summary>
        /// A pop-up that was replaced reports its close after the new one opened, so only the
        /// current one's report clears it.
        /// </summary>
        void OnBuildingUIDisactive(BuildingType type)
        {
            if (currentBuildingUI != null && currentBuildingUI.type == type)
            {
                currentBuildingUI = null;
            }
        }
    }
}
