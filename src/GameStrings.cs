/// <summary>
/// Holds player-facing text; HighRollerRequirementText is a format string whose {0} takes a credit
/// amount.
/// </summary>
public static class GameStrings
{
	public static string HighRollerRequirementText { get { return "Reach {0} credits to unlock the High Roller Room!"; } }
}
