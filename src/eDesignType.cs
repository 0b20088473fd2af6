/// <summary>
/// Names ten designation kinds, MINE to PATROL, valued 0 through 9.
/// </summary>
public enum eDesignType
{
    MINE,
    BUILD,
    FARM,
    CHOP,
    ROAD,
    HALL,
    LIVESTOCK,
    STRUCTURE,
    GUARD,
    PATROL,
}
