/*
 * Compile-time constants shared across the game: player numbers, a few gameplay numbers, text
 * symbols, TextMeshPro rich-text and sprite tags, key strings looked up in the LeanLocalization
 * tables, key prefixes that get an id appended, placeholder tokens for translated text, and keys
 * for saved settings. The city screen, for one, passes the four City…BtnTextKey values to
 * LeanLocalization.GetTranslationText on start and again on every language change. Because these
 * are const, each use gets the value copied in at compile time. A translation entry is found by
 * the string value, not by the constant's name, so the two can differ without harm but the value
 * must match the table.
 */
using UnityEngine;

namespace BattleGame
{
    public static class GameConst
    {
        /// <summary>
        /// The human side is player 0 and the AI side player 1. The two numbers must stay distinct,
        /// or the sides could not be told apart by number.
        /// </summary>
        public const int HumanPlayerNumber = 0;

        public const int AIPlayerNumber = 1;

        /// <summary>
        /// QualityLevelCount gives 4 levels, and DefaultQualityLevel 2 is one of them when levels
        /// run 0 to 3. Appending a level to QualityLevelKey gives a key such as Quality_2.
        /// </summary>
        public const int QualityLevelCount = 4;

        public const int DefaultQualityLevel = 2;

        /// <summary>
        /// 在充能之后获得的25点TP
        /// </summary>
        public const int TPRecoveryOnCharge = 25;

        /// <summary>
        /// 单位移动之后使用技能限制，
        /// 单位的移动距离大于此值时无法使用技能，或者技能状态刷新
        /// </summary>
        public const int AttackAfterMoveStatusTriggerDistance = 5;

        #region TextMeshPro TextInfo
        /// <summary>
        /// 用来显示提示信息的标题字号大小
        /// <br> 传递给缩放帮助方法用来计算 Grid Cell Size </br>
        /// </summary>
        public const int PopInfoTitleSize = 26;

        /// <summary>
        /// 用来显示提示信息的描述字号大小
        /// <br> 传递给缩放帮助方法用来计算 Grid Cell Size </br>
        /// </summary>
        public const int PopInfoDescriptionSize = 22;
        #endregion

        #region Input Settings
        /// <summary>
        /// Must equal an axis name in Unity's Input Manager. Mouse ScrollWheel is the name Unity's
        /// default axes use, and Input.GetAxis throws for a name that is not set up.
        /// </summary>
        public const string MouseWheelName = "Mouse ScrollWheel";
        #endregion

        #region Basic Symbol
        /// <summary>
        /// The signs are kept as strings rather than chars so they can be joined directly with
        /// other strings.
        /// </summary>
        public const string AddSign = "+";

        public const string MinusSign = "-";

        /// <summary>
        /// The Latin letter x, not the × sign.
        /// </summary>
        public const string MultiplySign = "x";

        public const string DivisionSign = "/";

        public const string EqualSign = "=";

        public const string GreatThanSign = ">";

        /// <summary>
        /// The ideographic comma 、, not an ASCII comma. Any text built with it shows this character
        /// whichever language is active.
        /// </summary>
        public const string StopSign = "、";

        public const string SpaceSign = " ";

        /// <summary>
        /// Two spaces, fixed at compile time from SpaceSign, so changing SpaceSign changes this
        /// too.
        /// </summary>
        public const string UnitDetailPanelItemSplitSign = SpaceSign + SpaceSign;

        public const string PercentSign = "%";

        /// <summary>
        /// A full-width currency character, like the full-width Colon below rather than an ASCII
        /// form.
        /// </summary>
        public const string MoneySign = "￥";
        #endregion

        #region Text Symbol
        /// <summary>
        /// 代码中使用的换行符
        /// </summary>
        public const string NewLineSign = "\r\n";

        /// <summary>
        /// 表格中使用的换行符
        /// </summary>
        public const string NewLineSign_1 = "\\r";

        /// <summary>
        /// 表格中使用的换行符
        /// </summary>
        public const string NewLineSign_2 = "\\n";

