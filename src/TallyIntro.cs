/*
 * Drives the post-level critter scene: a score reaction, a touch-driven spin toy, and exit
 * animations for retry, next level and level select. PlayIntro puts on the active costume, counts
 * stars and starts a scored reaction. The intro coroutine then settles into a matching idle and
 * clears isEntering. Until then, and after any exit call, Update skips the spin logic. The exit
 * calls stop every running coroutine, set isExiting for good, and cross-fade to their own
 * animation and sound.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TallyIntro : MonoBehaviour, PostLevel_BaseScript
{

	public GameObject Critter;
	public GameObject Helmet;
	public Renderer CritterRenderer;
	public AudioSource Source;
	public AudioClip LevelComplete;
	public AudioClip ThreeStarsChime;
	public AudioClip LevelSelect;
	public AudioClip RetryLevel;
	public AudioClip NextLevel;
	public Transform ModelContainer;
	private float LastPosition = 0;
	private float Acceleration = 0;

	private bool isEntering = false;
	private bool isExiting = false;
	private bool isSpinning = false;
	private string CurrentIdle;

	void Start () 
	{	

	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isEntering || isExiting)
			return;

		SpinCritter();
	}

	public void PlayIntro()
	{
		isEntering = true;
		SetCostume(Player.ActiveCostume);
		// One star is free and the challenge and crystal add one each, so stars is 1 to 3.
		// Random.Range with int bounds 1 and 4 picks 1, 2 or 3 for the clip suffix.
		int stars = (CritterEscape.ChallengeCompleted ? 1 : 0) + (CritterEscape.FoundCrystal ? 1 : 0) + 1;

		Critter.GetComponent<Animation>().Play("Score_" + (stars == 3 ? "Awesome" : stars == 2 ? "Good" : "Bad") + "_" + UnityEngine.Random.Range(1,4));

		this.Source.clip = this.LevelComplete;
		this.Source.Play();

		StartCoroutine(PlayIntro_routine(stars));
	}

	public void PlayReload()
	{
		StopAllCoroutines();
		isExiting = true;
		Critter.GetComponent<Animation>().CrossFade("retry",0.5f);
		this.Source.clip = this.RetryLevel;
		this.Source.Play();		
	}

	public void PlayNext()
	{		
		StopAllCoroutines();
		isExiting = true;
		Critter.GetComponent<Animation>().CrossFade("continue",0.3f);
		this.Source.clip = this.NextLevel;
		this.Source.Play();	
	}

	public void PlayMain()
	{
		StopAllCoroutines();
		isExiting = true;
		Critter.GetComponent<Animation>().CrossFade("wave",0.5f);
		this.Source.clip = this.LevelSelect;
		this.Source.Play();	
	}

	public void SpinCritter()
	{		
		// Calculate movement delta
		float delta = 0;
		// A LastPosition of 0 stands for no previous sample, so the first frame gives a delta of
		// 0.
		if (LastPosition != 0)
			delta = Input.mousePosition.x - LastPosition;

		LastPosition = Input.mousePosition.x;


		// The delta is sampled from the mouse position every frame, but it only feeds Acceleration
		// while the first touch is moving.
		if (Input.touchCount > 0)
		{			
	    	if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				// If the delta movement is going in the same direction as the acceleration, accumulate
				if (delta > 0 && this.Acceleration > 0 || delta < 0 && this.Acceleration < 0)
					this.Acceleration+= delta;
				else
					this.Acceleration = delta;
			}
		}

		if (this.Acceleration != 0)
		{
			// Decay and the thresholds run every frame while Acceleration is nonzero. With 12
			// units of movement per frame, 12 decays to 11.4; then 23.4 decays to 22.23; then
			// 34.23 decays to 32.52, which passes 30 and spins right on the third frame.
			this.Acceleration = this.Acceleration * 0.95f;	

			if (Acceleration >= 30f)
				this.SpinRight();	

			if (Acceleration <= -30)
				this.SpinLeft();				
		}
	}

	public void SpinRight()
	{
		// PlayAnnoyedIdle sets isSpinning before its first yield, so further spins are ignored for
		// the three seconds until it returns to the idle.
		if (isSpinning)
			return;

		Critter.GetComponent<Animation>().CrossFade("spin_right",0.1f);
		StartCoroutine(PlayAnnoyedIdle());
	}

	public void SpinLeft()
	{
		if (isSpinning)
			return;

		Critter.GetComponent<Animation>().CrossFade("spin_left",0.1f);		
		StartCoroutine(PlayAnnoyedIdle());
	}


	IEnumerator PlayIntro_routine(int stars)
	{


		switch(stars)
		{
			case 3: 	
					Critter.GetComponent<Animation>().Play("Score_Awesome_" + UnityEngine.Random.Range(1,4));
					yield return new WaitForSeconds(2f);
					this.Source.clip = this.ThreeStarsChime;
					this.Source.Play();
					this.CurrentIdle = "idle_awesome_1";
					Critter.GetComponent<Animation>().CrossFade(this.CurrentIdle,0.2f); 
					break;
			case 2: 
					int r = UnityEngine.Random.Range(1,4);
					Critter.GetComponent<Animation>().Play("Score_Good_" + r);
					// The second Good clip gets 3 seconds before the idle, and the others get 2.
					yield return new WaitForSeconds(r == 2 ? 3f : 2f);
					this.CurrentIdle = "idle_good_1";
					Critter.GetComponent<Animation>().CrossFade(this.CurrentIdle,0.2f); 
					break;
			case 1:
			default:
					Critter.GetComponent<Animation>().Play("Score_Bad_" + UnityEngine.Random.Range(1,4));
					yield return new WaitForSeconds(3f);
					this.CurrentIdle = "idle_bad_1";
					Critter.GetComponent<Animation>().CrossFade(this.CurrentIdle,0.2f); 
					break;
		}


		this.isEntering = false;
	}

	IEnumerator PlayAnnoyedIdle()
	{
		isSpinning = true;
		yield return new WaitForSeconds(1f);

		if (isExiting)
			yield break;

		Critter.GetComponent<Animation>().CrossFade("annoyed",1f);
		yield return new WaitForSeconds(2f);
		Critter.GetComponent<Animation>().CrossFade(this.CurrentIdle,0.3f);
		isSpinning = false;
	}

	public void SetCostume(int id)
	{    
		// Only costumes 5 and 9 change the body material, and other ids keep the current one.
		switch(id)
		{
			case 5: this.CritterRenderer.material = Resources.Load("Costumes/Materials/tally_5_critter") as Material; break;
			case 9: this.CritterRenderer.material = Resources.Load("Costumes/Materials/tally_9") as Material; break;
		}

		if (this.Helmet != null)
		{
			// The new helmet takes the old one's position, rotation, parent and name, then
			// replaces the Helmet reference so a later call swaps it again.
			GameObject newHelmet = Instantiate(Resources.Load<GameObject>("Costumes/Prefabs/tally_" + id));

			if (newHelmet != null)
			{
				newHelmet.transform.position = this.Helmet.transform.position;
				newHelmet.transform.rotation = this.Helmet.transform.rotation;

				newHelmet.transform.parent = this.Helmet.transform.parent;
				newHelmet.name = this.Helmet.name;

				GameObject.Destroy(this.Helmet.gameObject);
				this.Helmet = newHelmet;
			}
		}
	}
}
