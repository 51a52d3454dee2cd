using UnityEngine;
using UnityEngine.EventSystems;

namespace Prototype.NetworkLobby
{
    //Simple UI helper to move attached panel
    //using mouse drag or finger touches
    public class DraggablePanel :
        MonoBehaviour,
        IDragHandler
    {
        public void OnDrag(PointerEventData eventData)
        {
            // Applies the pointer delta in screen pixels directly as a transform offset.
            transform.Translate(eventData.delta);
        }
    }
}
