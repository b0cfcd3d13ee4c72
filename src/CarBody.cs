/*
 * Kills the car on any 2D collision unless the debug indestructible flag is set, and passes
 * skidding on to the car.
 */
using Core.Utils;
using UnityEngine;

public class CarBody : MonoBehaviour
{
    [SerializeField]
    private Car m_car;

    [SerializeField]
    private Rigidbody2D m_rigBod;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(DebuggingGUI.IndestructibleCar == false)
        {
            HapticFeedbackManager.HEAVY_IMPACT_HAPTIC.Trigger(false);
            m_car.Dead(false);
            // Removes only the Rigidbody2D component, not the GameObject, so the body stops
            // simulating physics.
            Destroy(m_rigBod);
        }
        
    }

    public void SetSkidding()
    {
        m_car.SetSkidding();
    }
}
