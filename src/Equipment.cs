using UnityEngine;

public class Equipment : MonoBehaviour {

    public int type;
    public string equipmentName; // name
    public Texture2D tile; // image for displaying in lists
    public int chanceToBreak; // the chance to break. the higher the number, the more likely it will break
    public float damageMod; // weapon damage modifier
    public float damageReduction; // armor damage reduction
    public float range; // distance that the weapon can shoot
    public int resourceIndex;

    void Start ()
    {
        
    }

    void Update ()
    {
        
    }

    /// <summary>
    /// Returns true when this piece should break, with a roll of 0 to 699 for clumsy users and 0 to
    /// 899 otherwise, so the same chanceToBreak is likelier to break for them. Example:
    /// chanceToBreak 7 gives 7/700 = 1% clumsy, 7/900 ≈ 0.78% otherwise; 0 never breaks.
    /// </summary>
    public bool CheckForBreak(bool clumsy)
    {
        if (clumsy)
        {
            if (UnityEngine.Random.Range(0, 700) < chanceToBreak)
                return true;
        }
        else
        {
            if (UnityEngine.Random.Range(0, 900) < chanceToBreak)
                return true;
        }

        return false;
    }

}
