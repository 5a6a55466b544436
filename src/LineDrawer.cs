using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The path-drawing control (added to the level object by LevelScript when that scheme is chosen):
/// a press on the screen starts a new path, dragging adds points on the ground (the critter's
/// height), releasing ends it. The critter (CEPlayer) walks the points in order and drops each one
/// it reaches; CamTarget marks the end of the path while there is one.
/// </summary>
public class LineDrawer : MonoBehaviour
{
	public bool isDrawing;
	public List<Vector3> Path = new List<Vector3>();
	/// <summary>Marker at the end of the path; its renderer is shown while a path is left.</summary>
	public GameObject CamTarget;
	/// <summary>Least distance between two points of a path.</summary>
	public float PointSpacing = 1f;

	void Awake()
	{
		CamTarget = new GameObject("CamTarget");
		CamTarget.AddComponent<MeshRenderer>().enabled = false;
	}

	void OnDestroy()
	{
		if (CamTarget != null) Destroy(CamTarget);
	}

	void Update()
	{
		if (!CritterEscape.GameplayActive || SelectController.ControlSelectionActive)
		{
			isDrawing = false;
			return;
		}

		Vector3 point;
		if (Input.GetMouseButtonDown(0) && ScreenToGround(Input.mousePosition, out point))
		{
			isDrawing = true;
			Path.Clear();
			Path.Add(point);
			// A new path starts over, so the critter aims again at its last point when it gets there.
			if (CritterEscape.Player != null) CritterEscape.Player.OnLastNode = false;
		}
		else if (isDrawing && Input.GetMouseButton(0))
		{
			if (ScreenToGround(Input.mousePosition, out point) && (point - Path[Path.Count - 1]).magnitude >= PointSpacing)
			{
				Path.Add(point);
			}
		}
		else if (isDrawing)
		{
			isDrawing = false;
		}

		UpdateCritterPath();
	}

	/// <summary>Shows the end marker at the last point of what is left of the path, or hides it.</summary>
	public void UpdateCritterPath()
	{
		if (CamTarget == null) return;
		if (Path.Count == 0)
		{
			CamTarget.renderer.enabled = false;
			return;
		}
		CamTarget.transform.position = Path[Path.Count - 1];
		CamTarget.renderer.enabled = true;
	}

	/// <summary>Where the screen point meets the flat ground at the critter's height.</summary>
	bool ScreenToGround(Vector3 screenPoint, out Vector3 point)
	{
		point = Vector3.zero;
		Camera cam = Camera.main;
		if (cam == null) return false;
		Ray ray = cam.ScreenPointToRay(screenPoint);
		float groundY = CritterEscape.Player != null ? CritterEscape.Player.CachedTransform.position.y : 0f;
		if (Mathf.Abs(ray.direction.y) < 1e-5f) return false;
		float distance = (groundY - ray.origin.y) / ray.direction.y;
		if (distance < 0f) return false;
		point = ray.origin + ray.direction * distance;
		return true;
	}
}
