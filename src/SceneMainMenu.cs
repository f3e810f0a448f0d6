/*
 * Sets up the main menu scene. Start clears GameManager's game flags and runs a single-pass
 * coroutine that builds the menu UI, picks a title, and shows the game status. The coroutine also
 * saves a new high score when cheat mode is off, clears the run's score and starts the menu music.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SceneMainMenu : MonoBehaviour
{
    private DataManager dataManager = new DataManager();

    private void Start()
    {
        GameManager.instance.beginLevel = false;
        GameManager.instance.gameOver = false;
        GameManager.instance.beginGameOver = false;
        GameManager.instance.abortGame = false;

        StartCoroutine(GameTitle());
    }

    private IEnumerator GameTitle()
    {
        GameManager.instance.CreateUI(GameManager.instance.uIMainMenuPrefab);

        // RANDOM TITLES 50% CHANCE
        if (Application.isMobilePlatform || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            // Mobile and Linux players always get the still title; other platforms get even odds
            // between the still and video titles from Random.Range(0, 2).
            GameManager.instance.imageTitle.SetActive(true);
        }
        else
        {
            if (Random.Range(0, 2) == 0)
            {
                GameManager.instance.imageTitle.SetActive(true);
            }
            else
            {
                GameManager.instance.imageTitleVideo.SetActive(true);
            }
        }

        // Get game status
        if (GameManager.instance.gameFinished == 0)
        {
            // gameFinished 0 shows In Progress in green, 1 and 2 both show Finished in white and
            // light grey, and 3 shows Cheater in red; any other value leaves the text as it is.
            GameManager.instance.textStatusGame.GetComponent<Text>().text = "In Progress";
            GameManager.instance.textStatusGame.GetComponent<Text>().color = new Color32(50, 255, 105, 255);
        }
        else if (GameManager.instance.gameFinished == 1)
        {
            GameManager.instance.textStatusGame.GetComponent<Text>().text = "Finished";
            GameManager.instance.textStatusGame.GetComponent<Text>().color = new Color32(255, 255, 255, 255);
        }
        else if (GameManager.instance.gameFinished == 2)
        {
            GameManager.instance.textStatusGame.GetComponent<Text>().text = "Finished";
            GameManager.instance.textStatusGame.GetComponent<Text>().color = new Color32(200, 200, 200, 255);
        }
        else if (GameManager.instance.gameFinished == 3)
        {
            GameManager.instance.textStatusGame.GetComponent<Text>().text = "Cheater";
            GameManager.instance.textStatusGame.GetComponent<Text>().color = new Color32(255, 80, 80, 255);
        }

        // Check if tactical points are higher than the current high score and save them
        if (GameManager.instance.cheatMode == false && GameManager.instance.tacticalPoints > GameManager.instance.tacticalPointsHiScoreGame)
        {
            // Saved only when cheat mode is off and the run strictly beats the record; a tie is
            // not saved.
            GameManager.instance.tacticalPointsHiScoreGame = GameManager.instance.tacticalPoints;

            dataManager.SaveGame("game");
        }

        // Zero-padded to seven digits, for example 4520 becomes 0004520.
        GameManager.instance.textHiScoreGame.GetComponent<Text>().text = GameManager.instance.tacticalPointsHiScoreGame.ToString("0000000");

        // The run's score is cleared after the comparison, so reopening the menu cannot count it
        // again.
        GameManager.instance.tacticalPoints = 0;

        // Uses the first entry of gameMusic, so that array must not be empty.
        AudioManager.instance.AudioPlay(AudioManager.instance.gameMusic[0], true);

        yield return null;
    }
}
