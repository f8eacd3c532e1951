/*
 * Logs when a bonus object's collider leaves the play-field trigger; other leaving colliders
 * produce nothing.
 */
using UnityEngine;

public class GameFieldScript : MonoBehaviour {

    void OnTriggerExit(Collider col) {
        if(col.GetComponent<AsteroidScript>() != null) {

        }
        else if(col.GetComponent<BonusScript>() != null) {
            Debug.Log("BONUS OUT");
        }
    }
}