        /// <summary>
        /// ASCII round brackets, unlike the full-width Colon that follows.
        /// </summary>
        public const string LeftBrackets = "(";

        public const string RightBrackets = ")";

        /// <summary>
        /// The full-width colon ：, not ASCII ':'. Labels built with it show this form in every
        /// language.
        /// </summary>
        public const string Colon = "：";

        #region TextMeshPro assist symbol
        /// <summary>
        /// 在文本中用来设置文本颜色的开始符号
        /// </summary>
        public const string TextColorBegin = "<color=#";

        /// <summary>
        /// 在文本中用来设置文本颜色的结束符号
        /// </summary>
        public const string TextColorEnd = "</color>";

        /// <summary>
        /// 在文本中用来设置文本大小的开始符号
        /// </summary>
        public const string TextSizeBegin = "<size=";

        /// <summary>
        /// 在文本中用来设置文本大小的结束符号
        /// </summary>
        public const string TextSizeEnd = "</size>";
        #endregion
        #endregion

        #region Text Icon
        /// <summary>
        /// TextMeshPro sprite tags that pick an icon by index in the sprite asset bound to the
        /// text. Indices 0 to 8 follow this list, not ResourceType order (Money is sprite 3 here
        /// but member 0 there), so casting a ResourceType to int does not give its icon.
        /// </summary>
        public const string NaiFuDiSiRewardIconText = "<sprite=0>";

        public const string LiLiSiRewardIconText = "<sprite=1>";

        public const string HeKaDiRewardIconText = "<sprite=2>";

        public const string MoneyIconText = "<sprite=3>";

        public const string CaptureIconText = "<sprite=4>";

        public const string MineIconText = "<sprite=5>";

        public const string MagicPowerIconText = "<sprite=6>";

        public const string SlaveIconText = "<sprite=7>";

        /// <summary>
        /// The highest index used is 8, so the sprite asset needs at least nine sprites for every
        /// tag here to show an icon.
        /// </summary>
        public const string BattleUnitHeapSign = "<sprite=8>";
        #endregion

        #region StartMenu
        /// <summary>
        /// Start menu button keys. LoadBtnText and SettingBtnText are separate entries from the
        /// city's CityLoadBtnText and CitySettingBtnText, so each screen has its own table entry
        /// for the same action.
        /// </summary>
        public const string StartNewGameBtnTextKey = "StartNewGameBtnText";
        public const string LoadBtnTextKey = "LoadBtnText";
        public const string SettingBtnTextKey = "SettingBtnText";
        public const string ExitGameBtnTextKey = "ExitGameBtnText";
        #endregion

        #region Save / Load 
        /// <summary>
        /// 保存存档模式
        /// </summary>
        public const string SaveTitleKey = "SaveTitle";

        /// <summary>
        /// 读取存档模式
        /// </summary>
        public const string LoadTitleKey = "LoadTitle";

        /// <summary>
        /// 存档为空时显示的文本
        /// </summary>
        public const string EmptyTextKey = "EmptyText";

        /// <summary>
        /// 自动存档数据
        /// </summary>
        public const string AutoSaveTextKey = "AutoSaveText";

        /// <summary>
        /// 手动存档数据
        /// </summary>
        public const string ManualSaveTextKey = "ManualSaveText";

        /// <summary>
        /// 是否要覆盖当前存档数据
        /// </summary>
        public const string CoverDataTipsKey = "CoverDataTips";

        /// <summary>
        /// 保存按钮上的文本
        /// </summary>
        public const string CitySaveBtnTextKey = "CitySaveBtnText";

        /// <summary>
        /// 读取按钮上的文本
        /// </summary>
        public const string CityLoadBtnTextKey = "CityLoadBtnText";

        /// <summary>
        /// 设置按钮上的文本
        /// </summary>
        public const string CitySettingBtnTextKey = "CitySettingBtnText";

        /// <summary>
        /// 退出游戏按钮上的文本
        /// </summary>
        public const string CityBackToStartMenuBtnTextKey = "CityBackToStartMenuBtnText";
        #endregion

