using UnityEngine;

// Machine background: GameLogic sends it messages (screen types, transitions, effects) that it may ignore.
public class BGManager : MonoBehaviour
{
}
