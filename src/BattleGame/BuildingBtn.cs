/*
 * Button for one city building: it opens that building's pop-up and shows its localized name. The
 * button is enabled once in Start, from whether the building is unlocked. The label is refreshed
 * on every language change until the object is destroyed.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class BuildingBtn : MonoBehaviour
    {
        public BuildingType type;
        public Button actionBtn;
        public TextMeshProUGUI buildingNameText;

        void Start()
        {
            actionBtn.onClick.AddListener(() =>
            {
                UIMain.Instance.CityInst.PopUpBuildingUI(type);
            });
            // Unlock state is read only here, so a building unlocked later leaves this button
            // unchanged until it is recreated.
            actionBtn.interactable = PlayerDatabase.Instance.BuildingUnlocked(type);

            LeanLocalization.OnLocalizationChanged += OnLanguageChanged;
            // Called once by hand, because the event only fires on later language changes.
            OnLanguageChanged();
        }

        void OnDestroy()
        {
            LeanLocalization.OnLocalizationChanged -= OnLanguageChanged;
        }

        void OnLanguageChanged()
        {
            buildingNameText.text = LeanLocalization.GetTranslationText(type.ToLocalizationKey());
        }
    }
}
