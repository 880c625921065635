using UnityEngine;

namespace BattleGame
{
    /// <summary>
    /// mono单例父类
    /// 适用于除 GameMain 外的管理类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MonoSingleton<T> : MonoBehaviour where T : UnityEngine.MonoBehaviour
    {
        public static T Instance;

        public virtual void Awake()
        {
            // A second instance logs an error and destroys the previous component, then takes over
            // the slot.
            if (Instance != null)
            {
                Debug.LogError(string.Format("{0}已存在单例！", typeof(T).ToString()));
                Destroy(Instance);
            }

            Instance = this as T;
        }

        public virtual void OnDestroy()
        {
            // Instance is not reset to null here, so the static field keeps pointing at the
            // destroyed object. A replaced instance leaves its successor alone.
            if (Instance == this)
            {
                Destroy(Instance);
            }
        }
    }
}
