/// <summary>
/// Names the five modal modes; Off is the default value.
/// </summary>
public enum ModalMode
{
	Off,
	Blocked,
	Dialog,
	UI,
	Machine
}
