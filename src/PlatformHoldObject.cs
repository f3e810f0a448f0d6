using UnityEngine;

public class PlatformHoldObject : MonoBehaviour
{
    void OnCollisionStay2D(Collision2D col) {
        // If player is on platform, connection colliding platform with player.
        if(col.gameObject.tag == "Player") {
            // Parenting makes the player move with the platform. The tag must match "Player"
            // exactly.
            col.transform.parent = this.gameObject.transform;
        }
    }

    void OnCollisionExit2D(Collision2D col) {
        // If player is not on platform, there is no connection with platform.
        if(col.gameObject.tag == "Player") {
            // A null parent returns the player to the scene root, whatever its parent was before.
            col.transform.parent = null;
        }
    }
}
