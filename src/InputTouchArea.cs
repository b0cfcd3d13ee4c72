/*
 * Turns pointer presses and releases on a UI area into input events tagged with this area's input
 * type.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Core.Utils;
using Core.Audio;

public class InputTouchArea : MonoBehaviour, IPointerDownHandler , IPointerUpHandler
{
    /// <summary>
    /// Set in the inspector; every event this area sends carries it.
    /// </summary>
    [SerializeField]
    private InputEvents.InputType m_type;

    public void OnPointerDown(PointerEventData eventData)
    {
        InputEvents.SendInputEvent(InputEvents.PressType.DOWN,m_type);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        InputEvents.SendInputEvent(InputEvents.PressType.UP,m_type);
    }
        
}
