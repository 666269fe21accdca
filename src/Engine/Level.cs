/*
 * A level's settings as plain properties; a spin adds bet times ExpSpinMultiplier to experience,
 * and LevelNum gates bets.
 */
namespace Engine
{
	public class Level
	{
		public int LevelNum { get; set; }
		public double ExpRequired { get; set; }
		public string DialogType { get; set; }
		public double CreditGrant { get; set; }
		public double DailyBonus { get; set; }
		public double ExpSpinMultiplier { get; set; }
		public double LowBalanceThreshold0 { get; set; }
		public double WinPointsOnCollect { get; set; }
	}
}
