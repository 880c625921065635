/*
 * Floating text that fades in, jumps to a random nearby offset and fades out. Init places the
 * text, sets its color at zero alpha, starts the jump, and chains the delayed fade-out onto the
 * end of the fade-in.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class PopInfo : MonoBehaviour
    {
        public TextMeshPro infoText;

        /// <summary>
        /// Sum of fade-in, delay and fade-out, for example 0.2 + 0.5 + 0.3 = 1.0 s, so the jump
        /// lasts as long as the text is visible.
        /// </summary>
        public float Life { get { return fadeInDuration + fadeOutDuration + fadeOutDelay; } }

        [Header("Anim")]
        public Vector2 infoJumpHorizontalRange;
        public Vector2 infoJumpVerticalRange;
        public Vector2 infoJumpPowerRange;
        public float fadeInDuration;
        public float fadeOutDuration;
        public float fadeOutDelay;

        public void Init(Vector3 start, string popInfo, Color infoColor)
        {
            this.transform.position = start;
            infoText.text = popInfo;
            // Alpha starts at 0, so the text stays invisible until the fade-in.
            infoText.color = new Color(infoColor.r, infoColor.g, infoColor.b, 0);
            this.transform.DOJump(start + new Vector3(GameMath.GetRandomValue(infoJumpHorizontalRange), GameMath.GetRandomValue(infoJumpVerticalRange), 0), GameMath.GetRandomValue(infoJumpPowerRange), 1, this.Life);

            infoText.DOFade(1f, fadeInDuration).onComplete = () => {
                infoText.DOFade(0f, fadeOutDuration).SetDelay(fadeOutDelay);
            };

        }
    }
}
