using UnityEngine;
namespace Core.Utils
{
    /// <summary>
    /// One instance of T: Instance finds the scene's one, else creates it on a new GameObject. Init
    /// runs once, on Awake or on the first Instance access, whichever comes first.
    /// </summary>
    public abstract class MonoSingleton<T> : BaseBehaviour where T : MonoSingleton<T>
    {
        private static T s_instance;
        private bool m_initialised;

        public static T Instance
        {
            get { return GetTypedInstance<T>(); }
        }

        /// <summary>
        /// The instance as U; when none exists yet, a U is looked up in the scene or created.
        /// </summary>
        public static U GetTypedInstance<U>() where U : T
        {
            if (s_instance == null)
            {
                U found = FindObjectOfType<U>();
                s_instance = found != null ? found : new GameObject(typeof(U).Name).AddComponent<U>();
                s_instance.CallInit();
            }
            return (U)s_instance;
        }

        public void Touch()
        {
        }

        protected abstract void Init();

        private void CallInit()
        {
            if (!m_initialised)
            {
                m_initialised = true;
                Init();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (s_instance == null)
            {
                s_instance = (T)this;
            }
            if (s_instance == this)
            {
                CallInit();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
