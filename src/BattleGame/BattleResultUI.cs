/*
 * Shows the end-of-battle result screen. Show sets the win or fail title and icon, picks which of
 * the three exit buttons are visible and, only on a win, starts a coroutine that reveals the
 * rewards one item at a time. Start wires the button texts and click handlers once. The
 * back-to-city handler reads the win flag stored by the latest Show call, so Show must run before
 * that button is pressed. The restart and back-to-city handlers both call RecoveryUnit before
 * leaving the battle.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Lean.Localization;
using TbsFramework.Units.Abilities;

namespace BattleGame
{
    public class BattleResultUI : MonoBehaviour
    {
        public TextMeshProUGUI resultTitleText;

        public TextMeshProUGUI rewardTitleText;
        public TextMeshProUGUI backToStartMenuBtnText;
        public TextMeshProUGUI backToCitySceneBtnText;
        public TextMeshProUGUI restartBtnText;

        public GameObject winIcon;
        public GameObject failIcon;

        [Header("Reward")]
        public BattleResourceRewardItem resourceRewardItemPf;
        public BattleUnitRewardItem unitRewardItemPf;
        public RectTransform rewardItemRoot;
        /// <summary>
        /// Seconds between revealing consecutive reward items. It is read only when the cached wait
        /// object is first created.
        /// </summary>
        public float rewardShowDelta = 0.05f;
        /// <summary>
        /// Built lazily on the first win and reused afterwards, so changing rewardShowDelta later
        /// has no effect once this exists.
        /// </summary>
        private WaitForSeconds rewardShowWFS;

        [Header("Button")]
        public Button backToStartMenuBtn;
        public Button backToCitySceneBtn;
        public Button restartBtn;

        /// <summary>
        /// Set by Show and passed on by the back-to-city button so the city scene receives the
        /// battle outcome.
        /// </summary>
        private bool currentIsWin;

        //大战结束显示的结算界面信息
        private void Start()
        {
            rewardTitleText.text = LeanLocalization.GetTranslationText("BattleRewardTitle");
            backToStartMenuBtnText.text = LeanLocalization.GetTranslationText("BattleResultBackToStartMenuBtn");
            backToCitySceneBtnText.text = LeanLocalization.GetTranslationText("BattleResultBackToCityBtn");
            restartBtnText.text = LeanLocalization.GetTranslationText("BattleResultRestartBtn");
            backToStartMenuBtn.onClick.AddListener(()
                =>
            {
                //关闭镜头移动
                GameMain.Instance.SetCameraMoveState(false);
                GameMain.Instance.ExitCurrentBattleEnterStartMenu();
            });
            backToCitySceneBtn.onClick.AddListener(()
                =>
            {
                //关闭镜头移动
                GameMain.Instance.SetCameraMoveState(false);
                GameMain.Instance.RecoveryUnit();
                GameMain.Instance.ExitCurrentBattleEnterCity(currentIsWin);
            });
            restartBtn.onClick.AddListener(()
                =>
            {
                GameMain.Instance.RecoveryUnit();
                GameMain.Instance.RestartCurrentBattle();
            });
        }

        private void OnDestroy()
        {
            // Ends any reward reveal still running, so no more items are spawned for this screen.
            StopAllCoroutines();
        }

        public void Show(bool win,bool backToStartMenuBtnActive, bool backToCityBtnActive, bool restartBtnActive)
        {
            currentIsWin = win;
            gameObject.SetActive(true);
            resultTitleText.text = LeanLocalization.GetTranslationText(win ? "BattleResultWinTitle" : "BattleResultFailTitle");
            winIcon.SetActive(win);
            failIcon.SetActive(!win);
            backToStartMenuBtn.gameObject.SetActive(backToStartMenuBtnActive);
            backToCitySceneBtn.gameObject.SetActive(backToCityBtnActive);
            restartBtn.gameObject.SetActive(restartBtnActive);
            if (win)
            {
                if (rewardShowWFS==null)
                {
                    rewardShowWFS=new WaitForSeconds(rewardShowDelta);
                }
                // The reward list appears only on a win; on a loss no coroutine starts and no
                // items are spawned.
                StartCoroutine(ShowRewardIE());
            }
        }

        private IEnumerator ShowRewardIE()
        {
            // Both reward sets are copied out before the first yield. The items shown are the
            // rewards as they stand when the reveal begins, not as they change during it.
            Dictionary<ResourceType, int> resourceReward = new Dictionary<ResourceType, int>(8);
            Dictionary<string, int> unitReward = new Dictionary<string, int>(8);
            MonoSingleton<BattleRewardSystem>.Instance.ForeachResourceReward((ResourceType type, int count) =>
            {
                resourceReward[type] = count;
            });
            MonoSingleton<BattleRewardSystem>.Instance.ForeachUnitReward((string unitID, int count) =>
            {
                unitReward[unitID] = count;
            });


            // Resources are revealed first, then units, and each spawn is followed by a wait. For
            // example, with a 0.05 s delta, three resources and two units take 0.25 s to reveal.
            foreach (var kp in resourceReward)
            {
                Instantiate(resourceRewardItemPf, rewardItemRoot).Init(kp.Key, kp.Value);
                yield return rewardShowWFS;
            }

            foreach (var kp in unitReward)
            {
                Instantiate(unitRewardItemPf, rewardItemRoot).Init(kp.Key,kp.Value);
                yield return rewardShowWFS;
            }
        }
    }
}
