using UnityEngine;

[RequireComponent (typeof(MouseLook))]
public class EnableMouseLook : MonoBehaviour
{
    // Script MouseLook
    public MouseLook mouseLook;
    
    void Update() {
        // Mouse button up check
        if(Input.GetMouseButtonUp(0))
            mouseLook.enabled = false;
    }

    // When mouse button down touch event, enable mouse look script.
    public void OnMouseDown() {
        // OnMouseDown needs a collider on this object. Any release of button 0 disables look
        // again.
        mouseLook.enabled = true;
    }
}
