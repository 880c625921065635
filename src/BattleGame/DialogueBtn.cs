/*
 * Shows one dialogue entry. Init stores the dialogue name and the start and end callbacks, fills
 * the preview sprite, and shows the lock overlay if the player database reports the dialogue
 * locked. Clicking the button runs the start callback and then asks the dialogue database to play
 * the dialogue, passing the end callback through.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class DialogueBtn : MonoBehaviour
    {
        public Image dialoguePreview;
        public Button enterDialogueBtn;
        public GameObject lockPanel;

        private string targetDialogueName;

        private System.Action onStartDialogue;
        private System.Action onEndDialogue;

        private void Start()
        {
            enterDialogueBtn.onClick.AddListener(() =>
            {
                // The start callback runs before the dialogue is requested, so the caller can
                // prepare before the dialogue begins.
                onStartDialogue?.Invoke();
                MonoSingleton<DialogueDatabase>.Instance.TryStartDialogue(targetDialogueName, false, null, onEndDialogue);
            });
        }

        public void Init(string targetDialogueName, System.Action onDialogueStart, System.Action onDialogueEnd)
        {
            this.targetDialogueName = targetDialogueName;
            onStartDialogue = onDialogueStart;
            onEndDialogue = onDialogueEnd;

            if (MonoSingleton<DialogueDatabase>.Instance.TryGetDialoguePreview(this.targetDialogueName, out var sprite))
            {
                dialoguePreview.sprite = sprite;
            }

            lockPanel.SetActive(MonoSingleton<PlayerDatabase>.Instance.DialogueIsLocked(this.targetDialogueName));
        }
    }
}
