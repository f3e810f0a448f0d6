/*
 * Provides one visual-effect toolbox per object, which other components call through their own
 * GameTools. It can shrink an object, blink a sprite, and spawn muzzle flashes, charge glows,
 * explosions, fire and sparks from the assigned prefabs. The spawners share one pattern: they pick
 * a prefab by type string, instantiate it at the target plus an offset, and multiply its scale.
 * Optionally they parent it to the target, so it follows the target and is destroyed with it.
 * Scale-out and charge glow run as coroutines on this component, each guarded so that one runs at
 * a time. The blink keeps its phase in fields and must be called every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class GameTools : MonoBehaviour
{
    // For ScaleOut Effect
    private Coroutine scaleOutCoroutine;

    // For Sprite Blink Effect
    private bool colorNew = false;
    /// <summary>
    /// Blink phase, where 0 is white and 1 is the full target color; every SpriteBlink call on this
    /// component shares it.
    /// </summary>
    private float t = 0.0f;

    // For MuzzleFlash Effect
    public GameObject muzzleFlashPrefab;

    // For Charge Hue Effect
    public GameObject chargeHuePrefab;
    private GameObject chargeHue;
    private Coroutine chargeHueCoroutine;

    // For Exploson Effect
    public GameObject explosionSmallPrefab;
    public GameObject explosionMediumPrefab;
    public GameObject explosionDefenderPrefab;

    // For Fire Effect
    public GameObject fireOnePrefab;
    public GameObject fireTwoPrefab;
    public GameObject fireThreePrefab;

    // For Sparks Effect
    public GameObject sparksFirePrefab;
    public GameObject sparksForcePrefab;
    public GameObject sparksShellPrefab;


    /*************************************************************************/

    void Awake()
    {

    }

    void Start ()
    {

    }

    void Update ()
    {

    }

    void FixedUpdate ()
    {

    }

    void LateUpdate()
    {

    }

    /*************************************************************************/

    public float ObjectSurfaceXY (GameObject obj)
    {
        // Returns the product of the x and y local scales, so 2 by 0.5 gives 1; parent scaling is
        // not included.
        return obj.transform.localScale.x * obj.transform.localScale.y;
    }

    /*************************************************************************/

    // Object Scale Out
    public void ScaleOut (GameObject obj, float scaleEnd, float scaleSpeed)
    {
        // A call while a scale-out is still running does nothing.
        if (scaleOutCoroutine == null)
        {
            scaleOutCoroutine = StartCoroutine(ScaleOutCoroutine(obj, scaleEnd, scaleSpeed));
        }
    }

    private IEnumerator ScaleOutCoroutine (GameObject obj, float scaleEnd, float scaleSpeed)
    {
        var newScale = scaleEnd;
        // The shrink is driven by the x scale alone and written to all three axes, so a
        // non-uniform object becomes uniform on the first frame.
        var baseScale = obj.transform.localScale;

        // Loops while scaleEnd is not above the current x. From 1 down to 0.1 at speed 0.9 this
        // takes about one second, and the last step usually undershoots, hence the snap to
        // scaleEnd below. If scaleEnd starts above x, the object jumps straight to it.
        while (newScale <= baseScale.x)
        {
            baseScale.x -= scaleSpeed * Time.deltaTime;
            obj.transform.localScale = new Vector3(baseScale.x, baseScale.x, baseScale.x);

            yield return null;
        }

        obj.transform.localScale = new Vector3(newScale, newScale, newScale);
        // Clearing the handle is what lets the next ScaleOut call start a new run.
        scaleOutCoroutine = null;
    }

    /*************************************************************************/

    public void SpriteBlink (SpriteRenderer s, Color toColor, float speedIn, float speedOut)
    {
        // Direction flips only at the ends: upward once t is at or below 0, downward once it is at
        // or above 1, so t can pass each end by one frame's step.
        if (t <= 0.0f)
        {
            colorNew = true;
        }
        else if (t >= 1.0f)
        {
            colorNew = false;
        }

        // With speedIn 4 and 0.05 s frames, t grows 0.2 per call and reaches 1 after five calls.
        t = (colorNew == true) ? t + (Time.deltaTime * speedIn) : t - (Time.deltaTime * speedOut);

        // Color.Lerp clamps t, so an overshoot past 0 or 1 still gives pure white or the pure
        // target color.
        s.color = Color.Lerp(Color.white, toColor, t);
    }

    /*************************************************************************/

    public void MuzzleFlash (GameObject obj, float fRate, Color colorTint, int sortOrder)
    {
        GameObject muzzle = null;

        // The flash sits 0.2 units below the pivot in world space, whatever the shooter's
        // rotation.
        var offset = new Vector3(0, -0.2f, 0);

        muzzle = Instantiate (muzzleFlashPrefab, obj.transform.position + offset, obj.transform.rotation);

        // Width and height get independent random factors between 0.25 and 1, so each flash
        // differs in size and aspect.
        var newScale = new Vector3 (muzzle.transform.localScale.x * Random.Range (0.25f, 1f), muzzle.transform.localScale.y * Random.Range (0.25f, 1f), muzzle.transform.localScale.z);

        muzzle.transform.localScale = newScale;

        colorTint.a = Random.Range (0.1f, 1f);
        muzzle.transform.Find("Flash").gameObject.GetComponent<SpriteRenderer> ().color = colorTint;
        muzzle.transform.Find ("Flash").gameObject.GetComponent<SpriteRenderer> ().sortingOrder = sortOrder;

        // Parenting after placement keeps the spawned world position; the flash then follows the
        // shooter until it is destroyed fRate seconds later.
        muzzle.transform.parent = obj.transform;

        Destroy (muzzle, fRate);
    }

    /*************************************************************************/

    public void ChargeHue (Vector3 pos, float sizeX, float sizeY, Color colorTint, float startAlpha, float chargeTime, bool autoRemoveHue)
    {
        // An existing glow blocks new ones. With autoRemoveHue false, the glow stays until
        // ChargeHueDestroy is called.
        if (chargeHue == null)
        {
            chargeHueCoroutine = StartCoroutine (ChargeHueCoroutine (pos, sizeX, sizeY, colorTint, startAlpha, chargeTime, autoRemoveHue));
        }
    }

    private IEnumerator ChargeHueCoroutine (Vector3 pos, float sizeX, float sizeY, Color colorTint, float startAlpha, float chargeTime, bool autoRemoveHue)
    {
        // The coroutine body runs inside StartCoroutine up to its first yield, so chargeHue is
        // already set when ChargeHue returns.
        chargeHue = Instantiate (chargeHuePrefab, pos, transform.rotation);

        chargeHue.transform.localScale = new Vector3 (chargeHue.transform.localScale.x * sizeX, chargeHue.transform.localScale.y * sizeY, chargeHue.transform.localScale.z);

        colorTint.a = startAlpha;
        chargeHue.transform.Find("Hue").gameObject.GetComponent<SpriteRenderer>().color = colorTint;

        chargeHue.transform.parent = this.gameObject.transform;

        // Alpha rises by deltaTime / chargeTime per frame, so from startAlpha 0.2 with chargeTime
        // 2 the glow is fully opaque after about 1.6 seconds; a startAlpha of 1 or more skips the
        // loop.
        while (chargeHue.transform.Find("Hue").gameObject.GetComponent<SpriteRenderer>().color.a < 1)
        {
            var tint = chargeHue.transform.Find("Hue").gameObject.GetComponent<SpriteRenderer>().color.a;

            tint += Time.deltaTime / chargeTime;

            colorTint.a = tint;
            chargeHue.transform.Find ("Hue").gameObject.GetComponent<SpriteRenderer> ().color = colorTint;
            yield return null;
        }

        if (autoRemoveHue == true)
        {
            Destroy(chargeHue);
        }
    }

    public void ChargeHueDestroy ()
    {
        if (chargeHueCoroutine != null)
        {
            // Stopping the coroutine first keeps it from touching the glow after the glow is
            // destroyed.
            StopCoroutine (chargeHueCoroutine);
        }

        Destroy (chargeHue);
    }
      
    /*************************************************************************/

    public void OnExplode (GameObject obj, string type, float offsetX, float offsetY, float sizeFact, bool attach = false)
    {
        GameObject o = null;

        if (type == "Small")
        {
            o = explosionSmallPrefab;
        }
        else if (type == "Medium")
        {
            o = explosionMediumPrefab;
        }
        else if (type == "Defender")
        {
            o = explosionDefenderPrefab;
        }
        
        GameObject explosion = Instantiate (o, new Vector2 (obj.transform.position.x + offsetX, obj.transform.position.y + offsetY), Quaternion.identity);
        // sizeFact multiplies the prefab's own scale, so 1 keeps the prefab's size.
        explosion.transform.localScale *= sizeFact;

        if (attach == true)
        {
            explosion.transform.parent = obj.transform;
        }
    }

    /*************************************************************************/

    public void OnFire (GameObject obj, string type, float offsetX, float offsetY, float sizeFact, int sortOrder, bool attach)
    {
        GameObject o = null;

        if (type == "FireFlame")
        {
            o = fireOnePrefab;
        }
        else if (type == "FireTrail")
        {
            o = fireTwoPrefab;
        }
        else if (type == "FireTrailFixed")
        {
            o = fireThreePrefab;
        }

        GameObject fire = Instantiate (o, new Vector2 (obj.transform.position.x + offsetX, obj.transform.position.y + offsetY), Quaternion.identity);
        fire.transform.localScale *= sizeFact;

        // A sortOrder of zero or less keeps the prefab's own sorting order.
        if (sortOrder > 0)
        {
            fire.GetComponent<ParticleSystemRenderer>().sortingOrder = sortOrder;
        }

        if (attach == true)
        {
            fire.transform.parent = obj.transform;
            // Attached fire gets a long timer. RemoveParticleSource turns that into a Destroy 1800
            // seconds later instead of waiting for the particles to stop, and the fire still
            // disappears when obj is destroyed.
            fire.GetComponent<RemoveParticleSource> ().timer = 1800;
        }
    }
        
    /*************************************************************************/

    public void Sparks (GameObject obj, string type, float offsetX, float offsetY, float sizeFact, bool attach = false)
    {
        GameObject o = null;

        if (type == "SparksFire")
        {
            o = sparksFirePrefab;
        }
        else if (type == "SparksForce")
        {
            o = sparksForcePrefab;
        }
        else if (type == "SparksShell")
        {
            o = sparksShellPrefab;
        }

        // Same flow as OnExplode, using the sparks prefabs.
        GameObject sparks = Instantiate (o, new Vector2 (obj.transform.position.x + offsetX, obj.transform.position.y + offsetY), Quaternion.identity);
        sparks.transform.localScale *= sizeFact;

        if (attach == true)
        {
            sparks.transform.parent = obj.transform;
        }
    }
}
