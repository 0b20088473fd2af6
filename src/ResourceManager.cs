using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Holds the count of each resource, the wealth they add up to and the recent food trend. materials
/// and keepInStorage stay null until Start runs.
/// </summary>
public class ResourceManager : AManager<ResourceManager>
{
    public List<int> listIndexSword;
    public List<int> listIndexPolearm;
    public List<int> listIndexBow;
    public List<int> listIndexArrowBest;
    public List<int> listIndexArrowWorst;
    public List<int> listIndexArrowFire;
    public List<int> listIndexPickaxe;
    public List<int> listIndexAxe;
    public List<int> listIndexHammer;
    public List<int> listIndexHoe;
    public List<int> listIndexFishingPole;
    public List<int> listIndexShears;
    public List<int> listIndexKnife;
    public List<int> listIndexCrook;
    public List<int> listIndexChainHelm;
    public List<int> listIndexPlateHelm;
    public List<int> listIndexTunic;
    public List<int> listIndexChainChest;
    public List<int> listIndexPlateChest;
    public List<int> listIndexBoots;
    public List<int> listIndexShield;
    public List<int> listIndexLadder;
    public List<int> listIndexTorch;
    public List<int> listIndexFood;
    public System.Collections.Generic.List<int>[] requestTable { get; private set; }

    public int wealth;

    /// <summary>
    /// Count of every resource.
    /// </summary>
    public int[] materials;


    /// <summary>
    /// What resources the user has specifically requested you don't put into storage.
    /// </summary>
    public int[] keepInStorage;

    public Transform[] resourceObjects;
    public Transform[] buildObjects;

    public int lastFood;
    public List<int> foodDifference;
    public float foodProduction;

    public float [] currentStored;


    public List<int> barrelResources;
    public List<int> buildingResources;
    public List<int> miningResources;
    public List<int> miscResources;
    public List<int> wheatResources;
    public List<int> weaponResources;
    public List<int> armorResources;
    public List<int> toolResources;
    public List<int> woodResources;

    public List<List<int>> storageLists;


	// Use this for initialization
    void Start()
    {
        // Both arrays have 150 slots, one per resource index, so every resource index must be
        // below 150.
        materials = new int[150];
        keepInStorage = new int[150];

        // Slot 0 is an empty list, so the category lists sit at indices 1 to 9 in this order. The
        // inspector lists are added by reference.
        storageLists = new List<List<int>>();
        storageLists.Add(new List<int>());
        storageLists.Add(barrelResources);
        storageLists.Add(buildingResources);
        storageLists.Add(miningResources);
        storageLists.Add(woodResources);
        storageLists.Add(wheatResources);
        storageLists.Add(weaponResources);
        storageLists.Add(armorResources);
        storageLists.Add(toolResources);
        storageLists.Add(miscResources);

        // Each bench's items sit at consecutive slots counted from its build-object ID, so an ID
        // plus its offset must stay below 33. Slots never assigned stay null.
        requestTable = new List<int>[33];
        requestTable[(int)eBuildObjectID.workBenchWeapon_ID] = listIndexSword;
        requestTable[(int)eBuildObjectID.workBenchWeapon_ID + 1] = listIndexPolearm;
        requestTable[(int)eBuildObjectID.workBenchWeapon_ID + 2] = listIndexBow;
        requestTable[(int)eBuildObjectID.workBenchWeapon_ID + 3] = listIndexArrowBest;
        requestTable[(int)eBuildObjectID.workBenchTools_ID] = listIndexPickaxe;
        requestTable[(int)eBuildObjectID.workBenchTools_ID + 1] = listIndexAxe;
        requestTable[(int)eBuildObjectID.workBenchTools_ID + 2] = listIndexHammer;
        requestTable[(int)eBuildObjectID.workBenchTools_ID + 3] = listIndexHoe;
        requestTable[(int)eBuildObjectID.workBenchTools_ID + 4] = listIndexFishingPole;
        requestTable[(int)eBuildObjectID.workBenchTools_ID + 5] = listIndexShears;
        requestTable[(int)eBuildObjectID.workBenchTools_ID + 6] = listIndexKnife;
        requestTable[(int)eBuildObjectID.workBenchTools_ID + 7] = listIndexCrook;
        requestTable[(int)eBuildObjectID.tailorTable_ID] = listIndexChainHelm;
        requestTable[(int)eBuildObjectID.tailorTable_ID + 1] = listIndexPlateHelm;
        requestTable[(int)eBuildObjectID.tailorTable_ID + 2] = listIndexTunic;
        requestTable[(int)eBuildObjectID.tailorTable_ID + 3] = listIndexChainChest;
        requestTable[(int)eBuildObjectID.tailorTable_ID + 4] = listIndexPlateChest;
        requestTable[(int)eBuildObjectID.tailorTable_ID + 5] = listIndexBoots;
        requestTable[(int)eBuildObjectID.tailorTable_ID + 6] = listIndexShield;
        requestTable[(int)eBuildObjectID.workBenchBuild_ID] = listIndexLadder;
        requestTable[(int)eBuildObjectID.workBenchBuild_ID + 1] = listIndexTorch;

        requestTable[(int)eBuildObjectID.millStone_ID] = listIndexFood;
    }

