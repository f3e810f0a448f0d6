using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// inputDirection is static, so all instances share it, and the last joystick touched sets it.
/// </summary>
public class VirtualJoyaxis : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    private Image imageJoyaxis;
    private Image imageAxis; // The axis that can be dragged!
    public static Vector3 inputDirection;

    // Adjustment parameters for joyaxis control accuracy.
    private float sensitivity;
    private float deadzone; // When axis goes back to deadzone or its inside, movement will cease.

    void Start() {
        imageJoyaxis = GetComponent<Image>();

        // The first child must carry the draggable knob's Image.
        imageAxis = this.transform.GetChild(0).GetComponent<Image>();
        inputDirection = Vector3.zero;

        sensitivity = 3; // Arbitrary value. Not user input.
        deadzone = 0.33f; // About 1/3 of length from center to border.
    }

    public void OnDrag(PointerEventData ped) {
        Vector2 position = Vector2.zero; // 2D position object for horizontal and vertical position.

        // Capture axis obejct position in relation to joyaxis object, so it will be centered.
        if(RectTransformUtility.ScreenPointToLocalPointInRectangle(imageJoyaxis.rectTransform, ped.position, ped.pressEventCamera, out position)) {
            // Knob travel is the base half-width minus the knob half-width. For example, 200 and
            // 80 give 96 - 40 = 56. A knob at 0.96 of the base width or more makes this zero or
            // negative.
            float border = imageJoyaxis.rectTransform.sizeDelta.x * 0.48f;
            float intBorder = imageAxis.rectTransform.sizeDelta.x * 0.5f;
            float lengthScale = border - intBorder;

            // Dividing position by lengthScale produces results less than 1 and more than -1, due to being scaled.
            inputDirection = new Vector3(position.x, position.y) / lengthScale;

            // Applying sensitivity and deadzone here.
            if(inputDirection.magnitude <= deadzone) {
                inputDirection = Vector3.zero;
            } else {
		        // With sensitivity 3 and deadzone 0.33, any input past the deadzone scales to
		        // about 1 or more and is clamped. The output is then effectively zero or unit
		        // length; for example, 0.5 becomes 1.5, then 1, and the correction below subtracts
		        // 0.
		        inputDirection *= sensitivity;
                if (inputDirection.magnitude > 1f) {
                    inputDirection = inputDirection.normalized;
                }
                inputDirection -= inputDirection.normalized * deadzone * ((1f - inputDirection.magnitude) / (1f - deadzone));
            }

            // The knob is drawn at the processed input, so it jumps to the rim rather than
            // following the finger.
            imageAxis.rectTransform.anchoredPosition = inputDirection * lengthScale;
        }
    }

    public void OnPointerDown(PointerEventData ped) {
        // Treating the press as a drag makes a tap register without any movement.
        OnDrag(ped);
    }

    public void OnPointerUp(PointerEventData ped) {
        inputDirection = Vector3.zero; // Whenever the button is released when pressed, it relinquish control instantly.
        imageAxis.rectTransform.anchoredPosition = Vector3.zero;
    }
}
