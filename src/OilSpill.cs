/*
 * Makes any car body that enters its trigger start skidding, and draws the spill at sorting order
 * zero.
 */
using UnityEngine;

public class OilSpill : MonoBehaviour
{
    private void Awake()
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();

        renderer.sortingOrder = 0;
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        CarBody body = other.gameObject.GetComponent<CarBody>();

        if (body != null)
        {
            body.SetSkidding();
        }
    }
}
