/*
 * Each placed bonus crystal takes a number from a counter shared by all instances, builds a save
 * key from the current level and that number, and, if PlayerPrefs holds 1 under that key, hides
 * its flare and particle renderers and swaps every other renderer to a crystal material. On player
 * contact it counts itself collected, records a first-time pickup in PlayerPrefs and the earned
 * count, plays one of five clips and spawns a poof. When the collected count reaches the total
 * counted in OnInitialized, a coroutine runs the player's animation, waits three seconds and
 * completes the level; otherwise the object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class BonusTaco : CEPickup
{
	public GameObject poof;
	public AudioClip s1;
	public AudioClip s2;
	public AudioClip s3;
	public AudioClip s4;
	public AudioClip s5;
	
	private int cid;
	private bool disabled = false;
	
	private bool alreadyAcquired = false;
	private string cname;
	/// <summary>
	/// Shared by all instances, so each key depends on how many instances initialized before this
	/// one.
	/// </summary>
	public static int scid = 0;

	public override void OnInitialized()
	{
		base.OnInitialized();
		CritterEscape.BonusTacosTotal++;
		scid++;
		cid = scid;
		// For example, CurrentLevel 3 and cid 2 give the key CL3C2.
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
	
	private void AddPoofEffect()
	{
		GameObject g = (GameObject)Instantiate(poof);
		Vector3 v = (Camera.main.transform.position - CachedTransform.position).normalized;
		// Places the poof two units from the crystal, toward the main camera.
		g.transform.position = CachedTransform.position + (v * 2);
	}
	

	// OnActivate is called when the player collides with the pickup
	public override void OnActivate(GameObject source)
	{
		if(disabled == false)
		{
			CEPlayer player = source.gameObject.GetComponent<CEPlayer>();
			if (player != null)
			{
				disabled = true;
				
				CritterEscape.BonusTacosCollected++;
				
				if(alreadyAcquired == false)
				{
					CritterEscape.PlayerCrystalsEarned++;
					PlayerPrefs.SetInt(cname, 1);
				}
				
				PlayRandomSound();
				AddPoofEffect();
				if(CritterEscape.BonusTacosCollected == CritterEscape.BonusTacosTotal)
				{
					StartCoroutine("LastCrystalCollected");
				}
				else Destroy(this.gameObject);
			}
		}
	}
	
	private IEnumerator LastCrystalCollected()
	{
		Debug.Log("Last Crystal Was Collected");
		CritterEscape.LastBonusCrystalCollected = true;
		CritterEscape.GameplayActive = false;
		CritterEscape.Player.DoBonusTriforceAnim(this.transform);
		yield return new WaitForSeconds(3.0f);
		CritterEscape.LevelCompleted();
	}
	
	private void PlayRandomSound()
	{
		Random.seed++;
		// The int overload excludes the upper bound, so rand is 1 through 5, one value per clip.
		int rand = Random.Range(1, 6);
		switch(rand)
		{
			case 1:
				CritterEscape.PlaySound(s1, Vector3.zero, 0.35f);
				break;
			case 2:
				CritterEscape.PlaySound(s2, Vector3.zero, 0.35f);
				break;
			case 3:
				CritterEscape.PlaySound(s3, Vector3.zero, 0.35f);
				break;
			case 4:
				CritterEscape.PlaySound(s4, Vector3.zero, 0.35f);
				break;
			case 5:
				CritterEscape.PlaySound(s5, Vector3.zero, 0.35f);
				break;
		}
	}
}