        #region City
        #region Building Name
        /// <summary>
        /// One key per building, matching the five building names in the City screen's buildingUIs
        /// tooltip: Castle, Gate, MineCavity, Prison, TrainingCamp.
        /// </summary>
        public const string CastleKey = "Castle";

        public const string GateKey = "Gate";

        public const string MineCavityKey = "MineCavity";

        public const string PrisonKey = "Prison";

        public const string TrainingCampKey = "TrainingCamp";
        #endregion

        #region Building Operate Panel Share
        /// <summary>
        /// Full keys with no id appended, shared by every building operate panel rather than one
        /// per building.
        /// </summary>
        public const string UnitNotOwnKey = "UnitNotOwn";
        public const string ResourceNotEnoughKey = "ResourceNotEnough";
        #endregion

        #region 订单面板
        /// <summary>
        /// 订单类型标题的前缀，拼接订单类型
        /// </summary>
        public const string OrderTypeTitleStartKey = "OrderTypeTitle_";

        /// <summary>
        /// 订单支付标题
        /// </summary>
        public const string OrderPayTitleKey = "OrderPayTitle";

        /// <summary>
        /// 订单奖励标题
        /// </summary>
        public const string OrderRewardTitleKey = "OrderRewardTitle";

        /// <summary>
        /// 订单冷却标题
        /// </summary>
        public const string OrderCoolingTitleKey = "OrderCoolingTitle";

        /// <summary>
        /// 订单标题的前缀
        /// </summary>
        public const string OrderTitleStartKey = "OrderTitle_";

        /// <summary>
        /// 订单详情的前缀
        /// </summary>
        public const string OrderDetailStartKey = "OrderDetail_";

        /// <summary>
        /// Placeholder tokens, braces included. For a replacement to hit, the translated order
        /// detail text must contain the token exactly, character for character.
        /// </summary>
        public const string OrderDetailPayReplaceSign = "{OrderPay}";

        public const string OrderDetailRewardReplaceSign = "{OrderReward}";

        /// <summary>
        /// 订单详情面板上交易按钮的文本
        /// </summary>
        public const string OrderDetailPanelDealBtnTextKey = "OrderDetailPanelDealBtnText";

        /// <summary>
        /// 订单详情面板上刷新按钮的文本
        /// </summary>
        public const string OrderDetailPanelRefreshBtnTextKey = "OrderDetailPanelRefreshBtnText";
        #endregion

        #region 矿洞操作面板

        /// <summary>
        /// 矿洞面板上写的操作有关的标题
        /// </summary>
        public const string MineCavityOperatePanelTitleKey = "MineCavityOperatePanelTitle";

        /// <summary>
        /// 矿洞性状升级之后容量增大，因此增加了显示的<br></br>
        /// 这个是标题；后面的使用 : 连接前面的
        /// </summary>
        public const string MineCavityMaxCapacityTitleKey = "MineCavityMaxCapacityTitle";

        /// <summary>
        /// 矿洞处于未到达上限时的升级按钮
        /// </summary>
        public const string MineCavityLevelUpBtnTextKey = "MineCavityLevelUpBtnText";

        /// <summary>
        /// 在矿洞升到最大级数时换一下文本
        /// </summary>
        public const string MineCavityIsMaxLevelBtnTextKey = "MineCavityIsMaxLevelBtnText";

        /// <summary>
        /// 在面板上显示矿洞的提示文本内容
        /// </summary>
        public const string MineCavityTipsTextKey = "MineCavityTipsText";

        /// <summary>
        /// 容纳的俘虏往奴隶身上转移（获取奴隶）
        /// </summary>
        public const string MineCavityDealPanelPopBtnTextKey = "MineCavityDealPanelPopBtnText";

        /// <summary>
        /// 奴隶往容纳的俘虏身上转移（获取矿物）
        /// </summary>
        public const string MineCavityDealPanelPushBtnTextKey = "MineCavityDealPanelPushBtnText";
        #endregion
        #endregion

