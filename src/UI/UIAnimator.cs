using System;
using System.Collections;
using Core.Utils;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Plays a state of the Animator on this object; onDone runs when that clip ends, at once if
    /// there is no such clip, and never if another PlayAnimation comes first.
    /// </summary>
    public class UIAnimator : BaseBehaviour
    {
        private Coroutine m_waiting;

        public void PlayAnimation(string name, Action onDone = null)
        {
            Animator animator = GetComponent<Animator>();
            if (m_waiting != null) StopCoroutine(m_waiting);
            m_waiting = null;
            if (animator != null) animator.Play(name);
            if (animator == null || !isActiveAndEnabled || !animator.GetCurrentAnimatorStateInfo(0).IsName(name))
            {
                if (onDone != null) onDone();
            }
            else if (onDone != null)
            {
                m_waiting = StartCoroutine(WaitForEnd(animator, name, onDone));
            }
        }

        private IEnumerator WaitForEnd(Animator animator, string name, Action onDone)
        {
            while (animator.GetCurrentAnimatorStateInfo(0).IsName(name) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
            m_waiting = null;
            onDone();
        }
    }
}
