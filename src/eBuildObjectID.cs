/// <summary>
/// Request codes of the spare-equipment choices, and the first slot of each bench's items in
/// ResourceManager.requestTable: a bench's items follow its id at +1, +2 and so on. The inventory
/// pop-up passes the same numbers (weapons 1 to 4, tools 10 to 17, armour 20 to 26, ladder 30,
/// torch 31, food 32).
/// </summary>
public enum eBuildObjectID
{
    workBenchWeapon_ID = 1,
    workBenchTools_ID = 10,
    tailorTable_ID = 20,
    workBenchBuild_ID = 30,
    millStone_ID = 32,
}
