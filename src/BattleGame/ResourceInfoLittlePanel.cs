/*
 * Shows the player's current resource amounts in two text lines: five resource types in
 * normalResource and the three reward types in specialResource. Each value is prefixed by its
 * sprite tag. The panel redraws from PlayerDatabase on every onResourceChanged event and each time
 * it is enabled, and it unsubscribes when destroyed.
 */
using TMPro;
using UnityEngine;

namespace BattleGame
{
    public class ResourceInfoLittlePanel : MonoBehaviour
    {
        public TextMeshProUGUI normalResource;
        public TextMeshProUGUI specialResource;

        public string connectSign;

        private void Awake()
        {
            // Subscribes in Awake, not OnEnable, so it stays subscribed while disabled and sees the
            // deals made on entering the city before Start; OnEnable refreshes to catch changes
            // made while hidden.
            MonoSingleton<PlayerDatabase>.Instance.onResourceChanged += OnResourceChanged;
        }
        private void OnEnable()
        {
            OnResourceChanged();
        }
        private void OnDestroy()
        {
            // Without this, the database event would keep a reference to the destroyed panel and
            // keep calling into it.
            MonoSingleton<PlayerDatabase>.Instance.onResourceChanged -= OnResourceChanged;
        }
        private void OnResourceChanged()
        {
            // connectSign follows every value, including the last, so each line ends with one
            // separator.
            normalResource.text = GetResourceInfo(ResourceType.Money) + connectSign +
                GetResourceInfo(ResourceType.Mineral) + connectSign +
                GetResourceInfo(ResourceType.MagicPower) + connectSign +
                GetResourceInfo(ResourceType.Capture) + connectSign +
                GetResourceInfo(ResourceType.Slave) + connectSign;
            specialResource.text = GetResourceInfo(ResourceType.LiLiSiReward) + connectSign +
                GetResourceInfo(ResourceType.NaiFuDiSiReward) + connectSign +
                GetResourceInfo(ResourceType.HeKaDiReward) + connectSign;
        }

        /// <summary>
        /// Uses the same type-to-sprite-tag table as ResourceExt.ToIconText; the two must be
        /// changed together to keep icons consistent between panels.
        /// </summary>
        private string GetResourceInfo(ResourceType type)
        {
            string icon;
            switch (type)
            {
                case ResourceType.Money:
                    icon = "<sprite=3>";
                    break;
                case ResourceType.Mineral:
                    icon = "<sprite=5>";
                    break;
                case ResourceType.MagicPower:
                    icon = "<sprite=6>";
                    break;
                case ResourceType.Capture:
                    icon = "<sprite=4>";
                    break;
                case ResourceType.Slave:
                    icon = "<sprite=7>";
                    break;
                case ResourceType.LiLiSiReward:
                    icon = "<sprite=1>";
                    break;
                case ResourceType.NaiFuDiSiReward:
                    icon = "<sprite=0>";
                    break;
                case ResourceType.HeKaDiReward:
                    icon = "<sprite=2>";
                    break;
                default:
                    icon = "";
                    break;
            }
            // The value is read fresh from PlayerDatabase on each call and not cached, so every
            // redraw shows the current amount.
            return icon + MonoSingleton<PlayerDatabase>.Instance.GetResourceValue(type).ToString();
        }
    }
}
