/*
 * Holds inspector-set scrollbars, roots, timings, a maximum item count and a test string for
 * pop-up info. Start and Update are empty, so nothing here reads these fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleGame
{
    public class PopUpInfoTester : MonoBehaviour
    {
        public int stayInfoItemMaxCount = 20;

        public Scrollbar stayPanelSB, movePanelSB;

        public RectTransform stayRoot, moveRoot;
        

        public float stayDuration, moveSpeed, moveDuration;

        public string testInfo;

        private void Start()
        {
            
        }

        private void Update()
        {
            
        }


    }
}
