/// <summary>
/// Block ids as ChunkManager stores them in BlockData.blockType. Positive ids are the blocks that
/// BlockProperties registers; the crops and the fence, scaffolding and track tiles are object
/// tiles with negative ids, which ChunkManager gives a scene object (ids below Air and above
/// -90); ids of -90 and below are markers that have no object and never block sight.
/// </summary>
public enum ETileType
{
    Air = 0,
    Grass = 1,
    Shrub = 2,
    Dirt = 5,
    Sand = 6,
    Stone = 8,
    Granite = 9,

    Slab62 = 62,
    Slab63 = 63,
    Slab64 = 64,
    Slab65 = 65,

    /// <summary>
    /// OreCoal..MagmaBlock is one range; a broken block in it reports its own id.
    /// </summary>
    OreCoal = 66,
    OreCopper = 67,
    OreTin = 68,
    OreIron = 69,
    Dark = 70,
    MagmaBlock = 71,

    Water = 80,

    /// <summary>
    /// Crops run contiguously from Cotton up to HalfWheat.
    /// </summary>
    HalfWheat = -1,
    Wheat = -2,
    HalfPotato = -3,
    Potato = -4,
    HalfTurnip = -5,
    Turnip = -6,
    HalfPumpkin = -7,
    Pumpkin = -8,
    HalfFlax = -9,
    Flax = -10,
    HalfCarrot = -11,
    Carrot = -12,
    HalfCorn = -13,
    Corn = -14,
    HalfCotton = -15,
    Cotton = -16,

    /// <summary>
    /// AddBlock stores these under the block ids 19, 60, 75 and 76.
    /// </summary>
    fence_post = -17,
    Scaffolding = -18,
    minetracks = -19,
    curved_minetracks = -20,

    /// <summary>
    /// Walked through as air.
    /// </summary>
    hitBoxCorrector = -97,
    /// <summary>
    /// An empty cell that cannot be walked on; also a farm block's "not planted" state.
    /// </summary>
    hitBoxOnly = -99,
    /// <summary>
    /// Counts as empty space but is never walkable.
    /// </summary>
    Mountain = -100,
}
