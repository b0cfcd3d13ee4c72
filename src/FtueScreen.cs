/*
 * Plays the tutorial animation on start and ends the game when it finishes. A call to
 * OnWaitForLeftInput or OnWaitForRightInput shows that side's prompt and sets the time scale to
 * zero. A press of the awaited side then hides both prompts and restores time. Destroying the
 * screen during a wait restores time as well.
 */
using Core.Utils;
using UI;
using UnityEngine;

// The tutorial screen: its text's animation stops at each prompt (time frozen) until the matching
// side is pressed; at the animation's end the tutorial ends and the main game starts.
public class FtueScreen : UI.Screen
{
    private const string ANIM_TUTORIAL = "Tutorial";

    [SerializeField] private UIAnimator m_tutorialAnimator;
    [SerializeField] private GameObject m_leftPrompt;
    [SerializeField] private GameObject m_rightPrompt;

    private bool m_waiting;
    private InputEvents.InputType m_waitFor;

    protected override void Awake()
    {
        base.Awake();
        InputEvents.InputReceived += HandleInput;
    }

    protected override void Start()
    {
        base.Start();
        m_tutorialAnimator.PlayAnimation(ANIM_TUTORIAL, EndTutorial);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        InputEvents.InputReceived -= HandleInput;
        // Without this, leaving the screen during a wait would keep the game frozen at time scale
        // zero.
        if (m_waiting)
        {
            UnityEngine.Time.timeScale = 1f;
        }
    }

    public void OnWaitForLeftInput()
    {
        Wait(InputEvents.InputType.LEFT, m_leftPrompt);
    }

    public void OnWaitForRightInput()
    {
        Wait(InputEvents.InputType.RIGHT, m_rightPrompt);
    }

    private void Wait(InputEvents.InputType type, GameObject prompt)
    {
        m_waiting = true;
        m_waitFor = type;
        prompt.SetActive(true);
        UnityEngine.Time.timeScale = 0f;
    }

    private void HandleInput(InputEvents.PressType press, InputEvents.InputType type)
    {
        // Releases, presses of the other side and any input while not waiting are ignored.
        if (m_waiting && press == InputEvents.PressType.DOWN && type == m_waitFor)
        {
            m_waiting = false;
            m_leftPrompt.SetActive(false);
            m_rightPrompt.SetActive(false);
            UnityEngine.Time.timeScale = 1f;
        }
    }

    private void EndTutorial()
    {
        GameManager.Instance.EndGame();
    }
}
