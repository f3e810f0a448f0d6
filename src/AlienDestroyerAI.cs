/*
 * Runs a boss ship as a state machine spread over Update and coroutines. The ship either warps in
 * or plays a cutscene, then returns to a base point and rolls dX to pick an attack pattern. It
 * runs that pattern's movement coroutine and returns again. It moves only by placing the
 * transform, scaling it or zeroing velocity; thrust comes from public flags and speeds that
 * AlienDestroyerMove turns into forces each physics step. The Fire methods run per-frame
 * countdowns and raise shoot flags. returnToCenter, attackTypeChoice and moveType are one-shot
 * triggers: Update starts a coroutine when one is set, and that coroutine clears it on its first
 * step so it is not started twice.
 */
using System.Collections;
using UnityEngine;

public class AlienDestroyerAI : MonoBehaviour
{
    //external objects
    private Collider2D[] allColliders;
    private Rigidbody2D rig;
    private GameObject hullTrailFront;
    private GameObject hullWeaponCannon;
    //warping
    [Header("Warping Options")]
    public bool warpIn;
    public bool readyForFight;
    //bools
    private bool returnToCenter;
    /// <summary>
    /// attackTypeChoice asks Update to roll a new dX; moveType asks the current dX branch to start
    /// its movement coroutine once.
    /// </summary>
    private bool attackTypeChoice, moveType;
    /// <summary>
    /// Set by MovementCutscene on its first step so the cutscene starts only once.
    /// </summary>
    private bool cutsceneTrigger;
    //typeN, 0 -> 30 idle, 31 -> 60 swipe, 61 -> 75 outback, 76 -> 100 track
    //attack types
    [Header("Weapon Options")]
    [Range(1,4)]
    public int numberOfAttackTypes;
    public float beamRedFireDelay;
    /// <summary>
    /// Countdown in seconds that drops only while FireWeaponBeamRed is being called, so it pauses
    /// in phases that don't fire the beams.
    /// </summary>
    private float beamRedFireTime;
    public float cannonFireDelay;
    private GameObject cannonTarget;
    private float cannonFireTime;
    /// <summary>
    /// Starts at 0, so the very first tracking hit fires the ray at once; after any miss it is set
    /// to 0.5.
    /// </summary>
    private float rayTrackTime;
    /// <summary>
    /// Raised together by FireWeaponBeamRed; AlienDestroyerWeaponBeamRed launches the rounds and
    /// lowers them.
    /// </summary>
    [HideInInspector]
    public bool beamRedRightShoot, beamRedLeftShoot;
    /// <summary>
    /// Nothing in this class lowers cannonShoot, bombsShoot, rayShoot or rayDummy once raised.
    /// </summary>
    [HideInInspector]
    public bool cannonShoot;
    [HideInInspector]
    public bool bombsShoot;
    [HideInInspector]
    public bool rayDummy;
    [HideInInspector]
    public float rayDurationSpeedFact;
    [HideInInspector]
    public bool rayShoot;
    //movement setings
    [Header("Misc Options")]
    public Transform[] targetSeekersCenter, targetSeekersRight, targetSeekersLeft;
    public Vector2 cutsceneStartPos, cutsceneEndPos;
    public float cutsceneScaleFactor;
    /// <summary>
    /// Read by AlienDestroyerMove every physics step; each movement coroutine writes its own
    /// values, so they keep the last pattern's settings until the next one starts.
    /// </summary>
    [HideInInspector]
    public float maxSpeed, thrustForce;
    /// <summary>
    /// An axis gets force and a speed cap only while its move flag is true; if both directions are
    /// set, right wins over left and up over down.
    /// </summary>
    [HideInInspector]
    public bool moveHorizontal, thrustRight, thrustLeft;
    [HideInInspector]
    public bool moveVertical, thrustDown, thrustUp;
    /// <summary>
    /// Holds the roll for the whole pattern; MovementTypeReturn resets it to 0, which selects the
    /// fire-only branch in Update.
    /// </summary>
    private int dX;
    //movement
    private AlienDestroyer alienDestroy;

