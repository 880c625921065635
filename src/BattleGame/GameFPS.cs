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
                // Stepping from the previous deadline keeps the windows evenly spaced; a deadline
                // left behind by a long frame or pause starts the next window from now.
                nextCalcTime += CountDelta;
                if (nextCalcTime <= Time.realtimeSinceStartup)
                    nextCalcTime = Time.realtimeSinceStartup + CountDelta;
            }
        }
    }
}