        #region 城内任务面板文本
        /// <summary>
        /// 主线任务按钮上的文本（重复任务）
        /// </summary>
        public const string StartMissionKey = "StartMission";

        /// <summary>
        /// 主线任务标题文本
        /// </summary>
        public const string MainMissionTitleKey = "MainMissionTitle";

        /// <summary>
        /// 额外任务标题文本
        /// </summary>
        public const string ExtraMissionTitleKey = "ExtraMissionTitle";

        /// <summary>
        /// 在多语言文本里固定格式
        /// <br> 后面我只需要拼对应的序号就行了 </br>
        /// <br> 主线任务标题例子，在代码里就是这个后面拼上怀黑表格里相应的任务ID </br>
        /// </summary>
        public const string MainMissionTitleStartKey = "MainMissionTitle_";

        /// <summary>
        /// 在多语言文本里固定格式
        /// <br> 主线任务描述的前缀 </br>
        /// <br> 同样是拼接怀黑表格后面的 ID </br>
        /// </summary>
        public const string MainMissionDescriptionStartKey = "MainMissionDescription_";

        /// <summary>
        /// 在多语言文本里固定格式
        /// <br> 额外任务的标题的前缀 </br>
        /// <br> 同样是拼接怀黑表格里的 ID </br>
        /// </summary>
        public const string ExtraMissionTitleStartKey = "ExtraMissionTitle_";

        /// <summary>
        /// 在多语言文本里固定格式
        /// <br> 额外任务的描述的前缀 </br>
        /// <br> 拼接怀黑表格里的 ID </br>
        /// </summary>
        public const string ExtraMissionDescriptionStartKey = "ExtraMissionDescription_";
        #endregion

        #region 任务提示信息
        /// <summary>
        /// 在任务介绍面板里加了一个完成按钮。
        /// 所有任务完成之后玩家不可能再点击哪来的完成按钮，只能去切换类型。
        /// 这时候如果已经没有这个类型任务了，弹出这个提示。
        /// </summary>
        public const string FinishedAllMainMissionKey = "FinishedAllMainMission";

        /// <summary>
        /// 删除额外任务提示
        /// </summary>
        public const string DeleteExtraMissionKey = "DeleteExtraMission";

        /// <summary>
        /// 解锁额外任务会在里面增加东西，这里需要提醒玩家去看看。
        /// 点击按钮切换页面之后尽量自动切换到打开的页面，直接显示此处此刻增加的任务。
        /// </summary>
        public const string UnlockExtraMissionKey = "UnlockExtraMission";

        /// <summary>
        /// 当建筑被解锁的时候，提醒玩家去查看
        /// </summary>
        public const string UnlockBuildingKey = "UnlockBuilding";

        /// <summary>
        /// 当“监狱单位卖给你”被解锁时，提醒玩家去查看
        /// </summary>
        public const string UnlockPrisonUnitKey = "UnlockPrisonUnit";

        /// <summary>
        /// 当“监狱单位卖给你”被解锁的时候，对话结束之后会提示玩家打开监狱界面看看
        /// </summary>
        public const string UnlockPrisonUnitFinalDialogueKey = "UnlockPrisonUnitFinalDialogue";
        #endregion

        #region 领取奖励
        /// <summary>
        /// A full key with no id appended; its value matches the constant name without the Key
        /// suffix.
        /// </summary>
        public const string GetRewardTitleKey = "GetRewardTitle";
        #endregion

        #region City Building Panel
        #region 城堡建筑详情面板文本
        /// <summary>
        /// 城堡升级阶段的ID
        /// <br> 同样也是拼接的字符串 </br>
        /// <br> 这里用于提升标题 </br>
        /// </summary>
        public const string CastleTierTitleStartKey = "CastleTierTitleStart_";

        /// <summary>
        /// 解锁按钮上的文本<br></br>
        /// 在解锁的时候会将 CastleTierTitleStartKey + {CastleTier} 显示出来<br></br>
        /// TierStartKey里面保存着所有种类
        /// </summary>
        public const string CastleUnlockBtnTextKey = "CastleUnlockBtnText";

