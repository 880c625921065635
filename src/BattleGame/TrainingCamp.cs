/*
 * A unit-showing popup that, after the base refresh, also updates its two column titles (slave
 * units and auxiliary units) with localized text whenever the language changes.
 */
using TMPro;
using UnityEngine;

namespace BattleGame
{
    public class TrainingCamp : PopUIWithUnitShow
    {
        [Header("栏位标题")]
        public TextMeshProUGUI slaveUnitTitle;
        public TextMeshProUGUI auxiliaryUnitTitle;

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            slaveUnitTitle.text = Lean.Localization.LeanLocalization.GetTranslationText("TrainingCampSlaveUnitTitle");
            auxiliaryUnitTitle.text = Lean.Localization.LeanLocalization.GetTranslationText("TrainingCampAuxiliaryUnitTitle");
        }
    }
}
