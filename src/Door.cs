/*
 * Drives a door's open/shut animation from whether a friendly unit is in its trigger, and turns
 * walking enemies at the door into door-breakers. OnTriggerStay sets the occupied flag,
 * OnTriggerExit clears it, and Update plays the matching animation on the parent once the door is
 * built. The flag is not a count, so any qualifying exit clears it until the next stay event sets
 * it again.
 */
using UnityEngine;

public class Door : MonoBehaviour 
{
	public bool occupied;
	public bool isBuilt;

	// Use this for initialization
	void Start () 
	{	
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Unbuilt doors never animate; a built door re-requests its clip every frame with a 0.1
		// second blend.
		if(isBuilt)
		{
			if(occupied)
				transform.parent.animation.CrossFade("open", 0.1f);
			else
				transform.parent.animation.CrossFade("shut", 0.1f); // close the door
		}
	}

	public void OnTriggerStay(Collider other)
	{
		if(other.transform.tag == "ControllableUnit" || other.transform.tag == "Merchant" || other.transform.tag == "Mule")
		{
			occupied = true;
		}

		if(other.transform.tag == "Chicken" || other.transform.tag == "Boar" || other.transform.tag == "Sheep")
		{
			// Animals hold the door open only while following a unit, and these tags are expected
			// to carry WildFauna.
			if(other.GetComponent<WildFauna>().unitToFollow != null)
				occupied = true;
		}

		if(isBuilt)
		{
			if(other.transform.tag == "Skeleton" || other.transform.tag == "Spider" || other.transform.tag == "Goblin" || other.transform.tag == "Wolf")
			{
				// A "D6X1" door that passes EnemyCheck and has no friendly occupant stops a
				// walking enemy's path, faces it to the door and sets it breaking with the parent
				// as target.
				if(transform.parent.GetComponent<BuildStructure>().shape == "D6X1" && transform.parent.GetComponent<BuildStructure>().EnemyCheck(other.transform) &&
				   occupied == false && other.GetComponent<Enemy>().action == "walking")
				{
					other.GetComponent<Enemy>().path.Clear();
					other.GetComponent<Enemy>().SquareUp(true);
					other.GetComponent<Enemy>().LookAtIgnoreHeight(transform.parent.position);
					other.GetComponent<Enemy>().action = "breaking";
					other.GetComponent<Enemy>().smashDoor = true;
					other.GetComponent<Enemy>().target = transform.parent;
				}
				else if(other.GetComponent<Enemy>().CheckStandingOnNeighbor(transform.parent.GetComponent<BuildStructure>().startingChunk, transform.parent.GetComponent<BuildStructure>().startingBlock) && other.GetComponent<Enemy>().action == "walking")
				{
					// Otherwise a walking enemy on a neighbor of the structure's starting chunk
					// and block breaks the door the same way.
					other.GetComponent<Enemy>().path.Clear();
					other.GetComponent<Enemy>().SquareUp(true);
					other.GetComponent<Enemy>().LookAtIgnoreHeight(transform.parent.position);
					other.GetComponent<Enemy>().action = "breaking";
					other.GetComponent<Enemy>().smashDoor = true;
					
					other.GetComponent<Enemy>().target = transform.parent;

					// Clearing the flag here makes the next Update shut the door.
					this.occupied = false;
				}
			}
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if(other.transform.tag == "ControllableUnit" || other.transform.tag == "Merchant" || other.transform.tag == "Mule")
		{
			occupied = false;
			// AddBlocks is called with -98 only when the door is built.
			if(isBuilt)
				transform.parent.GetComponent<BuildStructure>().AddBlocks(-98);
		}
		
		if(other.transform.tag == "Chicken" || other.transform.tag == "Boar" || other.transform.tag == "Sheep")
		{	
			if(other.GetComponent<WildFauna>().unitToFollow != null)
			{
				occupied = false;

				if(isBuilt)
					transform.parent.GetComponent<BuildStructure>().AddBlocks(-98);
			}
		}
	}
}
