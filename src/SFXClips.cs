/// <summary>
/// Values run from Click at 0 to RockCollision at 21, so declared order fixes each integer.
/// </summary>
public enum SFXClips
{
	Click,
	Buying,
	Bang1,
	Bang2,
	Bang3,
	Paralizing,
	RocketExplosion,
	BombExplosion,
	CatchBone,
	CatchBonus,
	AppearBone,
	AppearBonus,
	JetPack,
	GameOver,
	NewRank,
	WallsTouch1,
	WallsTouch2,
	WallsTouch3,
	Warning,
	Siren,
	AsteroidExplosion,
	RockCollision,
}
