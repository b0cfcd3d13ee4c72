/*
 * Collectable that gives session XP. Start plays the idle animation, reads the XP amount from the
 * game settings and moves the object to z -0.5. The first trigger contact or Collect call gives
 * the XP, fires a light haptic and plays the pickup sound and the collected animation; the end of
 * that animation destroys the object.
 */
using UnityEngine;
using Core.Audio;
using Core.Utils;
using Core.XP;
using UI;

public class XPPickup : BaseBehaviour
{
  // Constants
  private const string ANIM_IDLE = "Idle";
  private const string ANIM_COLLECTED = "Collected";
  
  // Public fields
  [SerializeField]
  private UIAnimator m_animator = null;

  [SerializeField]
  private AudioClipReference m_pickupSound = null;

  // Private fields
  private int m_xpToGive = 0;
  private bool m_collected = false;
  private const float Z_VALUE = -0.5f;

  // Public methods
  protected override void Start()
  {
    base.Start();

    m_animator.PlayAnimation(ANIM_IDLE);

    var gameSettings = SkidzGameSettingsManager.Instance.GetGameSettings();
    m_xpToGive = gameSettings.xpPerCollectable;

    var xpPosition = transform.position;
    xpPosition.z = Z_VALUE;
    transform.position = xpPosition;
  }

  /// <summary>
  /// Any 2D trigger contact collects; the other collider is not checked.
  /// </summary>
  private void OnTriggerEnter2D(Collider2D other)
  {
    Collect();
  }

  public void Collect()
  {
    // A contact before the collected animation ends must not give the XP again.
    if (m_collected)
    {
      return;
    }
    m_collected = true;

    HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger(false);

    XPManager.Instance.GiveXPThisSession(m_xpToGive);
    m_animator.PlayAnimation(ANIM_COLLECTED, Die);
    AudioManager.Instance.PlayOneShot(AudioClips.PICKUP_COLLECTED, AudioFlags.SOUND_FX, 1f);
  }

  // Private methods
  private void Die()
  {
    Destroy(gameObject);
  }
}
