namespace Timber_and_Stone
{
    /// <summary>
    /// Chunk dimensions that code outside ChunkManager reads. Chunks are 32 blocks wide in x and z,
    /// which normalizeCoordinates and Coordinate rely on through their shifts by 5 and masks of 31.
    /// </summary>
    public static class Chunk
    {
        public const int size = 32;
    }
}
