using System.Collections.Generic;

/// <summary>
/// A 2D particle effect made of old-GUI sprites (the title screen's snow). Destroy takes its
/// sprites off their layer.
/// </summary>
public class SelrolinParticle2dSystem
{
	public int Layer;
	public List<Sprite> Particles = new List<Sprite>();

	public void Destroy()
	{
		foreach (Sprite p in Particles)
			SpriteCollection.Remove(Layer, p);
		Particles.Clear();
	}
}
