using UnityEngine;

// Coin effects are not drawn: the emitter only counts the coins it sent.
public class DooberEmitter : MonoBehaviour
{
	public int Emitted;

	public void Emit(int count, float duration, Rect area)
	{
		Emitted += count;
	}
}
