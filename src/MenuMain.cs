/*
 * Main menu. Enabling it focuses the first element and frees the desktop cursor. LoadByName
 * disables the canvas's EventSystem so no further clicks are taken. A coroutine then stops the
 * audio, fades out, hides the title, locks the cursor and loads the named scene in single mode.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MenuMain : MonoBehaviour
{
    public EventSystem eventSystem;
    public GameObject firstSelectedObject;

    private void OnEnable()
    {
        eventSystem.SetSelectedGameObject(firstSelectedObject);

        if (!Application.isMobilePlatform)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    public void LoadByName(string sceneName)
    {
        // Time scale is reset first because WaitForSeconds below uses scaled time and would never
        // finish if the game were paused.
        Time.timeScale = 1;

        GameObject canvas = transform.root.gameObject;

        // Both objects are looked up by name as direct children of the root canvas.
        GameObject eS = canvas.transform.Find("EventSystem").gameObject;
        GameObject textTitle = canvas.transform.Find("TextTitle").gameObject;

        eS.SetActive(false);
        StartCoroutine(LoadScene(textTitle, sceneName));
    }

    private IEnumerator LoadScene(GameObject textTitle, string sceneName)
    {
        AudioManager.instance.AudioStop(0.1f);
        // The three waits add up to three seconds between the click and the scene load.
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(GameManager.instance.FadeOutRaw());
        yield return new WaitForSeconds(1f);

        textTitle.SetActive(false);
        yield return new WaitForSeconds(1.5f);

        // Deactivate mouse cursor for desktop platform
        if (!Application.isMobilePlatform)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
