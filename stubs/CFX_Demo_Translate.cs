// Stand-in for CFX_Demo_Translate of the outside effects pack, which is not here: only what
// CFX_AutoStopLoopedEffect calls (its enabled flag).
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour { }
