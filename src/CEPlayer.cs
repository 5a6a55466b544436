/*
 * Controls the player critter. On each AI tick it turns path-drawing, touch-drag or keyboard input
 * into a destination, SpeedMod and animation. The animation plays on whichever of the three child
 * models (Critter, Hulk, MightyMuck) is showing. Pickup powers are named coroutines that set
 * shared mode flags (HulkMode, StealthMode, DisguiseMode, GaseousMode, Speeding) and restore them
 * after fixed timings; the Infini variants set the same flags with no timer and block the timed
 * versions. Death sequences stop gameplay, choose a death clip through the Was* flags and report
 * failure after a delay. Hats swap a helmet prefab, and may change the music theme or stats, and
 * DeactivateHat undoes those changes when the hat is replaced.
 */
using System;
using UnityEngine;
using System.Collections;
using ModularAI;
using System.Collections.Generic;

/// <summary>
/// OnInitialized must run before anything that uses the cached models, renderer arrays or shaders,
/// because those are all looked up there.
/// </summary>
public class CEPlayer : CECharacter
{
	/// <summary>
	/// Cleared only in OnDestinationReached; while true, the idle stop at the end of OnAITick is
	/// skipped.
	/// </summary>
	private bool Focused = false;
	private bool ControlsDisabled = false;
	/// <summary>
	/// Values passed to SetAnimation. OnInitialized clears ObeysAnimationStates, so this class
	/// chooses its clips itself.
	/// </summary>
	public enum AnimationStates{ IDLE, RUN, WALK, ATTACK, DEATH }
	/// <summary>
	/// HulkMode is true from a crystal pickup until HulkRevertRoutine or HulkStop finishes. While
	/// it is set, HatOn and HatOff leave the helmet hidden.
	/// </summary>
	[HideInInspector]
	public bool HulkMode = false;
	[HideInInspector]
	public bool StealthMode = false;
	[HideInInspector]
	public bool DisguiseMode = false;
	[HideInInspector]
	public bool GaseousMode = false;
	public float BoostSpeed;
	/// <summary>
	/// Raised to 48 by lightning and to 55 by MightyMuck; the timed Lightning coroutine sets it
	/// back to 24 when it ends.
	/// </summary>
	public float AttackRange = 24f;

	/// <summary>
	/// Added to Speed in movement, run animation rates and footstep timing. It is 13 under
	/// lightning, 17 under MightyMuck and otherwise 0.
	/// </summary>
	[HideInInspector]
	public float BonusSpeed = 0f;
	
	private Color DefaultColor;
	/// <summary>
	/// The colour that the gas and ghost flickers return to: DefaultColor normally, GaseousColor
	/// while gaseous.
	/// </summary>
	private Color BaseColor;
	private Color GaseousColor;
	/// <summary>
	/// Its alpha is below 1, so SetMaterialColor switches to the transparent shader and its
	/// _MyColor property.
	/// </summary>
	private Color GhostColor;
	
	/// <summary>
	/// GhostTimer and HulkTimer both wait GhostTime - 1.5 seconds before a 1.5 s flicker, so
	/// GhostTime is their total length. It starts at 5, and the crystal pickups overwrite it with 7
	/// or 2, which also changes later ghost and disguise timings.
	/// </summary>
	private float GhostTime;
	private float GhostTimeCurrent = 0f;

	private GameObject CachedCritterModel;
	private GameObject CachedHulkModel;
	private GameObject CachedMightyMuckModel;
	/// <summary>
	/// Every renderer under the Critter child except those on objects named Helmet. The helmet
	/// renderers are kept in HelmetRenderers so hats can be swapped and hidden on their own.
	/// </summary>
	public Renderer[] CachedCritterRenderers;
	private Renderer[] CachedHulkRenderers;
	private Renderer[] CachedMightyMuckRenderers;

	private GameObject GaseousParticle = null;
	private GameObject StealthPrints = null;
	private TrailRenderer DashTrail = null;
	
	public Transform TriforceBone;
	public GameObject pHulkHit;
	public GameObject pGaseous;
	public GameObject pZap;
	public Transform ZapBone;
	
	public AudioClip sFootstep1;
	public AudioClip sFootstep2;
	public AudioClip sFootstep3;
	public AudioClip sFootstep4;
	public AudioClip sFootstep5;
	public AudioClip sHulkStep1;
	public AudioClip sHulkStep2;
	public AudioClip sDeath;
	public AudioClip sBurned;
	public AudioClip sSliced;
	public AudioClip sSmashed;
	public AudioClip sSink;

	
	/// <summary>
	/// Flipped on each Hulk footstep so the two Hulk step clips alternate.
	/// </summary>
	private bool isHulkStep1;
	
	/// <summary>
	/// Each is set by its death sequence before SetAnimation(DEATH) is called, so the critter model
	/// plays sink, burned or zapped instead of death.
	/// </summary>
	private bool WasBurned = false;
	private bool WasMelted = false;
	private bool WasSliced = false;

	/// <summary>
	/// Stops the first ActivateHat call from deactivating a hat that was never applied.
	/// </summary>
	private bool FirstHatLoad = true;
	
	//Infinity Lady Bug Edition Stuff
	private bool InfiniLightningActive = false;
	/// <summary>
	/// The Infini flags are set by the no-timer pickups and are not cleared anywhere in this class.
	/// While a flag is set, the matching timed Activate method does nothing.
	/// </summary>
	private bool InfiniWelkUniformActive = false;
	private bool InfiniGhostActive = false;
	private bool InfiniHulkActive = false;
	/// <summary>
	/// Once set, this stays set. It blocks timed lightning, disguise and crystal power, keeps the
	/// helmet and welk hat hidden, and ends FootstepsRoutine.
	/// </summary>
	public bool MightyMuckActive = false;

	public GameObject MeltingCritterPrefab;
	public GameObject SlicedCritterPrefab;
	public GameObject CritterSplatPrefab;
	
	public Renderer WelkHat;
	public GameObject Helmet;
	public Renderer[] HelmetRenderers;
	
	/// <summary>
	/// Consumed by the next chapter-6 RUN animation, which then plays a random grab clip and clears
	/// it.
	/// </summary>
	[HideInInspector]
	public bool WantsToGrab;
	/// <summary>
	/// True for the 0.6 s of GrabTimer. It blocks every critter-model animation change and any new
	/// grab request.
	/// </summary>
	private bool IsGrabbing;
	/// <summary>
	/// Set by the triforce animations. While true, SetAnimation does nothing, so the triforce clip
	/// is not overridden.
	/// </summary>
	private bool IsFrozen;
	/// <summary>
	/// Stays false until the first movement input; until then OnEnterFrame keeps resetting the
	/// level start time.
	/// </summary>
	private bool hasMoved;
	private float DistanceTraveled;
	private bool Speeding;
	/// <summary>
	/// Counts consecutive ticks with IsIdle true; any tick that is not idle resets it to 0.
	/// </summary>
	private int IdleCounter = 0;

	private Shader UnlitShader;
	private Shader UnlitAlphaShader;
	public Renderer PrimaryCritterRenderer;
	public Material BaseCritterMaterial;
	public int CurrentLinePathIndex;
	/// <summary>
	/// Set once the path-drawing route is down to its final point, so that point is targeted only
	/// once.
	/// </summary>
	public bool OnLastNode;
	
	/// <summary>
	/// Caches the three models and their renderers, hides the Hulk and MightyMuck models, sets the
	/// colours and starts the footsteps. ActivateHat runs last because SwitchHats needs Helmet and
	/// the renderer arrays collected above.
	/// </summary>
	public override void OnInitialized()
	{
		base.OnInitialized();
		ObeysAnimationStates = false;
		// Registers this instance as the player that CritterEscape refers to.
		CritterEscape.Player = this;
		UnlitShader = Shader.Find( "Selrolin/UnlitColoredTexture" );
		UnlitAlphaShader = Shader.Find( "Selrolin/Simple_UnlitColoredTexture_Trans" );

		DistanceTraveled = 0f;
		
		SetFaction( "Team1" );
		ActivateAI( 0.03f );

		CachedCritterModel = CachedTransform.FindChild("Critter").gameObject;
		CachedHulkModel = CachedTransform.FindChild("Hulk").gameObject;
		CachedMightyMuckModel = CachedTransform.FindChild("MightyMuck").gameObject;
		
		List<Renderer> theRenderers = new List<Renderer>();
		
		Renderer[] tempRenderers = CachedCritterModel.GetComponentsInChildren<Renderer>(true);
		foreach( Renderer theRenderer in tempRenderers )
		{
			if( theRenderer.gameObject.name != "Helmet" )
			{
				theRenderers.Add( theRenderer );
			}
		}
		
		CachedCritterRenderers = theRenderers.ToArray();
		
		CachedHulkRenderers = CachedHulkModel.GetComponentsInChildren<Renderer>(true);
		CachedMightyMuckRenderers = CachedMightyMuckModel.GetComponentsInChildren<Renderer>(true);

		if( Helmet != null )
		{
			HelmetRenderers = Helmet.GetComponentsInChildren<Renderer>(true);
		}
		DisableRenderers( CachedHulkRenderers );
		DisableRenderers( CachedMightyMuckRenderers );

		SetAnimation( AnimationStates.IDLE );
		IgnoreSleepTimer = true;
		
		// Starting state for the disguise toggle: the welk hat is hidden and the helmet is shown.
		HatOff();
		
		DefaultColor = Color.white;
		BaseColor = Color.white;
		GaseousColor = new Color( 0.455f, 0.673f, 0.098f, 1f );
		GhostColor = new Color( 5f, 5f, 5f, 0.15f );
		
		GhostTime = 5f;
		
		// Clears the continuous-movement latch so the player starts standing until new input
		// arrives.
		CritterEscape.ContinueMoving = false;
		// In path-drawing mode the camera is not pointed at the player here.
		if( CritterEscape.ControlScheme != CritterEscape.ControlSchemes.PathDrawing )
		{
			Camera.main.GetComponent< CameraController >().SetTarget( CachedTransform );
		}

		// Chapter 6 hides the helmet; the default hat branch of ActivateHat does the same.
		if( CritterEscape.CurrentChapter == 6 && Helmet != null )
		{
			DisableRenderers( HelmetRenderers );
		}

		// Started by name. Its loop ends for good on death, in chapter 5 or under MightyMuck.
		StartCoroutine("FootstepsRoutine");

		ActivateHat( CritterEscape.ActiveHat );
	}
	
