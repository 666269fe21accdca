// Shared by a machine's screens: the value the Exp symbol shows for the current bet.
public class SymbolViewPool
{
	static SymbolViewPool instance;

	public static SymbolViewPool Instance
	{
		get
		{
			if (instance == null)
				instance = new SymbolViewPool();
			return instance;
		}
	}

	public double ExpValue { get; set; }

	public void ChangeExpValue(double value)
	{
		ExpValue = value;
	}

	// leaving a machine drops its pool; the next machine starts a new one
	public void FlushAvailable()
	{
		if (instance == this)
			instance = null;
	}
}
