/// <summary>
/// Implemented by a bonus view that Reset puts back to its starting state.
/// </summary>
public interface IBonusView
{
	void Reset();
}
