using UnityEngine;

/// <summary>
/// Describes a type of resource and additional state
/// </summary>
public class Resource : MonoBehaviour {

	public int resourceIndex;
	public int objIndex;
	
	public Texture2D tile;
	public string resourceName;
	public int worth;
	public float mass;
	
	public int block;
	public int blockHealth;
	public float flamability;
	public string craftedName;
	public float craftTime;
	public string[] workshopTags;
	public string[] crafters;
	public int[] resourceTypes;
	public int[] resourceAmounts;
	public int amountCrafted;
	public int difficulty;
	public string info;	
	public int storageIndex;
	public int stackAmount;

	/// <summary>
	/// Resource indices that code names, the same numbers that CreateStartMats and the farming
	/// tasks use.
	/// </summary>
	public enum ResourceNames { FOOD = 3, WHEAT = 40 }
	
	/// <summary>
	/// Looks up the prefab for a resource index and returns its Resource component.
	/// </summary>
	public static Resource FromID(int id)
	{
		// The index must lie within resourceObjects or the indexer throws; only a null entry is
		// handled.
		Transform t = AManager<ResourceManager>.getInstance().resourceObjects[id];
		if(t != null)
		{
			// May still be null when the object carries no Resource component.
			return t.GetComponent<Resource>();
		}
		else
		{
			return null;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
