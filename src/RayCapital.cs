/*
 * Drives a beam that stretches its height until it is 1000 times its starting height, then narrows
 * its width until it is destroyed. It damages tagged objects it touches and shakes the main
 * camera.
 */
using UnityEngine;

public class RayCapital : MonoBehaviour
{
    public int damage = 100;
    public float durationSpeed = 150f;
    /// <summary>
    /// These two factors are set from code before Start. widthFact scales the width once in Start,
    /// and durationSpeedFact scales the narrowing rate every frame.
    /// </summary>
    [HideInInspector]
    public float durationSpeedFact = 1f;
    [HideInInspector]
    public float widthFact = 1f;
    private float scaleX;
    private float scaleY;
    private GameTools gameTools;

    private void Awake()
    {
        gameTools = GetComponent<GameTools>();
    }
    private void Start()
    {
        scaleX = transform.localScale.x * widthFact;
        scaleY = transform.localScale.y; 
        transform.localScale = new Vector3(scaleX, scaleY, transform.localScale.z);
    }
    private void Update()
    {
        // Height grows by 300 units per second; a starting height of 1 reaches 1000 after about
        // 3.3 seconds.
        if (transform.localScale.y < scaleY * 1000f)
        {
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y + 300f * Time.deltaTime, transform.localScale.z);
        }
        else if (transform.localScale.y >= scaleY * 100f && transform.localScale.x > 0.1)
        {
            // Width shrinks by durationSpeed*durationSpeedFact per second. With 150 and a factor
            // of 1, a width of 3 reaches 0.1 in about 0.02 seconds, and then the else branch
            // destroys the beam.
            transform.localScale = new Vector3(transform.localScale.x - durationSpeed * durationSpeedFact * Time.deltaTime,
                                              transform.localScale.y, transform.localScale.z);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Damage is applied once per trigger entry, so an object that stays inside the beam is hit
        // only when it enters.
        if (col.tag == "Player")
        {
            col.gameObject.GetComponent<Defender>().hitPoints = col.gameObject.GetComponent<Defender>().hitPoints - damage;
            Camera.main.GetComponent<CameraTools>().shake = true;
        }
        if (col.tag == "WeaponBox")
        {
            col.gameObject.GetComponent<WeaponBox>().hitPoints = col.gameObject.GetComponent<WeaponBox>().hitPoints - damage;
            Camera.main.GetComponent<CameraTools>().shake = true;
        }
        if (col.tag == "AlienCore")
        {
            col.gameObject.GetComponent<AlienCore>().hitPoints = col.gameObject.GetComponent<AlienCore>().hitPoints - damage;
            Camera.main.GetComponent<CameraTools>().shake = true;
        }
        if (col.tag == "ForceBrick")
        {
            col.gameObject.GetComponent<ForceBrick>().hitPoints = col.gameObject.GetComponent<ForceBrick>().hitPoints - damage;
            Camera.main.GetComponent<CameraTools>().shake = true;
            // Hit and sparks only play if the brick survives the damage.
            if (col.gameObject.GetComponent<ForceBrick>().hitPoints > 0)
            {
                col.gameObject.GetComponent<ForceBrick>().Hit();
                gameTools.Sparks(col.gameObject, "SparksForce", 0f, 0.2f, 1f, false);
            }
        }
    }
}
