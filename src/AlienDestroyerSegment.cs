/*
 * Tracks one hit-point part of the boss. It blinks red at a quarter of its starting hit points.
 * When hitPoints falls to zero or below, Terminated runs once: it awards points, disables
 * colliders, destroys weapons and trails, and plays a chain of explosions. hitPoints is the live
 * value, compared each frame against hp, which keeps the starting value. Shake gives a short scale
 * pulse.
 */
using System.Collections;
using UnityEngine;

public class AlienDestroyerSegment : MonoBehaviour
{
    //external objects
    public GameObject weaponSystems;
    public GameObject trails;
    //Components
    private SpriteRenderer[] otherRenderers;
    private Collider2D[] cols;
    private Animator anim;
    //variables
    public int hitPoints;
    private int hp;
    public int points;
    public float explosionTime;
    public float explosionDelayTime;
    public bool explosionFlash;
    public bool keepRedAlert;
    private bool shake;
    //Bools
    [HideInInspector]
    public bool dead;
    //helpers
    private GameTools gameTools;

    private void Awake()
    {
        otherRenderers = GetComponentsInChildren<SpriteRenderer>();
        cols = GetComponents<Collider2D>();
        anim = GetComponent<Animator>();
        gameTools = GetComponent<GameTools>();
        anim.SetBool("Dead", dead);
        //HitPoints
        hp = hitPoints;
    }

    private void Start()
    {
        if (Application.isMobilePlatform)
        {
            // Halved, and hp with it, so the 25% mark counts from the halved hit points.
            hitPoints /= 2;
            hp = hitPoints;
        }
    }

    private void Update()
    {
        //define messages
        if (keepRedAlert || hitPoints > 0)
        {
            //25% HP
            if (hitPoints <= hp * 0.25f)
            {
                // Example: with hp 40 blinking starts at 10 or fewer. With keepRedAlert the check
                // still runs after death, and a value at or below 0 stays under a quarter of a
                // positive hp, so blinking continues.
                foreach (SpriteRenderer s in otherRenderers)
                {
                    // Timings shrink with the renderer count: with 4 renderers the arguments are 1
                    // and 0.5.
                    gameTools.SpriteBlink(s, new Color32(255, 0, 0, 255), 4f / otherRenderers.Length, 2f / otherRenderers.Length);
                }
            }
        }
        // dead is set inside Terminated, so this runs only once.
        if (hitPoints <= 0 && !dead)
        {
            Terminated();
        }
    }

    private void Terminated()
    {
        GameManager.instance.newPoints += points;
        //reset colors
        if (!keepRedAlert)
        {
            foreach (SpriteRenderer s in otherRenderers)
            {
                s.color = Color.white;
            }
        }
        // GetComponents, not GetComponentsInChildren, so only this object's own colliders are
        // disabled.
        foreach (Collider2D col in cols)
        {
            col.enabled = false;
        }
        //dead
        gameTools.OnFire(gameObject, "FireTrail", 0, 0, 2, 7, true);
        StartCoroutine(ExplosionArray(explosionFlash));
        Destroy(weaponSystems);
        Destroy(trails);
        dead = true;
        anim.SetBool("Dead", dead);
    }

    public void Shake()
    {
        // Ignoring calls while a shake runs keeps a new shake from capturing an already altered
        // scale as its base.
        if (!shake)
        {
            StartCoroutine(ShakeCoroutine());
        }
    }

    private IEnumerator ShakeCoroutine()
    {
        shake = true;
        float timer = 0.1f;
        int dir = -1;
        Vector3 baseScale = transform.localScale;
        while (timer >= 0)
        {
            if (dir == 1)
            {
                transform.localScale = baseScale * 0.99f;
                dir = -1;
            }
            else
            {
                // Alternates between 1/0.99 and 0.99 of the base every 0.05 s, starting with the
                // larger.
                transform.localScale = baseScale * 1f / 0.99f;
                dir = 1;
            }
            timer = timer - 0.05f;
            yield return new WaitForSeconds(0.05f);
        }
        transform.localScale = baseScale;
        shake = false;
    }

    private IEnumerator ExplosionArray(bool flash)
    {
        // timer drops by 1 per explosion, so after explosionDelayTime there are floor(2 ×
        // explosionTime) + 1 explosions 0.2 s apart: explosionTime 3 gives 7 over about 1.4 s.
        float timer = explosionTime * 2;
        yield return new WaitForSeconds(explosionDelayTime);
        while (timer >= 0)
        {
            gameTools.OnExplode(gameObject, "Medium", Random.Range(-4f, 4f), Random.Range(-4f, 8f), 1, false);
            timer--;
            yield return new WaitForSeconds(0.2f);
        }
        if (flash)
        {
            GameManager.instance.ScreenFlash(8f, 0.4f, 0.1f, 1f);
        }
    }
}
