/*
 * Moves m_Content vertically by each drag delta and, after release, keeps moving it by the last
 * delta, which shrinks every physics step.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ENKUIScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public float m_Inertia = 0.1f;
    public GameObject m_Content;

    private float m_CurrentSpeed;
    private bool m_Lerp;

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_CurrentSpeed = 0;
        m_Lerp = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        m_Lerp = false;
        m_Content.transform.Translate(0, eventData.delta.y, 0);
        m_CurrentSpeed = eventData.delta.y;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_Lerp = true;
    }

    void Start()
    {
    }

    void FixedUpdate()
    {
        if (m_Lerp && !Mathf.Approximately(m_CurrentSpeed, 0))
        {
            // Each step keeps 1 - m_Inertia of the speed. With 0.1 and a last delta of 20, the
            // moves are 18, 16.2, 14.58 and so on.
            m_CurrentSpeed = Mathf.Lerp(m_CurrentSpeed, 0, m_Inertia);
            m_Content.transform.Translate(0, m_CurrentSpeed, 0);
        }
    }
}
