/*
 * Start menu that wires its four buttons to new game, the load panel, settings and quit, and keeps
 * their labels in the current language. Starting a new game leaves the menu only inside the
 * callback passed to GameMain.StartNewGame. Labels are filled once in Start and again on each
 * localization change until the menu is destroyed.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class StartMenu : MonoBehaviour
    {
        public Button startNewGameBtn;
        public Button loadBtn;
        public Button settingBtn;
        public Button exitBtn;

        public TextMeshProUGUI startNewGameBtnText;
        public TextMeshProUGUI loadBtnText;
        public TextMeshProUGUI settingBtnText;
        public TextMeshProUGUI exitBtnText;

        // Start is called before the first frame update
        void Start()
        {
            startNewGameBtn.onClick.AddListener(() =>
            {
                GameMain.Instance.StartNewGame(() =>{
                    UIMain.Instance.LeaveUI(UIType.StartMenu);
                });
            });
            loadBtn.onClick.AddListener(() =>
            {
                PlayerDataPanel.Instance.OpenAsLoadPanel();
            });
            settingBtn.onClick.AddListener(() =>
            {
                GameSettingUI.Instance.SetState(true);
            });
            exitBtn.onClick.AddListener(() =>
            {
                Application.Quit();
            });

            // Fills the labels for the current language before subscribing for later changes.
            OnLanguageChanged();
            LeanLocalization.OnLocalizationChanged += OnLanguageChanged;
        }

        void OnDestroy()
        {
            // Unsubscribes from the static event so it stops calling into this destroyed menu.
            LeanLocalization.OnLocalizationChanged -= OnLanguageChanged;
        }

        void OnLanguageChanged()
        {
            startNewGameBtnText.text = LeanLocalization.GetTranslationText("StartNewGameBtnText");
            loadBtnText.text = LeanLocalization.GetTranslationText("LoadBtnText");
            settingBtnText.text = LeanLocalization.GetTranslationText("SettingBtnText");
            exitBtnText.text = LeanLocalization.GetTranslationText("ExitGameBtnText");
        }
    }
}
