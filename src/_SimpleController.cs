/*
 * Drives an Animator from inspector checkboxes: each set flag fires its trigger once on the next
 * Update and clears itself, while a coroutine rerolls the RandomStart integer every half second.
 */
using UnityEngine;
using System.Collections;

public class _SimpleController : MonoBehaviour {

	public bool Electro, Group, Harm, PickUp, Repel, StartFly, ResetToBegin;
	
	void Awake()
	{
		// Integer Random.Range excludes the maximum, so RandomStart gets 0 to 3.
		this.gameObject.GetComponent<Animator>().SetInteger("RandomStart", Random.Range(0,4));
	}
	
	IEnumerator Start () {
		while(true)
		{
			this.gameObject.GetComponent<Animator>().SetInteger("RandomStart", Random.Range(0,4));
			yield return new WaitForSeconds(0.5f);
		}
	}

	void Update ()
	{
		if (Electro)
		{
			Electro = false;
			this.gameObject.GetComponent<Animator>().SetTrigger("Electro");
		}
		
		if (Group)
		{
			Group = false;
			this.gameObject.GetComponent<Animator>().SetTrigger("Group");
		}
		
		if (Harm)
		{
			Harm = false;
			this.gameObject.GetComponent<Animator>().SetTrigger("Harm");
		}
		
		if (PickUp)
		{
			PickUp = false;
			this.gameObject.GetComponent<Animator>().SetTrigger("PickUp");
		}
		
		if (Repel)
		{
			Repel = false;
			this.gameObject.GetComponent<Animator>().SetTrigger("Repel");
		}
		
		if (StartFly)
		{
			StartFly = false;
			this.gameObject.GetComponent<Animator>().SetTrigger("Start");
		}
		
		if (ResetToBegin)
		{
			ResetToBegin = false;
			// Blends straight to the NeutralIdle state over a 0.1 normalized transition instead of
			// firing a trigger.
			this.gameObject.GetComponent<Animator>().CrossFade("NeutralIdle", 0.1f);
		}

		
	}
}
