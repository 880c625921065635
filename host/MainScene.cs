// The host's main scene: camera, event system, localization and every singleton, in an order where each Awake finds what it reads.
using BattleGame;
using Lean.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using static Host.SceneBuilder;

namespace Host
{
    static class MainScene
    {
        public static void Build()
        {
            Common();
            Content.BuildUnits();
            BattleScene.Register();
            RoadScene.Register();

            Build<GameMain>("GameMain");
            var ui = Build<UIMain>("Canvas");
            Build<SimpleSceneManager>("SimpleSceneManager");
            Build<OrderDatabase>("OrderDatabase");
            Build<PlayerDatabase>("PlayerDatabase");
            Build<MissionDatabase>("MissionDatabase");
            Build<DialogueDatabase>("DialogueDatabase");
            Build<BattleUnitManager>("BattleUnitManager");
            Build<SkillDatabase>("SkillDatabase");
            Build<GameSpriteDatabase>("GameSpriteDatabase");
            Build<GameColorDatabase>("GameColorDatabase");
            Build<AudioManager>("AudioManager");
            Build<BattleRewardSystem>("BattleRewardSystem");
            Build<PopUpInfoManager>("PopUpInfoManager", ui.transform);
            Build<GameSettingUI>("GameSettingUI", ui.toolLayer);
        }

        // What both scenes start with: the main camera, the event system and the localization tables.
        public static void Common()
        {
            var cam = Obj("Main Camera", null, false);
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            cam.AddComponent<Camera>();
            cam.AddComponent<CameraController>().cameraRef = cam.GetComponent<Camera>();
            cam.SetActive(true);
            Obj("EventSystem").AddComponent<EventSystem>();
            Obj("LeanLocalization").AddComponent<LeanLocalization>().LoadCsv(Program.ReadData("Localization.csv"));
        }
    }
}
