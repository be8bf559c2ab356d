/*
 * Sound clip identifiers with explicit values grouped by kind, leaving unused integers between
 * groups; None is zero.
 */
namespace Assets.Scripts.Helpers.Audio
{
	public enum AudioClipType
	{
		None = 0,
		
		/// <summary>
		/// BlockAppear1 to BlockAppear5 take consecutive values 10 to 14.
		/// </summary>
		BlockAppear1 = 10,
		BlockAppear2 = 11,
		BlockAppear3 = 12,
		BlockAppear4 = 13,
		BlockAppear5 = 14,

		BlockDisappear = 20,
		
		MainMenu = 30,

		/// <summary>
		/// The row explosion values 40, 45, 50 and 51 are unevenly spaced; each stays as written.
		/// </summary>
		RowExplode12 = 40,
		RowExplode34 = 45,
		RowExplode46 = 50,
		RowExplode7Plus = 51,
		
		OneStarAppear = 59,
		StarAppear = 60,
		StarPoint = 65,

		BlocksContact = 70,

		BombDrop = 80,
		BombContact = 85,
		BombExplosion = 90,
		BombFuse = 95,

		LiquidCrash = 100,
		LiquidFlow = 105,

		Amazing = 106,
		Awesome = 107,
		Fantastic = 108,
		Perfect = 109,
		Super = 110,

		Badge = 115,

		GameOver = 120,
		HighScore = 130,

		PliqLogo = 150,
		PurpleCell = 160,

		WaCBomb = 165
	}
}
