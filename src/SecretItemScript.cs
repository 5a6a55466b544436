/*
 * A hidden item that, on the player's first trigger contact, sets one of three CritterEscape flags
 * chosen by ID, plays its sound and starts the player's temporary triforce animation.
 */
using UnityEngine;

public class SecretItemScript : MonoBehaviour
{
	public int ID;
	public AudioClip sActivate;
	private Transform CachedTransform;
	private bool HasActivated = false;
	
	void Start()
	{
		CachedTransform = transform;
	}
	
	private void OnTriggerEnter(Collider obj)
	{
		if(HasActivated == false)
		{
			CEPlayer p = obj.gameObject.GetComponent<CEPlayer>();
			if(p != null)
			{
				// Set once the player touches it, so the item triggers at most once.
				HasActivated = true;
				// An ID outside 1 to 3 sets no flag but still plays the sound and animation.
				switch(ID)
				{
					case 1:
						CritterEscape.GHP1 = true;
						break;
					case 2:
						CritterEscape.GHP2 = true;
						break;
					case 3:
						CritterEscape.GHP3 = true;
						break;
				}
				CritterEscape.PlaySound(sActivate, Vector3.zero);
				CritterEscape.Player.DoTriforceAnimTemp(CachedTransform);
			}
		}
	}
}
