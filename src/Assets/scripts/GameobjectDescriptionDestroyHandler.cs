/*
 * Destroys a tooltip label when it is clicked, or on the first frame in which the UI raycast under
 * the mouse no longer hits the object stored in parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameobjectDescriptionDestroyHandler : MonoBehaviour, IPointerClickHandler
{
    [HideInInspector]
    public GameObject parent;
    public void OnPointerClick(PointerEventData eventData)
    {
        Destroy(gameObject);
    }
    private EventSystem eventSystem;
    List<RaycastResult> gameobjectsHit = new List<RaycastResult>();
    void Update()
    {
        PointerEventData pointer = new PointerEventData(eventSystem);
        pointer.position = Input.mousePosition;
        // RaycastAll clears and refills the reused list each frame, so hits from earlier frames do
        // not linger.
        EventSystem.current.RaycastAll(pointer, gameobjectsHit);
        foreach (RaycastResult result in gameobjectsHit)
        {
            if (result.gameObject == parent) return;
        }
        Destroy(gameObject);
    }
}
