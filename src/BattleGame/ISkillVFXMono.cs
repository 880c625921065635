/*
 * Contract for skill effects given a start, an end and a callback.
 */
using UnityEngine;

namespace BattleGame
{
    public interface ISkillVFXMono
    {
        void OnStart(Vector3 start, Vector3 end, System.Action onReachVFXPoint);
    }
}
