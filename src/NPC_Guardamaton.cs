/// <summary>
/// A guardamaton, one of the captors that chase the critter. The HUD gives each one an edge pointer
/// of its kind (HUD.Setup); each one counts itself into the level's enemies (CritterEscape.TotalEnemies),
/// which the Bully, Clever and Showoff challenges are measured against.
/// </summary>
public class NPC_Guardamaton : CECharacter
{
	public override void OnInitialized()
	{
		base.OnInitialized();
		CritterEscape.TotalEnemies++;
	}
}
