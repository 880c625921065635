/*
 * Wraps one side-mission entry: it shows a name and forwards the toggle's on/off changes to
 * whatever callback the owning panel assigned.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class ExtraMissionToggle : MonoBehaviour
    {
        public TextMeshProUGUI missionNameText;
        public Toggle toggle;

        internal Action<bool> onToggleChanged;

        void Start()
        {
            // Registered in Start, so value changes made before Start are not forwarded. A null
            // callback is skipped.
            toggle.onValueChanged.AddListener(b =>
            {
                onToggleChanged?.Invoke(b);
            });
        }

        public void UpdateName(string name)
        {
            missionNameText.text = name;
        }
    }
}
