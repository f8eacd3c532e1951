/*
 * Gives this object's renderer, or failing that its particle system's renderer, its own copy of
 * the material with renderQueue applied. The copy is destroyed when the object is destroyed.
 */
using UnityEngine;

public class NGUIParticlesScript : MonoBehaviour
{
	public int renderQueue = 3000;
	Material mMat;

	void Start ()
    {
		Renderer ren = renderer;
		if (ren == null)
        {
			ParticleSystem ps = GetComponent<ParticleSystem>();
			if (ps != null) ren = ps.renderer;
		}

		if (ren != null)
        {
			mMat = new Material(ren.sharedMaterial);
			mMat.renderQueue = renderQueue;
			ren.material = mMat;
		}
	}

	void OnDestroy ()
    {
		if (mMat != null) Destroy(mMat);
	}

}
