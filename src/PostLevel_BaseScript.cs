using UnityEngine;

/// <summary>
/// Base of the animated intro objects shown behind the post-level panels (loaded from
/// Resources "Intros/..."): the panel calls these as it opens and as its buttons are pressed.
/// Each intro overrides the moves it animates.
/// </summary>
public class PostLevel_BaseScript : MonoBehaviour
{
	public virtual void PlayIntro() { }
	public virtual void SpinRight() { }
	public virtual void SpinLeft() { }
	public virtual void PlayReload() { }
	public virtual void PlayNext() { }
	public virtual void PlayMain() { }
}
