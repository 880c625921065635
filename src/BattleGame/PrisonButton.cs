/*
 * Base class for the prison grid's buttons. Subclasses decide locking and paying. StartCG plays
 * the button's dialogue, calling onCGStart first; when the dialogue ends, it calls onCGEnd, then
 * the caller's extra callback, then marks the dialogue bought in PlayerDatabase.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public abstract class PrisonButton : MonoBehaviour
    {
        public Button startCGBtn;
        public Image dialoguePreview;
        public TextMeshProUGUI infoText;
        public GameObject lockPanel;

        public string targetDialogueName;
        /// <summary>
        /// Unlock dependencies; subclasses check the parents in UpdateState.
        /// </summary>
        public PrisonButton[] parents;
        public PrisonButton[] children;

        internal System.Action onCGStart;
        internal System.Action onCGEnd;

        public abstract void Init();

        public abstract void UpdateState();

        public abstract void Unlock();

        public abstract void PayToUnlock();

        public abstract bool IsCompletedUnlocked();

        public virtual void StartCG(System.Action endExtraEvent = null)
        {
            System.Action cgEndEvent = onCGEnd + endExtraEvent;
            cgEndEvent += () => MonoSingleton<PlayerDatabase>.Instance.BuyPrisonDialogue(targetDialogueName);
            onCGStart?.Invoke();
            MonoSingleton<DialogueDatabase>.Instance.TryStartDialogue(targetDialogueName, false, null, cgEndEvent);
        }
    }
}
