/*
 * Helpers for level scenes, built around the GameManager singleton. Init loads the alien prefabs,
 * SpawnAlienGroup places a formation, and InitLevel resets GameManager's level state, builds the
 * UI and creates the player. The reward coroutines check GameManager's point counters every frame
 * until the game ends or the level completes, and they reset those counters when they start and
 * each time a threshold is reached.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This is not a MonoBehaviour, so its IEnumerator methods do nothing until a MonoBehaviour passes
/// them to StartCoroutine.
/// </summary>
public class SceneLevelTools
{
    public GameObject alienDronePrefab;
    public GameObject alienFighterPrefab;
    public GameObject alienReaverPrefab;
    public GameObject alienBomberPrefab;
    public GameObject alienDestroyerPrefab;

    /// <summary>
    /// The prefab fields stay null until Init is called; Resources.Load returns null for a name it
    /// does not find.
    /// </summary>
    public void Init()
    {
        alienDronePrefab = Resources.Load<GameObject>("AlienDrone");
        alienFighterPrefab = Resources.Load<GameObject>("AlienFighter");
        alienReaverPrefab = Resources.Load<GameObject>("AlienReaver");
        alienBomberPrefab = Resources.Load<GameObject>("AlienBomber");
        alienDestroyerPrefab = Resources.Load<GameObject>("AlienDestroyer");
    }

    /// <summary>
    /// Builds numInRow columns of four aliens, one per row prefab, at heights 4, 10, 16 and 22,
    /// spaced by space and centred on x = 0.
    /// </summary>
    public IEnumerator SpawnAlienGroup(GameObject alienRow1Prefab, GameObject alienRow2Prefab, GameObject alienRow3Prefab, GameObject alienRow4Prefab, int numInRow, float space, bool hasSpeedUp, float speedUpAmount, bool randStartDir, bool enableSapWeapon, bool noCore)
    {
        // Zero or negative counts are raised to one column.
        if (numInRow <= 0) numInRow = 1;
        float offset = 0;
        // Leftmost x centres the group. With numInRow 5 and space 6 it starts at -12, giving -12,
        // -6, 0, 6 and 12; with 4 columns it gives -9, -3, 3 and 9.
        float alienStartPos = (-((numInRow - 1) / 2f) * space);

        // y only counts the columns; offset carries the x position.
        for (int y = numInRow; y > 0; y--)
        {
            GameObject alienRow1 = GameObject.Instantiate(alienRow1Prefab, new Vector3(alienStartPos + offset, 4f, 0), Quaternion.identity);
            GameObject alienRow2 = GameObject.Instantiate(alienRow2Prefab, new Vector3(alienStartPos + offset, 10f, 0), Quaternion.identity);
            GameObject alienRow3 = GameObject.Instantiate(alienRow3Prefab, new Vector3(alienStartPos + offset, 16f, 0), Quaternion.identity);
            GameObject alienRow4 = GameObject.Instantiate(alienRow4Prefab, new Vector3(alienStartPos + offset, 22f, 0), Quaternion.identity);

            // Each prefab needs an AlienAI component, and an Alien component when noCore is set.
            // Fields left unset keep the prefab's values.
            if (hasSpeedUp)
            {
                alienRow1.GetComponent<AlienAI>().speedUpFact = speedUpAmount;
                alienRow2.GetComponent<AlienAI>().speedUpFact = speedUpAmount;
                alienRow3.GetComponent<AlienAI>().speedUpFact = speedUpAmount;
                alienRow4.GetComponent<AlienAI>().speedUpFact = speedUpAmount;

                alienRow1.GetComponent<AlienAI>().speedUpPerEveryAlienKilled = true;
                alienRow2.GetComponent<AlienAI>().speedUpPerEveryAlienKilled = true;
                alienRow3.GetComponent<AlienAI>().speedUpPerEveryAlienKilled = true;
                alienRow4.GetComponent<AlienAI>().speedUpPerEveryAlienKilled = true;
            }

            if (randStartDir)
            {
                alienRow1.GetComponent<AlienAI>().randomStartDirection = true;
                alienRow2.GetComponent<AlienAI>().randomStartDirection = true;
                alienRow3.GetComponent<AlienAI>().randomStartDirection = true;
                alienRow4.GetComponent<AlienAI>().randomStartDirection = true;
            }

            if (enableSapWeapon)
            {
                // Sets a fixed delay of 3 whenever enableSapWeapon is true.
                alienRow1.GetComponent<AlienAI>().fireSapDelay = 3f;
                alienRow2.GetComponent<AlienAI>().fireSapDelay = 3f;
                alienRow3.GetComponent<AlienAI>().fireSapDelay = 3f;
                alienRow4.GetComponent<AlienAI>().fireSapDelay = 3f;
            }

            if (noCore)
            {
                alienRow1.GetComponent<Alien>().dropCore = false;
                alienRow2.GetComponent<Alien>().dropCore = false;
                alienRow3.GetComponent<Alien>().dropCore = false;
                alienRow4.GetComponent<Alien>().dropCore = false;
            }

            offset += space;
        }

        // All aliens are created before this single yield, so StartCoroutine returns only after
        // the whole group exists.
        yield return null;
    }

    public IEnumerator SpawnForceShield(float height)
    {
        GameManager gm = GameManager.instance;

        GameObject forceShieldPrefab = Resources.Load<GameObject>("ForceShield");
        GameObject forceShield = null;

        if (forceShield != null) GameObject.Destroy(forceShield);

        // Points earned before this coroutine starts are discarded.
        gm.tacticalPointsForShield = 0;

        while (!gm.gameOver && !gm.levelComplete)
        {
            // Check if tactical points are high enough and if no force shield exists
            if (gm.tacticalPointsForShield >= 1000)
            {
                // Points are reset even if a shield still exists, so they are lost rather than
                // kept for later.
                gm.tacticalPointsForShield = 0;

                // A destroyed GameObject compares equal to null in Unity, so a new shield can
                // appear once the old one is destroyed.
                if (forceShield == null)
                {
                    gm.textForceShield.SetActive(true);
                    forceShield = GameObject.Instantiate(forceShieldPrefab, new Vector3(0, height, 0), Quaternion.identity);
                    // The two-second notice also pauses this loop, so points are checked again
                    // only after it ends.
                    yield return new WaitForSeconds(2f);
                    gm.textForceShield.SetActive(false);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Requires 300 weapon points and then a random wait of between minTime and twice minTime
    /// seconds. The timer only runs down while the points stay at 300 or more.
    /// </summary>
    public IEnumerator SpawnWeaponBox(float height, float minTime)
    {
        GameManager gm = GameManager.instance;

        GameObject weaponBoxPrefab = Resources.Load<GameObject>("WeaponBox");
        GameObject weaponBox = null;

        if (weaponBox != null) GameObject.Destroy(weaponBox);

        float timer = Random.Range(minTime, minTime * 2);

        gm.tacticalPointsForWeapon = 0;

        while (!gm.gameOver && !gm.levelComplete)
        {
            // Check if shooting points are high enough and if no gun box exists
            if (gm.tacticalPointsForWeapon >= 300)
            {
                if (timer <= 0)
                {
                    // Points and timer are reset together, even when a box still exists and none
                    // is created.
                    gm.tacticalPointsForWeapon = 0;
                    timer = Random.Range(minTime, minTime * 2);

                    if (weaponBox == null)
                    {
                        gm.textWeaponBox.SetActive(true);
                        // The integer Random.Range excludes its upper bound, so x is a whole
                        // number from -40 to 40.
                        weaponBox = GameObject.Instantiate(weaponBoxPrefab, new Vector3(Random.Range(-40, 41), height, 0), Quaternion.identity);
                        yield return new WaitForSeconds(2f);
                        gm.textWeaponBox.SetActive(false);
                    }
                }
                else
                {
                    // Scaled time, so the timer stops while time scale is 0.
                    timer -= Time.deltaTime;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Same scheme as the weapon box with a threshold of 1700 points; the box is placed at x = 16
    /// or x = -16.
    /// </summary>
    public IEnumerator SpawnWeaponBoxIBeam(float height, float minTime)
    {
        GameManager gm = GameManager.instance;

        GameObject weaponBoxIBeamPrefab = Resources.Load<GameObject>("WeaponBoxIBeam");
        GameObject weaponBoxIbeam = null;

        if (weaponBoxIbeam != null) GameObject.Destroy(weaponBoxIbeam);

        float timer = Random.Range(minTime, minTime * 2);

        gm.tacticalPointsForWeaponIbeam = 0;

        while (!gm.gameOver && !gm.levelComplete)
        {
            // Check if shooting points are high enough and if no gun box exists
            if (gm.tacticalPointsForWeaponIbeam >= 1700)
            {
                if (timer <= 0)
                {
                    gm.tacticalPointsForWeaponIbeam = 0;
                    timer = Random.Range(minTime, minTime * 2);

                    if (weaponBoxIbeam == null)
                    {
                        gm.textIbeamBox.SetActive(true);

                        // Returns only 0 or 1, which map to +1 and -1, so the box is never placed
                        // at x = 0.
                        int direction = Random.Range(0, 2);
                        int latitude = 0;

                        if (direction == 0)
                        {
                            latitude = 1;
                        }
                        else if (direction == 1)
                        {
                            latitude = -1;
                        }

                        weaponBoxIbeam = GameObject.Instantiate(weaponBoxIBeamPrefab, new Vector3((16 * latitude), height, 0), Quaternion.identity);
                        yield return new WaitForSeconds(2f);
                        gm.textIbeamBox.SetActive(false);
                    }
                }
                else
                {
                    timer -= Time.deltaTime;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Each time numOfPoints is reached, the counter resets and a life is added only while the
    /// player has fewer than 3; points reached at 3 lives are lost.
    /// </summary>
    public IEnumerator SpawnExtraLife(int numOfPoints)
    {
        GameManager gm = GameManager.instance;

        gm.tacticalPointsForExtraLife = 0;

        while (!gm.gameOver && !gm.levelComplete)
        {
            // Check if tactical points for an extra life are high enough
            if (gm.tacticalPointsForExtraLife >= numOfPoints)
            {
                gm.tacticalPointsForExtraLife = 0;

                // This path caps lives at 3; the starting count set by InitLevel is not capped.
                if (gm.playerLives < 3)
                {
                    gm.playerLives += 1;

                    gm.textExtraLife.SetActive(true);
                    yield return new WaitForSeconds(2f);
                    gm.textExtraLife.SetActive(false);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Must run after the level scene is loaded, because the ground objects are found by hierarchy
    /// path. The ground lookups must come before the lift steps, which read gm.groundLift.
    /// </summary>
    public IEnumerator InitLevel(int lives, int hp, float jForce, float lh, int control)
    {
        GameManager gm = GameManager.instance;

        gm.levelComplete = false;
        gm.retreatAllEnemies = false;
        gm.killAllEnemies = false;

        // Get parent objects of the level
        gm.ground = GameObject.Find("Ground");

        // Get child objects of ground depending on the selected level
        gm.groundRight = GameObject.Find("Ground/GroundRight");
        // GameObject.Find with a path returns only active objects; groundLift in particular must
        // exist, as the lift position, collider and player spawn all use it.
        gm.groundLeft = GameObject.Find("Ground/GroundLeft");
        gm.groundLift = GameObject.Find("Ground/GroundLift");
        gm.groundLiftLightRight = GameObject.Find("Ground/LiftLightRight/LightBlinking");
        gm.groundLiftLightLeft = GameObject.Find("Ground/LiftLightLeft/LightBlinking");

        // Create UI
        gm.CreateUI(gm.uILevelPrefab);

        // Show virtual gamepad for mobile devices
        if (Application.isMobilePlatform)
        {
            gm.panelVirtualJoypad.SetActive(true);
        }

        // Activate black image while level begins
        gm.imageBlack.SetActive(true);

        gm.playerLivesLost = 0;
        gm.playerLives = lives;

        // Activate the health indicators
        if (hp >= 3)
        {
            // The third HP frame is turned on only for 3 or more HP; smaller values leave it
            // unchanged.
            gm.imageHPFrame3.SetActive(true);
        }

        gm.playerHP = hp;
        gm.playerJumpForce = jForce;

        gm.playerSmallKillCount = 0;
        gm.playerLargeKillCount = 0;
        gm.enemyKilled = 0;
        gm.tacticalPointsLevel = 0;
        gm.tacticalPointsForShield = 0;
        gm.tacticalPointsForWeapon = 0;
        gm.tacticalPointsForWeaponIbeam = 0;
        gm.tacticalPointsForExtraLife = 0;
        gm.newPoints = 0;

        // All counters above start from zero here, including those that the reward coroutines zero
        // again when they start.
        gm.playerControlLevel = control;

        // Change lift height
        gm.groundLift.transform.position = new Vector2(gm.groundLift.transform.position.x, lh);

        // Activate collider for the lift
        gm.groundLift.GetComponent<BoxCollider2D>().enabled = true;

        // Create player
        gm.CreatePlayer(gm.playerHP, gm.playerJumpForce, new Vector2(gm.groundLift.transform.position.x, gm.groundLift.transform.position.y + 3));

        // The only yield comes at the end, so StartCoroutine returns after all setup is done,
        // including the player created 3 units above the lift's new height.
        yield return null;
    }
}
