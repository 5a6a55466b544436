/*
 * A present that, once touched by the player, writes its save key to PlayerPrefs, tells the HUD,
 * and starts two coroutines. Explode spawns five crystal prefabs with a random push and starts
 * their delay, while Spin turns and shrinks the present until Explode destroys it. OnInitialized
 * numbers presents with a shared counter into a key PL<level>C<n> and destroys a present whose key
 * already holds 1, so a found present does not come back.
 */
using UnityEngine;
using System.Collections;

public class Pickup_Present : CEPickup
{
	public GameObject poof;
	public GameObject CrystalPrefab;
	
	private int cid;
	private string cname;
	public static int scid = 0;
	
	private bool isHit = false;

	// OnActivate is called when the player collides with the pickup
	public override void OnActivate(GameObject source)
	{
		// isHit is set inside Explode, whose first step runs at once on StartCoroutine, so later
		// contacts return here.
		if(isHit)
		{
			return;
		}
		
		base.OnActivate(source);
		CEPlayer player = source.gameObject.GetComponent<CEPlayer>();
		
		if (player != null)
		{
			PlayerPrefs.SetInt(cname, 1);
			HUD.FoundPresent();
			StartCoroutine(Explode());
			StartCoroutine(Spin());
		}
	}
	
	public override void OnInitialized()
	{
		base.OnInitialized();
		scid++;
		cid = scid;
		cname = "PL" + CritterEscape.CurrentLevel + "C" + cid;
		if(PlayerPrefs.HasKey(cname))
		{
			if(PlayerPrefs.GetInt(cname) == 1)
			{
				Destroy(this.gameObject);
			}
		}
	}
	
	private IEnumerator Spin()
	{
		while(true)
		{
			// 540 degrees per second is one and a half turns per second; each scale axis shrinks
			// by one unit per second.
			CachedTransform.localEulerAngles += new Vector3(0, Time.deltaTime * 540f, 0);
			CachedTransform.localScale = new Vector3(
				CachedTransform.localScale.x - Time.deltaTime, 
				CachedTransform.localScale.y - Time.deltaTime, 
				CachedTransform.localScale.z - Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
	}
	
	private IEnumerator Explode()
	{
		AddPoofEffect();
		isHit = true;
		if(CrystalPrefab != null)
		{
			for(int i = 0; i < 5; i++)
			{
				GameObject obj = (GameObject)MonoBehaviour.Instantiate(CrystalPrefab, CachedTransform.position, Random.rotation);
				Rigidbody rb = obj.GetComponent<Rigidbody>();
				if(rb != null)
				{
					Random.seed++;
					rb.AddForce(new Vector3(Random.Range(-300.1f, 300.1f), Random.Range(100.1f, 200.3f), Random.Range(-200.9f, 200.9f)));
				}
				Pickup_TacoR tr = obj.GetComponentInChildren<Pickup_TacoR>();
				if(tr != null)
				{
					tr.StartDelay();
				}
				// Crystals appear 0.2 seconds apart, so five take about one second before the
				// final 0.1 second wait.
				yield return new WaitForSeconds(0.2f);
			}
		}
		yield return new WaitForSeconds(0.1f);
		Destroy(this.gameObject);
	}
	
	private void AddPoofEffect()
	{
		GameObject g = (GameObject)Instantiate(poof);
		Vector3 v = (Camera.main.transform.position - CachedTransform.position).normalized;
		g.transform.position = CachedTransform.position + (v * 2);
	}
	
}
