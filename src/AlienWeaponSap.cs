using UnityEngine;

public class AlienWeaponSap : MonoBehaviour
{    
	public Rigidbody2D roundPrefab;
	public GameObject[] roundNumbers;	
    public float roundSpeed;
	
	private int dir = 1;
	private AudioSource sfx;
   	private AlienAI alienAI;//parent alien that triggers the shots

    void Awake()
    {
        sfx = GetComponent<AudioSource>();
     	//reference to the alien control component
        alienAI = GetComponentInParent<AlienAI>();	
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate ()
    {
    	//if the alien AI requested a shot
       	if (alienAI.sapShoot) {
       		foreach (GameObject round in roundNumbers) {						
    			if (!sfx.isPlaying) {
    				//play round shot sound
    				sfx.Play();
    			}
			    Rigidbody2D bullet = Instantiate (roundPrefab, round.transform.position, round.transform.rotation);			    
			    // With roundSpeed 10 and dir 1, velocity is (5, -10), so the round drifts sideways
			    // at half its falling speed.
			    bullet.velocity = new Vector2 (roundSpeed * dir * 0.5f, -roundSpeed);
				// The flip carries over between shots, so rounds keep alternating left and right.
				dir *= -1;
		    // Reset the alien AI parameter to false for the next shot
            alienAI.sapShoot = false;
       		}     			    
       	}       
    }
}
