using UnityEngine;

/// <summary>
/// Moves an alien from the AlienAI thrust flags; vertical speed is always capped at half of
/// maxSpeed.
/// </summary>
public class AlienMove : MonoBehaviour
{
    public float maxSpeed; //serialized variables
    public float moveForceH;
    public float moveForceV;
    Rigidbody2D rig;
    AlienAI alienAI;

    void Awake()
    {
        rig = GetComponent<Rigidbody2D>();
        alienAI = GetComponent<AlienAI>();
    }

    void FixedUpdate()
    {
        // During warp this script leaves the body's velocity untouched.
        if (alienAI.warp == false) //if not warp ...
        {
            // Mobile sets velocity straight to the cap with no acceleration; other platforms push
            // with forces and clamp.
            if (Application.isMobilePlatform == true) //if is mobile platform ...
            {
                if (alienAI.moveHorizontal == true) //if move horizontal ...
                {
                    if (alienAI.thrustRight == true) //if thrust right ...
                    {
                        // Right wins when right and left are both set.
                        rig.velocity = new Vector2(maxSpeed, rig.velocity.y); //set horizontal velocity
                    }
                    else if (alienAI.thrustLeft == true) //if thrust left ...
                    {
                        rig.velocity = new Vector2(-maxSpeed, rig.velocity.y); //set horizontal velocity
                    }
                }

                if (alienAI.moveVertical == true) //if move vertical ...
                {
                    if (alienAI.thrustUp == true) //if thrust up ...
                    {
                        rig.velocity = new Vector2(rig.velocity.x, maxSpeed * 0.5f); //set vertical velocity
                    }
                    else if (alienAI.thrustDown == true) //if thrust down ...
                    {
                        rig.velocity = new Vector2(rig.velocity.x, -maxSpeed * 0.5f); //set vertical velocity
                    }
                }
            }
            else
            {
                if (alienAI.moveHorizontal == true) //if move horizontal ...
                {
                    if (alienAI.thrustRight == true) //if thrust right ...
                    {
                        rig.AddForce(Vector2.right * moveForceH); //add right horizontal force
                    }
                    else if (alienAI.thrustLeft == true) //if thrust left ...
                    {
                        rig.AddForce(Vector2.left * moveForceH); //add left horizontal force
                    }

                    // The clamp keeps the sign, so -9 with maxSpeed 6 becomes -6.
                    if (Mathf.Abs(rig.velocity.x) > maxSpeed) //if velocity axis x is penalizable ...
                    {
                        rig.velocity = new Vector2(Mathf.Sign(rig.velocity.x) * maxSpeed, rig.velocity.y); //adjust velocity axis x
                    }
                }

                if (alienAI.moveVertical == true) //if move vertical ...
                {
                    if (alienAI.thrustUp == true) //if thrust up ...
                    {
                        rig.AddForce(Vector2.up * moveForceV); //add up vertical force
                    }
                    else if (alienAI.thrustDown == true) //if thrust down ...
                    {
                        rig.AddForce(Vector2.down * moveForceV); //add down vertical force
                    }

                    // With maxSpeed 6 vertical speed is held to between -3 and 3.
                    if (Mathf.Abs(rig.velocity.y) > (maxSpeed * 0.5f)) //if velocity axis y is penalizable ...
                    {
                        rig.velocity = new Vector2(rig.velocity.x, Mathf.Sign(rig.velocity.y) * maxSpeed * 0.5f); //adjust velocity axis y
                    }
                }
            }
        }
    }
}
