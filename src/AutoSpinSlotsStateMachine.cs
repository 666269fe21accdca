// A screen that spins by itself (free spins).
public class AutoSpinSlotsStateMachine : SlotsStateMachine
{
	public AutoSpinSlotsStateMachine(SlotMachineView view) : base(view)
	{
		Autospinning = true;
	}
}
