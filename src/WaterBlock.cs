/*
 * Plain record for one water cell: its location, fill amount, shore flag and fish flag.
 */
using UnityEngine;

public class WaterBlock
{
    public Vector3 chunk;
    public Vector3 position;
    public float fillLevel;
    public bool onShore;
    public bool fish;
}
