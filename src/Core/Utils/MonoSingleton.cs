using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// One live instance per type T. Reaching Instance creates the object when there is none; an
    /// instance built from a prefab registers itself in Awake.
    /// </summary>
    public class MonoSingleton<T> : BaseBehaviour where T : MonoBehaviour
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// The instance as a subclass U, created as a U when there is none yet.
        /// </summary>
        public static U GetTypedInstance<U>() where U : T
        {
            if (s_instance == null)
            {
                s_instance = new GameObject(typeof(U).Name).AddComponent<U>();
            }
            return s_instance as U;
        }

        protected override void Awake()
        {
            base.Awake();
            if (s_instance == null)
            {
                s_instance = this as T;
            }
        }

        /// <summary>
        /// Called right after Instance so the object exists from that step of the boot on.
        /// </summary>
        public void Touch()
        {
            Core.Debugging.Debugger.Log("Touched " + GetType().Name, Core.Debugging.Debugger.Severity.VERBOSE, (int)Core.Debugging.Debugger.Feature.CORE);
        }
    }
}
