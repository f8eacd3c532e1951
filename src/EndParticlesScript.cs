/*
 * Destroys its own GameObject as soon as the attached particle system stops playing.
 */
using UnityEngine;

public class EndParticlesScript : MonoBehaviour
{

    void Update ()
    {
        if(!particleSystem.isPlaying){
            Destroy(gameObject);
        }
    }
}
