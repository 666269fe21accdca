using Engine;

/// <summary>
/// Swapped index.
/// </summary>
public class SwappedIndex {
	/// <summary>
	/// No defaults are set, so SymbolOverride starts null and the int overrides start at 0.
	/// </summary>
	public int Source;
	public int Target;
	public Symbol SymbolOverride;
	public int SubPartOverride;
	public int TotalPartsOverride;
	public int DimensionPartsOverride;
}

/// <summary>
/// Sticky swapped index.
/// </summary>
public class StickySwappedIndex {
	public int Source;
	public Symbol SwappedSymbol;
}