    private void Awake()
    {
        // Includes colliders on this object and all its children, toggled together to make the
        // ship untouchable during arrival, the cutscene and the background pattern.
        allColliders = GetComponentsInChildren<Collider2D>();
        rig = GetComponent<Rigidbody2D>();
        alienDestroy = GetComponent<AlienDestroyer>();
        //basic movement
        maxSpeed = 10;
        thrustForce = 1000;
        moveHorizontal = false; thrustRight = false; thrustLeft = false;
        moveVertical = false; thrustDown = false; thrustUp = false;
        // transform.Find returns null for a missing path, so .gameObject would throw here in Awake
        // if either child path is absent.
        hullTrailFront = transform.Find("Hull/Trails/Front").gameObject;
        hullWeaponCannon = transform.Find("Hull/WeaponSystemsC/WeaponCannon").gameObject;
        returnToCenter = false; attackTypeChoice = false; moveType = false;
        // Awake runs before Start, so these first countdowns load the inspector delays before
        // Start scales them on mobile.
        beamRedFireTime = beamRedFireDelay;
        cannonFireTime = cannonFireDelay;
    }

    private void Start()
    {
        // Only the delays are scaled; the timers loaded in Awake keep their values until the first
        // reload.
        if (Application.isMobilePlatform)
        {
            //fire lower rate
            beamRedFireDelay *= 3;
            cannonFireDelay *= 2;
        }

        // With readyForFight false nothing starts here; Update runs the cutscene instead.
        if (readyForFight)
        {
            //enter if not for intro
            if (warpIn)
            {
                // MovementArrival sets warpIn false and returnToCenter true when it lands, which
                // opens the fight branch of Update.
                StartCoroutine(MovementArrival());
            }
            else
            {
                returnToCenter = true;
            }
        }
    }

    private void Update()
    {
        //movements
        if (!warpIn && !alienDestroy.terminated && readyForFight)
        {
            //initial
            if (returnToCenter)
            {
                // MovementTypeReturn clears returnToCenter before its first yield, so this starts
                // only once per request even though Update runs every frame.
                StartCoroutine(MovementTypeReturn(new Vector2(0, 10)));
            }
            //dX choice
            if (attackTypeChoice)
            {
                // numberOfAttackTypes caps the roll. Integer Random.Range excludes the maximum, so
                // the rolls are 1–30, 1–60, 1–75 and 1–100. With 4 types the odds are idle 30%,
                // swipe 30%, background 15% and track 25%; with 3 they are 40%, 40% and 20%; with
                // 2, half each. Any other count leaves dX at the 0 set by MovementTypeReturn, so
                // only the fire-only branch runs.
                if (numberOfAttackTypes == 1)
                {
                    dX = Random.Range(1, 31);
                }
                else if (numberOfAttackTypes == 2)
                {
                    dX = Random.Range(1, 61);
                }
                else if (numberOfAttackTypes == 3)
                {
                    dX = Random.Range(1, 76);
                }
                else if (numberOfAttackTypes == 4)
                {
                    dX = Random.Range(1, 101);
                }
                attackTypeChoice = false;
                // Each branch's coroutine clears moveType on its first step, so a pattern starts
                // once per roll.
                moveType = true;
            }
            //branch
            //center weapons
            //left-right beams
            //protected fire
            if (dX == 0)
            {
                //defaults
                if ((GameManager.instance.playerControlLevel == 0))
                {
                    // Runs during the return and the 2 s stall. Beams fire only when a seeker sees
                    // the player, and the cannon fires on its timer. In every branch, firing
                    // happens only while playerControlLevel is 0.
                    FireWeaponBeamRed(false, beamRedFireDelay);
                    FireWeaponCannon(true, cannonFireDelay);
                }
            }
            //right-left beams, forward
            else if (dX <= 30)
            {
                if (moveType)
                {
                    StartCoroutine(MovementTypeIdle());
                }

                if ((GameManager.instance.playerControlLevel == 0))
                {
                    FireWeaponBeamRed(false, beamRedFireDelay);
                    FireWeaponCannon(true, cannonFireDelay);
                }
            }
            //right-left beams, away
            //increased rate of fire
            else if (dX > 30 && dX <= 60)
            {
                if (moveType)
                {
                    StartCoroutine(MovementTypeSwipe());
                }

                if ((GameManager.instance.playerControlLevel == 0))
                {
                    // fireAway makes the beams fire at every timer expiry without line of sight,
                    // but the longer delays slow both weapons: a beamRedFireDelay of 0.5 gives one
                    // volley every 4 s.
                    FireWeaponBeamRed(true, beamRedFireDelay * 8);
                    FireWeaponCannon(true, cannonFireDelay * 2);
                }
            }
            //right-left lights, forward
            //protected
            //invulnerable direct fire, up down faster
            else if (dX > 60 && dX <= 75)
            {
                // No weapon calls in this branch; MovementTypeBackground launches its bombs
                // itself.
                if (moveType)
                {
                    StartCoroutine(MovementTypeBackground());
                }
            }
            //rotate toward player
            //direct fire
            //center weapons
            else if (dX > 75)
            {
                if (moveType)
                {
                    StartCoroutine(MovementTypeTrack());
                }

                if ((GameManager.instance.playerControlLevel == 0))
                {
                    // The ray is fired from inside MovementTypeTrack, so only the cannon is called
                    // here.
                    FireWeaponCannon(true, cannonFireDelay);
                }
            }
        }
        //cutscene
        else if (!readyForFight && !cutsceneTrigger)
        {
            // Reached only when readyForFight is false; a ship that is ready but still warping in
            // matches neither branch and waits for MovementArrival.
            StartCoroutine(MovementCutscene());
        }
    }

