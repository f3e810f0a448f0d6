/*
 * Turns the thrust flags and speeds set by AlienDestroyerAI into forces and speed caps each
 * FixedUpdate, and does nothing once the ship is terminated.
 */
using UnityEngine;

public class AlienDestroyerMove : MonoBehaviour
{
    //Components
    private Rigidbody2D rig;
    //variables
    private AlienDestroyer alienDestroy;
    private AlienDestroyerAI alienDestroyerAI;

    private void Awake()
    {
        rig = GetComponent<Rigidbody2D>();
        alienDestroy = GetComponent<AlienDestroyer>();
        alienDestroyerAI = GetComponent<AlienDestroyerAI>();
    }

    private void FixedUpdate()
    {
        if (!alienDestroy.terminated)
        {
            //horizontal
            if (alienDestroyerAI.moveHorizontal)
            {
                //thrust left/right
                if (alienDestroyerAI.thrustRight)
                {
                    // Force is added every physics step while a flag is set, so the ship
                    // accelerates until the cap below clips it.
                    rig.AddForce(Vector2.right * alienDestroyerAI.thrustForce);
                }
                else if (alienDestroyerAI.thrustLeft)
                {
                    rig.AddForce((-Vector2.right) * alienDestroyerAI.thrustForce);
                }
                //max limit
                if (Mathf.Abs(rig.velocity.x) > alienDestroyerAI.maxSpeed)
                {
                    // Clamps only the x component and keeps its sign.
                    rig.velocity = new Vector2(Mathf.Sign(rig.velocity.x) * alienDestroyerAI.maxSpeed, rig.velocity.y);
                }
            }
            //forward/back
            if (alienDestroyerAI.moveVertical)
            {
                //thrust up/down
                if (alienDestroyerAI.thrustUp)
                {
                    rig.AddForce(Vector2.up * alienDestroyerAI.thrustForce);
                }
                else if (alienDestroyerAI.thrustDown)
                {
                    rig.AddForce((-Vector2.up) * alienDestroyerAI.thrustForce);
                }
                //max limit
                if (Mathf.Abs(rig.velocity.y) > alienDestroyerAI.maxSpeed * 0.5f)
                {
                    // Vertical speed is capped at half of maxSpeed: with maxSpeed 20 the ship
                    // moves at most 10 units per second up or down.
                    rig.velocity = new Vector2(rig.velocity.x, Mathf.Sign(rig.velocity.y) * alienDestroyerAI.maxSpeed * 0.5f);
                }
            }
        }
    }
}
