/*
 * Relays left and right wait calls to the FTUE screen assigned in the editor.
 */
using UnityEngine;

public class TutorialText : MonoBehaviour
{
  // Public fields
  [SerializeField]
  private FtueScreen m_ftueScreen = null;

  // Public methods
  public void OnWaitForLeft()
  {
    m_ftueScreen.OnWaitForLeftInput();
  }

  public void OnWaitForRight()
  {
    m_ftueScreen.OnWaitForRightInput();
  }


}
