using UnityEngine;

/// <summary>
/// A seat or bed that one unit at a time can use. ALivingEntity.setUsingOccupiable sets unit, and
/// the unit's usingObject points back here while it uses it.
/// </summary>
public class Occupiable : MonoBehaviour {

    public ALivingEntity unit;

    /// <summary>
    /// A unit that has moved on to another seat still stands in unit, so the seat is taken only
    /// while that unit's usingObject is still this one.
    /// </summary>
    public bool isOccupied()
    {
        return unit != null && unit.usingObject == this;
    }
}
