/*
 * Scroll-wheel zoom for a UI element: each scroll adds scrollDelta.y times zoomSpeed to every axis
 * of its local scale.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI : MonoBehaviour, IScrollHandler
{
    [SerializeField]
    private float zoomSpeed = .1f;
    [SerializeField]
    private float maxZoom = 10f;
    private Vector3 initialScale;
    private void Awake()
    {
        initialScale = transform.localScale;
    }
    public void OnScroll(PointerEventData eventData)
    {
        Vector3 desiredScale = transform.localScale + Vector3.one * (eventData.scrollDelta.y * zoomSpeed);
        desiredScale = ClampDesiredScale(desiredScale);
        transform.localScale = desiredScale;
    }

    private Vector3 ClampDesiredScale(Vector3 desiredScale)
    {
        // Keeps the scale between the size captured in Awake and maxZoom times that size.
        desiredScale = Vector3.Max(initialScale, desiredScale);
        desiredScale = Vector3.Min(initialScale * maxZoom, desiredScale);
        return desiredScale;
    }
}
