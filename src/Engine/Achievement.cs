namespace Engine
{
	// A quest's progress, handed to the quest-complete dialog.
	public class Achievement
	{
	}
}

namespace Engine.Config
{
	// An achievement's definition, shown by the achievement info dialog.
	public class Achievement
	{
	}
}
