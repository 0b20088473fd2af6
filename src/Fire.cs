/*
 * Simulates one fire that burns for a randomised time, spreads at evenly spaced stages and damages
 * whatever is inside a small sphere every frame. Init must be called right after instantiation,
 * because it records the block underneath, may replace it, registers the fire and picks its sound
 * clip. When time runs out the block below is either left or destroyed, a vegetation fire passes
 * its flames to its parent tree or shrub, and the object removes itself. New fires are made by
 * instantiating the shared fire prefab and calling Init, with or without a parent.
 */
using UnityEngine;
using System.Collections;

public class Fire : MonoBehaviour {
	
	public Transform parentObject;
	
	public float currentDuration;
	/// <summary>
	/// There is one flag per spread stage, and a stage runs only while its flag is still false.
	/// </summary>
	public bool[] fireExpansion;
	
	public float fireDuration;
	
	public int checkBlock;
	
	public bool vegetationFire;
	
	/* audio */
	
	public AudioClip[] fireSFX;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Sound stops while the game is paused and restarts at the current effects volume once
		// time runs again.
		if(Time.timeScale == 0f){
			audio.Stop();
		}else if(!audio.isPlaying){
			audio.volume = AManager<Options>.getInstance().soundfxVolume;
			audio.Play();
		}
		
		// Burn time advances at 80% to 120% of real time, so fires with equal fireDuration end at
		// slightly different moments.
		currentDuration += Time.deltaTime * Random.Range(0.8f,1.2f);
		