        /// <summary>
        /// 已经解锁提示的文本
        /// <br> 单纯用于提示作用，因此最好不要有点按效果 </br>
        /// </summary>
        public const string CastleUnlockedBtnTextKey = "CastleUnlockedBtnText";
        #endregion

        #region 训练营建筑详情面板文本
        /// <summary>
        /// 在获取训练营手下奴隶士兵时候显示的标题
        /// </summary>
        public const string TrainingCampSlaveUnitTitleKey = "TrainingCampSlaveUnitTitle";
        /// <summary>
        /// 在获取训练营手下支援士兵时候显示的标题
        /// </summary>
        public const string TrainingCampAuxiliaryUnitTitleKey = "TrainingCampAuxiliaryUnitTitle";
        #endregion

        #region 监狱建筑详情面板文本
        /// <summary>
        /// 在显示监狱当前等级的时候使用
        /// 监狱的奴隶贩卖速度为9/m<br></br>
        /// 可以使用这个方式获得完整的1/m * 9
        /// </summary>
        public const string PrisonLevelTitleKey = "PrisonLevelTitle";

        /// <summary>
        /// 在升级按钮上的文本
        /// </summary>
        public const string PrisonUpgradeBtnTextKey = "PrisonUpgradeBtnText";

        /// <summary>
        /// 处理俘虏的速度
        /// 因为监狱这个面板用的可能比较少，所以直接单纯在一个小标题用就行了，面板属性不用改
        /// </summary>
        public const string PrisonDealSppedTitleKey = "PrisonDealSppedTitle";

        /// <summary>
        /// 开始处理按钮上的文本
        /// </summary>
        public const string PrisonStartDealBtnTextKey = "PrisonStartDealBtnText";

        /// <summary>
        /// 结束处理按钮上的文本
        /// </summary>
        public const string PrisonEndDealBtnTextKey = "PrisonEndDealBtnText";

        /// <summary>
        /// 获取俘虏士兵标题
        /// </summary>
        public const string PrisonGetUnitPanelTitleKey = "PrisonGetUnitPanelTitle";

        /// <summary>
        /// 监狱的俘虏卖给你标题
        /// </summary>
        public const string PrisonDialoguePanelTitleKey = "PrisonDialoguePanelTitle";

        /// <summary>
        /// 对话结束之后进入的查看解锁单位
        /// </summary>
        public const string PrisonFinalGetUnitBtnTextKey = "PrisonFinalGetUnitBtnText";
        #endregion
        #endregion

        #region 势力名称
        /// <summary>
        /// Keys for the display names of the player's side and the enemy's side.
        /// </summary>
        public const string PlayerCampKey = "PlayerCamp";

        public const string EnemyCampKey = "EnemyCamp";
        #endregion

        #region Unit / Build / Skill / State 基础属性名称
        /// <summary>
        /// Several keys in this group are prefixes ending in an underscore that get an id appended:
        /// BattleUnitName_, SkillName_, SkillDescription_, StateName_ and StateDescription_. The
        /// rest are complete keys. The unit prefix string is BattleUnitName_ even though the
        /// constant is called UnitNameKey.
        /// </summary>
        public const string UnitNameKey = "BattleUnitName_";

        /// <summary>
        /// HP and TP, like PhysicAttack, MagicAttack, PhysicDefence and MagicDefence below, equal
        /// the matching Stat member names, so Stat.HP.ToString() yields the same string as
        /// UnitHPTitleKey.
        /// </summary>
        public const string UnitHPTitleKey = "HP";

        public const string UnitTPTitleKey = "TP";

        /// <summary>
        /// The table entry is MovePoint, which differs from the constant's name.
        /// </summary>
        public const string UnitMoveTitleKey = "MovePoint";

        public const string UnitPhysicAttackKey = "PhysicAttack";

        public const string UnitMagicAttackKey = "MagicAttack";

