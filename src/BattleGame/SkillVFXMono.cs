/*
 * Drives one skill visual effect. OnStart places it, turns it from start toward end, may tween it
 * along a path, plays a start sound and arms a timer. Update counts that timer down each frame and
 * fires the key-point callback once it reaches zero, so game logic can line up with the visual.
 * The behaviour mode picks the anchor point and whether the effect flies, and the move mode picks
 * a straight or randomly bent path.
 */
using System;

using UnityEngine;
using DG.Tweening;

namespace BattleGame
{
    /// <summary>
    /// 位置始终为移动的终点（若存在移动）
    /// </summary>
    public class SkillVFXMono : MonoBehaviour, ISkillVFXMono
    {
        [Header("特效的右方向必须和世界坐标系的右方向重合")]
        public SkillVFXBehaviorMode behaviorMode;               // 特效行为
        /// <summary>
        /// 当特效不跟随单位而发生位移时，位移方式
        /// </summary>
        public SkillVFXMoveMode moveMode;                       // 移动方式
        public AudioClip onStartAudio;                          // 开始时播放的音效
        public float vfxLife;                                   // 特效结束时间
        [Range(0, 2)]
        [Tooltip("该值大于1表示不会触发技能效果")]
        public float vfxActionTimePercent;                      // 技能效果的执行和特效结束的时间占比

        /// <summary>
        /// Seconds left until onReachVFXPoint fires; it is set in OnStart and falls every frame
        /// after that.
        /// </summary>
        float vfxActionTimeCounter;
        Action onReachVFXPoint;

        protected virtual void Update()
        {
            vfxActionTimeCounter -= Time.deltaTime;
            // The callback is cleared after it is invoked, so it fires once per OnStart even
            // though the counter keeps falling.
            if (vfxActionTimeCounter <= 0) 
            {
                onReachVFXPoint?.Invoke();
                onReachVFXPoint = null;
            }
        }

        /// <summary>
        /// 视为赋值
        /// </summary>
        /// <param name="start">技能发起者位置</param>
        /// <param name="end">目标位置</param>
        /// <param name="onReachVFXPoint">到达特效的某个关键点</param>
        public virtual void OnStart(Vector3 start, Vector3 end, Action onReachVFXPoint)
        {
            // E.g. vfxLife 2 and vfxActionTimePercent 0.5 fire the callback after 1 second.
            vfxActionTimeCounter = vfxLife * vfxActionTimePercent;
            this.onReachVFXPoint = onReachVFXPoint;

            SetStartPosition(start, end);
            CreateMoveAnim(start, end);
            if(onStartAudio != null)
            {
                AudioManager.Instance.PlaySound(onStartAudio);
            }
        }

        protected virtual void SetStartPosition(Vector3 start, Vector3 end)
        {
            switch (behaviorMode)
            {
                case SkillVFXBehaviorMode.StickOnEnd:
                case SkillVFXBehaviorMode.FlyToStart:
                    transform.position = end;
                    break;
                case SkillVFXBehaviorMode.StickOnStart:
                case SkillVFXBehaviorMode.FlyToEnd:
                default:
                    transform.position = start;
                    break;
            }

            // Equal points would give a zero vector, so world right is used instead.
            transform.right = end == start ? Vector3.right : (end - start).normalized;
        }

        protected virtual void CreateMoveAnim(Vector3 start, Vector3 end)
        {
            if (IsMovedVFX())
            {
                // Swapping makes the path run from end back to start, matching the end anchor
                // chosen in SetStartPosition.
                if (behaviorMode == SkillVFXBehaviorMode.FlyToStart)
                {
                    Vector3 tmp = start;
                    start = end;
                    end = tmp;
                }

                Vector3[] points;
                switch (moveMode)
                {
                    // 随机选择一个弯曲方向（上下或左右）进行弯曲
                    case SkillVFXMoveMode.RandomCurve:
                        Vector3 dirX = Vector3.right * GameMath.RandomSign() * UnityEngine.Random.Range(0.05f, 0.3f);
                        Vector3 dirY = Vector3.up * GameMath.RandomSign() * UnityEngine.Random.Range(0.05f, 0.3f);
                        // Offsetting the midpoint by 0.05 to 0.3 units on each axis bends the
                        // spline. Each axis takes its sign from GameMath.RandomSign.
                        Vector3 mid = (start + end) / 2 + dirX + dirY;

                        points = new Vector3[] { start, mid, end };
                        break;
                    // 默认直线
                    case SkillVFXMoveMode.Line:
                    default:
                        points = new Vector3[] { start, end };
                        break;
                }

                // The tween spans the whole vfxLife at constant speed, and SetLookAt keeps the
                // effect turned along the path as it moves.
                transform.DOPath(points, vfxLife, PathType.CatmullRom, PathMode.TopDown2D).SetEase(Ease.Linear).SetLookAt(.0f);
            }
        }

        bool IsMovedVFX()
        {
            return behaviorMode == SkillVFXBehaviorMode.FlyToEnd || behaviorMode == SkillVFXBehaviorMode.FlyToStart;
        }
    }
}
