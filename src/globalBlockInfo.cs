/// <summary>
/// Block ids as GetBlockAtPosition returns them.
/// </summary>
public static class globalBlockInfo
{
    public enum eBlocks
    {
        scaffolding = 61,
    }
}
