/*
 * Ticking test in the Inspector pops one info text through GameMain and resets the flag, so it
 * fires once per tick.
 */
using UnityEngine;

namespace BattleGame
{
    public class PopInfoTester : MonoBehaviour
    {
        public Vector3 startPos;
        public string info;
        public bool test;
        public Color infoColor;

        private void Update()
        {
            if (test)
            {
                test = false;
                MonoSingleton<GameMain>.Instance.PopInfo(startPos, info, infoColor);
            }
        }
    }
}
