/*
 * Moves a fired projectile each physics step until it reaches a solid block in the chunk grid,
 * where it sticks. Ballista bolts also damage that block and vanish quickly if they break it. Fire
 * and fireball types spawn a Fire object when they stick, and fireballs destroy themselves right
 * away. A delayed coroutine later removes the projectile, and any tagged unit parented under it is
 * unregistered from UnitManager first.
 */
using UnityEngine;
using System.Collections;

public class Arrow : MonoBehaviour {

	public float arrowSpeed;
	public bool arrowStuck;
	public bool shot;
	public string type;
	public float damageModifier;
	public Transform shooter;
	public Transform destroyBlockParticles;
	public Transform fireObj;
	
	void Start () {
	
	}

	void FixedUpdate () {
		// Flight ends once arrowStuck is set. Every flying physics step also starts a 10-second
		// RemoveArrow, so the arrow is destroyed about 10 seconds after its first flying step.
		if (shot == true && arrowStuck == false) {
			// do movement
			transform.Translate((Vector3.forward + new Vector3(0f,0.015f,0f)) * Time.deltaTime * arrowSpeed);

			// check collision
            Vector3[] chunkvector = AManager<ChunkManager>.getInstance().Pick(transform.position);
            // Pick gives two vectors for the arrow's position; if that spot is not empty, the
            // arrow has hit a block.
            if (AManager<ChunkManager>.getInstance().CheckEmpty(chunkvector[0], chunkvector[1], Vector3.zero, false, false) == false)
            {
				// stick
				Stick ();
				if (type == "ballistabolt") {
                    AManager<ChunkManager>.getInstance().DamageBlock(chunkvector[0], chunkvector[1], Vector3.zero, 5f);
                    // If the damage of 5 left the block empty, the bolt goes after 0.1 seconds and
                    // block-break particles are spawned.
                    if (AManager<ChunkManager>.getInstance().CheckEmpty(chunkvector[0], chunkvector[1], Vector3.zero, false, false))
                    {
						StartCoroutine (RemoveArrow (0.1f));
						Instantiate (destroyBlockParticles, transform.position, Quaternion.identity);
					}
				}
			}
			
			// timer
			StartCoroutine (RemoveArrow(10f));
		}
	}

	/// <summary>
	/// Sets arrowStuck, which ends movement in FixedUpdate, and removes the rigidbody and box
	/// collider so no further hits register.
	/// </summary>
	public void Stick ()	{
		arrowStuck = true;
		Destroy (rigidbody);
		Destroy (GetComponent<BoxCollider>());
		
		if (type == "arrowfire" || type == "fireball"){
			Transform newFire = Instantiate(fireObj, transform.position, Quaternion.identity) as Transform;
			newFire.Rotate(-90,0,0);
			if(transform.parent != null){
				if((transform.parent).tag == "Tree" || (transform.parent).tag == "Shrub"){
					newFire.GetComponent<Fire>().vegetationFire = true;
				}
			}
			// The fire gets the arrow's current parent, which the hit code has set when the arrow
			// struck a target.
			newFire.GetComponent<Fire>().Init(transform.parent);
			if (type == "fireball") {
				Destroy (gameObject);
			}
		}
	}
	
	/// <summary>
	/// Units and enemies parented under the arrow are unregistered from UnitManager before the
	/// arrow and its children are destroyed.
	/// </summary>
	IEnumerator RemoveArrow(float removeDelay){
		yield return new WaitForSeconds(removeDelay);
		foreach (Transform child in transform){
			if(child.tag == "ControllableUnit"){
				AManager<UnitManager>.getInstance().RemovePlayerUnit(child.GetComponent<APlayableEntity>());
			} else if(child.tag == "Goblin" || child.tag == "Wolf" || child.tag == "Skeleton" ||child.tag == "Spider" ||child.tag == "Necromancer"){
				AManager<UnitManager>.getInstance().RemoveEnemy(child);
			}
		}		
		Destroy (gameObject);			
	}
}
