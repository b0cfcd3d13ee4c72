/*
 * Drives a 2D rigidbody around a looping list of waypoints at a fixed speed, switching to the next
 * target when close enough.
 */
using UnityEngine;

public class MoveBetween : MonoBehaviour
{

    [SerializeField]
    private Vector3[] m_movePostions;

    [SerializeField]
    private float m_moveSpeed;

    private int m_currentMovePosIndex = -1;

    private Vector3 m_moveToPos;

    private Rigidbody2D m_rigidBody;

    protected void Awake()
    {
        m_currentMovePosIndex = 0;
        m_moveToPos = m_movePostions[m_currentMovePosIndex];
        m_rigidBody = gameObject.GetComponent<Rigidbody2D>();
    }


    void Update()
    {
        Vector3 dir = m_moveToPos - transform.position;

        float length = dir.sqrMagnitude;

        dir.Normalize();

        m_rigidBody.velocity = dir * m_moveSpeed;

        // The check uses squared distance, so 0.1 means within about 0.32 units of the waypoint.
        if (length < 0.1f)
        {
            FindNextMoveToPos();            
        }
    }

    private void FindNextMoveToPos()
    {
        m_currentMovePosIndex++;
        if (m_currentMovePosIndex >= m_movePostions.Length)
        {
            // Wraps to the first waypoint after the last, so three points visit 0, 1, 2, 0.
            m_currentMovePosIndex = 0;
        }

        m_moveToPos = m_movePostions[m_currentMovePosIndex];
    }
}
