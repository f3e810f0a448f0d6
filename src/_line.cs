using UnityEngine;

/// <summary>
/// One line of the tap game grid; _stage_control fills _objs with the line's tiles.
/// </summary>
public class _line : MonoBehaviour {
    public Transform[] _objs;
}