	public override void OnWaypointReached()
	{
		base.OnWaypointReached();
	}
	
	public override void OnDestinationReached()
	{
		base.OnDestinationReached();
		Focused = false;
	}
	
	/// <summary>
	/// Runs each AI tick. It prunes assailants, cancels alarms under stealth, then turns the active
	/// control scheme's input into a destination, SpeedMod and animation. MoveComplete stays true
	/// when no input moved the player this tick, and the block at the end then stops the player in
	/// place.
	/// </summary>
	public override void OnAITick()
	{
		base.OnAITick();

		// Stealth and disguise drop every assailant, so SetAnimation stops choosing the scared
		// clips.
		if( StealthMode || DisguiseMode )
		{
			Assailants.Clear();
		}
		else
		{
			// Destroyed assailants are gathered first and removed in a second pass, so the
			// collection is not changed while it is being enumerated.
			List< CECharacter > InvalidAssailants = new List< CECharacter >();
			foreach( CECharacter assailant in Assailants )
			{
				if( assailant == null )
				{
					InvalidAssailants.Add( assailant );
				}
			}
			foreach( CECharacter assailant in InvalidAssailants )
			{
				Assailants.Remove( assailant );
			}
		}

		// Every tick in stealth while alarmed cancels the alarm and counts toward an achievement;
		// the pre-increment reports the new total.
		if( StealthMode && CritterEscape.Alarmed )
		{
			AchievementsManager.CheckForAchievement( "AlarmsCanceledByPickups", ++CritterEscape.AlarmsCanceledByPickups );
			CritterEscape.Alarmed = false;
		}
		
		// After more than five consecutive idle ticks, that is on the sixth, the destination is
		// treated as reached.
		if( IsIdle )
		{
			IdleCounter++;
			if( IdleCounter > 5 )
			{
				AtDestination = true;
			}
		}
		else
		{
			IdleCounter = 0;
		}

		// No movement is handled while gameplay is inactive or the player is Encumbered.
		if( CritterEscape.GameplayActive && !Encumbered() )
		{
			bool MoveComplete = true;

			if( CritterEscape.ControlScheme == CritterEscape.ControlSchemes.PathDrawing )
			{
				// Returns before the idle stop at the bottom, so the player keeps its current
				// destination while selection is active.
				if( SelectController.ControlSelectionActive == true )
				{
					return;
				}
				
				// Route points are only consumed once the player has finished drawing.
				if( CritterEscape.ActiveLineDrawer.isDrawing == false )
				{
					if( AtDestination )
					{
						// With one point left and not yet targeted, the player heads for it and
						// OnLastNode marks it so it is targeted only once.
						if( CritterEscape.ActiveLineDrawer.Path.Count == 1 && !OnLastNode )
						{
							OnLastNode = true;
							SetDestination( CritterEscape.ActiveLineDrawer.Path[ 0 ] );
						}
						else
						{
							// Skips ahead through points already reached. Each pass targets
							// Path[1] and drops Path[0], and the loop continues while
							// AtDestination stays true and at least two points remain.
							while( AtDestination && CritterEscape.ActiveLineDrawer.Path.Count > 1 )
							{
								SetDestination( CritterEscape.ActiveLineDrawer.Path[ 1 ] );
								CritterEscape.ActiveLineDrawer.Path.RemoveAt( 0 );
							}
						}
					}

					CritterEscape.ActiveLineDrawer.UpdateCritterPath();
					
					if( !AtDestination )
					{
						MoveComplete = false;
						SpeedMod = 1f;
						hasMoved = true;
						SetAnimation( AnimationStates.RUN );
					}
					else if( OnLastNode )
					{
						// The final point has been reached: drop it and hide the CamTarget
						// renderer.
						if( CritterEscape.ActiveLineDrawer.Path.Count > 0 )
						{
							CritterEscape.ActiveLineDrawer.Path.RemoveAt( 0 );
						}
						CritterEscape.ActiveLineDrawer.CamTarget.renderer.enabled = false;
					}
				}
			}
			else if( Input.GetMouseButton( 0 ) || CritterEscape.ContinueMoving )
			{
				// Mouse held or ContinueMoving set: the player is steered by the drag vector from
				// DFocus to DTouch.
				MoveComplete = false;
				hasMoved = true;
				PathingEnabled = false;
				Vector3 theDirection = new Vector3();
				// x comes from the horizontal difference and z from the negated vertical
				// difference, both scaled by InverseResolution.
				theDirection.x = ( CritterEscape.DTouch.x - CritterEscape.DFocus.x ) * CritterEscape.InverseResolution.x;
				theDirection.z = ( CritterEscape.DTouch.y - CritterEscape.DFocus.y ) * CritterEscape.InverseResolution.y * -1;
				theDirection.y = 0f;

				// Dead zone: when both scaled components are under 0.0125, the player stops and
				// idles, and MoveComplete goes back to true.
				if( Mathf.Abs( theDirection.x ) < 0.0125f && Mathf.Abs( theDirection.z ) < 0.0125f )
				{
					SpeedMod = 0f;
					MoveComplete = true;
					SetDestination( CachedTransform.position );
					SetAnimation( AnimationStates.IDLE );
				}
				else
				{
					if( CritterEscape.ContinueMoving )
					{
						// Continuous mode snaps the direction to the dominant axis in each
						// quadrant. Example: normalized (0.6, -0.8) has x > 0 and z < 0, and 0.6
						// is not greater than 0.8, so it becomes (0, -1). A component that is
						// exactly zero matches no branch, and the normalized values are kept.
						theDirection = theDirection.normalized;
						if( theDirection.x > 0f && theDirection.z > 0f )
						{
							if( theDirection.x > theDirection.z )
							{
								theDirection.x = 1f;
								theDirection.z = 0f;
							}
							else
							{
								theDirection.x = 0f;
								theDirection.z = 1f;
							}
						}
						else if( theDirection.x < 0f && theDirection.z < 0f )
						{
							if( theDirection.x < theDirection.z )
							{
								theDirection.x = -1f;
								theDirection.z = 0f;
							}
							else
							{
								theDirection.x = 0f;
								theDirection.z = -1f;
							}
						}
						else if( theDirection.x > 0f && theDirection.z < 0f )
						{
							if( theDirection.x > Mathf.Abs( theDirection.z ) )
							{
								theDirection.x = 1f;
								theDirection.z = 0f;
							}
							else
							{
								theDirection.x = 0f;
								theDirection.z = -1f;
							}
						}
						else if( theDirection.x < 0f && theDirection.z > 0f )
						{
							if( Mathf.Abs( theDirection.x ) > theDirection.z )
							{
								theDirection.x = -1f;
								theDirection.z = 0f;
							}
							else
							{
								theDirection.x = 0f;
								theDirection.z = 1f;
							}
						}                            
						SpeedMod = 1f;
						// The target is 1000 units out along the snapped direction, so the player
						// keeps moving at full speed without arriving.
						SetDestination( CachedTransform.position +  theDirection*1000 );
					}
					else
					{
						// Free drag scales speed by DMagnitude instead of snapping.
						SpeedMod = CritterEscape.DMagnitude;
						SetDestination( CachedTransform.position + theDirection*1000 );
					}
					SetAnimation( AnimationStates.RUN );
				}
			}
			else
			{
				// Keyboard input: W/S and the up/down arrows each add to z, and A/D and left/right
				// add to x. W beats S, and A beats D, when both are held. W with UpArrow gives z =
				// 2, and W with D gives (1, 0, 1). The vector is not normalized before being
				// pushed 100 units out.
				SpeedMod = 1f;
				if( Input.GetKey( KeyCode.W ) || Input.GetKey( KeyCode.A ) || Input.GetKey( KeyCode.S ) || Input.GetKey( KeyCode.D ) || Input.GetKey( KeyCode.UpArrow ) || Input.GetKey( KeyCode.DownArrow ) || Input.GetKey( KeyCode.LeftArrow ) || Input.GetKey( KeyCode.RightArrow ) )
				{
					MoveComplete = false;
					hasMoved = true;
					PathingEnabled = false;
					Vector3 theDirection = new Vector3();
					if( Input.GetKey( KeyCode.W ) )
					{
						theDirection.z += 1;
					}
					else if( Input.GetKey( KeyCode.S ) )
					{
						theDirection.z -= 1;
					}
					if( Input.GetKey( KeyCode.A ) )
					{
						theDirection.x -= 1;
					}
					else if( Input.GetKey( KeyCode.D ) )
					{
						theDirection.x += 1;
					}
					if( Input.GetKey( KeyCode.UpArrow ) )
					{
						theDirection.z += 1;
					}
					else if( Input.GetKey( KeyCode.DownArrow ) )
					{
						theDirection.z -= 1;
					}
					if( Input.GetKey( KeyCode.LeftArrow ) )
					{
						theDirection.x -= 1;
					}
					else if( Input.GetKey( KeyCode.RightArrow ) )
					{
						theDirection.x += 1;
					}

					SetDestination( CachedTransform.position + theDirection*100 );
					SetAnimation( AnimationStates.RUN );
				}
			}
			
			// Nothing moved the player this tick, so it stops in place and idles unless Focused is
			// set.
			if( MoveComplete && !Focused )
			{
				SpeedMod = 0f;
				SetDestination( CachedTransform.position );
				SetAnimation( AnimationStates.IDLE );
			}
		}
	}
	
