/*
 * Runs the scene shown before and after a level as one coroutine chain started from Start, reading
 * and writing shared state on the GameManager and AudioManager singletons. GameIntermediate
 * branches on gm.beginLevel. When it is false, it plays the intro panel and animates the binary
 * map with MoveUiObject and ChangeRecticleSize, then hands off to PressFireToStart, which waits
 * for fire or a touch and loads "Level". When it is true, it records a gameFinished code, saves,
 * runs ShowStats, then plays the outro and the scrolling credits before loading "MainMenu". The
 * children are found by name, so gm.CreateUI must build the panels first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class SceneBackLevel : MonoBehaviour
{
    /// <summary>
    /// Cached in Start before GameIntermediate begins, so every coroutine here sees them set.
    /// </summary>
    GameManager gm;
    AudioManager am;
    /// <summary>
    /// Created with new rather than taken from a scene object, and used only for SaveGame in the
    /// outro branch.
    /// </summary>
    DataManager dataManager = new DataManager();

    void Start()
    {
        gm = GameManager.instance;
        am = AudioManager.instance;

        StartCoroutine (GameIntermediate());
    }

    /// <summary>
    /// Each frame the anchored position moves toward endPos by at most speed times deltaTime.
    /// MoveTowards returns the target exactly once it is within one step, so the equality test ends
    /// the loop. Example: the reticle goes from (-330, 100) to (0, 55), about 333 units, which
    /// takes about 0.83 s at 400 units/s.
    /// </summary>
    IEnumerator MoveUiObject(GameObject iRect, Vector2 endPos, float speed)
    {
        while (iRect.GetComponent<RectTransform>().anchoredPosition != endPos)
        {
            iRect.GetComponent<RectTransform>().anchoredPosition = Vector2.MoveTowards(iRect.GetComponent<RectTransform>().anchoredPosition, endPos, speed * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Shrinks a square RectTransform from baseSize toward baseSize times the factor, then snaps to
    /// the exact target. The factor is clamped: above 1 becomes 1, and zero or below becomes 0.1.
    /// The size always starts from baseSize, not the current size. Example: base 100, factor 0.5
    /// and speed 180 reach 50 in about 0.28 s.
    /// </summary>
    IEnumerator ChangeRecticleSize(GameObject iRect, float baseSize, float newSizeFact, float speed)
    {
        float newSize = baseSize;
        if (newSizeFact > 1f)
        {
            newSizeFact = 1f;
        }
        else if (newSizeFact <= 0f)
        {
            newSizeFact = 0.1f;
        }
        
        while (true)
        {
            // The >= test lets the size take one step past the target before the else branch snaps
            // it back to the exact value.
            if (newSize >= baseSize * newSizeFact)
            {
                newSize -= speed * Time.deltaTime;
                iRect.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize, newSize);
            }
            else
            {
                iRect.GetComponent<RectTransform>().sizeDelta = new Vector2(baseSize * newSizeFact, baseSize * newSizeFact);
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Adds 2000 points per remaining life to both totals before anything is shown. It then reveals
    /// each line in turn and appends its value to the label's existing text. Example: 3 lives add
    /// 6000, and the defenders line ends with "3 x 2000".
    /// </summary>
    IEnumerator ShowStats(KeyCode button1, KeyCode button2)
    {
        GameObject textInvadersEliminated = gm.panelStat.transform.Find("TextInvadersEliminated").gameObject;
        GameObject textLargeInvadersEliminated = gm.panelStat.transform.Find("TextLargeInvadersEliminated").gameObject;
        GameObject textDefenders = gm.panelStat.transform.Find("TextDefenders").gameObject;
        GameObject textTactialPointsLevel = gm.panelStat.transform.Find("TextTacticalPointsLevel").gameObject;
        GameObject textTacticalPointsStat = gm.panelStat.transform.Find("TextTacticalPoints").gameObject;

        gm.panelStat.SetActive(true);

        // The bonus is added before the level and total values are written, so both displayed
        // numbers already include it.
        gm.tacticalPoints += (gm.playerLives * 2000);
        gm.tacticalPointsLevel += (gm.playerLives * 2000);

        yield return new WaitForSeconds(2f);

        textInvadersEliminated.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        textInvadersEliminated.GetComponent<Text>().text += gm.playerSmallKillCount.ToString();
        yield return new WaitForSeconds(0.5f);

        textLargeInvadersEliminated.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        textLargeInvadersEliminated.GetComponent<Text>().text += gm.playerLargeKillCount.ToString();
        yield return new WaitForSeconds(0.5f);

        textDefenders.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        textDefenders.GetComponent<Text>().text += gm.playerLives.ToString() + " x 2000";
        yield return new WaitForSeconds(0.5f);

        textTactialPointsLevel.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        textTactialPointsLevel.GetComponent<Text>().text += gm.tacticalPointsLevel.ToString();
        yield return new WaitForSeconds(1f);

        textTacticalPointsStat.GetComponent<Text>().text += gm.tacticalPoints.ToString();

        float showStatsTimeout = 10f;
        // The loop ends on either key, on any touch, or once the 10 s timeout has been used up by
        // deltaTime.
        while (!(Input.GetKeyDown(button1) || Input.GetKeyDown(button2) || Input.touchCount > 0))
        {
            if (showStatsTimeout <= 0f)
            {
                break;
            }

            showStatsTimeout -= Time.deltaTime;
            yield return null;
        }

        gm.panelStat.SetActive(false);
    }

    /// <summary>
    /// Shows the info panel. On mobile it widens textInfo, uses a 12 pt font and changes the prompt
    /// to a touch prompt. It then waits for button1 or a touch, fades out, stops the audio,
    /// restores and hides the map objects and loads sName.
    /// </summary>
    IEnumerator PressFireToStart(string sName, string infoText, GameObject text1, GameObject image1, GameObject image2, float rSize, float eSize, KeyCode button1)
    {
        gm.panelPressFire.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        gm.textInfo.GetComponent<Text>().text = infoText;
        if (Application.isMobilePlatform)
        {
            gm.textInfo.GetComponent<RectTransform>().offsetMax = new Vector2 (260f, 180f);
            gm.textInfo.GetComponent<RectTransform>().offsetMin = new Vector2 (-260f, -120f);
            gm.textInfo.GetComponent<Text>().fontSize = 12;
        }
        gm.textInfo.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        gm.textPressFire.SetActive(true);

        if (Application.isMobilePlatform)
        {
            gm.textPressFire.GetComponent<Text>().text = "Touch Screen to Start";
        }

        // Unlike ShowStats, this wait has no timeout and blocks until a key press or touch.
        while (!Input.GetKeyDown(button1) && Input.touchCount == 0)
        {
            yield return null;
        }

        gm.textInfo.SetActive(false);
        gm.textPressFire.SetActive(false);
        gm.panelPressFire.SetActive(false);

        StartCoroutine (gm.FadeOutRaw());
        yield return new WaitForSeconds(1.5f);

        am.AudioStop(0.5f);
        yield return new WaitForSeconds(1.5f);

        text1.SetActive(false);
        // Resizing before deactivating restores the reticle shrunk by ChangeRecticleSize; image2
        // gets its own recorded size back.
        image1.GetComponent<RectTransform>().sizeDelta = new Vector2(rSize, rSize);
        image1.SetActive(false);
        image2.GetComponent<RectTransform>().sizeDelta = new Vector2(eSize, eSize);
        image2.SetActive(false);

        // Single mode unloads the current scene, which ends this behaviour and its running
        // coroutines.
        SceneManager.LoadScene(sName, LoadSceneMode.Single);
    }

    IEnumerator GameIntermediate()
    {
        // The panels used below are only reachable through gm after this call, since every lookup
        // goes through them by child name.
        gm.CreateUI(gm.uIBackLevelPrefab);

        GameObject textIntro = gm.panelIntro.transform.Find("TextIntro").gameObject;
        GameObject textBinaryMapData = gm.panelBinaryMap.transform.Find("TextData").gameObject;
        GameObject imageEnemy = gm.panelBinaryMap.transform.Find("ImageEnemy").gameObject;
        // The enemy and reticle widths are read before any animation, so PressFireToStart can
        // restore their original sizes.
        float enemySize = imageEnemy.GetComponent<RectTransform>().sizeDelta.x;
        GameObject imageRecticle = gm.panelBinaryMap.transform.Find("ImageRecticle").gameObject;
        float recticleSize = imageRecticle.GetComponent<RectTransform>().sizeDelta.x;
        // GameObject.Find only finds active objects, so the reference is taken before deactivation
        // and reused to switch the particles back on.
        GameObject particleBinary = GameObject.Find("ParticleBinary");
        particleBinary.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        // The same flag is tested again below so that the music starts before the fade-in, while
        // the intro content comes after it.
        if (!gm.beginLevel)
        {
            am.AudioPlay(am.gameMusic[1], true);
        }

        yield return new WaitForSeconds(0.5f);
        StartCoroutine(gm.FadeInRaw());

        if (!gm.beginLevel)
        {
            gm.panelIntro.SetActive(true);
            particleBinary.SetActive(true);

            yield return new WaitForSeconds(2f);
            yield return StartCoroutine(gm.PressButtonOrWait(3f));

            Image imageIntroBackground = gm.panelIntro.transform.Find("ImageIntroBackground").GetComponent<Image>();
            float alpha = 0;
            // The black overlay's alpha rises at 2 per second from 0 to about 0.5 in roughly 0.25
            // s. The last frame can overshoot 0.5 slightly.
            while (alpha < 0.5f)
            {
                alpha += 2f * Time.deltaTime;
                imageIntroBackground.color = new Color (0, 0, 0, alpha);
                yield return null;
            }

            textIntro.SetActive(true);

            yield return StartCoroutine(gm.PressButtonOrWait(10f));

            StartCoroutine(gm.FadeOutRaw());
            yield return new WaitForSeconds(1f);
            particleBinary.SetActive(false);

            imageIntroBackground.color = new Color (0, 0, 0, 0);
            textIntro.SetActive(false);
            gm.panelIntro.SetActive(false);
            gm.panelBinaryMap.SetActive(true);

            yield return new WaitForSeconds(1f);
            StartCoroutine(gm.FadeInRaw());

            yield return new WaitForSeconds(0.5f);
            textBinaryMapData.SetActive(true);
            // The enemy starts at the lower right and the reticle at the upper left, and both then
            // slide toward the centre.
            imageEnemy.GetComponent<RectTransform>().anchoredPosition = new Vector2(380f, -230f);
            imageEnemy.SetActive(true);
            imageRecticle.GetComponent<RectTransform>().anchoredPosition = new Vector2(-330f, 100f);
            imageRecticle.SetActive(true);

            yield return new WaitForSeconds(0.5f);
            // The enemy's move is not awaited and the reticle's is. The enemy's path of about 386
            // units is longer than the reticle's of about 333, so the enemy is still moving
            // briefly after the reticle arrives.
            StartCoroutine(MoveUiObject(imageEnemy, new Vector2(70f, 0f), 400f));
            yield return StartCoroutine(MoveUiObject(imageRecticle, new Vector2 (0f, 55f), 400f));

            yield return new WaitForSeconds(0.1f);
            // Shrinks the reticle to half its recorded width at 180 units per second.
            yield return StartCoroutine(ChangeRecticleSize(imageRecticle, recticleSize, 0.5f, 180f));

            yield return new WaitForSeconds(0.9f);
            string shootButton, jumpButton, pickButton;

            // Mobile shows on-screen button labels, and other platforms show the configured
            // KeyCode names, all wrapped in rich-text color tags.
            if (Application.isMobilePlatform)
            {
                shootButton = "<color=green>S button</color>";
                jumpButton = "<color=green>T button</color>";
                pickButton = "<color=green>P/B button</color>";
            }
            else
            {
                shootButton = "<color=green>" + Config.buttonShoot.ToString() + "</color>";
                jumpButton = "<color=green>" + Config.buttonJump.ToString() + "</color>";
                pickButton = "<color=green>" + Config.buttonPick.ToString() + "</color>";
            }

            // Not awaited because it is the last step of this branch and loads the next scene
            // itself.
            StartCoroutine(PressFireToStart(
                "Level",
                "01001001 01101110 01110100 01100101 01101100 00111010\n\n\n" +
                "01001001 01101110 01110110 01100001 01100100 01100101 01110010 01110011 00100000 01100010 01100001 01100100 00101100 00100000 01100100\n\n" +
                "Use " + shootButton + " to shoot, " + jumpButton + " to activate the vertical thrusters and " + pickButton + " to pick up weapon crates and brake\n\n" +
                "01100101 01100110 01100101 01101110 01100100 01100101 01110010 01110011 00100000 01100111 01101111 01101111 01100100 00101100 00100000\n\n" +
                "01100100 01100101 01110011 01110100 01110010 01101111 01111001 00100000 01100001 01101100 01101100 00100000 01101001 01101110 01110110\n\n" +
                "01100001 01100100 01100101 01110010 01110011 00101110 00101110 00101110",
                textBinaryMapData,  imageRecticle, imageEnemy, recticleSize, enemySize, gm.fireButton));
        }
        else
        {
            GameObject imageOutro = gm.panelOutro.transform.Find("ImageOutro").gameObject;
            GameObject textOutro = gm.panelOutro.transform.Find("TextOutro").gameObject;
            GameObject textCredits = gm.panelOutro.transform.Find("TextCredits").gameObject;

            // Without cheat mode, gameFinished becomes 2 on mobile or 1 elsewhere, overwriting any
            // earlier value. With cheat mode it becomes 3 only if it is still 0, so an earlier
            // non-cheat result is kept. It is set before SaveGame runs.
            if (!gm.cheatMode)
            {
                if (Application.isMobilePlatform)
                {
                    gm.gameFinished = 2;
                }
                else
                {
                    gm.gameFinished = 1;
                }
            }
            else
            {
                if (gm.gameFinished == 0)
                {
                    gm.gameFinished = 3;
                }
            }

            dataManager.SaveGame("game");

            // Either the escape button or the fire button skips the stats wait.
            yield return StartCoroutine(ShowStats(gm.escButton, gm.fireButton));

            am.AudioPlay(am.gameMusic[3], false);

            yield return new WaitForSeconds(1f);
            StartCoroutine(gm.FadeInRaw());

            gm.panelOutro.SetActive(true);

            yield return new WaitForSeconds(5f);

            Image imageOutroBackground = imageOutro.GetComponent<Image>();

            // Darkens the outro image's tint from white to about mid grey at 2 per second, in
            // roughly 0.25 s, while alpha stays 1.
            float alpha = 1;
            while (alpha > 0.5f)
            {
                alpha -= 2f * Time.deltaTime;
                imageOutroBackground.color = new Color (alpha, alpha, alpha, 1);
                yield return null;
            }

            textOutro.SetActive(true);
            yield return new WaitForSeconds(2f);
            yield return StartCoroutine(gm.PressButtonOrWait(8f));

            yield return new WaitForSeconds(0.5f);
            textOutro.SetActive(false);

            yield return new WaitForSeconds(0.5f);
            textCredits.SetActive(true);

            RectTransform textCreditsRectTransform = textCredits.GetComponent<RectTransform>();
            textCreditsRectTransform.anchoredPosition = new Vector2(0f, -650f);

            // The credits scroll from y -650 upward at 30 units/s until they pass 650. That is
            // 1300 units in about 43 s, after which the position is snapped to exactly 650.
            while (textCreditsRectTransform.anchoredPosition.y <= 650f)
            {
                textCreditsRectTransform.anchoredPosition = new Vector2(textCreditsRectTransform.anchoredPosition.x, textCreditsRectTransform.anchoredPosition.y + 30f * Time.deltaTime);
                yield return null;
            }

            textCreditsRectTransform.anchoredPosition = new Vector2 (0f, 650f);

            yield return new WaitForSeconds(3f);
            yield return StartCoroutine(gm.PressButtonOrWait(12f));

            StartCoroutine(gm.FadeOutRaw());

            am.AudioStop(0.5f);
            yield return new WaitForSeconds(3f);

            // Restores the white tint that the outro darkening changed before the image is hidden.
            imageOutroBackground.color = new Color (1, 1, 1, 1);
            imageOutro.SetActive(false);

            SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
        }
    }
}