	// Update is called once per frame
    void Update()
    {
        // Storage totals are rebuilt from scratch every frame.
        UpdateStored();
    }

    /// <summary>
    /// Sets every resource to 999.
    /// </summary>
    public void CheatResources() {
        for(int i = 0; i < materials.Length; i++) {
            materials[i] = 999;
        }
    }

    /// <summary>
    /// Add the resource and the wealth.
    /// </summary>
    /// <param name="index">the index of the resource</param>
    /// <param name="count">how much of it added</param>
    public void AddResource(int index, int count) {
        // Wealth grows by worth times count: 3 items of worth 5 add 15. resourceObjects[index]
        // must hold a Resource component.
        materials[index] += count;
        wealth += resourceObjects[index].GetComponent<Resource>().worth * count;
    }


    /// <summary>
    /// Updates the stored values of each type of resource to match what is currently in your storage bins.
    /// </summary>
    public void UpdateStored() {
        // Zeroed first because the loop below only adds.
        for(int i =0; i < currentStored.Length; i++) {
            currentStored[i] = 0;            
        }

        for(int i =0; i < materials.Length; i++) {
            // Skips empty counts and slots with no object. Each Resource.storageIndex must be a
            // valid index into currentStored.
            if(materials[i] > 0 && resourceObjects[i] != null) {
                currentStored[resourceObjects[i].GetComponent<Resource>().storageIndex] += materials[i] * resourceObjects[i].GetComponent<Resource>().mass;
            }
        }

        //round all of the storages since mass is a decimal and can put us at 11.1111 etc etc
        for(int i = 0; i < currentStored.Length; i++) {
            // For example, 10 items of mass 1.11 give 11.1, which is stored as 11.
            currentStored[i] = Mathf.Round(currentStored[i]);
        }
    }

    /// <summary>
    /// Reduces the resources by a count.
    /// </summary>
    /// <param name="index">the index of the resource</param>
    /// <param name="count">how much to remove</param>
    /// <param name="reduceWealth">whether or not to take off the worth of the item</param>
    public void ReduceResource(int index, int count, bool reduceWealth = true)
    {
            // Wealth drops by the full count even when fewer items were held, because the clamp to
            // zero only happens afterwards.
            materials[index] -= count;
            if (reduceWealth)
                wealth -= resourceObjects[index].GetComponent<Resource>().worth * count;

            if (materials[index] < 0)
                materials[index] = 0;
    }