        public const string UnitPhysicDefenceKey = "PhysicDefence";

        public const string UnitMagicDefenceKey = "MagicDefence";

        /// <summary>
        /// Heap also names the BattleUnitHeapSign sprite tag's concept, but the two are separate
        /// values: this one is a translation key and that one is a TextMeshPro tag.
        /// </summary>
        public const string UnitHeapKey = "Heap";

        /// <summary>
        /// RecruitUnit and RecruitUnitCost are the stored strings; the constants drop the Unit part
        /// of the name.
        /// </summary>
        public const string RecruitKey = "RecruitUnit";

        public const string RecruitCostKey = "RecruitUnitCost";

        /// <summary>
        /// Equals the ResourceType.Money member name.
        /// </summary>
        public const string MoneyKey = "Money";

        /// <summary>
        /// Physic and Magic equal the SkillLeachType member names of the same spelling.
        /// </summary>
        public const string PhysicKey = "Physic";

        public const string MagicKey = "Magic";

        public const string SkillTitleKey = "Skill";

        public const string SkillNameKey = "SkillName_";

        public const string SkillDescriptionKey = "SkillDescription_";

        public const string StateNameKey = "StateName_";

        public const string StateDescriptionKey = "StateDescription_";
        #endregion

        #region 备战面板文本
        /// <summary>
        /// The three column title keys share the PrepareUnitTitle stem, followed by Name, Heap and
        /// Cost.
        /// </summary>
        public const string PrepareUnitTitleNameKey = "PrepareUnitTitleName";

        public const string PrepareUnitTitleHeapKey = "PrepareUnitTitleHeap";

        public const string PrepareUnitTitleCostKey = "PrepareUnitTitleCost";

        public const string PrepareUnitPanelTitleKey = "PrepareUnitPanelTitle";

        /// <summary>
        /// The stored strings here can differ from the constant names: PrepareStartBattleBtn has no
        /// Text suffix, and EndPrepareConfirmInfoKey reads EndPrepareTipInfo.
        /// </summary>
        public const string PrepareStartBattleBtnTextKey = "PrepareStartBattleBtn";

        public const string EndPrepareConfirmInfoKey = "EndPrepareTipInfo";

        /// <summary>
        /// 在战斗外对敌人使用暴力并成功之后的提示
        /// </summary>
        public const string CaptureActTipInfoKey = "CaptureActTipInfo";
        #endregion

        #region 战斗胜利失败文本
        /// <summary>
        /// 战斗胜利
        /// </summary>
        public const string BattleWinTitleKey = "BattleWinTitle";

        /// <summary>
        /// 战斗失败
        /// </summary>
        public const string BattleFailTitleKey = "BattleFailTitle";

        /// <summary>
        /// 多语言表格中固定文本字符<br></br>
        /// 在获取 ID 时在后面拼接 ID 即可
        /// </summary>
        public const string BattleWinKey = "BattleWin_";

        /// <summary>
        /// 多语言表格中固定文本字符<br></br>
        /// 在获取 ID 时在后面拼接 ID 即可
        /// </summary>
        public const string BattleFailKey = "BattleFail_";

        /// <summary>
        /// 玩家单位进行自动操作时自动锁定摄像头提示文本
        /// </summary>
        public const string OnBattleUnitAutoActionLockCameraKey = "OnBattleUnitAutoActionLockCamera";
        #endregion

        #region 战斗结算面板文本
        /// <summary>
        /// 用来在结算时作为标题使用
        /// </summary>
        public const string BattleResultWinTitleKey = "BattleResultWinTitle";

        /// <summary>
        /// 用来在失败结算时作为标题使用
        /// </summary>
        public const string BattleResultFailTitleKey = "BattleResultFailTitle";

        /// <summary>
        /// 提示玩家奖励
        /// </summary>
        public const string BattleRewardTitleKey = "BattleRewardTitle";

        /// <summary>
        /// 结算面板失败返回大厅按钮
        /// </summary>
        public const string BattleResultBackToStartMenuBtnKey = "BattleResultBackToStartMenuBtn";

