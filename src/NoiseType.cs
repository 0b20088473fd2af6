/// <summary>
/// Lists five selectable noise kinds, valued 0 to 4 in order.
/// </summary>
public enum NoiseType
{
    Perlin,
    Billow,
    RiggedMultifractal,
    Voronoi,
    Mix
}
