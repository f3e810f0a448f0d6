/*
 * Gives keyboard or gamepad focus to the chosen first element whenever the credits panel is
 * enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuCredits : MonoBehaviour
{
    public EventSystem eventSystem;
    public GameObject firstSelectedObject;

    private void OnEnable()
    {
        eventSystem.SetSelectedGameObject(firstSelectedObject);
    }
}
