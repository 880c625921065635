/*
 * Scene-wide UI hub: a singleton that owns the UI layers and the shared widgets. Screens are
 * registered by UIType in Awake and created on demand by EnterUI, which reuses and reparents a
 * live instance; LeaveUI destroys it, and the typed Inst properties cache each screen's component.
 * It also runs the black fade mask, the loading screen, a hover pop-up pushed back inside the
 * screen, and a single confirm panel whose callbacks are replaced on each show. Awake has to run
 * before any EnterUI call because it builds the dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using Lean.Localization;

namespace BattleGame
{
    public class UIMain : MonoSingleton<UIMain>
    {
        public RectTransform uiRectTrans;                       // UI的变换
        [Header("Layers")]
        public RectTransform defaultLayer;                      // UI运行时挂载的父物体
        public RectTransform topLayer;                          // UI上层的内容（如提示窗）
        public RectTransform toolLayer;                         // 全局通用层级

        [Header("Anim")]
        public Image maskImage;                                 // 遮罩图

        [Header("TotalBlock")]
        public GameObject totalBlock;                           // 阻挡所有UI对象的响应

        [Header("SceneLoader")]
        public GameObject sceneLoader;                          // 场景加载界面
        public Image loadingProgressImage;                      // 加载进度条
        public TextMeshProUGUI loadingProgressText;             // 加载进度文本

        [Header("Pop info")]
        public RectTransform popPanel;                          // 弹出信息对象
        public RectTransform popFrame;                          // 弹出信息区域
        public TextMeshProUGUI popInfoText;                     // 弹出信息

        [Header("Confirm panel")]
        public GameObject confirmPanel;                         // 确认或取消面板
        public TextMeshProUGUI confirmInfoText;                 // 确认选项的信息
        public TextMeshProUGUI confirmBtnText;                  // 确认选项按钮的文本
        public TextMeshProUGUI cancelBtnText;                   // 取消选项按钮的文本
        public Button confirmBtn;                               // 确认按钮
        public Button cancelBtn;                                // 取消按钮

        [Header("FPS")]
        public GameFPS gameFPS;

        [Header("Prafabs")]
        public PlayerDataPanel playerDataPanelPf;               // 玩家数据面板
        public StartMenu startMenuPf;                           // 开始菜单
        public City cityPf;                                     // 城市界面 
        public BattleUI battleUIPf;                             // 战斗UI
        public Dialogue dialoguePf;                             // 对话UI
        public UnitDetailPanel unitDetailPanelPf;               // 单位详情UI
        public TestUI testUIPf;                                 // 测试用的暂时界面

        /// <summary>
        /// Prefab for each UIType, filled once in Awake and read by EnterUI.
        /// </summary>
        Dictionary<UIType, GameObject> uiPrefabStore;
        /// <summary>
        /// Live instance for each UIType; after LeaveUI an entry may hold a destroyed object, which
        /// Unity's null check treats as null.
        /// </summary>
        Dictionary<UIType, GameObject> uiInstStore;

        Camera mainCamera;
        /// <summary>
        /// The frame width is taken once in Awake, while its height is read fresh on each PopInfo
        /// call.
        /// </summary>
        float popFrameWidth;
        public float UIWidth
        {
            get
            {
                return uiRectTrans.sizeDelta.x;
            }
        }

        public float UIHeight
        {
            get
            {
                return uiRectTrans.sizeDelta.y;
            }
        }

        /// <summary>
        /// Set by the latest ShowConfirmPanel call; a new call replaces both.
        /// </summary>
        Action onConfirmPanelConfirm;
        Action onConfirmPanelCancel;

        BattleUI battleUIInstCache;
        public BattleUI BattleUIInst
        {
            get
            {
                // Refilled when the cache is empty or its screen was destroyed, since a destroyed
                // component compares equal to null. Returns null while the screen is not entered.
                // The three properties below follow the same pattern.
                if(battleUIInstCache == null && 
                    uiInstStore.TryGetValue(UIType.BattleUI, out GameObject inst) &&
                    inst != null)
                {
                    battleUIInstCache = inst.GetComponent<BattleUI>();
                }
                return battleUIInstCache;
            }
        }

        Dialogue dialogueInstCache;
        public Dialogue DialogueInst
        {
            get
            {
                if(dialogueInstCache == null && 
                    uiInstStore.TryGetValue(UIType.Dialogue, out GameObject inst) &&
                    inst != null)
                {
                    dialogueInstCache = inst.GetComponent<Dialogue>();
                }
                return dialogueInstCache;
            }
        }

        UnitDetailPanel unitDetailPanelInstCache;
        public UnitDetailPanel UnitDetailPanelInst
        {
            get
            {
                if(unitDetailPanelInstCache == null && 
                    uiInstStore.TryGetValue(UIType.UnitDetail, out GameObject inst) &&
                    inst != null)
                {
                    unitDetailPanelInstCache = inst.GetComponent<UnitDetailPanel>();
                }
                return unitDetailPanelInstCache;
            }
        }

        City cityCache;
        public City CityInst 
        {
            get
            {
                if(cityCache == null &&
                    uiInstStore.TryGetValue(UIType.City, out GameObject inst) && 
                    inst != null)
                {
                    cityCache = inst.GetComponent<City>();
                }
                return cityCache;
            }
        }

        public override void Awake()
        {
            base.Awake();

            // 在工具层级添加上玩家数据输入框（要在所有其他组件都加载前）
            Instantiate(playerDataPanelPf, toolLayer).transform.SetAsFirstSibling();


            // Only these six types can be entered; EnterUI throws KeyNotFoundException for any
            // other type.
            uiPrefabStore = new Dictionary<UIType, GameObject>();
            uiInstStore = new Dictionary<UIType, GameObject>();
            uiPrefabStore[UIType.StartMenu] = startMenuPf.gameObject;
            uiPrefabStore[UIType.BattleUI] = battleUIPf.gameObject;
            uiPrefabStore[UIType.Dialogue] = dialoguePf.gameObject;
            uiPrefabStore[UIType.UnitDetail] = unitDetailPanelPf.gameObject;
            uiPrefabStore[UIType.City] = cityPf.gameObject;
            uiPrefabStore[UIType.TestUI] = testUIPf.gameObject;

            // Cached for PopInfo's world-to-screen conversion.
            mainCamera = Camera.main;
            popFrameWidth = popFrame.sizeDelta.x;
        }
        void Start()
        {
            confirmBtn.onClick.AddListener(OnConfirmBtnClick);
            cancelBtn.onClick.AddListener(OnCancelBtnClick);
        }

        public GameObject EnterUI(UIType type)
        {
            return EnterUI(type, defaultLayer);
        }
        public GameObject EnterUI(UIType type, Transform parent)
        {
            // Creates the screen when its type was never entered or its instance was destroyed,
            // and reuses it otherwise, so this method keeps at most one instance per type.
            if(!uiInstStore.ContainsKey(type) || uiInstStore[type] == null)
            {
                uiInstStore[type] = Instantiate(uiPrefabStore[type], parent);
            }
            else
            {
                // SetParent keeps the world position by default, so a reused screen changes parent
                // without jumping.
                uiInstStore[type].transform.SetParent(parent);
            }
            return uiInstStore[type];
        }

        public void LeaveUI(UIType type)
        {
            if (uiInstStore.TryGetValue(type, out GameObject ui))
            {
                // DestroyImmediate removes the screen now rather than at frame end. The key stays,
                // holding a destroyed object that EnterUI will recreate.
                DestroyImmediate(ui);
            }
        }

        /// <summary>
        /// 超级阻挡屏，阻止任何其他UI的点击/滚动响应，与SceneLoader冲突
        /// </summary>
        public void SetTotalBlockActive(bool active)
        {
            totalBlock.SetActive(active);
        }

        /// <summary>
        /// 播放遮罩动画
        /// </summary>
        /// <param name="onFadeInComplete">达到完全不可见时的回调</param>
        /// <param name="fadeInDelay">淡入延迟</param>
        /// <param name="fadeInDuration">淡入时长，0表示立刻</param>
        public void PlayFadeIn(Action onFadeInComplete, float fadeInDelay = 0f, float fadeInDuration = 0.25f)
        {
            // Resets the mask to transparent black first, so each fade-in starts from alpha 0.
            ActiveMask();
            // The callback runs once the mask is opaque, after the delay plus the duration, which
            // is 0 + 0.25 s by default.
            maskImage.DOFade(1, fadeInDuration).SetDelay(fadeInDelay).onComplete = () => { onFadeInComplete?.Invoke(); };
        }
        public void PlayFadeOut(Action onFadeOutComplete, float fadeOutDuration = 0.25f)
        {
            maskImage.DOFade(0, fadeOutDuration).onComplete = () => 
            {
                // The mask is hidden only after it reaches alpha 0, so it stays drawn until it is
                // fully clear.
                maskImage.gameObject.SetActive(false);
                onFadeOutComplete?.Invoke(); 
            };
        }
        public void PlayMaskAnim(Action onFadeInComplete, Action onFadeOutComplete, float fadeInDelay = 0f, float fadeInDuration = 0.25f, float fadeOutDuration = 0.25f)
        {
            // Chains a fade-in, the first callback while the screen is black, then a fade-out and
            // the second callback; with the defaults the whole run takes 0.5 s.
            PlayFadeIn(() => 
            {
                onFadeInComplete?.Invoke();
                PlayFadeOut(() =>
                {
                    onFadeOutComplete?.Invoke(); 
                }, fadeOutDuration);
            }, fadeInDelay, fadeInDuration);
        }
        void ActiveMask()
        {
            maskImage.color = new Color(0, 0, 0, 0);
            maskImage.gameObject.SetActive(true);
        }

        public void SetSceneLoadingState(bool active)
        {
            sceneLoader.SetActive(active);
        }
        /// <summary>
        /// 更新场景加载进度，显示进度图片和进度文本
        /// </summary>
        /// <param name="progress">百分比表示的进度值（0，1）</param>
        public void UpdateSceneLoader(float progress)
        {
            loadingProgressImage.fillAmount = progress;
            // E.g. progress 0.456 shows "45.6%".
            loadingProgressText.text = string.Format("{0:0.0}%", progress * 100);
        }

        /// <summary>
        /// 弹出提示信息
        /// </summary>
        public void PopInfo(string title, string description, Vector3 pos, bool worldPos = true)
        {
            Vector3 popPanelStartPos = pos;
            // The description must not be null; an empty one gives a title-only pop-up.
            bool hasDescription = description.Length > 0;
            popPanel.gameObject.SetActive(true);
            popInfoText.text = GameMain.GetStringWithSize(title, GameConst.PopInfoTitleSize);
            if (hasDescription)
            {
                popInfoText.text = popInfoText.text + "\r\n" + GameMain.GetStringWithSize(description, GameConst.PopInfoDescriptionSize);
            }
            // Height is scaled by the UI root scale so it can be compared with screen pixels.
            float frameHeight = popFrame.sizeDelta.y * uiRectTrans.localScale.y;

            if (worldPos)
            {
                // World positions are turned into screen pixels; screen positions are used as
                // given.
                popPanelStartPos = mainCamera.WorldToScreenPoint(pos);
            }

            // Space left to the right and above once the frame is placed at the point; a negative
            // value is the overflow, and only the right and top edges are checked. E.g. screen
            // width 1920, x 1800 and a frame 300 wide at scale 1 give -180, which moves the pop-up
            // to x 1620.
            float xDis = Screen.width - popPanelStartPos.x - popFrameWidth * uiRectTrans.localScale.x;
            float yDis = Screen.height - popPanelStartPos.y - frameHeight;
            if (xDis < 0)
            {
                popPanelStartPos = popPanelStartPos + Vector3.right * xDis;
            }
            if (yDis < 0)
            {
                popPanelStartPos = popPanelStartPos + Vector3.up * yDis;
            }

            popPanel.position = popPanelStartPos;
        }

        public void ClosePopInfo()
        {
            popPanel.gameObject.SetActive(false);
        }

        void SetConfirmPanelState(bool active)
        {
            confirmPanel.SetActive(active);
        }
        void OnConfirmBtnClick()
        {
            SetConfirmPanelState(false);
            onConfirmPanelConfirm?.Invoke();
        }
        void OnCancelBtnClick()
        {
            SetConfirmPanelState(false);
            onConfirmPanelCancel?.Invoke();
        }
        public void ShowConfirmPanel(string confirmInfo, Action onConfirm)
        {
            // A null cancel label hides the cancel button, leaving only confirm.
            ShowConfirmPanel(confirmInfo, LeanLocalization.GetTranslationText("DefaultConfirm"), null, onConfirm, null);
        }
        public void ShowConfirmPanel(string confirmInfo, Action onConfirm, Action onCancel)
        {
            ShowConfirmPanel(confirmInfo, LeanLocalization.GetTranslationText("DefaultConfirm"), LeanLocalization.GetTranslationText("DefaultCancel"), onConfirm, onCancel);
        }
        public void ShowConfirmPanel(string confirmInfo, string confirmBtnStr, string cancelBtnStr, Action onConfirm, Action onCancel)
        {
            // Callbacks are stored before the panel is shown. The buttons hide the panel before
            // invoking them, so a callback may open the panel again.
            onConfirmPanelConfirm = onConfirm;
            onConfirmPanelCancel = onCancel;
            SetConfirmPanelState(true);
            // 只允许单行展示，并将\n转换为换行符隔离
            confirmInfoText.text = confirmInfo.Replace("\\n", "\r\n");
            confirmBtnText.text = confirmBtnStr;
            cancelBtnText.text = cancelBtnStr;
            // A null or empty label hides its button.
            confirmBtn.gameObject.SetActive(!string.IsNullOrEmpty(confirmBtnStr));
            cancelBtn.gameObject.SetActive(!string.IsNullOrEmpty(cancelBtnStr));
        }
    }
}
