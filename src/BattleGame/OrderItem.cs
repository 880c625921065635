/*
 * Shows one slot of the player's held orders of one type and lets the player deal or refresh it.
 * The slot is fixed by the type and array position set in Init, while the order index is read from
 * PlayerDatabase at each use, so after a deal or refresh the next UpdateInfo shows the order that
 * now fills the slot. Start wires both buttons and subscribes UpdateInfo to language and resource
 * changes, and OnDestroy removes both subscriptions. Init is expected before Start, since Start's
 * first UpdateInfo reads the type and position. Texts come from the OrderDatabase config and from
 * localization keys built from the type and order index.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    /// <summary>
    /// One held order in the city, shown at its position in the player's order array of its type:
    /// title, detail, pay, reward and cooling time, with a deal and a refresh button. Dealing or
    /// refreshing puts a new order into the same position.
    /// </summary>
    public class OrderItem : MonoBehaviour
    {
        public Image frameImage;
        public Image iconImage;
        public TextMeshProUGUI typeTitleText;
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI detailText;
        public TextMeshProUGUI payTitleText;
        public TextMeshProUGUI payText;
        public TextMeshProUGUI rewardTitleText;
        public TextMeshProUGUI rewardText;
        public TextMeshProUGUI coolingText;
        public Button dealBtn;
        public TextMeshProUGUI dealBtnText;
        public Button refreshBtn;
        public TextMeshProUGUI refreshBtnText;

        OrderType type;
        int arrayIndex;

        /// <summary>
        /// Looked up afresh each time instead of cached, so it follows whatever order a deal or
        /// refresh puts into this position.
        /// </summary>
        int OrderIndex => MonoSingleton<PlayerDatabase>.Instance.GetOrdersIndex(type)[arrayIndex];

        /// <summary>
        /// Text keys are the prefix, the type and the order index, e.g. "OrderTitle_Normal_0".
        /// </summary>
        string OrderKey => type.ToString() + "_" + OrderIndex.ToString();

        /// <summary>
        /// Only stores the slot and tints the frame and icon by type; the texts are filled by
        /// UpdateInfo once Start runs.
        /// </summary>
        public void Init(OrderType type, int arrayIndex)
        {
            this.type = type;
            this.arrayIndex = arrayIndex;
            frameImage.color = MonoSingleton<GameColorDatabase>.Instance.GetOrderFrameColor(type);
            iconImage.color = MonoSingleton<GameColorDatabase>.Instance.GetOrderIconColor(type);
        }

        void Start()
        {
            dealBtn.onClick.AddListener(() =>
            {
                // DealOrder pays nothing when the resources are short.
                if (!MonoSingleton<PlayerDatabase>.Instance.DealOrder(type, OrderIndex))
                {
                    UIMain.Instance.ShowConfirmPanel(LeanLocalization.GetTranslationText(GameConst.ResourceNotEnoughKey), null);
                }
                // Runs whether the deal succeeded or not, so the slot shows its current order and
                // cooling either way.
                UpdateInfo();
            });
            refreshBtn.onClick.AddListener(() =>
            {
                // OrderIndex is read before the refresh, so it names the order being replaced; the
                // UpdateInfo after it reads the new one.
                MonoSingleton<PlayerDatabase>.Instance.RefreshOrderByOrderIndex(type, OrderIndex);
                UpdateInfo();
            });

            UpdateInfo();
            LeanLocalization.OnLocalizationChanged += UpdateInfo;
            // The pay turns red while the player cannot afford it.
            MonoSingleton<PlayerDatabase>.Instance.onResourceChanged += UpdateInfo;
        }

        void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= UpdateInfo;
            MonoSingleton<PlayerDatabase>.Instance.onResourceChanged -= UpdateInfo;
        }

        void UpdateInfo()
        {
            var config = MonoSingleton<OrderDatabase>.Instance.GetOrderConfig(type, OrderIndex);
            // Cooling is kept per slot position, not per order index.
            int coolingCD = MonoSingleton<PlayerDatabase>.Instance.GetOrderCoolingCDByArrayIndex(type, arrayIndex);

            typeTitleText.text = LeanLocalization.GetTranslationText(GameConst.OrderTypeTitleStartKey + type.ToString());
            titleText.text = LeanLocalization.GetTranslationText(GameConst.OrderTitleStartKey + OrderKey);
            // A missing detail key gives an empty string via the fallback argument; the pay and
            // reward signs in the text are then swapped for the resource lists.
            detailText.text = LeanLocalization.GetTranslationText(GameConst.OrderDetailStartKey + OrderKey, "")
                .Replace(GameConst.OrderDetailPayReplaceSign, config.pay.ToText(GameConst.StopSign))
                .Replace(GameConst.OrderDetailRewardReplaceSign, config.reward.ToText(GameConst.StopSign));
            payTitleText.text = LeanLocalization.GetTranslationText(GameConst.OrderPayTitleKey);
            payText.text = config.pay.ToText(GameConst.StopSign, Color.red);
            rewardTitleText.text = LeanLocalization.GetTranslationText(GameConst.OrderRewardTitleKey);
            rewardText.text = config.reward.ToText(GameConst.StopSign);
            // For example, the translated cooling title, the colon and "3" for three more won
            // battles.
            coolingText.text = LeanLocalization.GetTranslationText(GameConst.OrderCoolingTitleKey) + GameConst.Colon + coolingCD.ToString();
            dealBtnText.text = LeanLocalization.GetTranslationText(GameConst.OrderDetailPanelDealBtnTextKey);
            refreshBtnText.text = LeanLocalization.GetTranslationText(GameConst.OrderDetailPanelRefreshBtnTextKey);

            // 冷却中的订单不能交易
            dealBtn.interactable = coolingCD <= 0;
        }
    }
}
