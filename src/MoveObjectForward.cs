using UnityEngine;

/// <summary>
/// Added to the critter when it reaches the finish pad (FinishPadTrigger): it slides straight on
/// along its facing, down into the hole, while the level fades out.
/// </summary>
public class MoveObjectForward : MonoBehaviour
{
	/// <summary>Units per second along the object's forward.</summary>
	public float Speed = 6f;
	/// <summary>Units per second downward.</summary>
	public float SinkSpeed = 2f;

	void Update()
	{
		transform.position += (transform.forward * Speed + Vector3.down * SinkSpeed) * Time.deltaTime;
	}
}
