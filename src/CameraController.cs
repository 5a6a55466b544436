using System.Collections;
using UnityEngine;

/// <summary>
/// The level camera (added to the main camera by LevelScript): follows its target at the offset it
/// had when the target was set, and zooms in on the critter for the triforce hold-up.
/// </summary>
public class CameraController : MonoBehaviour
{
	/// <summary>Share of the follow offset kept when fully zoomed in on the critter.</summary>
	public float CloseZoom = 0.4f;
	/// <summary>Seconds a zoom in or out takes.</summary>
	public float ZoomTime = 0.5f;

	Transform target;
	Vector3 offset;
	float zoom = 1f;

	void Awake()
	{
		CritterEscape.CameraController = this;
	}

	public void SetTarget(Transform newTarget)
	{
		target = newTarget;
		if (target != null) offset = transform.position - target.position;
	}

	void LateUpdate()
	{
		if (target == null) return;
		transform.position = target.position + offset * zoom;
	}

	/// <summary>Zooms in on the critter and stays there (the level ends on the hold-up).</summary>
	public void AnimateTriforceZoom()
	{
		StopCoroutine("ZoomTo");
		StopCoroutine("ZoomToCritterAndBack");
		StartCoroutine("ZoomTo", CloseZoom);
	}

	/// <summary>Zooms in on the critter, holds for the rest of duration seconds, then zooms back out.</summary>
	public void AnimateZoomToCritter(float duration)
	{
		StopCoroutine("ZoomTo");
		StopCoroutine("ZoomToCritterAndBack");
		StartCoroutine("ZoomToCritterAndBack", duration);
	}

	IEnumerator ZoomToCritterAndBack(float duration)
	{
		yield return StartCoroutine(ZoomTo(CloseZoom));
		float hold = duration - 2f * ZoomTime;
		if (hold > 0f) yield return new WaitForSeconds(hold);
		yield return StartCoroutine(ZoomTo(1f));
	}

	IEnumerator ZoomTo(float goal)
	{
		float from = zoom;
		for (float t = 0f; t < ZoomTime; t += Time.deltaTime)
		{
			zoom = Mathf.Lerp(from, goal, t / ZoomTime);
			yield return null;
		}
		zoom = goal;
	}
}
