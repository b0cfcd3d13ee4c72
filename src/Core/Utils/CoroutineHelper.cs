/*
 * Singleton behaviour that starts and stops coroutines for callers that are not behaviours
 * themselves.
 */
using System.Collections;
namespace Core.Utils
{
    public class CoroutineHelper : MonoSingleton<CoroutineHelper>
    {
        protected override void Init()
        {
        }

        public void Run(IEnumerator enumerator)
        {
            StartCoroutine(enumerator);
        }

        public void Stop(IEnumerator enumerator)
        {
            StopCoroutine(enumerator);
        }
    }
}
