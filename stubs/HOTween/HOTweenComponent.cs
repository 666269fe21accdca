// Stand-in for HOTween's Visual Editor component (a scene component holding editor-made tweens; none here).
using UnityEngine;

public class HOTweenComponent : MonoBehaviour
{
}
