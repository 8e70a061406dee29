// Replacement for the Crosstales common library's Singleton<T> (Crosstales.Common.Util): one instance of a
// component per scene, found in the scene or created on first use.
using UnityEngine;

namespace Crosstales.Common.Util
{
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T instance;

        static Singleton()
        {
            Engine.Resetting += () => instance = null;
        }

        public static T Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<T>();
                if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null) instance = (T)this;
        }
    }
}