	public override void OnStatModified( string theStat, float byAmount )
	{
		base.OnStatModified( theStat, byAmount );
	}
	
	/// <summary>
	/// The footprint object is instantiated without a parent, so it is destroyed here explicitly.
	/// </summary>
	public override void OnDestroyed()
	{
		base.OnDestroyed();
		if( StealthPrints != null )
		{
			Destroy( StealthPrints );
		}
	}
	
	/// <summary>
	/// Every generic death goes through the capture sequence.
	/// </summary>
	public override void Die()
	{
		SetCaught();
	}

	public void SetCaught()
	{
		// Each death sequence sets HasDied before its first yield. So whichever death entry point
		// runs first wins, and later calls do nothing.
		if( !HasDied )
		{
			StartCoroutine( CaptureSequence () );
		}
	}

	public void SetCaught( Transform caughtBy )
	{
		if( !HasDied )
		{
			// Turns to face the catcher before the capture sequence starts.
			FacePoint( caughtBy.position );
			StartCoroutine( CaptureSequence () );
		}
	}
	
	/// <summary>
	/// Stops gameplay and sets timeScale to 1 so the scaled WaitForSeconds delay passes at normal
	/// speed. It then drops Hulk form, plays the death clip and sound, and reports LevelFailed 1 s
	/// later.
	/// </summary>
	IEnumerator CaptureSequence()
	{
		CritterEscape.GameplayActive = false;
		HasDied = true;
		Time.timeScale = 1f;
		HulkStop();
		Speed = 0f;
		SetAnimation( AnimationStates.DEATH );
		CritterEscape.PlaySound( sDeath, Vector3.zero );
		yield return new WaitForSeconds( 1f );
		
		CritterEscape.LevelFailed();
	}
	
	public void SetBurned()
	{
		if( !HasDied )
		{
			StartCoroutine( BurnSequence () );
		}
	}
	
	/// <summary>
	/// Like CaptureSequence, but it darkens the critter and sets WasBurned before the DEATH
	/// animation so the burned clip is chosen. The level fails after 1.5 s.
	/// </summary>
	IEnumerator BurnSequence()
	{
		CritterEscape.GameplayActive = false;
		HulkStop();
		HasDied = true;
		Time.timeScale = 1f;
		Speed = 0f;
		WasBurned = true;
		
		SetMaterialColor( new Color( 0.2f, 0.2f, 0.2f, 1f ) );
		SetAnimation( AnimationStates.DEATH );
		CritterEscape.PlaySound( sBurned, Vector3.zero );
		yield return new WaitForSeconds( 1.5f );
		
		CritterEscape.LevelFailed();
	}
	
	public void SetMelted()
	{
		if( !HasDied )
		{
			StartCoroutine( MeltSequence () );
		}
	}
	
	/// <summary>
	/// WasMelted must be set before SetAnimation so the sink clip plays; the level fails after 1.5
	/// s.
	/// </summary>
	IEnumerator MeltSequence()
	{
		CritterEscape.GameplayActive = false;
		HulkStop();
		HasDied = true;
		Time.timeScale = 1f;
		Speed = 0f;
		WasMelted = true;

		SetAnimation( AnimationStates.DEATH );
		CritterEscape.PlaySound( sSink, Vector3.zero );
		yield return new WaitForSeconds( 1.5f );

		CritterEscape.LevelFailed();
	}

	public void SetSliced()
	{
		if( !HasDied )
		{
			StartCoroutine( SliceSequence() );
		}
	}

	/// <summary>
	/// Spawns pZap on ZapBone, parented so it follows the bone, then darkens the critter and plays
	/// the zapped clip through WasSliced.
	/// </summary>
	IEnumerator SliceSequence()
	{
		CritterEscape.GameplayActive = false;
		HulkStop();
		HasDied = true;
		Time.timeScale = 1f;
		Speed = 0f;
		WasSliced = true;

		GameObject zap = (GameObject) Instantiate( pZap );
		zap.transform.position = ZapBone.position;
		zap.transform.rotation = ZapBone.rotation;
		zap.transform.parent = ZapBone;

		SetMaterialColor( new Color( 0.2f, 0.2f, 0.2f, 1f ) );
		SetAnimation( AnimationStates.DEATH );
		CritterEscape.PlaySound( sSliced, Vector3.zero );
		yield return new WaitForSeconds( 1.5f );

		CritterEscape.LevelFailed();
	}

	public void SetSplattered()
	{
		if( !HasDied )
		{
			StartCoroutine( SplatterSequence() );
		}
	}

	/// <summary>
	/// Instead of playing a death animation, hides the critter, helmet and Hulk renderers and
	/// leaves a splat object parented 0.3 units above the player.
	/// </summary>
	IEnumerator SplatterSequence()
	{
		CritterEscape.GameplayActive = false;
		HulkStop();
		HasDied = true;
		Time.timeScale = 1f;
		Speed = 0f;
		
		DisableRenderers( CachedCritterRenderers );
		DisableRenderers( HelmetRenderers );
		DisableRenderers( CachedHulkRenderers );

		GameObject splat = (GameObject) Instantiate( CritterSplatPrefab );
		splat.transform.position = CachedTransform.position + new Vector3( 0f, 0.3f, 0f );
		splat.transform.parent = CachedTransform;
		
		CritterEscape.PlaySound( sSmashed, Vector3.zero );
		yield return new WaitForSeconds( 1.5f );

		CritterEscape.LevelFailed();
	}
	
	/// <summary>
	/// Restarts the Gaseous coroutine, so a new gas pickup resets its 7.5 s run instead of stacking
	/// a second one.
	/// </summary>
	public void ActivateGaseous()
	{
		if( GaseousMode )
		{
			StopCoroutine( "Gaseous" );
		}
		StartCoroutine( "Gaseous" );
	}

	/// <summary>
	/// Permanent gas: stops any timed run and its flicker, tints the body and sets GaseousMode with
	/// no end. Unlike Gaseous, it spawns the particle at the player's position rather than 4 units
	/// up.
	/// </summary>
	public void ActivateInfiniGaseous()
	{
		if( GaseousMode )
		{
			StopCoroutine( "Gaseous" );
			StopCoroutine( "GaseousTimer" );
		}
		AddPoofEffect();
		
		if( GaseousParticle == null )
		{
			GaseousParticle = (GameObject) Instantiate( pGaseous );
			GaseousParticle.transform.position = CachedTransform.position;
			GaseousParticle.transform.parent = CachedTransform;
		}
		
		BaseColor = GaseousColor;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		GaseousMode = true;
	}
	
	/// <summary>
	/// Timeline: tint at 0 s and flicker from 5.5 s through GaseousTimer, which lasts about 1.45 s.
	/// At 7.5 s it restores DefaultColor, clears GaseousMode and destroys the particle, so the
	/// flicker has finished before the particle is gone.
	/// </summary>
	IEnumerator Gaseous()
	{
		AddPoofEffect();
		
		if( GaseousParticle == null )
		{
			GaseousParticle = (GameObject) Instantiate( pGaseous );
			GaseousParticle.transform.position = CachedTransform.position + new Vector3( 0f, 4f, 0f );
			GaseousParticle.transform.parent = CachedTransform;
		}
		// Stops a flicker left from an earlier run so it cannot fight the new tint.
		StopCoroutine( "GaseousTimer" );
		
		GaseousParticle.renderer.enabled = true;
		GaseousMode = true;
		
		// Ghost colour takes precedence, so while invisible the gas tint is kept for later, not applied here.
		BaseColor = GaseousColor;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		
		yield return new WaitForSeconds( 5.5f );
		
		ActivateGaseousTimer();
		
		yield return new WaitForSeconds( 2f );
		
		BaseColor = DefaultColor;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		GaseousMode = false;
		Destroy( GaseousParticle );
	}
	
	void ActivateGaseousTimer()
	{
		StartCoroutine( "GaseousTimer" );
	}
	
