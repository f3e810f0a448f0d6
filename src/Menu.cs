using UnityEngine;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// Shows the cursor while a menu is open and hides and locks it again when the menu closes.
    /// </summary>
    private void OnEnable()
    {
        // Activate mouse cursor for desktop platform
        if (!Application.isMobilePlatform)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    private void OnDisable()
    {
        // Deactivate mouse cursor for desktop platform
        if (!Application.isMobilePlatform)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
    }
}
