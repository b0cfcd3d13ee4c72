/*
 * Scales the EventSystem drag threshold by screen DPI at start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class DragCorrector : MonoBehaviour
{
    int m_dragTH;
    [SerializeField]
    public int m_baseTH = 10;
    
    [SerializeField]
    public int m_basePPI = 210;

	void Start ()
    {
        // Integer math: 10 * 420 / 210 gives 20; a dpi of 0 gives 0.
        m_dragTH = m_baseTH * (int)Screen.dpi / m_basePPI;
        EventSystem.current.pixelDragThreshold = m_dragTH;
	}
}
