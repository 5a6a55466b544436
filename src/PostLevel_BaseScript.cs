/// <summary>
/// The animated intro shown behind the post-level panels (the prefabs in Resources "Intros/..."):
/// the panel calls these as it opens and as its buttons are pressed. TallyIntro, the results
/// critter, is the one intro in the code.
/// </summary>
public interface PostLevel_BaseScript
{
	void PlayIntro();
	void SpinRight();
	void SpinLeft();
	void PlayReload();
	void PlayNext();
	void PlayMain();
}
