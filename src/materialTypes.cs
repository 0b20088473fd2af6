/// <summary>
/// Storage indices of the adventurer storages, compared with BuildStructure.storageIndex: the
/// weapon storage unlocks the hand slots, the armour storage the helmet, chest and boots slots,
/// and the armory stall all of them.
/// </summary>
public enum materialTypes
{
    HUNTINGLODGE = 6,
    HUMANSHOUSE = 7,
    ARMORYSTALL = 99,
}
