/*
 * Base MonoBehaviour that gives subclasses empty, overridable Unity lifecycle methods,
 * delegate-taking wrappers over Unity's name-based Invoke calls, and a component lookup that logs
 * when the component is missing.
 */
using System;
using UnityEngine;
namespace Core.Utils
{
    public class BaseBehaviour : MonoBehaviour
    {
        protected virtual void OnDestroy()
        {
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void Invoke(Action action, float delay)
        {
            // Only the delegate's method name is passed, so Unity must find a method by that name
            // on this behaviour; the delegate's target object is not used.
            Invoke(action.Method.Name, delay);
        }

        protected virtual void InvokeRepeating(Action action, float delay, float repeat)
        {
            InvokeRepeating(action.Method.Name, delay, repeat);
        }

        protected virtual void CancelInvoke(Action action)
        {
            CancelInvoke(action.Method.Name);
        }

        /// <summary>
        /// When the component is missing, this logs an error and still returns null, so callers
        /// must check the result.
        /// </summary>
        protected T GetComponentSafe<T>() where T : Component
        {
            T component = GetComponent<T>();
            if (component == null)
            {
                Debug.LogError("Could not find component of type: " + typeof(T));
            }

            return component;
        }
    }
}
