using UnityEngine;
using TMPro;

namespace BattleGame
{
    public class GameFPS : MonoBehaviour
    {
        private const float CountDelta = 0.5f;

        public TextMeshProUGUI fpsText;

        private int frame;
        private float nextCalcTime;

        private void Update()
        {
            frame++;
            if (Time.realtimeSinceStartup > nextCalcTime)
            {
                // Frames counted over a 0.5 second window are doubled; 30 frames show 60.
                fpsText.text = ((int)(frame / CountDelta)).ToString();
                frame = 0;
                // Stepping from the previous deadline rather than now keeps the windows evenly
                // spaced; on the first frames nextCalcTime lags, so early readings are low.
                nextCalcTime += CountDelta;
            }
        }
    }
}