	/// <summary>
	/// Alternates the particle's visibility and the body colour between BaseColor and DefaultColor.
	/// It runs twelve 0.1 s steps and then five 0.05 s steps, ending with the particle hidden and
	/// the body at DefaultColor. The body colour is left alone while StealthMode keeps the ghost
	/// colour.
	/// </summary>
	IEnumerator GaseousTimer()
	{
		GaseousParticle.renderer.enabled = true;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = false;
		if( !StealthMode )
		{
			SetMaterialColor( DefaultColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = true;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = false;
		if( !StealthMode )
		{
			SetMaterialColor( DefaultColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = true;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = false;
		if( !StealthMode )
		{
			SetMaterialColor( DefaultColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = true;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = false;
		if( !StealthMode )
		{
			SetMaterialColor( DefaultColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = true;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = false;
		if( !StealthMode )
		{
			SetMaterialColor( DefaultColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = true;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = false;
		if( !StealthMode )
		{
			SetMaterialColor( DefaultColor );
		}
		yield return new WaitForSeconds( 0.1f );
		GaseousParticle.renderer.enabled = true;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		yield return new WaitForSeconds( 0.05f );
		GaseousParticle.renderer.enabled = false;
		if( !StealthMode )
		{
			SetMaterialColor( DefaultColor );
		}
		yield return new WaitForSeconds( 0.05f );
		GaseousParticle.renderer.enabled = true;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		yield return new WaitForSeconds( 0.05f );
		GaseousParticle.renderer.enabled = false;
		if( !StealthMode )
		{
			SetMaterialColor( DefaultColor );
		}
		yield return new WaitForSeconds( 0.05f );
		GaseousParticle.renderer.enabled = true;
		if( !StealthMode )
		{
			SetMaterialColor( BaseColor );
		}
		yield return new WaitForSeconds( 0.05f );
		GaseousParticle.renderer.enabled = false;
		if( !StealthMode )
		{
			SetMaterialColor( DefaultColor );
		}
	}
	
	/// <summary>
	/// Ignored while Infini lightning or MightyMuck is active, since those set BonusSpeed
	/// themselves; otherwise it restarts the 7.5 s Lightning coroutine.
	/// </summary>
	public void ActivateLightning()
	{
		if( !InfiniLightningActive && !MightyMuckActive )
		{
			if( Speeding )
			{
				StopCoroutine( "Lightning" );
			}
			StartCoroutine( "Lightning" );
		}
	}

	/// <summary>
	/// Permanent speed: the same trail, BonusSpeed and AttackRange as Lightning but with no timer.
	/// InfiniLightningActive then blocks the timed pickup.
	/// </summary>
	public void ActivateInfiniLightning()
	{
		if( Speeding )
		{
			StopCoroutine( "Lightning" );
		}
		InfiniLightningActive = true;
		
		AddPoofEffect();
		
		if( DashTrail == null )
		{
			DashTrail = CachedTransform.FindChild( "Trailbone" ).gameObject.AddComponent< TrailRenderer >();
			DashTrail.startWidth = 4f;
			DashTrail.endWidth = 0f;
			DashTrail.time = 1f;
			DashTrail.material = (Material) Resources.Load( "Effects/DashMat" );
		}
		
		Speeding = true;
		BonusSpeed = 13f;
		AttackRange = 48f;
	}
	
	/// <summary>
	/// Adds a TrailRenderer to the Trailbone child if there is none, then raises speed and range
	/// for 7.5 s. Afterwards it destroys the trail and restores BonusSpeed 0 and AttackRange 24.
	/// Under MightyMuck its higher values are left as they are.
	/// </summary>
	IEnumerator Lightning()
	{
		Speeding = true;
		AddPoofEffect();

		if( DashTrail == null )
		{
			DashTrail = CachedTransform.FindChild( "Trailbone" ).gameObject.AddComponent< TrailRenderer >();
			DashTrail.startWidth = 4f;
			DashTrail.endWidth = 0f;
			DashTrail.time = 1f;
			DashTrail.material = (Material) Resources.Load( "Effects/DashMat" );
		}

		if( !MightyMuckActive )
		{
			BonusSpeed = 13f;
			AttackRange = 48f;
		}
		
		yield return new WaitForSeconds( 7.5f );
		
		DashTrail.startWidth--;
		// Unity's null comparison treats the destroyed component as null, so the next activation
		// builds a new trail.
		Destroy( DashTrail );
		
		Speeding = false;
		
		if( !MightyMuckActive )
		{
			BonusSpeed = 0f;
			AttackRange = 24f;
		}
	}
	
	/// <summary>
	/// Restarts the 7.5 s disguise unless a permanent disguise or MightyMuck is active.
	/// </summary>
	public void ActivateWelkUniform()
	{
		if( !InfiniWelkUniformActive && !MightyMuckActive )
		{
			if( DisguiseMode )
			{
				StopCoroutine( "WelkUniform" );
			}
			StartCoroutine( "WelkUniform" );
		}
	}
	
	/// <summary>
	/// Permanent disguise: shows the welk hat with no timer and clears the alarm.
	/// </summary>
	public void ActivateInfiniWelkUniform()
	{
		if( DisguiseMode )
		{
			StopCoroutine( "WelkUniform" );
			StopCoroutine( "DisguiseTimer" );
		}
		InfiniWelkUniformActive = true;
		
		AddPoofEffect();
		
		DisguiseMode = true;
		HatOn();
		
		CritterEscape.Alarmed = false;
	}
	
	/// <summary>
	/// The disguise lasts 7.5 s. DisguiseTimer shows the hat and flickers it from 5.5 s to 7 s, and
	/// then this coroutine clears DisguiseMode and hides the hat at 7.5 s.
	/// </summary>
	IEnumerator WelkUniform()
	{
		AddPoofEffect();
		
		DisguiseMode = true;
		
		ActivateDisguiseTimer();
		CritterEscape.Alarmed = false;
		
		yield return new WaitForSeconds( 7.5f );
		
		DisguiseMode = false;
		HatOff();
	}
	
	/// <summary>
	/// Swaps the helmet for the welk hat, except while the Hulk or MightyMuck model is showing.
	/// </summary>
	void HatOn()
	{
		if( !HulkMode && !MightyMuckActive )
		{
			WelkHat.enabled = true;
			if( Helmet != null )
			{
				DisableRenderers( HelmetRenderers );
			}
		}
	}
	
	/// <summary>
	/// Always hides the welk hat; the helmet comes back only in plain critter form.
	/// </summary>
	void HatOff()
	{
		WelkHat.enabled = false;
		if( !HulkMode && !MightyMuckActive && Helmet != null )
		{
			EnableRenderers( HelmetRenderers );
		}
	}
	
	/// <summary>
	/// WelkUniform sets DisguiseMode before calling this, so any earlier flicker is stopped and
	/// restarted from the beginning.
	/// </summary>
	void ActivateDisguiseTimer()
	{
		if( DisguiseMode )
		{
			StopCoroutine( "DisguiseTimer" );
		}
		StartCoroutine( "DisguiseTimer" );
	}
	
	/// <summary>
	/// Shows the hat and holds 5.5 s when GhostTime exceeds 1.5. It then blinks the hat for 1.5 s
	/// (eleven 0.1 s waits and eight 0.05 s waits), ending with the hat off.
	/// </summary>
	IEnumerator DisguiseTimer()
	{
		HatOn();
		if( GhostTime > 1.5f )
		{
			yield return new WaitForSeconds( 5.5f );
		}
		yield return new WaitForSeconds( 0.1f );
		HatOff();
		yield return new WaitForSeconds( 0.1f );
		HatOn();
		yield return new WaitForSeconds( 0.1f );
		HatOff();
		yield return new WaitForSeconds( 0.1f );
		HatOn();
		yield return new WaitForSeconds( 0.1f );
		HatOff();
		yield return new WaitForSeconds( 0.1f );
		HatOn();
		yield return new WaitForSeconds( 0.1f );
		HatOff();
		yield return new WaitForSeconds( 0.1f );
		HatOn();
		yield return new WaitForSeconds( 0.1f );
		HatOff();
		yield return new WaitForSeconds( 0.1f );
		HatOn();
		yield return new WaitForSeconds( 0.1f );
		HatOff();
		yield return new WaitForSeconds( 0.05f );
		HatOn();
		yield return new WaitForSeconds( 0.05f );
		HatOff();
		yield return new WaitForSeconds( 0.05f );
		HatOn();
		yield return new WaitForSeconds( 0.05f );
		HatOff();
		yield return new WaitForSeconds( 0.05f );
		HatOn();
		yield return new WaitForSeconds( 0.05f );
		HatOff();
		yield return new WaitForSeconds( 0.05f );
		HatOn();
		yield return new WaitForSeconds( 0.05f );
		HatOff();
	}
	
	/// <summary>
	/// Restarts the timed ghost unless a permanent one is active. Both the main and flicker
	/// coroutines are stopped so neither carries on from the old run.
	/// </summary>
	public void ActivateGhost()
	{
		if( !InfiniGhostActive )
		{
			if( StealthMode )
			{
				StopCoroutine( "Ghost" );
				StopCoroutine( "GhostTimer" );
			}
			StartCoroutine( "Ghost" );
		}
	}
	
	/// <summary>
	/// Permanent ghost: applies GhostColor and sets StealthMode with no end. Footprints are spawned
	/// only when the screen is at least 960 pixels wide.
	/// </summary>
	public void ActivateInfiniGhost()
	{
		if( StealthMode )
		{
			StopCoroutine( "Ghost" );
			StopCoroutine( "GhostTimer" );
		}
		InfiniGhostActive = true;
		
		AddPoofEffect();
		
		SetMaterialColor( GhostColor );
		if( Screen.width >= 960 && StealthPrints == null )
		{
			StealthPrints = (GameObject) Instantiate( Resources.Load( "Effects/StealthFootprints" ) );
			StealthPrints.GetComponent< StealthFootprints >().Owner = this.gameObject;
		}
		StealthMode = true;
		
		CritterEscape.Alarmed = false;
	}
	
	/// <summary>
	/// StealthMode lasts 7 s: the footprints exist for the first 5.5 s, and stealth ends 1.5 s
	/// after they are removed. The colour flicker runs separately in GhostTimer on GhostTime's
	/// schedule.
	/// </summary>
	IEnumerator Ghost()
	{
		AddPoofEffect();
		
		ActivateGhostTimer();
		if( StealthPrints == null )
		{
			StealthPrints = (GameObject) Instantiate( Resources.Load( "Effects/StealthFootprints" ) );
			StealthPrints.GetComponent< StealthFootprints >().Owner = this.gameObject;
		}
		StealthMode = true;
		
		CritterEscape.Alarmed = false;
		
		yield return new WaitForSeconds( 5.5f );
		
		if( StealthPrints != null )
		{
			Destroy( StealthPrints );
		}
		
		yield return new WaitForSeconds( 1.5f );
		
		StealthMode = false;
	}
	
	void ActivateGhostTimer()
	{
		if( StealthMode )
		{
			StopCoroutine( "GhostTimer" );
		}
		StartCoroutine( "GhostTimer" );
	}
	
	/// <summary>
	/// Applies GhostColor, waits GhostTime - 1.5 s, then alternates between BaseColor and
	/// GhostColor for 1.5 s, ending on BaseColor. With the starting GhostTime of 5, that is 3.5 s +
	/// 1.5 s = 5 s. A GhostTime of 1.5 or less skips the wait.
	/// </summary>
	IEnumerator GhostTimer()
	{
		SetMaterialColor( GhostColor );
		if( GhostTime > 1.5f )
		{
			yield return new WaitForSeconds( GhostTime - 1.5f );
		}
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( BaseColor );
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( GhostColor );
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( BaseColor );
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( GhostColor );
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( BaseColor );
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( GhostColor );
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( BaseColor );
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( GhostColor );
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( BaseColor );
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( GhostColor );
		yield return new WaitForSeconds( 0.1f );
		SetMaterialColor( BaseColor );
		yield return new WaitForSeconds( 0.05f );
		SetMaterialColor( GhostColor );
		yield return new WaitForSeconds( 0.05f );
		SetMaterialColor( BaseColor );
		yield return new WaitForSeconds( 0.05f );
		SetMaterialColor( GhostColor );
		yield return new WaitForSeconds( 0.05f );
		SetMaterialColor( BaseColor );
		yield return new WaitForSeconds( 0.05f );
		SetMaterialColor( GhostColor );
		yield return new WaitForSeconds( 0.05f );
		SetMaterialColor( BaseColor );
		yield return new WaitForSeconds( 0.05f );
		SetMaterialColor( GhostColor );
		yield return new WaitForSeconds( 0.05f );
		SetMaterialColor( BaseColor );
	}
	
	/// <summary>
	/// Sets GhostTime to 7 and restarts HulkTimer, so Hulk form lasts 7 s: 5.5 s at full size plus
	/// the 1.5 s HulkRevertRoutine. A running timer or revert is stopped first, so a second pickup
	/// extends the form instead of letting it shrink partway.
	/// </summary>
	public void ActivateCrystalPower()
	{
		if( !HasDied && !InfiniHulkActive && !MightyMuckActive )
		{
			if( HulkMode )
			{
				StopCoroutine( "HulkTimer" );
				StopCoroutine( "HulkRevertRoutine" );
			}
			AddPoofEffect();
			
			GhostTime = 7f;
			HulkMode = true;
			
			StartCoroutine( "HulkTimer" );
		}
	}
	
	/// <summary>
	/// Same as ActivateCrystalPower but with GhostTime 2, giving 0.5 s at full size plus the 1.5 s
	/// revert. It adds no poof and is not blocked by MightyMuck, but HulkOn then keeps the Hulk
	/// model hidden.
	/// </summary>
	public void ActivateMinorCrystalPower()
	{
		if( !HasDied && !InfiniHulkActive )
		{
			if( HulkMode )
			{
				StopCoroutine( "HulkTimer" );
				StopCoroutine( "HulkRevertRoutine" );
			}
			
			GhostTime = 2f;
			HulkMode = true;
			
			StartCoroutine( "HulkTimer" );
		}
	}
	
	/// <summary>
	/// Permanent Hulk form: stops the timers and shows the Hulk model. InfiniHulkActive then blocks
	/// both crystal pickups.
	/// </summary>
	public void ActivateInfiniHulk()
	{
		if( HulkMode )
		{
			StopCoroutine( "HulkTimer" );
			StopCoroutine( "HulkRevertRoutine" );
		}
		InfiniHulkActive = true;
		
		AddPoofEffect();
		
		HulkMode = true;
		
		HulkOn();
	}
	
	/// <summary>
	/// Switches to the MightyMuck model for good. It ends Hulk form and sets the Infini hulk and
	/// lightning flags so those pickups are ignored. It also swaps the playing music clip, keeping
	/// the old one in LastActiveTheme, adds the dash trail and sets BonusSpeed 17 and AttackRange
	/// 55.
	/// </summary>
	public void ActivateMightyMuck()
	{
		if( HulkMode )
		{
			StopCoroutine( "HulkTimer" );
			StopCoroutine( "HulkRevertRoutine" );
			HulkOff();
		}
		
		CritterEscape.IsPlayingNonLevelTheme = true;
		MightyMuckActive = true;
		InfiniHulkActive = true;
		InfiniLightningActive = true;

		DisableRenderers( CachedCritterRenderers );
		DisableRenderers( HelmetRenderers );
		DisableRenderers( CachedHulkRenderers );
		EnableRenderers( CachedMightyMuckRenderers );

		if( CritterEscape.Game.ActiveTheme != null )
		{
			
			CritterEscape.Game.LastActiveTheme = CritterEscape.Game.ActiveTheme.clip;
			CritterEscape.Game.ActiveTheme.clip = CritterEscape.sMightyMuckTheme;
			// Volume follows the music setting; the clip still plays when music is off.
			if( CritterEscape.Setting_MusicEnabled )
			{
				CritterEscape.Game.ActiveTheme.volume = 1f;
			}
			else
			{
				CritterEscape.Game.ActiveTheme.volume = 0f;
			}
			CritterEscape.Game.ActiveTheme.Play();
		}

		AddPoofEffect();
		
		if( DashTrail == null )
		{
			DashTrail = CachedTransform.FindChild( "Trailbone" ).gameObject.AddComponent< TrailRenderer >();
			DashTrail.startWidth = 4f;
			DashTrail.endWidth = 0f;
			DashTrail.time = 1f;
			DashTrail.material = (Material) Resources.Load( "Effects/DashMat" );
		}
		
		BonusSpeed = 17f;
		AttackRange = 55f;
	}
	
	/// <summary>
	/// Shows the Hulk model in place of the critter and helmet; does nothing after death or under
	/// MightyMuck.
	/// </summary>
	void HulkOn()
	{
		if( !HasDied && !MightyMuckActive )
		{
			DisableRenderers( CachedCritterRenderers );
			DisableRenderers( HelmetRenderers );
			EnableRenderers( CachedHulkRenderers );
		}
	}
	
	/// <summary>
	/// Always hides the Hulk model. In plain form it restores the critter and helmet, then
	/// reapplies the welk hat state that matches DisguiseMode.
	/// </summary>
	void HulkOff()
	{
		DisableRenderers( CachedHulkRenderers );
		if( !MightyMuckActive )
		{
			EnableRenderers( CachedCritterRenderers );
			EnableRenderers( HelmetRenderers );
			if( DisguiseMode )
			{
				HatOn();
			}
			else
			{
				HatOff();
			}
		}
	}
	
	/// <summary>
	/// Shows the Hulk model at full scale, holds for GhostTime - 1.5 s and then hands off to
	/// HulkRevert. With a GhostTime of 1.5 or less, the revert starts at once.
	/// </summary>
	IEnumerator HulkTimer()
	{
		HulkOn();
		HulkScale( 1f );
		if( GhostTime > 1.5f )
		{
			yield return new WaitForSeconds( GhostTime - 1.5f );
		}
		HulkRevert();
	}
	
	/// <summary>
	/// Stops the timer and any revert in progress, then starts the shrink from the beginning.
	/// </summary>
	public void HulkRevert()
	{
		StopCoroutine( "HulkTimer" );
		StopCoroutine( "HulkRevertRoutine" );
		StartCoroutine( "HulkRevertRoutine" );
	}
	
	/// <summary>
	/// Ends Hulk form at once, with no shrink or flicker; the death and triforce sequences use
	/// this.
	/// </summary>
	public void HulkStop()
	{
		StopCoroutine( "HulkTimer" );
		StopCoroutine( "HulkRevertRoutine" );
		HulkMode = false;
		HulkOff();
	}
	
	/// <summary>
	/// Shrinks the Hulk model from 0.98 to 0.7 over eight 0.1 s steps, then flickers between Hulk
	/// and critter and ends on the critter. That takes 0.8 + 0.3 + 0.4 = 1.5 s in all, which is why
	/// the timers wait GhostTime - 1.5. HulkMode is cleared only at the end.
	/// </summary>
	IEnumerator HulkRevertRoutine()
	{
		yield return new WaitForSeconds( 0.1f );
		HulkScale( 0.98f );
		yield return new WaitForSeconds( 0.1f );
		HulkScale( 0.95f );
		yield return new WaitForSeconds( 0.1f );
		HulkScale( 0.92f );
		yield return new WaitForSeconds( 0.1f );
		HulkScale( 0.9f );
		yield return new WaitForSeconds( 0.1f );
		HulkScale( 0.85f );
		yield return new WaitForSeconds( 0.1f );
		HulkScale( 0.8f );
		yield return new WaitForSeconds( 0.1f );
		HulkScale( 0.75f );
		yield return new WaitForSeconds( 0.1f );
		HulkScale( 0.7f );
		yield return new WaitForSeconds( 0.1f );
		HulkOff();
		yield return new WaitForSeconds( 0.1f );
		HulkOn();
		yield return new WaitForSeconds( 0.1f );
		HulkOff();
		yield return new WaitForSeconds( 0.05f );
		HulkOn();
		yield return new WaitForSeconds( 0.05f );
		HulkOff();
		yield return new WaitForSeconds( 0.05f );
		HulkOn();
		yield return new WaitForSeconds( 0.05f );
		HulkOff();
		yield return new WaitForSeconds( 0.05f );
		HulkOn();
		yield return new WaitForSeconds( 0.05f );
		HulkOff();
		yield return new WaitForSeconds( 0.05f );
		HulkOn();
		yield return new WaitForSeconds( 0.05f );
		HulkOff();
		
		HulkMode = false;
		if( DisguiseMode )
		{
			HatOn();
		}
		else
		{
			HatOff();
		}
	}
	
	/// <summary>
	/// Only the Hulk model is scaled; HulkTimer resets it to 1 on each activation.
	/// </summary>
	void HulkScale( float scale )
	{
		CachedHulkModel.transform.localScale = new Vector3( scale, scale, scale );
	}
	
	/// <summary>
	/// Applies a colour to the critter, helmet and Hulk renderers, skipping null entries. An alpha
	/// other than 1 selects the transparent shader and its _MyColor property; an alpha of exactly 1
	/// selects the opaque shader and _Color. Helmet renderers change only when they already use one
	/// of these two shaders, so hat materials on other shaders keep their look.
	/// </summary>
	public void SetMaterialColor( Color theColor )
	{
		foreach( Renderer rend in CachedCritterRenderers )
		{
			if( rend != null )
			{
				if( theColor.a != 1f )
				{
					rend.material.shader = UnlitAlphaShader;
					rend.material.SetColor( "_MyColor", theColor );
				}
				else
				{
					rend.material.shader = UnlitShader;
					rend.material.SetColor( "_Color", theColor );
				}
			}
		}

		foreach( Renderer rend in HelmetRenderers )
		{
			if( rend != null )
			{
				if( rend.material.shader == UnlitAlphaShader || rend.material.shader == UnlitShader )
				{
					if( theColor.a != 1f )
					{
						rend.material.shader = UnlitAlphaShader;
						rend.material.SetColor( "_MyColor", theColor );
					}
					else
					{
						rend.material.shader = UnlitShader;
						rend.material.SetColor( "_Color", theColor );
					}
				}
			}
		}

		foreach( Renderer rend in CachedHulkRenderers )
		{
			if( rend != null )
			{
				if( theColor.a != 1f )
				{
					rend.material.shader = UnlitAlphaShader;
					rend.material.SetColor( "_MyColor", theColor );
				}
				else
				{
					rend.material.shader = UnlitShader;
					rend.material.SetColor( "_Color", theColor );
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns pHulkHit above the target, raised by the height of its collider bounds, and parents
	/// it to the target so it follows it.
	/// </summary>
	public void HulkAttack( Transform target )
	{
		GameObject hit = (GameObject) Instantiate( pHulkHit, target.position + Vector3.up * target.collider.bounds.size.y, Quaternion.identity );
		hit.transform.parent = target.transform;
	}
	
	/// <summary>
	/// Holds the player with Stunned and a destination at its own position for 0.3 s, then sets
	/// IDLE.
	/// </summary>
	IEnumerator DoHulkAttack()
	{
		Stunned = true;
		SetDestination( CachedTransform.position );
		SetAnimation( CEPlayer.AnimationStates.ATTACK );
		yield return new WaitForSeconds( 0.3f );
		SetAnimation( CEPlayer.AnimationStates.IDLE );
		Stunned = false;
	}
	
	/// <summary>
	/// Plays a state on each model that applies. The MightyMuck and Hulk branches do not return, so
	/// the critter model below is also updated unless a grab is playing. Nothing happens while
	/// IsFrozen is set. Run clip rates are (Speed + BonusSpeed) / RunSpeed, and the critter's rate
	/// is also multiplied by SpeedMod.
	/// </summary>
	public void SetAnimation( AnimationStates anim )
	{
		if( !IsFrozen )
		{
			if( MightyMuckActive )
			{
				switch( anim )
				{
				case CEPlayer.AnimationStates.IDLE:
					CachedMightyMuckModel.animation.CrossFade( "idle", 0.15f );
					break;
				case CEPlayer.AnimationStates.RUN:
					CachedMightyMuckModel.animation[ "run" ].speed = ( Speed + BonusSpeed ) / RunSpeed;
					CachedMightyMuckModel.animation.Play( "run" );
					break;
				}
			}
			
			if( HulkMode )
			{
				switch( anim )
				{
				case CEPlayer.AnimationStates.IDLE:
					CachedHulkModel.animation.CrossFade( "combat_idle", 0.15f );
					break;
				case CEPlayer.AnimationStates.RUN:
					CachedHulkModel.animation[ "run" ].speed = ( Speed + BonusSpeed ) / RunSpeed;
					CachedHulkModel.animation.Play( "run" );
					break;
				}
			}
			
			if( !IsGrabbing )
			{
				switch( anim )
				{
				case CEPlayer.AnimationStates.DEATH:
					if( WasMelted )
					{
						CachedCritterModel.animation.Play( "sink" );
					}
					else if( WasBurned )
					{
						CachedCritterModel.animation.Play("burned");
					}
					else if( WasSliced )
					{
						CachedCritterModel.animation.Play( "zapped" );
					}
					else
					{
						CachedCritterModel.animation.Play( "death" );
					}
					break;
				case CEPlayer.AnimationStates.IDLE:
					// The scared clips are used when assailants remain and the player is neither
					// disguised nor gaseous.
					if( !DisguiseMode && !GaseousMode && Assailants.Count > 0 )
					{
						CachedCritterModel.animation.Play( "scared_idle" );
					}
					else
					{
						CachedCritterModel.animation.CrossFade( "idle", 0.15f );
					}
					break;
				case CEPlayer.AnimationStates.RUN:
					// Example: Speed 10, BonusSpeed 0, SpeedMod 0.4 and RunSpeed 10 give theScale
					// 0.4, so walk plays at rate 1.2. Above 0.5, the animation cross-fades to run
					// instead.
					float theScale = ( Speed + BonusSpeed ) *  SpeedMod / RunSpeed;
					CachedCritterModel.animation[ "walk" ].speed = theScale + 0.8f;
					CachedCritterModel.animation[ "run" ].speed = theScale;
					CachedCritterModel.animation[ "scared_run" ].speed = theScale;
					if( !DisguiseMode && !GaseousMode && Assailants.Count > 0 )
					{
						CachedCritterModel.animation.Play( "scared_run" );
					}
					else if( CritterEscape.CurrentChapter == 6 )
					{
						// Chapter 6 uses the frolick clip at 1.3 times the run rate, but a pending
						// grab request is served first.
						CachedCritterModel.animation[ "frolick" ].speed = theScale * 1.3f;
						if( WantsToGrab )
						{
							WantsToGrab = false;
							// Range(1, 4) on ints returns 1 to 3, so grab_1, grab_2 or grab_3 is
							// chosen; the seed is bumped before each draw.
							UnityEngine.Random.seed += 1;
							CachedCritterModel.animation.CrossFade( "grab_" + UnityEngine.Random.Range( 1, 4 ), 0.1f );
							StartCoroutine( "GrabTimer" );
						}
						else if( theScale > 0.5f )
						{
							CachedCritterModel.animation.CrossFade( "frolick", 0.1f );
						}
						else
						{
							CachedCritterModel.animation.CrossFade( "walk", 0.1f );
						}
					}
					else
					{
						if( theScale > 0.5f )
						{
							CachedCritterModel.animation.CrossFade( "run", 0.15f );
						}
						else
						{
							CachedCritterModel.animation.CrossFade( "walk", 0.15f );
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Requests made during a grab are ignored, so they cannot queue up.
	/// </summary>
	public void SetWantsToGrab()
	{
		if( !IsGrabbing )
		{
			WantsToGrab = true;
		}
	}
	
	IEnumerator GrabTimer()
	{
		IsGrabbing = true;
		yield return new WaitForSeconds( 0.6f );
		IsGrabbing = false;
	}

	/// <summary>
	/// Freezes animation, drops Hulk form and shows the plain critter in place of the MightyMuck
	/// visuals. It mounts t on TriforceBone at a fixed local pose while the triforce clip plays and
	/// the player faces the camera. In path-drawing mode the route is cleared so the player stops
	/// following it.
	/// </summary>
	public void DoTriforceAnim( Transform t )
	{
		IsFrozen = true;
		HulkStop();
		if( MightyMuckActive )
		{
			DisableRenderers( CachedMightyMuckRenderers );
			DisableRenderers( CachedHulkRenderers );
			EnableRenderers( CachedCritterRenderers );
			EnableRenderers( HelmetRenderers );
			WelkHat.enabled = false;
		}
		
		Speed = 0f;
		CachedCritterModel.animation.Play( "triforce" );
		t.parent = TriforceBone;
		t.localPosition = new Vector3( -0.88f, -0.97f, -0.16f );
		t.localEulerAngles = new Vector3( 50.2f, 6.76f, 56.4f );
		
		FacePoint( Camera.main.transform.position );
		
		if( CritterEscape.CameraController != null )
		{
			CritterEscape.CameraController.AnimateTriforceZoom();
		}
		
		if( CritterEscape.ControlScheme == CritterEscape.ControlSchemes.PathDrawing )
		{
			CritterEscape.ActiveLineDrawer.Path.Clear();
			CritterEscape.ActiveLineDrawer.CamTarget.renderer.enabled = false;
			CritterEscape.ActiveLineDrawer.UpdateCritterPath();
		}
	}
	
	/// <summary>
	/// Same as DoTriforceAnim but without the camera zoom.
	/// </summary>
	public void DoBonusTriforceAnim( Transform t )
	{
		IsFrozen = true;
		HulkStop();
		if( MightyMuckActive )
		{
			DisableRenderers( CachedMightyMuckRenderers );
			DisableRenderers( CachedHulkRenderers );
			EnableRenderers( CachedCritterRenderers );
			EnableRenderers( HelmetRenderers );
			WelkHat.enabled = false;
		}
		
		Speed = 0f;
		CachedCritterModel.animation.Play( "triforce" );
		t.parent = TriforceBone;
		t.localPosition = new Vector3( -0.88f, -0.97f, -0.16f );
		t.localEulerAngles = new Vector3( 50.2f, 6.76f, 56.4f );
		
		FacePoint( Camera.main.transform.position );
		
		if( CritterEscape.ControlScheme == CritterEscape.ControlSchemes.PathDrawing )
		{
			CritterEscape.ActiveLineDrawer.Path.Clear();
			CritterEscape.ActiveLineDrawer.CamTarget.renderer.enabled = false;
			CritterEscape.ActiveLineDrawer.UpdateCritterPath();
		}
	}

	/// <summary>
	/// Runs the same sequence through a coroutine that undoes it after 3 s. It is started by name
	/// with an argument so the Transform reaches the coroutine.
	/// </summary>
	public void DoTriforceAnimTemp( Transform t )
	{
		StartCoroutine( "ActivateDoTriforceAnimTemp", t );
	}

	/// <summary>
	/// Saves Speed before zeroing it so it can be restored after 3 s. On resume, t is destroyed,
	/// and either the MightyMuck model is shown again or permanent Hulk form is reapplied, because
	/// HulkStop above ended it.
	/// </summary>
	IEnumerator ActivateDoTriforceAnimTemp( Transform t )
	{
		float spd = Speed;
		IsFrozen = true;
		Speed = 0f;
		HulkStop();
		if( MightyMuckActive )
		{
			DisableRenderers( CachedMightyMuckRenderers );
			DisableRenderers( CachedHulkRenderers );
			EnableRenderers( CachedCritterRenderers );
			EnableRenderers( HelmetRenderers );
			WelkHat.enabled = false;
		}

		CachedCritterModel.animation.Play( "triforce" );
		t.parent = TriforceBone;
		t.localPosition = new Vector3( -0.88f, -0.97f, -0.16f );
		t.localEulerAngles = new Vector3( 50.2f, 6.76f, 56.4f );

		FacePoint( Camera.main.transform.position );

		if( CritterEscape.CameraController != null )
		{
			CritterEscape.CameraController.AnimateZoomToCritter( 3f );
		}
		
		if( CritterEscape.ControlScheme == CritterEscape.ControlSchemes.PathDrawing )
		{
			CritterEscape.ActiveLineDrawer.Path.Clear();
			CritterEscape.ActiveLineDrawer.CamTarget.renderer.enabled = false;
			CritterEscape.ActiveLineDrawer.UpdateCritterPath();
		}

		yield return new WaitForSeconds( 3f );
		Destroy( t.gameObject );
		IsFrozen = false;
		Speed = spd;

		if( MightyMuckActive )
		{
			DisableRenderers( CachedCritterRenderers );
			DisableRenderers( HelmetRenderers );
			DisableRenderers( CachedHulkRenderers );
			EnableRenderers( CachedMightyMuckRenderers );
		}
		else if( InfiniHulkActive )
		{
			ActivateInfiniHulk();
		}
	}
	
	/// <summary>
	/// Spawns the shared poof prefab 2 units from the player toward the camera, parented so it
	/// travels with the player.
	/// </summary>
	void AddPoofEffect()
	{
		GameObject poof = ( GameObject ) Instantiate( CritterEscape.PoofPrefab );

		//Billboard toward the camera
		Vector3 CamDir = ( Camera.main.transform.position - CachedTransform.position ).normalized;
		poof.transform.position = CachedTransform.position + CamDir * 2f;

		poof.transform.parent = CachedTransform;
	}

	/// <summary>
	/// Loads Effects/Transform and spawns it at the player's position, parented to the player.
	/// </summary>
	void AddTransformEffect()
	{
		GameObject poof = ( GameObject ) Instantiate( Resources.Load( "Effects/Transform" ) );
		poof.transform.position = CachedTransform.position;

		poof.transform.parent = CachedTransform;
	}
	
	/// <summary>
	/// Loops until death, chapter 5 or MightyMuck, and once it exits nothing in this class restarts
	/// it. While the effective speed is above 0.7, it plays a step and waits 0.3 × RunSpeed /
	/// (Speed + BonusSpeed) s, so faster movement gives more frequent steps. Hulk steps add a 0.2 ×
	/// ratio wait, which is 0.5 s per step when the ratio is 1. At lower speeds it checks again
	/// next frame.
	/// </summary>
	IEnumerator FootstepsRoutine()
	{
		while( !HasDied && CritterEscape.CurrentChapter != 5 && !MightyMuckActive )
		{
			if( ( Speed + BonusSpeed ) * SpeedMod > 0.7f )
			{
				float spdRatio = RunSpeed / ( ( Speed + BonusSpeed ) );
				// Silent while idle, in stealth, outside gameplay or with the Ninja hat, but the
				// wait below still applies.
				if( !IsIdle && !StealthMode && CritterEscape.GameplayActive && CritterEscape.ActiveHat != "Ninja" )
				{
					if( HulkMode )
					{
						isHulkStep1 = !isHulkStep1;
						if( isHulkStep1 )
						{
							CritterEscape.PlaySound ( sHulkStep1, Vector3.zero );
						}
						else
						{
							CritterEscape.PlaySound ( sHulkStep2, Vector3.zero );
						}
						yield return new WaitForSeconds( 0.2f * spdRatio );
					}
					else
					{
						CritterEscape.PlaySound ( GetRandomFootStep (), Vector3.zero, 0.45f );
					}
				}

				yield return new WaitForSeconds( 0.3f * spdRatio );
			}
			else
			{
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Range(1, 6) on ints returns 1 to 5, one value per footstep clip, so the default case is not
	/// reached for these values.
	/// </summary>
	AudioClip GetRandomFootStep()
	{
		UnityEngine.Random.seed += 1;
		int rand = UnityEngine.Random.Range( 1, 6 );
		
		switch( rand )
		{
		case 1:
			return sFootstep1;
		case 2:
			return sFootstep2;
		case 3:
			return sFootstep3;
		case 4:
			return sFootstep4;
		case 5:
			return sFootstep5;
		default:
			return sFootstep5;
		}
	}
	
	public override void OnEnterFrame()
	{
		base.OnEnterFrame();
		if( CritterEscape.CurrentChapter == 6 )
		{
			// In chapter 6 the player casts 10 units down against the collision and static layers
			// and tilts to the ground normal, keeping its current yaw.
			int theMask = 1 << REGame.CollisionLayer;
			theMask |= 1 << REGame.StaticObjectsLayer;
			RaycastHit Hit;
			if( Physics.Raycast ( CachedTransform.position, -CachedTransform.up, out Hit, 10f, theMask ) )
			{
				Quaternion TheRotation = Quaternion.FromToRotation( Vector3.up, Hit.normal );
				CachedTransform.rotation = TheRotation * Quaternion.AngleAxis( CachedTransform.rotation.eulerAngles.y, Vector3.up );
			}
		}
		
		// Until the first move, the level start time keeps being reset to now and paused time to
		// 0, so the level clock starts at first movement.
		if( !hasMoved )
		{
			CritterEscape.TimeLevelStarted = Time.time;
			CritterEscape.TimeLevelPaused = 0f;
		}
	}
	
	/// <summary>
	/// Moves along the flattened, normalized direction at (Speed + BonusSpeed) × SpeedMod units per
	/// second through the character controller.
	/// </summary>
	public override void AdvanceTowardPoint ( Vector3 thePosition )
	{
		Vector3 theDirection = ( thePosition - CachedTransform.position );
		theDirection.y = 0f;
		theDirection.Normalize ();
		
		if ( RotatesTowardDestination )
		{
			TurnTowardPoint ( thePosition );
		}
		
		if ( CC )
		{
			// Path drawing and chapter 6 use a plain move with no blocking check.
			if( CritterEscape.ControlScheme == CritterEscape.ControlSchemes.PathDrawing || CritterEscape.CurrentChapter == 6 )
			{
				CC.Move ( theDirection*(Speed + BonusSpeed)*SpeedMod*Time.deltaTime );
			}
			else
			{//TURNING
				// Otherwise the move is checked for blocking. MagAmount is the squared distance
				// actually moved divided by the squared distance requested. Below 0.9, a second
				// move along the achieved direction adds 0.7 × DistMod × (1 - MagAmount). Example:
				// requesting 1 and moving 0.5 gives 0.25, so an extra 0.525 follows. Both totals
				// count the requested distance. If DistMod is 0, the ratio is not a number, the
				// comparison fails and no second move is made.
				Vector3 CurrentPos = CachedTransform.position;
				float DistMod = ( ( Speed + BonusSpeed )*SpeedMod*Time.deltaTime );
				CC.Move ( theDirection*DistMod );
				CritterEscape.TotalDistanceTraveled += DistMod;

				DistanceTraveled += DistMod;
				float MagFinal = Mathf.Abs( ( CachedTransform.position - CurrentPos ).sqrMagnitude );
				float MagAmount = ( ( MagFinal ) / ( DistMod*DistMod ) );
				
				if( MagAmount < 0.9f )
				{
					Vector3 NormalDir = ( CachedTransform.position - CurrentPos ).normalized;
					CC.Move( NormalDir*0.7f*DistMod*( 1f - MagAmount ) );
				}
			}
		}
	}

	/// <summary>
	/// Removes the previous hat's effects (except on the first call) and records the new name in
	/// CritterEscape.ActiveHat. It then swaps in the hat prefab and applies the hat's side effects:
	/// a music theme, a critter material, an EnemyViewMod, +4 Speed or the goggles HUD flag.
	/// Unknown names fall back to the basic hat and the base theme.
	/// </summary>
	public void ActivateHat( string type )
	{
		if( !FirstHatLoad )
		{
			// Runs before ActiveHat is overwritten, so it still names the old hat.
			DeactivateHat( CritterEscape.ActiveHat );
		}
		FirstHatLoad = false;

		CritterEscape.ActiveHat = type;

		Dictionary< string, string > FData = new Dictionary< string, string >();
		FData.Add ( "Hat", type );

		switch( type )
		{
		case "Clown":
			SwitchHats( "Hats/hat_clown_prefab" );
			CritterEscape.SetTheme( CritterEscape.sClownTheme );
			break;
		case "Cowboy":
			SwitchHats( "Hats/hat_cowboy_prefab" );
			CritterEscape.SetTheme( CritterEscape.sCowboyTheme );
			break;
		case "Fire":
			SwitchHats( "Hats/hat_fire_prefab" );
			break;
		case "Fruit":
			SwitchHats( "Hats/hat_fruit_prefab" );
			CritterEscape.SetTheme( CritterEscape.sFruitTheme );
			break;
		case "Hazmat":
			SwitchHats( "Hats/hat_hazmat_prefab" );
			if( PrimaryCritterRenderer != null )
			{
				PrimaryCritterRenderer.material = Resources.Load( "Hats/Materials/hat_hazmat_crittermat" ) as Material;
			}
			break;
		case "Headphones":
			SwitchHats( "Hats/hat_headphones_prefab" );
			CritterEscape.SetTheme( CritterEscape.sHeadphonesTheme );
			break;
		case "Kilowatt":
			SwitchHats( "Hats/hat_kilowatt_prefab" );
			break;
		case "Nerd":
			SwitchHats( "Hats/hat_nerd_prefab" );
			break;
		case "Ninja":
			SwitchHats( "Hats/hat_ninja_prefab" );
			if( PrimaryCritterRenderer != null )
			{
				PrimaryCritterRenderer.material = Resources.Load( "Hats/Materials/hat_ninja_mat" ) as Material;
			}
			CritterEscape.EnemyViewMod = 0.8f;
			break;
		case "Tophat":
			SwitchHats( "Hats/hat_tophat_prefab" );
			CritterEscape.SetTheme( CritterEscape.sTophatTheme );
			break;
		case "Viking":
			SwitchHats( "Hats/hat_viking_prefab" );
			CritterEscape.SetTheme( CritterEscape.sVikingTheme );
			break;
		case "Winged":
			SwitchHats( "Hats/hat_winged_prefab" );
			// Reversed by the -4 in DeactivateHat, so switching hats keeps Speed balanced.
			Speed += 4f;
			// Helmet already refers to the new hat here, because SwitchHats replaced it.
			WingedHatParticleScript script = Helmet.GetComponent< WingedHatParticleScript >();
			if( script != null )
			{
				script.Owner = CachedTransform;
			}
			break;
		case "Ninjette":
			SwitchHats( "Hats/hat_ninjette_prefab" );
			CritterEscape.SetTheme( CritterEscape.sNinjetteTheme );
			break;
		case "Brutus":
			SwitchHats( "Hats/hat_brutus_prefab" );
			CritterEscape.SetTheme( CritterEscape.sBrutusTheme );
			break;
		case "Santa":
			SwitchHats( "Hats/hat_santa_prefab" );
			CritterEscape.SetTheme( CritterEscape.sHolidayTheme );
			break;
		case "Pirate":
			SwitchHats( "Hats/hat_pirate_prefab" );
			CritterEscape.SetTheme( CritterEscape.sPirateTheme );
			break;
		case "Goggles":
			SwitchHats( "Hats/hat_nvg_prefab" );
			HUD.CrystalGogglesActive = true;
			break;
		default:
			SwitchHats( "Hats/hat_basic_prefab" );
			// Chapter 6 hides the basic helmet, as OnInitialized does.
			if( CritterEscape.CurrentChapter == 6 )
			{
				DisableRenderers( HelmetRenderers );
			}
			CritterEscape.SetThemeToBase();
			break;
		}
	}

	/// <summary>
	/// Undoes the side effects that ActivateHat gave the named hat: the base theme, the base
	/// critter material, EnemyViewMod 1, Speed -4 or the goggles flag. Hats without side effects,
	/// and unknown names, need nothing undone.
	/// </summary>
	void DeactivateHat( string type )
	{
		Debug.Log( "Deactivating Hat: " + type );
		switch( type )
		{
		case "Clown":
			CritterEscape.SetThemeToBase();
			break;
		case "Cowboy":
			CritterEscape.SetThemeToBase();
			break;
		case "Fire":
			break;
		case "Fruit":
			CritterEscape.SetThemeToBase();
			break;
		case "Hazmat":
			if( PrimaryCritterRenderer != null )
			{
				PrimaryCritterRenderer.material = BaseCritterMaterial;
			}
			break;
		case "Headphones":
			CritterEscape.SetThemeToBase();
			break;
		case "Kilowatt":
			break;
		case "Nerd":
			break;
		case "Ninja":
			if( PrimaryCritterRenderer != null )
			{
				PrimaryCritterRenderer.material = BaseCritterMaterial;
			}
			CritterEscape.EnemyViewMod = 1f;
			break;
		case "Tophat":
			CritterEscape.SetThemeToBase();
			break;
		case "Viking":
			CritterEscape.SetThemeToBase();
			break;
		case "Winged":
			Speed -= 4f;
			break;
		case "Ninjette":
			CritterEscape.SetThemeToBase();
			break;
		case "Brutus":
			CritterEscape.SetThemeToBase();
			break;
		case "Santa":
			CritterEscape.SetThemeToBase();
			break;
		case "Pirate":
			CritterEscape.SetThemeToBase();
			break;
		case "Goggles":
			HUD.CrystalGogglesActive = false;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Replaces Helmet with a new instance of the prefab at path, copying its position, rotation,
	/// parent and name, then rebuilds HelmetRenderers. Does nothing if there is no Helmet or the
	/// resource does not load as a GameObject.
	/// </summary>
	void SwitchHats( string path )
	{
		if ( Helmet != null )
		{
			GameObject newHelmet = Instantiate( Resources.Load( path ) ) as GameObject;

			if ( newHelmet != null )
			{
				newHelmet.transform.position = Helmet.transform.position;
				newHelmet.transform.rotation = Helmet.transform.rotation;
				newHelmet.transform.parent = Helmet.transform.parent;
				newHelmet.name = Helmet.name;
				Destroy ( Helmet.gameObject );
				
				Helmet = newHelmet;
				HelmetRenderers = Helmet.GetComponentsInChildren< Renderer >( true );
				
				// Reapplies the ghost tint and the hiding so the new hat matches the current
				// modes.
				if ( StealthMode )
				{
					SetMaterialColor( GhostColor );
				}
				
				if( HulkMode || MightyMuckActive || DisguiseMode )
				{
					DisableRenderers( HelmetRenderers );
				}
			}
		}
	}
}
