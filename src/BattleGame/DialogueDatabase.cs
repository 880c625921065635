/*
 * Maps named dialogue configs set in the inspector to their text file, background animation and
 * preview image, and starts them through the UI's Dialogue instance. Awake indexes the array by
 * name, and TryStartDialogue opens the dialogue UI if needed, passes on the fade callbacks, starts
 * the talk and can record it as unlocked for the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleGame
{
    public class DialogueDatabase : MonoSingleton<DialogueDatabase>
    {
        [Serializable]
        public struct DialogueConfig
        {
            [Tooltip("此项主要用于进入对话")]
            public string name;
            [Tooltip("此项主要用于回想界面显示，尺寸建议176*84")]
            public Sprite preview;
            public TextAsset file;
            public RuntimeAnimatorController bgAnim;
        }

        public DialogueConfig[] dialogues;

        private Dictionary<string, DialogueConfig> dialogueStore;

        public override void Awake()
        {
            base.Awake();

            var length = dialogues.Length;
            dialogueStore = new Dictionary<string, DialogueConfig>(length);
            for (int i = 0; i < length; i++)
            {
                var temp = dialogues[i];
                // A repeated name keeps the last config.
                dialogueStore[temp.name] = temp;
            }
        }

        /// <summary>
        /// 尝试播放剧情对话
        /// </summary>
        public bool TryStartDialogue(string dialogueName, bool unlockDialogue = true, Action onDialogueStartFade = null, Action onDialogueFadeComplete = null)
        {
            if (dialogueStore.TryGetValue(dialogueName, out var dialogue))
            {
                // The Dialogue UI is created on demand on the top layer.
                if (UIMain.Instance.DialogueInst == null)
                {
                    UIMain.Instance.EnterUI(UIType.Dialogue, UIMain.Instance.topLayer);
                }

                UIMain.Instance.DialogueInst.onDialogueStartFade = onDialogueStartFade;
                UIMain.Instance.DialogueInst.onDialogueFadeCompleted = onDialogueFadeComplete;
                UIMain.Instance.DialogueInst.StartDialogue(dialogue.file, dialogue.bgAnim);
                if (unlockDialogue)
                {
                    PlayerDatabase.Instance.UnlockDialogue(dialogueName);
                }
                return true;
            }

            // An unknown name still fires both callbacks at once, so callers waiting on the fade
            // carry on as if a dialogue had ended.
            onDialogueStartFade?.Invoke();
            onDialogueFadeComplete?.Invoke();

            return false;
        }

        /// <summary>
        /// 尝试获取对话的预览图
        /// </summary>
        public bool TryGetDialoguePreview(string dialogueName, out Sprite preview)
        {
            preview = null;
            if (dialogueStore.TryGetValue(dialogueName, out var dialogue))
            {
                preview = dialogue.preview;
            }
            // True only when the name exists and a preview sprite is assigned.
            return preview != null;
        }
    }
}
