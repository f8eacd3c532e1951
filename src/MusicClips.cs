/// <summary>
/// Values run from Menu at 0 to NONE at 6, which comes last.
/// </summary>
public enum MusicClips
{
	Menu,
	Flight1,
	Flight2,
	Flight3,
	Danger,
	EndGame,
	NONE,
}
