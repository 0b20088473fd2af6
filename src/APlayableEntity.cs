/*
 * Models a player-controlled unit: its gender, the professions it owns and which one is active,
 * its trait preferences, and five equipment slots (two hands plus helm, chest and boots) held as
 * instantiated GameObjects. Equip methods move an item between the inventory and a slot, while the
 * Set methods only destroy or create the slot object and parent it to a hand bone or to the
 * entity. Switching profession swaps the model and avatar, and setModel then finds the hand bones
 * again and re-attaches held weapons. getSaveLine writes slash-separated fields that loadSaveLine
 * reads back in the same order before passing the rest to the base class. The nested Preferences
 * class packs traits into a bit mask indexed by a static name list that must be set up per save or
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;

public abstract class APlayableEntity : ALivingEntity
{
    public enum Animations
    {
        Gather, Hunt
    }

    public enum Gender
    {
        Male,
        Female
    }

    //role specific attributes
    public Gender                               gender;

    public float? workPercent;

    /// <summary>
    /// Active profession. It is null until the first addProfession call, and every path in this
    /// class that sets it takes a value from the professions dictionary.
    /// </summary>
    protected AProfession                       profession;
    /// <summary>
    /// Owned professions keyed by their runtime type, so a unit holds at most one profession of
    /// each class.
    /// </summary>
    public Dictionary<Type, AProfession>        professions { get; private set; }
    /// <summary>
    /// Cache for getProfessions; set back to null whenever the dictionary changes so it is rebuilt
    /// on the next request.
    /// </summary>
    private AProfession[]                       sortedProfessions;

    /// <summary>
    /// Created once in the constructor and never replaced; loadSaveLine only resets its contents.
    /// </summary>
    public Preferences preferences { get; private set; }


    //Weapons
    public Transform weaponBoneR { get; protected set; }

    public Transform weaponBoneL { get; protected set; }

    public GameObject weaponR { get; protected set; }

    public GameObject weaponL { get; protected set; }

    public GameObject armorHelm;

    public GameObject armorChest;

    public GameObject armorBoots;

    public HashSet<AWorkTask> taskBlackList
    {
        get; private set;
    }

    public APlayableEntity()
    {
        professions = new Dictionary<Type, AProfession>();
        preferences = new Preferences();
        taskBlackList = new HashSet<AWorkTask>();
    }

    public override float CalculateCourage()
    {
        float result = base.CalculateCourage();

        // If both traits are set, only courageous applies, because the else branch makes the two
        // adjustments exclusive.
        if(preferences["trait.courageous"])
        {
            result += 2f;
        }
        else if(preferences["trait.cowardly"])
        {
            result -= 2f;
        }

        // Right-hand codes 1 and 2 each add 2 and left-hand code 7 adds 1, so weapons add at most
        // 3.
        if(weaponR != null && weaponR.GetComponent<Equipment>() != null && weaponR.GetComponent<Equipment>().type == 1)
        {// long sword
            result += 2f;
        }

        if(weaponR != null && weaponR.GetComponent<Equipment>() != null && weaponR.GetComponent<Equipment>().type == 2)
        {// axe
            result += 2f;
        }

        if(weaponL != null && weaponL.GetComponent<Equipment>() != null && weaponL.GetComponent<Equipment>().type == 7)
        {// shield
            ++result;
        }

        // Each worn armour piece adds its damageReduction and each empty slot counts as 1, so a
        // unit with no armour reaches hpCount 3.
        float hpCount = 0f;
        if(armorHelm != null)
        {
            hpCount += armorHelm.GetComponent<Equipment>().damageReduction;
        }
        else
        {
            ++hpCount;
        }

        if(armorChest != null)
        {
            hpCount += armorChest.GetComponent<Equipment>().damageReduction;
        }
        else
        {
            ++hpCount;
        }

        if(armorBoots != null)
        {
            hpCount += armorBoots.GetComponent<Equipment>().damageReduction;
        }
        else
        {
            ++hpCount;
        }

        // Example: no armour gives (3 - 3) / 0.7 = 0; a helm with damageReduction 0.3 and nothing
        // else gives hpCount 2.3, which adds 1.0; pieces whose reduction is above 1 make this term
        // negative.
        result += (3 - hpCount) / 0.7f;

        return result;
    }

    /// <summary>
    /// Returns false and changes nothing when a profession of the same runtime type is already
    /// owned. The first profession added also becomes active, which replaces the model and avatar.
    /// </summary>
    public bool addProfession(AProfession p)
    {
        if(!professions.ContainsKey(p.GetType()))
        {
            professions.Add(p.GetType(), p);

            if(profession == null)
            {
                setProfession(p);
            }

            sortedProfessions = null;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Refuses to drop the active profession and returns false. Otherwise it returns true, even
    /// when no profession of that type was owned. An active profession must exist before this is
    /// called.
    /// </summary>
    public bool removeProfession(Type t)
    {
        if(profession.GetType() == t)
        {
            return false;
        }

        professions.Remove(t);

        sortedProfessions = null;
        return true;
    }

    public AProfession getProfession()
    {
        return profession;
    }

    /// <summary>
    /// Lookup uses the exact runtime type as the key, so asking for a base class does not find an
    /// owned subclass.
    /// </summary>
    public AProfession getProfession<T>() where T : AProfession
    {
        return getProfession(typeof(T));
    }

    public AProfession getProfession(Type t)
    {
        AProfession result;
        // TryGetValue leaves result null when the type is missing, so a missing profession yields
        // null instead of an exception.
        professions.TryGetValue(t, out result);
        return result;
    }

    /// <summary>
    /// Returns the shared cached array, so a caller that changes its elements affects what later
    /// callers get until the cache is reset.
    /// </summary>
    public AProfession[] getProfessions()
    {
        if(sortedProfessions == null)
        {
            sortedProfessions = professions.Values.ToArray();
            // Array.Sort without a comparer orders the elements by their own IComparable
            // implementation.
            Array.Sort(sortedProfessions);
        }
        return sortedProfessions;
    }

    /// <summary>
    /// After the base model swap, finds the hand and pelvis bones by fixed hierarchy paths.
    /// FindChild gives null when a path is absent, and the weapon for that hand is then left where
    /// it was.
    /// </summary>
    public override void setModel(Transform model)
    {
        base.setModel(model);
        //Weapons
        weaponBoneL = getModel().FindChild("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Neck/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand");
        weaponBoneR = getModel().FindChild("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/weapon1");
        mainBone = getModel().FindChild("Bip01/Bip01 Pelvis");

        // Weapons follow a model change by being re-parented to the new hand bone at zero offset
        // with the bone's local rotation. Armour is parented to the entity itself, so it needs no
        // move here.
        if(weaponR != null && weaponBoneR != null)
        {
            weaponR.transform.parent = weaponBoneR.transform;
            weaponR.transform.localPosition = Vector3.zero;
            weaponR.transform.localRotation = weaponBoneR.transform.localRotation;
        }

        if(weaponL != null && weaponBoneL != null)
        {
            weaponL.transform.parent = weaponBoneL.transform;
            weaponL.transform.localPosition = Vector3.zero;
            weaponL.transform.localRotation = weaponBoneL.transform.localRotation;
        }
    }

    public bool setProfession<T>() where T : AProfession
    {
        return setProfession(typeof(T));
    }

    /// <summary>
    /// Returns false when no profession of that type is owned. On success it switches profession,
    /// sends every equipped item back to the inventory, and then interrupts the unit with a task
    /// that empties the inventory.
    /// </summary>
    public bool setProfession(Type t)
    {
        AProfession prof = getProfession(t);

        if(prof == null)
        {
            return false;
        }

        setProfession(prof);

        // By this point setProfession(p) has already moved the weapons onto the new model;
        // UnequipAll now returns them and all armour to the inventory.
        UnequipAll();

        interruptTask(new TaskEmptyInventory(this));

        return true;
    }

    /// <summary>
    /// Interrupts the current task before switching, then loads the model and avatar that match the
    /// gender. Unlike the public overloads it leaves equipment in place; loadSaveLine uses this
    /// overload.
    /// </summary>
    private void setProfession(AProfession p)
    {
        interruptTask();
        profession = p;
        setModel(p.getModel(gender == Gender.Female));
        setAvatar(p.getAvatar(gender == Gender.Female));
    }


    [Obsolete("StopAllWork is deprecated, use interruptTask instead.")]
    public void StopAllWork()
    {
        interruptTask();
    }

    /// <summary>
    /// Gets the inventory weight.
    /// </summary>
    /// <returns>The inventory weight.</returns>
    public override float GetInventoryWeight()
    {
        // Adds the mass of each occupied slot to the inventory weight. Empty slots and slot
        // objects without a Resource component add nothing.
        float result = inventory.getWeight();


        if(weaponR != null)
        {
            Resource res = weaponR.GetComponent<Resource>();
            if(res != null)
            {
                result += res.mass;
            }
        }

        if(weaponL != null)
        {
            Resource res = weaponL.GetComponent<Resource>();
            if(res != null)
            {
                result += res.mass;
            }
        }

        if(armorHelm != null)
        {
            Resource res = armorHelm.GetComponent<Resource>();
            if(res != null)
            {
                result += res.mass;
            }
        }

        if(armorChest != null)
        {
            Resource res = armorChest.GetComponent<Resource>();
            if(res != null)
            {
                result += res.mass;
            }
        }

        if(armorBoots != null)
        {
            Resource res = armorBoots.GetComponent<Resource>();
            if(res != null)
            {
                result += res.mass;
            }
        }

        return result;
    }

    /// <summary>
    /// Unequips all.
    /// </summary>
    public void UnequipAll()
    {
        // Each Equip call with null puts the current item back into the inventory as one unit and
        // destroys its object; all five calls return false in this case.
        EquipHelm(null);
        EquipHandL(null);
        EquipHandR(null);
        EquipChest(null);
        EquipBoots(null);
    }

    /// <summary>
    /// Set the right hand resource
    /// </summary>
    /// <param name="r">Resource.</param>
    public void SetHandR(Resource r)
    {
        //Find if object exists
        if(weaponR != null)
        {
            // Destroys the old object first, so calling this with null simply empties the hand.
            UnityEngine.Object.Destroy(weaponR);
            weaponR = null;
        }

        //Set new object
        if(r != null)
        {
            // Spawns a copy of r's GameObject rather than using r itself. The inventory is not
            // touched, so the Equip methods handle counts. weaponBoneR must already have been
            // found by setModel.
            weaponR = UnityEngine.Object.Instantiate(r.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            weaponR.transform.parent = weaponBoneR.transform;
            weaponR.transform.localPosition = Vector3.zero;
            weaponR.transform.localRotation = weaponBoneR.transform.localRotation;
        }
    }


    /// <summary>
    /// Set the left hand resource
    /// </summary>
    /// <param name="r">Resource.</param>
    public void SetHandL(Resource r)
    {
        //Find if object exists
        if(weaponL != null)
        {
            UnityEngine.Object.Destroy(weaponL);
            weaponL = null;
        }

        //Set new object
        if(r != null)
        {
            // Same as the right hand but attached to weaponBoneL, which setModel must have found.
            weaponL = UnityEngine.Object.Instantiate(r.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            weaponL.transform.parent = weaponBoneL.transform;
            weaponL.transform.localPosition = Vector3.zero;
            weaponL.transform.localRotation = weaponBoneL.transform.localRotation;
        }
    }


    /// <summary>
    /// Set the helm resource
    /// </summary>
    /// <param name="r">Resource.</param>
    public void SetHelm(Resource r)
    {
        //Find if object exists
        if(armorHelm != null)
        {
            UnityEngine.Object.Destroy(armorHelm);
            armorHelm = null;
        }

        //Set new object
        if(r != null)
        {
            armorHelm = UnityEngine.Object.Instantiate(r.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            // Armour is parented to the entity's transform, not to a bone.
            armorHelm.transform.parent = transform;
        }
    }


    /// <summary>
    /// Set the chest resource
    /// </summary>
    /// <param name="r">Resource.</param>
    public void SetChest(Resource r)
    {
        //Find if object exists
        if(armorChest != null)
        {
            UnityEngine.Object.Destroy(armorChest);
            armorChest = null;
        }

        //Set new object
        if(r != null)
        {
            armorChest = UnityEngine.Object.Instantiate(r.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            armorChest.transform.parent = transform;
        }
    }


    /// <summary>
    /// Set the boots resource
    /// </summary>
    /// <param name="r">Resource.</param>
    public void SetBoots(Resource r)
    {
        //Find if object exists
        if(armorBoots != null)
        {
            UnityEngine.Object.Destroy(armorBoots);
            armorBoots = null;
        }

        //Set new object
        if(r != null)
        {
            armorBoots = UnityEngine.Object.Instantiate(r.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            armorBoots.transform.parent = transform;
        }
    }


    /// <summary>
    /// Equips head
    /// </summary>
    /// <param name="r">Resource.</param>
    public bool EquipHelm(Resource r)
    {
        // If the same resource index is already worn, nothing changes and the call counts as a
        // success.
        if(r != null && armorHelm != null && r.resourceIndex == armorHelm.GetComponent<Resource>().resourceIndex)
        {
            return true;
        }
        //Unequip if something exists
        if(armorHelm != null)
        {
            // The old helm goes back to the inventory before the new one is checked. If the equip
            // below fails, the slot is left empty and the method returns false.
            inventory.Add(armorHelm.GetComponent<Resource>().resourceIndex, 1);
            SetHelm(null);
        }

        //Equip if possible
        if(r != null && r.GetComponent<Equipment>().type == 3)
        {     //3 –> helm
            // Equips only when one unit of that index can be taken out of the inventory; otherwise
            // the slot stays empty.
            if(inventory.Remove(r.resourceIndex))
            {
                // The slot gets a fresh copy of the ResourceManager object at r's index, not r
                // itself, so r can be any Resource with that index.
                SetHelm(AManager<ResourceManager>.getInstance().resourceObjects[r.resourceIndex].GetComponent<Resource>());
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Equips chest
    /// </summary>
    /// <param name="r">Resource.</param>
    public bool EquipChest(Resource r)
    {
        if(r != null && armorChest != null && r.resourceIndex == armorChest.GetComponent<Resource>().resourceIndex)
        {
            return true;
        }
        //Unequip if something exists
        if(armorChest != null)
        {
            inventory.Add(armorChest.GetComponent<Resource>().resourceIndex, 1);
            SetChest(null);
        }

        //Equip if possible
        if(r != null && r.GetComponent<Equipment>().type == 4)
        {     //4 –> chest
            // Same flow as EquipHelm, with type code 4 required.
            if(inventory.Remove(r.resourceIndex))
            {
                SetChest(AManager<ResourceManager>.getInstance().resourceObjects[r.resourceIndex].GetComponent<Resource>());
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Equips boots
    /// </summary>
    /// <param name="r">Resource.</param>
    public bool EquipBoots(Resource r)
    {
        if(r != null && armorBoots != null && r.resourceIndex == armorBoots.GetComponent<Resource>().resourceIndex)
        {
            return true;
        }
        //Unequip if something exists
        if(armorBoots != null)
        {
            inventory.Add(armorBoots.GetComponent<Resource>().resourceIndex, 1);
            SetBoots(null);
        }

        //Equip if possible
        if(r != null && r.GetComponent<Equipment>().type == 5)
        {     //5 –> boots
            // Same flow as EquipHelm, with type code 5 required.
            if(inventory.Remove(r.resourceIndex))
            {
                SetBoots(AManager<ResourceManager>.getInstance().resourceObjects[r.resourceIndex].GetComponent<Resource>());
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Equips the right hand
    /// </summary>
    /// <param name="r">Resource.</param>
    public bool EquipHandR(Resource r)
    {
        if(r != null && weaponR != null && r.resourceIndex == weaponR.GetComponent<Resource>().resourceIndex)
        {
            return true;
        }
        //Unequip if something exists
        if(weaponR != null)
        {
            inventory.Add(weaponR.GetComponent<Resource>().resourceIndex, 1);
            SetHandR(null);
        }

        //Equip if possible
        if(r != null)
        {
            // The right hand accepts codes 1, 2 and 6 and the left hand accepts 1, 2 and 7, so
            // code 6 fits only the right hand and code 7 only the left.
            if((r.GetComponent<Equipment>().type == 1 || r.GetComponent<Equipment>().type == 6 || r.GetComponent<Equipment>().type == 2))
            {     //1,2,6 –> hand
                if(inventory.Remove(r.resourceIndex))
                {
                    SetHandR(AManager<ResourceManager>.getInstance().resourceObjects[r.resourceIndex].GetComponent<Resource>());
                    return true;
                }

            }
        }
        return false;
    }


    /// <summary>
    /// Equips the left hand.
    /// </summary>
    /// <param name="r">Resource.</param>
    public bool EquipHandL(Resource r)
    {
        if(r != null && weaponL != null && r.resourceIndex == weaponL.GetComponent<Resource>().resourceIndex)
        {
            return true;
        }
        //Unequip if something exists
        if(weaponL != null)
        {
            inventory.Add(weaponL.GetComponent<Resource>().resourceIndex, 1);
            SetHandL(null);
        }

        //Equip if possible
        if(r != null)
        {
            if((r.GetComponent<Equipment>().type == 1 || r.GetComponent<Equipment>().type == 2 ||
                r.GetComponent<Equipment>().type == 7))
            {     //1,2,7 –> hand
                if(inventory.Remove(r.resourceIndex))
                {
                    // A rejected type code or an item missing from the inventory still leaves the
                    // left hand empty, because the old item was returned above.
                    SetHandL(AManager<ResourceManager>.getInstance().resourceObjects[r.resourceIndex].GetComponent<Resource>());
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Fields in order: gender, profession name, preference mask, one character for each slot
    /// (right hand, left hand, helm, chest, boots), then the base entity's line. An active
    /// profession must exist.
    /// </summary>
    public override string getSaveLine()
    {
        string line = string.Empty;

        // Male is written as the text of false and female as the text of true, matching the
        // isFemale read in loadSaveLine.
        line += (this.gender == Gender.Male) ? Convert.ToString(false) : Convert.ToString(true);
        line += "/";
        line += this.profession.getProfessionName();
        line += "/";
        line += preferences.getSaveLine();
        // Each slot becomes one character: resourceIndex + 128, or 128 itself when the slot is
        // empty. Example: a right-hand item with resourceIndex 5 is written as char 133.
        line += "/";

        //Weapons
        line += (this.weaponR != null) ? Convert.ToChar(this.weaponR.GetComponent<Resource>().resourceIndex + 128) : Convert.ToChar(128);
        line += "/";
        line += (this.weaponL != null) ? Convert.ToChar(this.weaponL.GetComponent<Resource>().resourceIndex + 128) : Convert.ToChar(128);
        line += "/";

        //Armor
        line += (this.armorHelm != null) ? Convert.ToChar(this.armorHelm.GetComponent<Resource>().resourceIndex + 128) : Convert.ToChar(128);
        line += "/";
        line += (this.armorChest != null) ? Convert.ToChar(this.armorChest.GetComponent<Resource>().resourceIndex + 128) : Convert.ToChar(128);
        line += "/";
        line += (this.armorBoots != null) ? Convert.ToChar(this.armorBoots.GetComponent<Resource>().resourceIndex + 128) : Convert.ToChar(128);


        // One more slash separates the base class data, so it starts after the eighth field.
        return line + "/" + base.getSaveLine();
    }

    /// <summary>
    /// Reads the fields in the order getSaveLine wrote them and puts items straight into the slots
    /// without touching the inventory. It then strips the consumed fields and passes the rest to
    /// the base loader through the same ref string.
    /// </summary>
    public override void loadSaveLine(ref string line)
    {
        String[] splitLine = line.Split('/');

        //Gender
        bool isFemale = Convert.ToBoolean(splitLine[0]);
        // Only female is applied here; a false value leaves gender as it was.
        if(isFemale)
        {
            this.gender = Gender.Female;
        }

        //Profession
        foreach(var prof in getProfessions())
        {
            // Profession is matched by name among the owned professions, so professions must be
            // added before loading. An unknown name leaves the active profession unchanged.
            if(prof.getProfessionName() == splitLine[1])
            {
                setProfession(prof);
                break;
            }
        }

        //Preferences
        preferences.loadSaveLine(splitLine[2]);

        var resManager = AManager<ResourceManager>.getInstance();

        //Weapons
        //Equipment entries are single characters, default is 128
        if(splitLine[3].Length > 1)
        {     
            // When the fourth field is longer than one character, no equipment is read:
            // removeFromLine(0, 2) is applied and the rest goes straight to the base loader.
            removeFromLine(0, 2, ref line);
            base.loadSaveLine(ref line);
            return;
        }   
        
        // Turns a slot character back into a resource index: char 133 gives 5. Index 0, which an
        // empty slot produces, is skipped. Set methods are used instead of Equip methods, so
        // nothing is taken from the inventory.
        int pos = Convert.ToInt32(splitLine[3][0]) - 128;
        Transform objectR = AManager<ResourceManager>.getInstance().resourceObjects[pos];
        if(pos != 0 && objectR != null)
        {
            SetHandR(objectR.GetComponent<Resource>());
        }

        pos = Convert.ToInt32(splitLine[4][0]) - 128;
        Transform objectL = AManager<ResourceManager>.getInstance().resourceObjects[pos];
        if(pos != 0 && objectL != null)
        {
            SetHandL(objectL.GetComponent<Resource>());
        }


        //Armor
        pos = Convert.ToInt32(splitLine[5][0]) - 128;
        Transform objectA1 = AManager<ResourceManager>.getInstance().resourceObjects[pos];
        if(pos != 0 && objectA1 != null)
        {
            SetHelm(objectA1.GetComponent<Resource>());
        }
        pos = Convert.ToInt32(splitLine[6][0]) - 128;
        Transform objectA2 = AManager<ResourceManager>.getInstance().resourceObjects[pos];
        if(pos != 0 && objectA2 != null)
        {
            SetChest(objectA2.GetComponent<Resource>());
        }
        pos = Convert.ToInt32(splitLine[7][0]) - 128;
        Transform objectA3 = AManager<ResourceManager>.getInstance().resourceObjects[pos];
        if(pos != 0 && objectA3 != null)
        {
            SetBoots(objectA3.GetComponent<Resource>());
        }

        // The base loader receives the line after removeFromLine(0, 7).
        removeFromLine(0, 7, ref line);
        base.loadSaveLine(ref line);
    }

    /// <summary>
    /// Utility class for Preferences. Preferences are traits, such as "trait.courageous"
    /// </summary>
    public class Preferences
    {
        /// <summary>
        /// Shared by every Preferences instance: the set gives fast membership checks and the list
        /// fixes each name's bit position. Both stay null until startNewSave or startNewLoad runs.
        /// </summary>
        protected static HashSet<string> _preferencesSave;
        protected static List<String> _preferencesSaveOrdered;

        /// <summary>
        /// This unit's active traits, stored lower-case by the indexer.
        /// </summary>
        protected HashSet<String> _preferences = new HashSet<string>();

        /// <summary>
        /// Keys are case-insensitive because they are lower-cased. Setting true adds a key and
        /// setting false removes it, so repeated sets change nothing.
        /// </summary>
        public bool this[string pref]
        {
            get
            {
                pref = pref.ToLower();
                return _preferences.Contains(pref);
            }
            set
            {
                pref = pref.ToLower();
                if(value)
                {
                    _preferences.Add(pref);
                }
                else
                {
                    _preferences.Remove(pref);
                }
            }
        }

        /// <summary>
        /// Encodes the traits as a decimal number in which bit i stands for the i-th name in the
        /// shared list. Names not seen before are appended to that list, so saving units one after
        /// another builds a single list for the whole save. Example: with the list
        /// [trait.courageous, trait.cowardly], a cowardly unit sets bit 1 and is written as 2.
        /// </summary>
        public string getSaveLine()
        {
            UInt64 indicator = 0;

            foreach(var pref in _preferences)
            {
                int? index;
                if(_preferencesSave.Add(pref))
                {
                    _preferencesSaveOrdered.Add(pref);
                    index = _preferencesSaveOrdered.Count - 1;
                }
                else
                {
                    index = _preferencesSaveOrdered.FindIndex(x=>x.Equals(pref));
                }
                if(index != null)
                {
                    UInt64 flag = (1UL << (int)index);
                    indicator = (indicator | flag);
                }
            }
            return Convert.ToString(indicator);
        }

        /// <summary>
        /// Clears the traits, then sets each name whose bit is on in the number; if the shared list
        /// is empty, the number is not parsed at all. Example: 2 with the list above restores
        /// trait.cowardly only.
        /// </summary>
        public void loadSaveLine(string line)
        {
            _preferences = new HashSet<string>();
            if(_preferencesSaveOrdered.Count == 0)
                return;

            UInt64 indicator = Convert.ToUInt64(line);

            for(int i = 0; i < _preferencesSaveOrdered.Count; i++)
            {
                string pref = _preferencesSaveOrdered[i];
                UInt64 flag = (1UL << i);
                if((indicator & flag) != 0)
                {
                    this[pref] = true;
                }
            }
        }

        /// <summary>
        /// Must run before the first getSaveLine of a save so all units share one fresh index list.
        /// </summary>
        public static void startNewSave()
        {
            _preferencesSave = new HashSet<string>();
            _preferencesSaveOrdered = new List<string>();
        }

        /// <summary>
        /// Joins the shared list with commas in bit order, the form startNewLoad reads to rebuild
        /// the same indices.
        /// </summary>
        public static string getPrefStringList()
        {
            string result = String.Empty;
            for(int i = 0; i < _preferencesSaveOrdered.Count; i++)
            {
                result += _preferencesSaveOrdered[i];
                if(i < _preferencesSaveOrdered.Count - 1)
                {
                    result += ",";
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the shared list from a comma-separated string, skipping empty entries and
        /// duplicates. Example: "a,,b,a" gives a = 0 and b = 1.
        /// </summary>
        public static void startNewLoad(String prefList)
        {
            _preferencesSave = new HashSet<string>();
            _preferencesSaveOrdered = new List<string>();

            string[] splits;
            if(prefList.Contains(","))
            {
                splits = prefList.Split(',');
            }
            else
            {
                splits = new[] { prefList };
            }
            for(int i = 0; i < splits.Length; i++)
            {
                if(splits[i] == string.Empty)
                    continue;

                if(_preferencesSave.Add(splits[i]))
                {
                    _preferencesSaveOrdered.Add(splits[i]);
                }
            }
        }
    }
}
