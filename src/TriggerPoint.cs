/// <summary>
/// Each value's name is also the effect art BGManager shows.
/// </summary>
public enum TriggerPoint
{
	StartBonusEntrance,
	StartBonusExit,
	StartProgressiveEntrance,
	StartProgressiveExit,
	StartFreeSpinEntrance,
	StartFreeSpinExit
}
