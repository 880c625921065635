/*
 * Lets the inspector drive the dialogue UI: each boolean acts as a one-shot trigger polled in
 * Update and reset before its action runs.
 */
using UnityEngine;

namespace BattleGame
{
    public class DialogueTester : MonoBehaviour
    {
        public TextAsset targetDialogue;
        public int startLine;
        public int endLine;
        public RuntimeAnimatorController bgAnim;
        public bool enterDialogue;
        public bool startDialogue;
        public bool closeDialogue;
        public bool setBGAnim;

        private void Update()
        {
            if (enterDialogue)
            {
                enterDialogue = false;
                EnterDialogue();
            }

            if (startDialogue)
            {
                startDialogue = false;
                EnterDialogue();
                // Starts the whole text asset through the overload without line limits.
                UIMain.Instance.DialogueInst.StartDialogue(targetDialogue, bgAnim);
            }

            if (closeDialogue)
            {
                closeDialogue = false;
                if (UIMain.Instance.DialogueInst != null)
                {
                    UIMain.Instance.DialogueInst.CloseDialogue();
                }
            }
        }

        private void EnterDialogue()
        {
            if (UIMain.Instance.DialogueInst == null)
            {
                UIMain.Instance.EnterUI(UIType.Dialogue, UIMain.Instance.topLayer);
            }
        }
    }
}
