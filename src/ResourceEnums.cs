/// <summary>
/// Resource indices into ResourceManager.materials.
/// </summary>
public static class ResourceEnums
{
    public enum eResources
    {
        food = 3,
    }
}