        /// <summary>
        /// 结算面板返回主城界面按钮
        /// </summary>
        public const string BattleResultBackToCityBtnKey = "BattleResultBackToCityBtn";

        /// <summary>
        /// 重新开始按钮
        /// </summary>
        public const string BattleResultRestartBtnKey = "BattleResultRestartBtn";
        #endregion

        #region 设置界面文本
        /// <summary>
        /// 面板标题
        /// </summary>
        public const string SettingKey = "Setting";

        /// <summary>
        /// Each of these text keys is reused below as a save key for the same setting.
        /// </summary>
        public const string MusicKey = "Music";

        public const string SoundKey = "Sound";

        public const string MuteKey = "Mute";

        public const string ResolutionTitleKey = "Resolution";

        public const string FullScreenTitleKey = "FullScreen";

        /// <summary>
        /// Quality is the title entry. QualityLevelKey is Quality_ with an underscore, so level
        /// names such as Quality_2 are separate entries from this one.
        /// </summary>
        public const string QualityKey = "Quality";

        public const string ShowFPSKey = "ShowFPS";

        public const string LanguageKey = "Language";

        /// <summary>
        /// Keys for the names of the two languages listed here.
        /// </summary>
        public const string ChineseKey = "Chinese";

        public const string EnglishKey = "English";

        /// <summary>
        /// 在获取的时候进行拼接
        /// </summary>
        public const string QualityLevelKey = "Quality_";

        /// <summary>
        /// Shared confirm and cancel labels, kept apart from any per-panel button keys.
        /// </summary>
        public const string DefaultConfirmKey = "DefaultConfirm";

        public const string DefaultCancelKey = "DefaultCancel";
        #endregion

        #region 战斗界面文本
        /// <summary>
        /// 玩家查看胜利失败条件按钮
        /// </summary>
        public const string EndConditionDetailBtnTextKey = "BattleWinFailBtnText";

        /// <summary>
        /// 左上角菜单按钮
        /// </summary>
        public const string BattleMenuBtnTextKey = "BattleMenuBtn";

        /// <summary>
        /// 结束回合按钮
        /// </summary>
        public const string EndTurnBtnTextKey = "BattleEndTurnBtnText";

        /// <summary>
        /// 第几回合标签
        /// </summary>
        public const string TurnTextKey = "Turn";
        #endregion

        #region Save & Setting Key
        /// <summary>
        /// Each save key is defined from the setting's text key, so both are the same string.
        /// Changing a text key's value also changes where that setting is saved, and a value stored
        /// under the old string is not read under the new one.
        /// </summary>
        public const string MusicVolumeSaveKey = MusicKey;

        public const string SoundVolumeSaveKey = SoundKey;

        public const string MuteSaveKey = MuteKey;

        public const string ResolutionSaveKey = ResolutionTitleKey;

        public const string FullScreenSaveKey = FullScreenTitleKey;

        public const string QualitySaveKey = QualityKey;

        public const string ShowFPSSaveKey = ShowFPSKey;

        /// <summary>
        /// 当前语言
        /// </summary>
        public const string LanguageSaveKey = LanguageKey;
        #endregion

        #region City Resource Data Key
        /// <summary>
        /// 升级建筑和招募需要支付的金钱
        /// </summary>
        public const string UpgradeKey = "Upgrade";

        /// <summary>
        /// 招募需要支付金钱
        /// </summary>
        public const string BaseMoneyKey = "BaseMoney";

        /// <summary>
        /// 矿物
        /// </summary>
        public const string MineralKey = "Mineral";

        /// <summary>
        /// 水晶
        /// </summary>
        public const string CrystalKey = "Crystal";

        /// <summary>
        /// 监狱持有的战俘数量，最大100个
        /// </summary>
        public const string POWKey = "POW";

        /// <summary>
        /// 当前持有的奴隶商数量，通过转换预计获得
        /// </summary>
        public const string SlaveKey = "Slave";

