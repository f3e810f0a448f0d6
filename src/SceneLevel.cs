/*
 * Runs one level as a scripted sequence of enemy waves driven through the GameManager singleton.
 * Start sets beginLevel and launches GameLevel, whose handle is kept so GameOver can stop it.
 * Update opens the pause menu and starts GameOver once when gm.gameOver is set. GameLevel sets
 * gravity, initialises the level, and runs a 60-second opening wave. It then branches on whether
 * 48 kills were reached, runs one or two bomber waves and a destroyer boss, and loads "BackLevel".
 * Each wave's progress is counted in gm.enemyKilled, which is reset to 0 after each stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLevel : MonoBehaviour
{
	GameManager gm;
	AudioManager am;

	/// <summary>
	/// Built with new and initialised in Awake, so it is ready before Start launches the level
	/// coroutine that uses it.
	/// </summary>
	SceneLevelTools sceneLevelTools = new SceneLevelTools();
	Coroutine levelCoroutine;

	void Awake()
	{
		sceneLevelTools.Init();
	}

	void Start()
	{
		gm = GameManager.instance;
		am = AudioManager.instance;
        // SceneBackLevel takes its outro branch while this flag is true.
        gm.beginLevel = true;

		levelCoroutine = StartCoroutine (GameLevel());
	}

	void Update()
	{
        if (!gm.gameOver)
		{
			gm.PlayerStatus();

			// Pausing needs playerControlLevel 0, the value GameLevel restores after each
			// cutscene, and time not already stopped. Time scale 0 also freezes the scaled
			// WaitForSeconds steps and deltaTime countdowns in GameLevel.
			if (((Input.GetKeyDown(gm.escButton) || VirtualJoybuttons.buttonMenu) && gm.playerControlLevel == 0 && Time.timeScale != 0f))
			{
				Time.timeScale = 0f;
				gm.panelLevelMenu.SetActive(true);
			}
		}
        else
        {
            // The beginGameOver guard starts GameOver only once, even though gameOver stays true
            // on later frames.
            if (!gm.beginGameOver)
            {
                gm.beginGameOver = true;
                StartCoroutine(GameOver());
            }
        }
	}

	IEnumerator GameLevel()
	{
		Physics2D.gravity = new Vector2(0f, -9.81f);
		Physics.gravity = new Vector3(0f, -9.81f, 0f);

		// Both heights are shared by InitLevel and the lift moves up and down.
		float lowerHeight = -45f;
		float upperHeight = -35f;

		yield return (StartCoroutine (sceneLevelTools.InitLevel(2, 3, 220f, lowerHeight, 1)));

		// These spawners are not awaited and run alongside the rest of the level.
		StartCoroutine(sceneLevelTools.SpawnForceShield(-21f));
		StartCoroutine(sceneLevelTools.SpawnWeaponBox(-30f, 18f));
		StartCoroutine(sceneLevelTools.SpawnWeaponBoxIBeam(-30f, 3f));
        StartCoroutine(sceneLevelTools.SpawnExtraLife(20000));

		yield return new WaitForSeconds(1f);

        am.AudioPlay(am.gameMusic[2], true);

		gm.textLevelIntro.GetComponent<Text>().text = "Binary Void, Battlefield";
		gm.textLevelIntro.SetActive(true);
		yield return new WaitForSeconds(0.5f);

		gm.textLevelLocation.GetComponent<Text>().text = "Level, No. 00x";
		gm.textLevelLocation.SetActive(true);

		yield return StartCoroutine(gm.PressButtonOrWait(4f));

		gm.textLevelIntro.SetActive(false);
		gm.textLevelLocation.SetActive(false);

		yield return new WaitForSeconds(0.5f);
		gm.textReadyDefender.GetComponent<Text>().text = "Ready\nDefender One";
		gm.textReadyDefender.SetActive(true);

		yield return new WaitForSeconds(1f);
        StartCoroutine(gm.FadeInRaw());

        yield return StartCoroutine(gm.LiftMove("up", lowerHeight, upperHeight, 240f, true));
		gm.textReadyDefender.SetActive(false);
		gm.panelHudOne.SetActive(true);

        yield return new WaitForSeconds(1f);
		gm.playerControlLevel = 0;

		yield return StartCoroutine (sceneLevelTools.SpawnAlienGroup(
            sceneLevelTools.alienDronePrefab,
            sceneLevelTools.alienDronePrefab,
            sceneLevelTools.alienDronePrefab,
            sceneLevelTools.alienDronePrefab,
            12,
            8f,
            true,
            0.2f,
            false,
            false,
            false));

        // This local countdown decides when the wave ends. The TextTimer gets the same starting
        // value only for display and counts on its own.
        float timeLimit = 60f;

        gm.textTime.GetComponent<TextTimer>().timeLeft = timeLimit;
        gm.textTime.SetActive(true);

		// The opening wave ends at 48 kills or when 60 s run out, whichever comes first.
		while (gm.enemyKilled < 48 && timeLimit > 0f)
        {
            timeLimit -= Time.deltaTime;
			yield return null;
		}

		gm.textTime.SetActive(false);
        bool crossroad = false;

		// On a missed target, enemies retreat for 3 s. Once the player has control again, it is
		// taken away for a destroyer cutscene while autopilot flies to a random x between -35 and
		// 35, and control is returned afterwards.
		if (gm.enemyKilled < 48)
		{
            gm.retreatAllEnemies = true;

            yield return new WaitForSeconds(3f);

            gm.retreatAllEnemies = false;

            while (gm.playerControlLevel != 0)
            {
                yield return null;
            }

            gm.playerControlLevel = 1;

            GameObject alienDestroyerDummy = Instantiate(sceneLevelTools.alienDestroyerPrefab);
            alienDestroyerDummy.GetComponent<AlienDestroyerAI>().cutsceneScaleFactor = 0.6f;
            alienDestroyerDummy.GetComponent<AlienDestroyerAI>().cutsceneStartPos = new Vector2(0, 70f);
            alienDestroyerDummy.GetComponent<AlienDestroyerAI>().cutsceneEndPos = new Vector2(0, 13f);
            StartCoroutine(gm.PlayerAutopilot(new Vector2(Random.Range(-35f, 35f), 0), 2f));

            yield return new WaitForSeconds(8f);
            gm.ScreenFlash(1f, 4f, 3f, 1f);

            yield return new WaitForSeconds(2f);
            Destroy(alienDestroyerDummy);

            yield return new WaitForSeconds(3f);

            gm.playerControlLevel = 0;
		}
        //Level extra bonus
        else
        {
            // Setting crossroad skips the extra drone and fighter wave below, and the bonus is
            // added to gm.newPoints.
            crossroad = true;

            gm.textLevelIntro.GetComponent<Text>().text = "Destroyer alert avoided\n20000TP bonus";
            gm.textLevelIntro.SetActive(true);
            gm.newPoints += 20000;

            yield return new WaitForSeconds(4f);

            gm.textLevelIntro.SetActive(false);
            gm.playerControlLevel = 1;

            yield return new WaitForSeconds(2f);
            yield return StartCoroutine(gm.FadeOutRaw());

            yield return new WaitForSeconds(1f);
            StartCoroutine(gm.PlayerAutopilot(new Vector2(0f, 0f), 0f));

            yield return new WaitForSeconds(4f);
            yield return StartCoroutine(gm.FadeInRaw());

            yield return new WaitForSeconds(1f);
            gm.playerControlLevel = 0;
        }

		gm.enemyKilled = 0;
		yield return new WaitForSeconds(2f);

		//invasion sequences
		GameObject alienBomber;

		// Only a missed kill target adds this extra wave with its own bomber.
		if (!crossroad)
		{
            alienBomber = Instantiate(sceneLevelTools.alienBomberPrefab, new Vector3(-200f, 200f, 0f), Quaternion.identity);

            yield return StartCoroutine(sceneLevelTools.SpawnAlienGroup(
                sceneLevelTools.alienDronePrefab,
                sceneLevelTools.alienDronePrefab,
                sceneLevelTools.alienFighterPrefab,
                sceneLevelTools.alienFighterPrefab,
                12,
                8f,
                true,
                0.2f,
                false,
                false,
                true));

            while (gm.enemyKilled < 48)
            {
                yield return null;
            }
            
            // A destroyed bomber compares equal to null in Unity. A living one is told to retreat
            // so it does not outlast the wave.
            if (alienBomber != null)
            {
                if (!alienBomber.GetComponent<Alien>().dead)
                {
                    alienBomber.GetComponent<AlienAI>().retreat = true;
                }
            }

            gm.enemyKilled = 0;

            yield return new WaitForSeconds(2f);
		}

		alienBomber = Instantiate(sceneLevelTools.alienBomberPrefab, new Vector3(-200f, 200f, 0f), Quaternion.identity);
		// The integer overload of Random.Range excludes the upper bound, so it returns 0 or 1 and
		// mirrors the wave half the time.
		bool mirrored = Random.Range(0, 2) == 1;

		yield return StartCoroutine(sceneLevelTools.SpawnAlienGroup(
            sceneLevelTools.alienDronePrefab,
            sceneLevelTools.alienFighterPrefab,
            sceneLevelTools.alienFighterPrefab,
            sceneLevelTools.alienReaverPrefab,
            12,
            8f,
            true,
            0.2f,
            mirrored,
            true,
            true));

		while (gm.enemyKilled < 48)
		{
            yield return null;
		}

		if (alienBomber != null)
		{
            if (!alienBomber.GetComponent<Alien>().dead)
            {
                alienBomber.GetComponent<AlienAI>().retreat = true;
            }
		}
		
		gm.enemyKilled = 0;
		yield return new WaitForSeconds(2f);

		am.AudioStop(0.5f);
		yield return new WaitForSeconds(2f);

		//spawn alien boss to end level
		am.AudioPlay(am.gameMusic[1], true);
		// The boss is configured on its AI component, and the loop below polls the separate
		// AlienDestroyer component every frame until terminated is set.
		GameObject alienDestroyer = Instantiate(sceneLevelTools.alienDestroyerPrefab);
        alienDestroyer.GetComponent<AlienDestroyerAI>().readyForFight = true;
		alienDestroyer.GetComponent<AlienDestroyerAI>().warpIn = true;
		alienDestroyer.GetComponent<AlienDestroyerAI>().numberOfAttackTypes = 4;

		while (!alienDestroyer.GetComponent<AlienDestroyer>().terminated)
		{
			yield return null;
		}

		gm.enemyKilled = 0;
        gm.levelComplete = true;

		if (!gm.playerDestroyed)
		{
			gm.player.tag = "Untagged";
		}

		yield return new WaitForSeconds(3f);

		gm.textVictory.SetActive(true);

        am.AudioStop(0.5f);

		yield return new WaitForSeconds(2f);

		// Waits for a destroyed player to be back before the autopilot and lift-down steps, and
		// checks again before the scene load.
		while (gm.playerDestroyed)
		{
            yield return null;
		}

		yield return StartCoroutine(gm.PlayerAutopilot(new Vector2(0f, 0f), 1f));

		yield return new WaitForSeconds(0.5f);
		StartCoroutine(gm.LiftMove("down", lowerHeight, upperHeight, 300f, false));

		yield return new WaitForSeconds(2f);
        StartCoroutine(gm.FadeOutRaw());

		yield return new WaitForSeconds(2f);
		gm.textVictory.SetActive(false);

		yield return new WaitForSeconds(1f);

		while (gm.playerDestroyed)
		{
			yield return null;
		}

		// Single mode unloads this scene, and beginLevel is still true from Start.
		SceneManager.LoadScene("BackLevel", LoadSceneMode.Single);
	}

    /// <summary>
    /// Stops the level coroutine first, so its later steps and scene load cannot run alongside this
    /// one. A normal game over shows the text for 5 s. An aborted game closes any open menu and
    /// fades in 2 s. Both paths load "MainMenu".
    /// </summary>
    IEnumerator GameOver()
    {
        if (levelCoroutine != null)
        {
            StopCoroutine(levelCoroutine);
        }

        am.AudioStop(1f);

        if (!gm.abortGame)
        {
            gm.panelVirtualJoypad.SetActive(false);
            gm.panelHudOne.SetActive(false);

            yield return new WaitForSeconds(3f);
            StartCoroutine(gm.FadeOutRaw());

            gm.textGameOver.SetActive(true);
            yield return new WaitForSeconds(5f);

            gm.textGameOver.SetActive(false);
            yield return new WaitForSeconds(1f);
        }
        else
        {
            if (gm.panelLevelMenu.activeSelf)
            {
                gm.panelLevelMenu.SetActive(false);
            }

            gm.panelVirtualJoypad.SetActive(false);
            gm.panelHudOne.SetActive(false);

            StartCoroutine(gm.FadeOutRaw());
            yield return new WaitForSeconds(2f);
        }

        SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
    }
}
