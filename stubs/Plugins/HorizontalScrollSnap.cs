// Stands in for HorizontalScrollSnap, the uGUI page-snapping scroll plug-in the chapter and level
// select screens use: a small working replacement of only the members the game calls (StartPage,
// Initialize, TargetPage). Pages are the active children of the content object (this object's first
// child), laid side by side one page width apart; page numbers are one-based. A horizontal
// mouse/touch swipe of a fifth of the screen width moves one page.
using UnityEngine;

public class HorizontalScrollSnap : MonoBehaviour
{
	private int startPage = 1;
	private int targetPage = 1;
	private bool initialized;
	private bool dragging;
	private float dragStartX;

	/// <summary>One-based page shown when Initialize runs (clamped to the pages present).</summary>
	public int StartPage { set { startPage = value; } }

	/// <summary>One-based page being shown or scrolled to.</summary>
	public int TargetPage { get { return targetPage; } }

	private Transform Content { get { return transform.childCount > 0 ? transform.GetChild(0) : transform; } }

	private float PageWidth
	{
		get
		{
			RectTransform rt = transform as RectTransform;
			float w = rt != null ? rt.rect.width : 0f;
			return w > 0f ? w : Screen.width;
		}
	}

	private int PageCount
	{
		get
		{
			int count = 0;
			foreach (Transform child in Content)
				if (child.gameObject.activeSelf) count++;
			return count;
		}
	}

	/// <summary>Lays out the pages and jumps to StartPage.</summary>
	public void Initialize()
	{
		Transform content = Content;
		float width = PageWidth;
		int index = 0;
		foreach (Transform child in content)
		{
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(index * width, child.localPosition.y, child.localPosition.z);
			index++;
		}
		initialized = true;
		GoTo(startPage);
	}

	private void GoTo(int page)
	{
		targetPage = Mathf.Clamp(page, 1, Mathf.Max(1, PageCount));
		Transform content = Content;
		if (content != transform)
			content.localPosition = new Vector3(-(targetPage - 1) * PageWidth, content.localPosition.y, content.localPosition.z);
	}

	private void Update()
	{
		if (!initialized) return;
		if (Input.GetMouseButtonDown(0)) { dragging = true; dragStartX = Input.mousePosition.x; }
		if (dragging && Input.GetMouseButtonUp(0))
		{
			dragging = false;
			float dx = Input.mousePosition.x - dragStartX;
			if (Mathf.Abs(dx) >= Screen.width / 5f) GoTo(targetPage + (dx < 0 ? 1 : -1));
		}
	}
}