        /// <summary>
        /// 获得的莉莉丝的嘉奖
        /// </summary>
        public const string LiLiSiDeJiaJiangKey = "LiLiSiDeJiaJiang";

        /// <summary>
        /// 获得的赫卡蒂的嘉奖
        /// </summary>
        public const string HeKaDiDeJiaJiangKey = "HeKaDiDeJiaJiang";

        /// <summary>
        /// 获得的奈芙蒂斯的嘉奖
        /// </summary>
        public const string NaiFuDiSiDeJiaJiangKey = "NaiFuDiSiDeJiaJiang";

        /// <summary>
        /// 矿物容纳数量
        /// </summary>
        public const string MinerCapacityKey = "MinerCapacity";

        /// <summary>
        /// 奴隶贩卖速度
        /// </summary>
        public const string ProductivityKey = "Productivity";
        #endregion

        #region DialogueSys Key
        /// <summary>
        /// 多个标签符号之间的分隔
        /// </summary>
        public const string DialoguerSignSplitSign = "|";

        /// <summary>
        /// 音频标签分隔符
        /// </summary>
        public const string DialoguerSignAudioSplitSign = "_";

        /// <summary>
        /// 背景音乐标签前缀
        /// </summary>
        public const string DialoguerSignBGMBeginSign = "B";

        /// <summary>
        /// 音效标签前缀
        /// </summary>
        public const string DialoguerSignSoundBeginSign = "S";
        #endregion

        #region 回合开始文本提示
        /// <summary>
        /// Full keys for the turn-start prompt; RetreatConfirmInfoOnFirstMainMission is a separate
        /// entry from RetreatConfirmInfo, not a suffix appended to it.
        /// </summary>
        public const string PreparingTextKey = "Preparing";

        public const string ContinueTextKey = "Continue";

        public const string RetreatTextKey = "Retreat";

        public const string RetreatConfirmInfoKey = "RetreatConfirmInfo";

        public const string RetreatConfirmInfoOnFirstMainMissionKey = "RetreatConfirmInfoOnFirstMainMission";
        #endregion

        #region Battle Config
        #region 战斗配置面板
        /// <summary>
        /// 自动播放对话按钮
        /// </summary>
        public const string AutoPlayDialogueTextKey = "AutoPlayDialogueText";

        /// <summary>
        /// 跳过对话按钮
        /// </summary>
        public const string JumpDialogueTextKey = "JumpDialogueText";

        /// <summary>
        /// Brace-wrapped tokens in the same form as the order tokens. The stored string for
        /// TargetUnitsReplaceSign is {UnitNames}, not {TargetUnits}, so translated text must use
        /// the stored value.
        /// </summary>
        public const string TargetTurnReplaceSign = "{TargetTurn}";

        public const string CurrentCountReplaceSign = "{CurrentCount}";

        public const string TargetCountReplaceSign = "{TargetCount}";

        public const string TargetUnitsReplaceSign = "{UnitNames}";

        public const string TargetPointReplaceSign = "{TargetPoint}";

        /// <summary>
        /// The color start and end markers are tokens of their own, separate from the
        /// TextColorBegin and TextColorEnd tag fragments defined above.
        /// </summary>
        public const string TargetPointColorStartReplaceSign = "{TargetPointColorStart}";

        public const string TargetPointColorEndReplaceSign = "{TargetPointColorEnd}";
        #endregion

        #region Save Key
        /// <summary>
        /// 对话自动播放设置存档 Key
        /// </summary>
        public const string AutoPlayDialogueSaveKey = "AutoPlayDialogue";

        /// <summary>
        /// Holds the same string as OnBattleUnitAutoActionLockCameraKey but is a separate literal,
        /// so editing one leaves the other unchanged. AutoPlayDialogueSaveKey, by contrast, already
        /// differs from its text key.
        /// </summary>
        public const string OnBattleUnitAutoActionLockCameraSaveKey = "OnBattleUnitAutoActionLockCamera";
        #endregion
        #endregion
    }
}
