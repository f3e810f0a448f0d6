/*
 * Holds one static flag per on-screen button, set by its Down method and cleared by its Up method,
 * so other scripts can poll whether a button is held without a reference to this component.
 */
using UnityEngine;

public class VirtualJoybuttons : MonoBehaviour
{
    // Buttons to be attached to object, like Player.
    public static bool buttonShoot;
    public static bool buttonJump;
    public static bool buttonPick;
    public static bool buttonMenu;

    public void ButtonShootDown() {
        buttonShoot = true;
    }

    public void ButtonShootUp() {
        buttonShoot = false;
    }

    public void ButtonJumpDown() {
        buttonJump = true;
    }

    public void ButtonJumpUp() {
        buttonJump = false;
    }

    public void ButtonPickDown() {
        buttonPick = true;
    }

    public void ButtonPickUp() {
        buttonPick = false;
    }

    public void ButtonMenuDown() {
        buttonMenu = true;
    }

    public void ButtonMenuUp() {
        buttonMenu = false;
    }
}
