/*
 * Plays an intro box animation on each new game, and when tapped plays the start sound and the
 * tapped animation, then sends the car-started event.
 */
using System;
using Core.Audio;
using Core.Utils;
using UI;

public class TapToStart : BaseBehaviour
{
    private const String ANIM_BOXIN = "BoxIn";
    private const String ANIM_TAPPED = "Tapped";

    private UIAnimator m_animator;

    protected override void Awake()
    {
        base.Awake();

        m_animator = GetComponent<UIAnimator>();

        // Unlike the button scripts, Awake doesn't call the handler, so the box appears only on
        // the first NewGameStarted.
        GameEvents.NewGameStarted += HandleNewGameStarted;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameEvents.NewGameStarted -= HandleNewGameStarted;
    }

    private void HandleNewGameStarted()
    {
        m_animator.PlayAnimation(ANIM_BOXIN);
    }

    //Gets called by the button
    public void OnStartPressed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.RACE_START);

        m_animator.PlayAnimation(ANIM_TAPPED);

        GameEvents.SendCarStartedEvent();
    }
}
