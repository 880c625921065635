/*
 * Test harness: ticking useSkill in the Inspector makes the next frame run SkillDatabase.UseSkill
 * once for the set user, cell and skill id.
 */
using TbsFramework.Cells;
using UnityEngine;

namespace BattleGame
{
    public class SkillTester : MonoBehaviour
    {
        public BattleUnit user;
        public Cell targetCell;
        public int skillID;

        public bool useSkill;

        private void Update()
        {
            if(useSkill)
            {
                // Cleared before the coroutine starts so each tick fires only one use.
                useSkill = false;
                StartCoroutine(MonoSingleton<SkillDatabase>.Instance.UseSkill(user, targetCell, skillID, false, false));
            }
        }
    }
}
