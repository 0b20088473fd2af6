/// <summary>
/// Holder of the storage categories.
/// </summary>
public static class craftable
{
    /// <summary>
    /// Storage categories: indices into ResourceManager.storageLists and currentStored, and the
    /// values of Resource.storageIndex and BuildStructure.storageIndex.
    /// </summary>
    public enum RESOURCE_TYPE
    {
        FOODSEEDS = 1,
        BUILDING = 2,
        MINING = 3,
        WOOD = 4,
        WHEAT = 5,
        WEAPONS = 6,
        ARMOR = 7,
        TOOLS = 8,
        SUPPLIES = 9,
    }
}
