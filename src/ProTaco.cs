/*
 * A prologue crystal that uses the same save-key scheme as the bonus crystal: it numbers itself
 * with its own static counter, builds CL<level>C<n>, and shows the acquired look if PlayerPrefs
 * already holds 1 under that key. Each one adds to PrologueTacos on initialization; touching one
 * disables it, saves a first-time pickup and subtracts from the count. The last one plays the
 * triforce sound and animation, waits three seconds and completes the prologue, while earlier ones
 * poof and are destroyed.
 */
using UnityEngine;
using System.Collections;

public class ProTaco : CEPickup
{
	public AudioClip sTriforce;
	
	private int cid;
	private bool disabled = false;
	
	private bool alreadyAcquired = false;
	private string cname;
	public static int scid = 0;

	public override void OnInitialized()
	{
		base.OnInitialized();
		CritterEscape.PrologueTacos++;
		scid++;
		cid = scid;
		cname = "CL" + CritterEscape.CurrentLevel + "C" + cid;
		if(PlayerPrefs.HasKey(cname))
		{
			if(PlayerPrefs.GetInt(cname) == 1)
			{
				alreadyAcquired = true;
				Renderer[] rd = this.gameObject.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in rd)
				{
					if(r.gameObject.name == "Pickup_Flare_Plane")
					{
						r.enabled = false;
						continue;
					}
					if(r.gameObject.name == "Particle System")
					{
						r.enabled = false;
						continue;
					}
					r.material = Resources.Load("Materials/Unlit_Atlas_Crystal") as Material;
				}
			}
		}
	}
	
	

	// OnActivate is called when the player collides with the pickup
	public override void OnActivate(GameObject source)
	{
		if(disabled == false)
		{
			base.OnActivate(source);
			CEPlayer player = source.gameObject.GetComponent<CEPlayer>();
			if (player != null)
			{
				// Set before the count changes, so a second contact cannot decrement PrologueTacos
				// again.
				disabled = true;
				
				if(alreadyAcquired == false)
				{
					CritterEscape.PlayerCrystalsEarned++;
					PlayerPrefs.SetInt(cname, 1);
					Debug.Log("Crystal[" + cname + "]: Acquired!");
				}

				CritterEscape.PrologueTacos--;
				if(CritterEscape.PrologueTacos == 0)
				{
					StartCoroutine("HoldItUp");
				}
				else
				{
					
					AddPoofEffect();
					Destroy(this.gameObject);
				}
			}
		}
	}
	
	private IEnumerator HoldItUp()
	{
		if(sTriforce != null)
		{
			CritterEscape.PlaySound(sTriforce, Vector3.zero);
		}
		CritterEscape.Player.DoTriforceAnim(this.transform);
		yield return new WaitForSeconds(3.0f);
		CritterEscape.PrologueLevelCompleted();
	}
	
	private void AddPoofEffect()
	{
		GameObject g = (GameObject)Instantiate(CritterEscape.PoofPrefab);
		Vector3 v = (Camera.main.transform.position - CachedTransform.position).normalized;
		g.transform.position = CachedTransform.position + (v * 2);
		
		//Parent the effect beside the taco (which is destroyed at once) to avoid lengthy clean-up.
		g.transform.parent = CachedTransform.parent;
	}
}