		if(currentDuration > fireDuration){
			Vector3[] pick = AManager<ChunkManager>.getInstance().Pick(transform.position+new Vector3(0,-0.1f,0));
			if(!AManager<ChunkManager>.getInstance().CheckForRoadBlock(pick[0],pick[1],Vector3.zero) && !AManager<ChunkManager>.getInstance().CheckForFarmBlock(pick[0],pick[1],Vector3.zero)){
				// && binds tighter than ||, so the 97% roll applies only to ids 1, 2, 7, 11 and
				// 12, while ids below -90 and ids 62 to 65 always end the fire here and skip the
				// vegetation step.
				if(((checkBlock == 1)||(checkBlock == 2)||(checkBlock == 7)||(checkBlock == 11)||(checkBlock == 12)) && Random.Range(0,100) < 97 || (checkBlock < -90) || (checkBlock >= 62 && checkBlock <= 65)){
					Destroy(transform.gameObject);
					return;
				}else{
					// Any block the early exit misses, including a listed id that lost the 97%
					// roll, receives 9999 damage.
					AManager<ChunkManager>.getInstance().DamageBlock(pick[0],pick[1],Vector3.zero, 9999f); 
				}
			}
			if(vegetationFire){
				if(parentObject != null){
					if(parentObject.tag == "Tree"){
						// The fire passes to the parent tree: a ground fire spawns just below it,
						// then the tree burns.
						Transform fireObj = Instantiate(AManager<ChunkManager>.getInstance().fireObj,parentObject.position+new Vector3(0,-0.1f,0), Quaternion.identity) as Transform;
						fireObj.Rotate(new Vector3(-90,0,0));
						fireObj.GetComponent<Fire>().Init(null);
						
						parentObject.GetComponent<TreeFlora>().Burn();
					}else if(parentObject.tag == "Shrub"){
						Transform fireObj = Instantiate(AManager<ChunkManager>.getInstance().fireObj,parentObject.position+new Vector3(0,-0.1f,0), Quaternion.identity) as Transform;
						fireObj.Rotate(new Vector3(-90,0,0));
						fireObj.GetComponent<Fire>().Init(null);
						
						// Random.Range(11,13) on ints yields 11 or 12.
						AManager<TerrainObjectManager>.getInstance().RemoveShrub(parentObject.GetComponent<Shrub>(), Random.Range(11,13));
					}
				}
			}
			Debug.Log(transform+" destroyed");
			// Destroy takes effect at the end of the frame, so the stage check and FireDamage
			// below still run this frame.
			Destroy(transform.gameObject);
		}
		// With 4 flags and fireDuration 10, a currentDuration of 2.5 gives floor(1)-1 = 0, 5 gives
		// 1 and 10 gives 3; below 2.5 the result is -1 and nothing spreads.
		int progress = (int)(Mathf.Floor((currentDuration)/fireDuration * fireExpansion.Length))-1;
		if(progress >= 0 && progress < fireExpansion.Length && !fireExpansion[progress]){
			if(!vegetationFire){
				SpreadFire();
			}else{
				CheckFloraFire();
			}
			fireExpansion[progress] = true;
		}
		FireDamage();
	}
	
	/// <summary>
	/// A parent makes the fire follow that object, while null leaves it standing alone.
	/// </summary>
	public void Init(Transform parent){
		if(parent != null){
			parentObject = parent;
			transform.parent = parentObject;
		}
		Vector3[] pick = AManager<ChunkManager>.getInstance().Pick(transform.position+new Vector3(0,-0.1f,0));
		checkBlock = AManager<ChunkManager>.getInstance().GetBlockAtPosition(pick[0],pick[1]);
		// A non-vegetation fire on a block whose Resource flamability is 0 removes itself at once;
		// ids with an absolute value of 81 or more skip this check.
		if(!vegetationFire && Mathf.Abs(checkBlock) < 81 && AManager<ChunkManager>.getInstance().blockObjects[Mathf.Abs(checkBlock)].GetComponent<Resource>().flamability == 0){
			Destroy(transform.gameObject);
			return;
		}
		// A nonzero id above -90 is replaced by block id 11 or 12.
		if(checkBlock != 0 && checkBlock > -90){
			AManager<ChunkManager>.getInstance().AddBlock(pick[0],pick[1],Random.Range(11,13)); 
		}
		AManager<TerrainObjectManager>.getInstance().AddFire(transform);
		CheckFloraFire();
		audio.clip = fireSFX[Random.Range(0,fireSFX.Length)];
	}
	
	public void FireDamage(){
		// This runs every frame, so damage scales with deltaTime: living entities lose 2 hitpoints
		// per second and enemies lose 1 health per second.
		Collider[] checkHit = Physics.OverlapSphere(transform.position, 0.3f);
		foreach (Collider hit in checkHit) {
			if(hit.GetComponent<ALivingEntity>() != null){
				hit.GetComponent<ALivingEntity>().hitpoints -= 2 * Time.deltaTime;
			}else if(hit.transform.tag == "Sheep" || hit.transform.tag == "Chicken" || hit.transform.tag == "Boar"){
				// The onFire flag stops a second fire and death timer from being attached to the
				// same animal; the timer runs on the animal's own component and calls Dead after
				// 2.5 seconds.
				if(!hit.GetComponent<WildFauna>().onFire){
					hit.GetComponent<WildFauna>().onFire = true;
					Transform fireObj = Instantiate(AManager<ChunkManager>.getInstance().fireObj,hit.transform.position, Quaternion.identity) as Transform;
					fireObj.Rotate(new Vector3(-90,0,0));
					fireObj.GetComponent<Fire>().Init(hit.transform);
					hit.GetComponent<WildFauna>().StartCoroutine(KillAnimal(hit.transform));
				}
			}else if(hit.transform.tag == "Wolf" || hit.transform.tag == "Spider"  || hit.transform.tag == "Goblin"){
				hit.GetComponent<Enemy>().health -= 1 * Time.deltaTime;
				if(hit.GetComponent<Enemy>().health <= 0){
					hit.GetComponent<Enemy>().Die();
				}
			}else if(hit.transform.GetComponent<BuildStructure>() != null){
				// Structures take 1.5 damage per second scaled by their flammability, with this
				// fire passed as the source.
				hit.GetComponent<BuildStructure>().TakeDamage(transform, 1.5f * Time.deltaTime * hit.GetComponent<BuildStructure>().flammability);
			}
		}
	}
	
	private IEnumerator KillAnimal(Transform unit){
		yield return new WaitForSeconds(2.5f);
		unit.GetComponent<WildFauna>().Dead();
	}
	
	private IEnumerator TreeFireSpread(Transform tree){
		// A tree or shrub gets its own fire 8 to 15 seconds after it catches.
		yield return new WaitForSeconds(Random.Range(8f,15f));
		if(tree.GetComponent<TreeFlora>() != null){
			// A tree above 90 health drops to 5 and gets two fires: one 0.9 up and parented to the
			// tree, and an unparented one on the ground.
			if(tree.GetComponent<TreeFlora>().health > 90){
				
				//make top of tree burn now
				tree.transform.GetComponent<TreeFlora>().health = 5;
				Transform newFire = Instantiate(AManager<ChunkManager>.getInstance().treeFireObj, tree.position+new Vector3(0,0.9f,0), Quaternion.identity) as Transform;
				newFire.Rotate(new Vector3(-90,0,0));
				newFire.GetComponent<Fire>().Init(tree);
				
				newFire = Instantiate(AManager<ChunkManager>.getInstance().fireObj, tree.position+new Vector3(0,-0.1f,0), Quaternion.identity) as Transform;
				newFire.Rotate(new Vector3(-90,0,0));
				newFire.GetComponent<Fire>().Init(null);
			}else{
				Transform newFire = Instantiate(AManager<ChunkManager>.getInstance().fireObj, tree.position+new Vector3(0,0.1f,0), Quaternion.identity) as Transform;
				newFire.Rotate(new Vector3(-90,0,0));
				newFire.GetComponent<Fire>().Init(tree);
			}
		}else if(tree.GetComponent<Shrub>() != null){
			Transform newFire = Instantiate(AManager<ChunkManager>.getInstance().fireObj, tree.position+new Vector3(0,0.1f,0), Quaternion.identity) as Transform;
			newFire.Rotate(new Vector3(-90,0,0));
			newFire.GetComponent<Fire>().Init(tree);
		}
	}
	
	public void SpreadFire(){
		Vector3[] pick = AManager<ChunkManager>.getInstance().Pick(transform.position+new Vector3(0,-0.1f,0));
		// Each axis offset is -1, 0 or 1, so the target is the block itself or one of its 26
		// neighbours.
		Vector3 offset = new Vector3(Random.Range(-1,2),Random.Range(-1,2),Random.Range(-1,2));
		int newBlock = AManager<ChunkManager>.getInstance().GetBlockAtPosition(new Vector3(pick[0].x,pick[0].y,pick[0].z),pick[1],offset);
		// An id of -98 rolls against nearby structures instead; its absolute value is 80 or more,
		// so no block fire follows it.
		if(newBlock == -98){
			StructureFire();
		}
		if(newBlock != 0 && Mathf.Abs(newBlock) < 80){
			// Spread succeeds with a probability equal to flamability; at 0.3, about 30% of
			// attempts pass.
			if(Random.Range(0f,1f) > AManager<ChunkManager>.getInstance().blockObjects[Mathf.Abs(newBlock)].GetComponent<Resource>().flamability){
				return;
			}
			Transform fireObj = Instantiate(AManager<ChunkManager>.getInstance().fireObj, AManager<ChunkManager>.getInstance().GetWorldPosition(pick[0],(pick[1]+offset))+new Vector3(0,0.1f,0), Quaternion.identity) as Transform;
			fireObj.Rotate(new Vector3(-90,0,0));
			fireObj.GetComponent<Fire>().Init(null);
			AManager<TerrainObjectManager>.getInstance().AddFire(fireObj);
		}
	}
	
	public void StructureFire(){
		Collider[] checkHit = Physics.OverlapSphere(transform.position, 0.5f);
		foreach (Collider hit in checkHit) {
			if(hit.transform.GetComponent<BuildStructure>() != null){
				if(Random.Range(0f,1f) < hit.transform.GetComponent<BuildStructure>().flammability){
					hit.transform.GetComponent<BuildStructure>().onFire = true;
					// The spawned fire is nudged by -0.2, 0 or 0.2 on x and z and parented to the
					// structure.
					Transform fireObj = Instantiate(AManager<ChunkManager>.getInstance().fireObj, hit.transform.position+new Vector3(Random.Range(-1,2)*0.2f,0.1f, Random.Range(-1,2)*0.2f), Quaternion.identity) as Transform;
					fireObj.Rotate(new Vector3(-90,0,0));
					fireObj.GetComponent<Fire>().Init(hit.transform);
				}
			}
		}
	}
	
	public void CheckFloraFire(){
		Collider[] checkHit = Physics.OverlapSphere(transform.position, 0.7f);
		foreach (Collider hit in checkHit) {
			if(hit.transform.GetComponent<TreeFlora>() != null){
				// The onFire flag keeps TreeFireSpread from being scheduled twice; the coroutine
				// runs on the plant's component, so it outlives this fire.
				if(!hit.transform.GetComponent<TreeFlora>().onFire){
					hit.transform.GetComponent<TreeFlora>().onFire = true;
					hit.transform.GetComponent<TreeFlora>().StartCoroutine(TreeFireSpread(hit.transform));
				}
			}else if(hit.transform.GetComponent<Shrub>() != null){
				if(!hit.transform.GetComponent<Shrub>().onFire){
					hit.transform.GetComponent<Shrub>().onFire = true;
					hit.transform.GetComponent<Shrub>().StartCoroutine(TreeFireSpread(hit.transform));
				}
			}
		}
	}
}
