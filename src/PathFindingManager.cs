using UnityEngine;

/// <summary>
/// Sits on ChunkManager's object. While pathFinding is set, ChunkManager's search gives up 5
/// seconds after startTime (in Time.timeSinceLevelLoad).
/// </summary>
public class PathFindingManager : MonoBehaviour
{
    public float startTime;
    public bool pathFinding;
}