    public void CalculateFoodProduction()
    {
        // Each call adds one entry for the change in food since the last call. Only the newest 8
        // entries are kept.
        foodDifference.Add(materials[(int)ResourceEnums.eResources.food] - lastFood);
        lastFood = materials[(int)ResourceEnums.eResources.food];
        // An empty food store adds -20 to this entry, so the average falls even when nothing
        // changed since the last call.
        if (lastFood == 0)
            foodDifference[foodDifference.Count - 1] -= 20;
        //always add into the mix, if we dropped to 0 since we didn't gain any we need to go deep
        if (foodDifference.Count > 8)
            foodDifference.RemoveAt(0);

        int total = 0;
        for (int i = 0; i < foodDifference.Count; i++)
        {
            total += foodDifference[i];
        }
        // Integer division truncates toward zero before the float is stored: changes of 5, -3 and
        // 0 give 2 / 3 = 0.
        foodProduction = (total / foodDifference.Count);

    }



    /// <summary>
    /// Saves all materials, the wealth, the food differences and the keep-in-storage values to the save file.
    /// </summary>
    /// <param name="gameFolder">Game Folder.</param>
    public string SaveGame(string gameFolder) {
        // The writer opens outside the try, so a missing save folder throws to the caller instead
        // of returning text. The path is relative to the working directory.
        StreamWriter writer = new StreamWriter("saves/" + gameFolder + "/re.sav");
        try {
            string sl = string.Empty;
            // The line order is materials, wealth, food entry count, food entries, then
            // keep-in-storage, and LoadGame reads them in that order. Each count is one character
            // offset by 128, so a count of 999 becomes character 1127. Counts of zero or more
            // never produce a line break, and values outside the char range make Convert.ToChar
            // throw.
            for (int i = 0; i < materials.Length; i++) {
                sl += Convert.ToChar(materials[i] + 128);
            }
            writer.WriteLine(sl);

            sl = wealth.ToString();
            writer.WriteLine(sl);

            sl = foodDifference.Count.ToString();
            writer.WriteLine(sl);

            sl = string.Empty;
            for (int i = 0; i < foodDifference.Count; i++) {
                // This leaves a trailing '/'. LoadGame ignores it because it parses only the saved
                // count.
                sl = sl + foodDifference[i] + "/";
            }
            writer.WriteLine(sl);


            sl = string.Empty;
            for (int i = 0; i < keepInStorage.Length; i++) {
                sl += Convert.ToChar(keepInStorage[i] + 128);
            }
            writer.WriteLine(sl);

            writer.Flush();
            writer.Close();
            // An empty string means success. Otherwise the exception text is returned.
            return string.Empty;
        } catch (System.Exception e) {
            writer.Close();
            Debug.Log(e);
            return e.ToString();
        }
    }

    /// <summary>
    /// Loads the game with the passed in game folder name.
    /// </summary>
    /// <param name="gameFolder">Game folder name.</param>
    public void LoadGame(string gameFolder) {
        StreamReader reader = File.OpenText("saves/" + gameFolder + "/re.sav");
        string sl = reader.ReadLine();
        for (int i = 0; i < materials.Length; i++) {
            // The first line must have at least as many characters as materials has slots.
            materials[i] = sl[i] - 128;
        }

        wealth = int.Parse(reader.ReadLine());

        int length = int.Parse(reader.ReadLine());

        string foodDiffLine = reader.ReadLine();
        string[] vars = foodDiffLine.Split("/"[0]);
        // Entries are appended to the current list, so it must be empty before loading or the
        // values are counted twice.
        for (int i = 0; i < length; i++) {
            foodDifference.Add(int.Parse(vars[i]));
        }

        // A file with no final line leaves keepInStorage unchanged.
        if ((sl = reader.ReadLine()) != null) {
            for (int i = 0; i < keepInStorage.Length; i++) {
                keepInStorage[i] = sl[i] - 128;
            }
        }

        reader.Close();

        // The next CalculateFoodProduction then measures change from the loaded amount.
        lastFood = materials[(int)ResourceEnums.eResources.food];

        int total = 0;
        for (int i = 0; i < foodDifference.Count; i++) {
            total += foodDifference[i];
        }
        // With no saved entries, foodProduction keeps its previous value.
        if (foodDifference.Count != 0)
            foodProduction = (total / foodDifference.Count);
        
    }
}
