/*
 * Gives each subclass T one shared static instance. The instance getter first reuses a T already
 * in the scene, and only if none exists does it create a new GameObject carrying T and call Init.
 * Awake also fills the empty slot, and quitting clears it.
 */
using UnityEngine;

namespace Common
{
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        /// <summary>
        /// 目前存在场景中的单实例对象
        /// </summary>
        private static T m_Instance;

        /// <summary>
        /// 对子类开放访问的接口
        /// </summary>
        public static T instance
        {
            get
            {
                // Unity's overloaded == treats a destroyed component as null, so a destroyed
                // instance is looked up again.
                if (m_Instance == null)
                {
                    m_Instance = FindObjectOfType(typeof(T)) as T;
                    //上面如果在场景上能找到T类型的空物体，就直接拿过来。
                    //如果没有能找到的，那么下面就动态创建一个对象。
                    if (m_Instance == null)
                    {
                        m_Instance = new GameObject("Singleton of " + typeof(T)).AddComponent<T>();//创建了一个T类型的空GameObject
                        // Init runs only for instances created here, not for ones found in the
                        // scene or assigned in Awake.
                        m_Instance.Init();
                    }
                }
                return m_Instance;
            }
        }

        void Awake()
        {
            if (m_Instance == null)
            {
                // Only the first T to wake claims the slot; later copies are neither stored nor
                // destroyed.
                m_Instance = this as T;
            }
        }

        /// <summary>
        /// 供子类可以重载的虚方法
        /// </summary>
        public virtual void Init()
        {
        }

        void OnApplicationQuit()
        {
            //管理应用退出时，单子内部内存的释放
            m_Instance = null;
        }
    }
}
