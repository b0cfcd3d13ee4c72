/*
 * Track piece that shows its racing line only while LevelManager reports the helper active. It
 * checks at Awake and on each status-change event, and unsubscribes from that event in OnDestroy.
 * It also spawns XP pickups at its preset locations.
 */
using UnityEngine;
using Core.Utils;

[ExecuteInEditMode]
public class Track : BaseBehaviour
{
  // Constants
  private const float EDGE_RADIUS = 0.03f;
  private const float ALTERNATE_LINE_RENDERER_RADIUS = 0.09f;

  // Public fields
  [SerializeField]
  private Transform[] m_xpPickupLocations;

  [SerializeField]
  private LineRenderer m_racingLineRenderer;

  // public methods
  protected override void Awake()
  {
    base.Awake();
    if(m_racingLineRenderer != null)
    {
      m_racingLineRenderer.gameObject.SetActive(LevelManager.Instance.IsHelperActive());
      m_racingLineRenderer.sortingOrder = 0;
    }

    GameEvents.RacingLineActiveStatusChanged += HandleRacingLineActiveStatusChanged;
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    GameEvents.RacingLineActiveStatusChanged -= HandleRacingLineActiveStatusChanged;
  }

  public void SpawnXPPickup(XPPickup xpPickup)
  {
    if(m_xpPickupLocations.Length > 0)
    {
      // Random.Range with ints excludes the maximum: with 3 locations it picks 0, 1 or 2, and with
      // none nothing is spawned.
      int randomLocation = Random.Range(0, m_xpPickupLocations.Length);
      Instantiate(xpPickup, m_xpPickupLocations[randomLocation]);
    }
  }

  public void HandleRacingLineActiveStatusChanged()
  {
    if(m_racingLineRenderer != null)
    {
      m_racingLineRenderer.gameObject.SetActive(LevelManager.Instance.IsHelperActive());
    }
  }
}
