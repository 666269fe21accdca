// The play state of one screen; GameLogic finds screens by it.
public class ScreenStateMachine
{
}
