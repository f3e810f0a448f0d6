/*
 * Pause menu for a level. It focuses its first element when shown and puts time scale back to 1 on
 * resume or abort. Abort also turns off UI input and sets GameManager's game-over and abort flags.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuLevel : MonoBehaviour
{
    public EventSystem eventSystem;
    public GameObject firstSelectedObject;

    private void OnEnable()
    {
        eventSystem.SetSelectedGameObject(firstSelectedObject);
    }

    public void ResumeGame()
    {
        Time.timeScale = 1;
    }

    public void AbortGame()
    {
        Time.timeScale = 1;
        eventSystem.gameObject.SetActive(false);
        GameManager.instance.gameOver = true;
        GameManager.instance.abortGame = true;
    }
}
