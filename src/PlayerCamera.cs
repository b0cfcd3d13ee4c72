/*
 * Each frame copies the set car's x and y onto the camera, keeping the camera's own z; with no car
 * set it stays put.
 */
using Core.Utils;
using UnityEngine;

// The scene's camera: follows the car it is given.
public class PlayerCamera : MonoSingleton<PlayerCamera>
{
    private Car m_car;

    protected override void Init()
    {
    }

    public void SetCar(Car car)
    {
        m_car = car;
    }

    protected override void Update()
    {
        base.Update();
        if (m_car != null)
        {
            Vector3 pos = m_car.transform.position;
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);
        }
    }
}