    /// <summary>
    /// Plays the intro once. The ship is scaled, placed at cutsceneStartPos and made untouchable,
    /// then thrusts down past cutsceneEndPos.y. It fires the ray directly and keeps the camera
    /// shaking.
    /// </summary>
    private IEnumerator MovementCutscene()
    {
        cutsceneTrigger = true;
        transform.localScale *= cutsceneScaleFactor;
        transform.position = cutsceneStartPos;
        foreach(Collider2D col in allColliders)
        {
            col.enabled = false;
        }
        //path
        moveVertical = true;
        thrustDown = true;
        // Only y is compared; the ship is not steered sideways.
        while(transform.position.y >= cutsceneEndPos.y)
        {
            yield return null;
        }
        thrustDown = false;
        // Zeroing velocity stops the drift left by the thrust; moveVertical stays true, so
        // AlienDestroyerMove still caps vertical speed.
        rig.velocity = Vector2.zero;
        //fire
        yield return new WaitForSeconds(1);
        rayDummy = true;
        // launch true skips the line-of-sight check and raises rayShoot with a speed factor of
        // 0.5.
        FireWeaponRay(0.5f, true);
        yield return new WaitForSeconds(3);
        float camTimer = 20;
        // Sets shake on every frame for 20 seconds of frame time, not once.
        while (camTimer > 0)
        {
            Camera.main.GetComponent<CameraTools>().shake = true;
            camTimer = camTimer - Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Warps in from y 60 with colliders off and descends until y is 10 or less. It then restores
    /// the colliders and hands over to the return routine through returnToCenter.
    /// </summary>
    private IEnumerator MovementArrival()
    {
        transform.position = new Vector3(0, 60, 0);
        foreach(Collider2D col in allColliders)
        {
            col.enabled = false;
        }
        moveVertical = true;
        thrustDown = true;
        while(transform.position.y > 10)
        {
            yield return null;
        }
        foreach(Collider2D col in allColliders)
        {
            col.enabled = true;
        }
        thrustDown = false;
        rig.velocity = Vector2.zero;
        warpIn = false;
        returnToCenter = true;
    }

    /// <summary>
    /// Fire-only phase between patterns: dX 0 keeps Update firing without starting a movement. The
    /// boosted speeds also apply to ReturnToPoint. After arrival and a 2 s stall it asks Update for
    /// a new roll.
    /// </summary>
    private IEnumerator MovementTypeReturn(Vector2 basePos)
    {
        returnToCenter = false;
        //boost settings
        maxSpeed = 20;
        thrustForce = 1500;
        dX = 0;
        //movement
        yield return StartCoroutine(ReturnToPoint(basePos));
        rig.velocity = Vector2.zero;
        //stall
        yield return new WaitForSeconds(2);
        attackTypeChoice = true;
    }

    /// <summary>
    /// Picks the quadrant the ship starts in relative to posVec, then thrusts each axis toward the
    /// point until that axis has passed it; a crossed axis loses its thrust and has its velocity
    /// zeroed every frame. Example from (20, 30) to (0, 10): the right-up case thrusts left and
    /// down; once x &lt; 0 horizontal motion stops, and the loop ends when y &lt; 10 as well. A
    /// terminated ship also ends the loop.
    /// </summary>
    private IEnumerator ReturnToPoint(Vector2 posVec)
    {
        //found pos
        moveHorizontal = true;
        moveVertical = true;
        //right up
        if (transform.position.x >= posVec.x && transform.position.y >= posVec.y)
        {
            // Exit needs both axes strictly past the point, so a ship that starts exactly on it
            // still moves a little past it.
            while(transform.position.x >= posVec.x || transform.position.y >= posVec.y)
            {
                if (transform.position.x >= posVec.x)
                {
                    thrustLeft = true;
                }
                else
                {
                    thrustLeft = false;
                    rig.velocity = new Vector2(0, rig.velocity.y);
                }
                if (transform.position.y >= posVec.y)
                {
                    thrustDown = true;
                }
                else
                {
                    thrustDown = false;
                    rig.velocity = new Vector2(rig.velocity.x, 0);
                }
                if (alienDestroy.terminated)
                {
                    break;
                }
                yield return null;
            }
        }
        //right down
        else if (transform.position.x >= posVec.x && transform.position.y <= posVec.y)
        {
            // The quadrant is fixed at entry; the other three cases mirror the first with the
            // comparisons and thrust directions swapped.
            while (transform.position.x >= posVec.x || transform.position.y <= posVec.y)
            {
                if (transform.position.x >= posVec.x)
                {
                    thrustLeft = true;
                }
                else
                {
                    thrustLeft = false;
                    rig.velocity = new Vector2(0, rig.velocity.y);
                }
                if (transform.position.y <= posVec.y)
                {
                    thrustUp = true;
                }
                else
                {
                    thrustUp = false;
                    rig.velocity = new Vector2(rig.velocity.x, 0);
                }
                if (alienDestroy.terminated)
                {
                    break;
                }
                yield return null;
            }
        }
        //left up
        else if (transform.position.x <= posVec.x && transform.position.y >= posVec.y)
        {
            while (transform.position.x <= posVec.x || transform.position.y >= posVec.y)
            {
                if (transform.position.x <= posVec.x)
                {
                    thrustRight = true;
                }
                else
                {
                    thrustRight = false;
                    rig.velocity = new Vector2(0, rig.velocity.y);
                }
                if (transform.position.y >= posVec.y)
                {
                    thrustDown = true;
                }
                else
                {
                    thrustDown = false;
                    rig.velocity = new Vector2(rig.velocity.x, 0);
                }
                if (alienDestroy.terminated)
                {
                    break;
                }
                yield return null;
            }
        }
        //left down
        else if (transform.position.x <= posVec.x && transform.position.y <= posVec.y)
        {
            while (transform.position.x <= posVec.x || transform.position.y <= posVec.y)
            {
                if (transform.position.x <= posVec.x)
                {
                    thrustRight = true;
                }
                else
                {
                    thrustRight = false;
                    rig.velocity = new Vector2(0, rig.velocity.y);
                }
                if (transform.position.y <= posVec.y)
                {
                    thrustUp = true;
                }
                else
                {
                    thrustUp = false;
                    rig.velocity = new Vector2(rig.velocity.x, 0);
                }
                if (alienDestroy.terminated)
                {
                    break;
                }
                yield return null;
            }
        }

        // Clearing every flag leaves the ship coasting with no force; MovementTypeReturn zeroes
        // the velocity right after.
        moveHorizontal = false;
        moveVertical = false;
        thrustRight = false;
        thrustLeft = false;
        thrustDown = false;
        thrustUp = false;
    }

    /// <summary>
    /// Slow 10 s patrol that starts in a random direction (0 or 1, equal odds). It thrusts right
    /// until x reaches 3, then left until x reaches -3, and so on. Because motion is force-based,
    /// the ship carries past these turn points before it reverses.
    /// </summary>
    private IEnumerator MovementTypeIdle()
    {
        //boost settings
        moveType = false;
        maxSpeed = 4;
        thrustForce = 1000;
        //movement
        float timer = 10;
        //go L/R random
        int startDir = Random.Range(0,2);
        while (timer > 0)
        {
            moveHorizontal = true;
            //first right
            if (startDir == 0)
            {
                thrustLeft = false;
                if (transform.position.x < 3)
                {
                    thrustRight = true;
                }
                else
                {
                    // Only the direction flips here; thrustRight stays set this frame and is
                    // cleared on the next pass.
                    startDir = 1;
                }
            }
            //first left
            else if (startDir == 1)
            {
                thrustRight = false;
                if (transform.position.x > -3)
                {
                    thrustLeft = true;
                }
                else
                {
                    startDir = 0;
                }
            }
            timer = timer - Time.deltaTime;
            yield return null;
        }

        // moveHorizontal stays true; the next ReturnToPoint sets it anyway. Raising returnToCenter
        // then restarts the cycle.
        thrustRight = false;
        thrustLeft = false;
        //return
        returnToCenter = true;
    }

    /// <summary>
    /// Climbs to y 15 at high speed, stops for 1 s, then sweeps between x 50 and -50 for 15 s.
    /// Meanwhile the 31–60 branch of Update fires beams without line of sight at slower rates.
    /// </summary>
    private IEnumerator MovementTypeSwipe()
    {
        //boost settings
        moveType = false;
        maxSpeed = 30;
        thrustForce = 3000;
        //movement
        while (transform.position.y < 15)
        {
            moveVertical = true;
            thrustUp = true;
            yield return null;
        }
        thrustUp = false;
        moveVertical = false;
        rig.velocity = Vector2.zero;
        yield return new WaitForSeconds(1);
        //start movement
        float timer = 15;
        //go L/R random
        int startDir = Random.Range(0, 2);
        while (timer > 0)
        {
            moveHorizontal = true;
            //first right
            if (startDir == 0)
            {
                thrustLeft = false;
                if (transform.position.x < 50)
                {
                    thrustRight = true;
                }
                else
                {
                    startDir = 1;
                }
            }
            //first left
            else if (startDir == 1)
            {
                thrustRight = false;
                if (transform.position.x > -50)
                {
                    thrustLeft = true;
                }
                else
                {
                    startDir = 0;
                }
            }
            timer = timer - Time.deltaTime;
            yield return null;
        }

        thrustRight = false;
        thrustLeft = false;
        moveHorizontal = false;
        //return
        returnToCenter = true;
    }

    /// <summary>
    /// Untouchable dive with colliders off. The ship climbs to y 60 while shrinking, snaps to half
    /// scale, drops to y -5 and launches bombs, then waits 12 s. It climbs back while growing,
    /// snaps to full scale, and only then gets its colliders back.
    /// </summary>
    private IEnumerator MovementTypeBackground()
    {
        //boost settings
        moveType = false;
        maxSpeed = 20;
        thrustForce = 2000;
        foreach(Collider2D col in allColliders)
        {
            col.enabled = false;
        }
        float baseScale = transform.localScale.x;
        float sizeFactMin = 0.5f;
        hullTrailFront.SetActive(true);
        //upward
        while (transform.position.y < 60)
        {
            // ScaleObject applies its step as soon as it is started. Starting it every frame
            // shrinks the scale by 1.2 × deltaTime per frame until x drops below half the base; at
            // 60 fps that is about 0.02 per frame.
            StartCoroutine(ScaleObject(0, baseScale, sizeFactMin));
            moveVertical = true;
            thrustUp = true;
            yield return null;
        }
        thrustUp = false;
        moveVertical = false;
        rig.velocity = Vector2.zero;
        // The snap discards whatever the per-frame steps left over, so the descent starts at
        // exactly half scale.
        transform.localScale = new Vector3(baseScale * sizeFactMin, baseScale * sizeFactMin, baseScale * sizeFactMin);
        yield return new WaitForSeconds(1);
        hullTrailFront.SetActive(false);
        //downward
        while (transform.position.y > -5)
        {
            moveVertical = true;
            thrustDown = true;
            yield return null;
        }
        thrustDown = false;
        moveVertical = false;
        rig.velocity = Vector2.zero;
        //drop bombs
        yield return new WaitForSeconds(1);
        FireWeaponBombs(true);
        // The ship sits 12 s at the bottom with its colliders still off.
        yield return new WaitForSeconds(12);
        //reset
        maxSpeed = 20;
        thrustForce = 2000;
        hullTrailFront.SetActive(true);
        //upward
        while (transform.position.y < 60)
        {
            // With sFact 2 growth continues up to twice the base scale; the snap below sets it
            // back to exactly the base.
            StartCoroutine(ScaleObject(1, baseScale, 2));
            moveVertical = true;
            thrustUp = true;
            yield return null;
        }
        thrustUp = false;
        moveVertical = false;
        rig.velocity = Vector2.zero;
        transform.localScale = new Vector3(baseScale, baseScale, baseScale);
        //re-enter
        yield return new WaitForSeconds(2);
        hullTrailFront.SetActive(false);
        foreach (Collider2D col in allColliders)
        {
            col.enabled = true;
        }
        returnToCenter = true;
    }

    /// <summary>
    /// Chases the player's x for 10 s. It thrusts right while at or left of the player's x, then
    /// stops dead and thrusts left while right of it, so it keeps crossing the player's x. Each
    /// frame it also tries the tracking ray.
    /// </summary>
    private IEnumerator MovementTypeTrack()
    {
        //boost settings
        moveType = false;
        maxSpeed = 25;
        thrustForce = 2000;
        //movement
        float timer = 10;
        //first is right
        int startDir = 1;
        while (timer > 0)
        {
            moveHorizontal = true;
            // Without a Player object the velocity is zeroed each frame, and the thrust flags keep
            // their last values.
            if (GameObject.FindWithTag("Player") != null)
            {
                //first right
                if (startDir == 1)
                {
                    //player aligned X left
                    if (transform.position.x <= GameObject.FindWithTag("Player").transform.position.x)
                    {
                        thrustRight = true;
                    }
                    else
                    {
                        thrustRight = false;
                        // Zeroing velocity at the crossing makes the turn immediate instead of
                        // coasting past.
                        rig.velocity = Vector2.zero;
                        startDir = -1;
                    }
                }
                //first left
                else if (startDir == -1)
                {
                    //player aligned X right
                    if (transform.position.x > GameObject.FindWithTag("Player").transform.position.x)
                    {
                        thrustLeft = true;
                    }
                    else
                    {
                        thrustLeft = false;
                        rig.velocity = Vector2.zero;
                        startDir = 1;
                    }
                }
            }
            else
            {
                rig.velocity = Vector2.zero;
            }
            if ((GameManager.instance.playerControlLevel == 0))
            {
                // Speed factor 1 here versus 0.5 in the cutscene; the ray still needs a Player hit
                // below a center seeker, as checked in FireWeaponRay.
                FireWeaponRay(1, false);
            }
            timer = timer - Time.deltaTime;
            yield return null;
        }

        thrustRight = false;
        thrustLeft = false;
        moveHorizontal = false;
        //return
        returnToCenter = true;
    }

    /// <summary>
    /// One step of scaling by 1.2 units per second on each axis: type 0 shrinks while x scale is at
    /// or above bs × sFact, type 1 grows while it is at or below it, and any other type does
    /// nothing. The change is made when the coroutine is started; the yield only ends it a frame
    /// later.
    /// </summary>
    private IEnumerator ScaleObject(int type, float bs, float sFact)
    {
        //down
        if (type == 0)
        {
            if(transform.localScale.x >= bs * sFact)
            {
                transform.localScale = new Vector3(transform.localScale.x - (1.2f * Time.deltaTime), transform.localScale.y - (1.2f * Time.deltaTime), transform.localScale.z - (1.2f * Time.deltaTime));
            }
        }
        //up
        else if (type == 1)
        {
            if(transform.localScale.x <= bs * sFact)
            {
                transform.localScale = new Vector3(transform.localScale.x + (1.2f * Time.deltaTime), transform.localScale.y + (1.2f * Time.deltaTime), transform.localScale.z + (1.2f * Time.deltaTime));
            }
        }
        yield return null;
    }

    /// <summary>
    /// Called every frame from Update, and its countdown runs only while it is called. At zero the
    /// timer waits without firing until a Right or Left seeker sees the player or fireAway is set,
    /// so that volley comes on the frame a target appears; then brfDelay reloads it.
    /// </summary>
    private void FireWeaponBeamRed(bool fireAway, float brfDelay)
    {
        //check
        bool cResult = false;
        foreach (Transform s in targetSeekersRight)
        {
            Vector2 from = s.position;
            // The end point is 1000 units down the seeker's down direction from the seeker.
            Vector2 to = s.position + s.transform.up * -1000;
            // || short-circuits, so once one seeker has hit, the rest skip their linecasts. The
            // mask 1 << layer index limits hits to the Player layer.
            cResult = cResult || Physics2D.Linecast(from, to, 1 << LayerMask.NameToLayer("Player"));
        }
        foreach (Transform s in targetSeekersLeft)
        {
            Vector2 from = s.position;
            Vector2 to = s.position + s.transform.up * -1000;
            cResult = cResult || Physics2D.Linecast(from, to, 1 << LayerMask.NameToLayer("Player"));
        }
        //timer
        if (beamRedFireTime <= 0)
        {
            if (cResult || fireAway)
            {
                beamRedRightShoot = true;
                beamRedLeftShoot = true;
                // The delay passed in reloads the timer, so the swipe branch's ×8 delay takes
                // effect from that volley on.
                beamRedFireTime = brfDelay;
            }
        }
        else
        {
            beamRedFireTime = beamRedFireTime - Time.deltaTime;
        }
    }

    /// <summary>
    /// Aims the cannon and fires on a fixed timer with no line-of-sight check.
    /// </summary>
    private void FireWeaponCannon(bool tTrack, float cfDelay)
    {
       // Unity's overloaded == treats a destroyed GameObject as null, so aiming and firing stop
       // once the cannon object is destroyed.
       if(hullWeaponCannon != null)
       {
            //targeting
            if (tTrack)
            {
                if (GameObject.FindWithTag("Player") != null)
                {
                    // LookAt turns the cannon's forward (z) axis toward the player's position.
                    hullWeaponCannon.transform.LookAt(GameObject.FindWithTag("Player").transform.position);
                }
            }
            else
            {
                hullWeaponCannon.transform.eulerAngles = new Vector3(90, 0, 0);
            }
            //fire
            if (cannonFireTime <= 0)
            {
                cannonShoot = true;
                // Reloaded from the caller's delay, such as cannonFireDelay × 2 in the swipe
                // branch.
                cannonFireTime = cfDelay;
            }
            else
            {
                cannonFireTime = cannonFireTime - Time.deltaTime;
            } 
       }
    }

    /// <summary>
    /// No timer: a call with launch true raises bombsShoot at once.
    /// </summary>
    private void FireWeaponBombs(bool launch)
    {
        if (launch == true)
        {
            bombsShoot = true;
            launch = false;
        }
    }

    /// <summary>
    /// Two modes. With launch, the ray fires at once with the given speed factor. Otherwise the
    /// player must stay below a Center seeker; shots come about 0.5 s apart while it stays there,
    /// and any miss resets the 0.5 s wait.
    /// </summary>
    private void FireWeaponRay(float rdsFact, bool launch)
    {
        if (!launch)
        {
            //check
            RaycastHit2D hit = new RaycastHit2D();
            // The first seeker whose linecast hits is kept.
            foreach (Transform s in targetSeekersCenter)
            {
                Vector2 from = s.position;
                // Unlike the beam seekers, these cast straight down in world space, so the
                // seekers' rotation does not matter.
                Vector2 to = new Vector2(s.position.x, s.position.y -1000);
                hit = Physics2D.Linecast(from, to, 1 << LayerMask.NameToLayer("Player"));
                if (hit)
                {
                    break;
                }
            }
            // The tag check is a second filter on top of the Player layer mask.
            if (hit && hit.collider != null && hit.collider.tag == "Player")
            {
                // Example: after a miss rayTrackTime is 0.5. With the player held in line it
                // counts down, fires on the first frame it is at or below 0, then reloads to 0.5.
                if (rayTrackTime <= 0)
                {
                    rayDurationSpeedFact = rdsFact;
                    rayShoot = true;
                    rayTrackTime = 0.5f;
                }
                else
                {
                    rayTrackTime = rayTrackTime - Time.deltaTime;
                }
            }
            else
            {
                if (rayTrackTime != 0.5f)
                {
                    rayTrackTime = 0.5f;
                }
            }
        }
        else
        {
            rayDurationSpeedFact = rdsFact;
            rayShoot = true;
            launch = false;
        }
    }
}
