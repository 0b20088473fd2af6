/*
 * Runs every hostile creature in a voxel world: a per-physics-step state machine keyed on the
 * string `action`, with the behaviour branch picked by the GameObject tag and the `mounted` flag.
 * Each species method either continues the current activity (walking, attacking, digging, smashing
 * and so on) or makes a fresh randomised decision. That decision comes from OverlapSphere scans
 * within `vision`, line-of-sight checks through ChunkManager, and A* pathing in FindPath. FindPath
 * fills `path` with relative block steps, and Walk consumes them from the end of the list. Shared
 * state includes `target`, `path`, `waiting`, `workingPace` and the grid coordinates that
 * GetPosition refreshes. Init must run before the behaviour methods, since it allocates `nextPath`
 * and caches `voxelSize`, `worldEdge` and `topHeight`; damage arrives through TakeDamage and
 * OnTriggerEnter and ends in ParseHealth and Die.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One component serves every creature kind: species differences come from tag tests spread through
/// FixedUpdate, Init, Attack, GetThreat, Forage and many helpers, so adding a kind means adding a
/// branch in each of those places.
/// </summary>
public class Enemy : MonoBehaviour, IGUIWindow, IDamageable {
	
	/// <summary>
	/// State key read on every FixedUpdate. Values assigned in this class are idle, waiting,
	/// sleeping, walking, attacking, shooting, breaking, digging, gathering, chopping,
	/// creatingfire, feasting, casting, summoning, undead, pinned and dead; an unrecognised value
	/// leaves the creature doing nothing until something else overwrites it.
	/// </summary>
	public string action;
	/// <summary>
	/// ParseHealth compares health against maxHealth to choose a text tier; any health at or below
	/// zero routes into Die.
	/// </summary>
	public float health, maxHealth;
	/// <summary>
	/// Human-readable condition shown in the GUI window; written by ParseHealth and Die.
	/// </summary>
	public string healthString;
	public string unitName;
	/// <summary>
	/// Written into the save record by GetSaveData.
	/// </summary>
	public int index;
	
	public float attackDamage;
	public float attackRange;
	/// <summary>
	/// Radius in world units of the OverlapSphere scans; wolves scan three times this radius, and
	/// skeletons overwrite it each step depending on the hour.
	/// </summary>
	public float vision, sneakiness;
	/// <summary>
	/// World units per second that Walk translates by; it is cut to 40% on block value 80,
	/// skeletons reset it each step, and following spiders get 0.6.
	/// </summary>
	public float walkSpeed;
	/// <summary>
	/// Passed negated to WalkableBlock in every walkability check, so it changes which blocks the
	/// pathfinder accepts.
	/// </summary>
	public bool canSwim;

	public AudioClip[] attackSFX;
	public AudioClip[] walkingSFX;
	public AudioClip[] spotSFX;
	
	public bool roaming;
	/// <summary>
	/// Set by Walk when a goblin first steps onto a road block; afterwards goblin idle logic mostly
	/// waits or heads for the hall, and FollowUnit ignores such goblins.
	/// </summary>
	public bool foundRoad;
	
	/// <summary>
	/// Set by CheckForEnemyInRange for any matching creature inside the scan radius, even one that
	/// fails the line-of-sight test; goblin archers attack structures only while it is false.
	/// </summary>
	public bool enemyInRange;
	public bool allyInRange;
	public bool fleeing;
	
	/// <summary>
	/// Current object of interest, which depending on the caller is a player unit, an animal,
	/// another enemy, a structure, a tree or a shrub; many activities end by nulling it so that the
	/// next decision rescans.
	/// </summary>
	public Transform target;
	/// <summary>
	/// Grid coordinates of the target as read by PathToTarget from whichever component the target's
	/// tag implies.
	/// </summary>
	public Vector3 enemyChunk, enemyBlock;
	public Transform bloodParticles;
	public Transform bloodExplosion;
	
	/// <summary>
	/// World length of one path step; every walkToPosition is transform.position plus voxelSize
	/// times a step.
	/// </summary>
	public float voxelSize;
	public float AIStep;
	/// <summary>
	/// currentChunk and currentPosition are the chunk coordinate and the block within it, refreshed
	/// by GetPosition; FindPath measures every node relative to them.
	/// </summary>
	public Vector3 currentChunk, currentPosition, nextChunk, nextPosition;
	public float fatigue;
	public float topHeight;
	/// <summary>
	/// Seconds left in the waiting or sleeping state; FixedUpdate counts it down and returns the
	/// creature to idle below zero.
	/// </summary>
	public float waiting;
	/// <summary>
	/// Relative block steps stored in reverse: the last element is the next step, and Walk removes
	/// it on arrival. A y above 1 means a jump, exactly 1 a climb, exactly -1 a step down, and
	/// below -1 a drop.
	/// </summary>
	public List<Vector3> path;
	public string attackAnim;
	public bool newPath;	//flag for calculating a new path every so often
	/// <summary>
	/// Set when a melee hit lands so that later checks in the same attack see a hit has already
	/// happened.
	/// </summary>
	public bool attackHit;
	/// <summary>
	/// Two-element chunk and block of the goal recorded when FindPath replans during a walk;
	/// allocated by Init.
	/// </summary>
	public Vector3[] nextPath;
	/// <summary>
	/// World point where the current step ends; Walk compares the transform against it per axis to
	/// detect arrival and snap.
	/// </summary>
	public Vector3 walkToPosition;
	
	/// <summary>
	/// mainBone receives arrows and bolts that stick; weaponR's particle system plays when a
	/// necromancer starts a summon.
	/// </summary>
	public Transform mainBone, weaponBoneR, weaponR, weaponBoneL, weaponL;
	public Transform armorHelm, armorChest, armorBoots;
	
	//necromancer stuff
	public bool summoned;
	/// <summary>
	/// Grid cell chosen for the next skeleton; the skeleton appears there once the necro animation
	/// passes 0.75.
	/// </summary>
	public Vector3 summonChunk, summonBlock;
	public int minionCount;
	public Transform raiseDeadParticles;
	
	//ranged archer stuff
	public Transform arrowObj, fireArrowObj;
	/// <summary>
	/// Guards one projectile per shoot or cast animation cycle; reset when the animation finishes.
	/// </summary>
	public bool shotFired;
	
	public bool beingGathered;
	
	public float deathCounter;
	/// <summary>
	/// Living enemies show their GUI window only once this is set; Die sets it on the creatures it
	/// spawns.
	/// </summary>
	public bool spotted;
	/// <summary>
	/// Switches Smash from wall damage to door damage on a BuildStructure target; Die clears the
	/// two door blocks if it is set.
	/// </summary>
	public bool smashDoor;
	/// <summary>
	/// Latches that make PathToTarget, PathToHall and SeekHallDirection fail at once; every
	/// behaviour clears both whenever the action is neither idle nor waiting.
	/// </summary>
	public bool cantPathToTarget;
	public bool cantPathToHall;
	/// <summary>
	/// Half-width of the playable square: positions with an absolute x or z above it are rejected
	/// or mirrored back inside.
	/// </summary>
	public float worldEdge;
	public int randomWanderCount;
	/// <summary>
	/// Progress accumulator shared by Dig, CreateGoblinFire, GoblinChop and Gather; each completion
	/// resets it, but switching activities midway carries the value over.
	/// </summary>
	public float workingPace;
	/// <summary>
	/// Spider dig plan: after each dig walk, Walk returns to digging while digCounter is below
	/// digTotal and starts a long sleep when they match.
	/// </summary>
	public int digTotal, digCounter;
	/// <summary>
	/// Followers of this creature (necromancer skeletons, spider leader recruits). AlliesFollowMe,
	/// PathToClosestAlly, the summon cap and spider collider lists all read it.
	/// </summary>
	public List<Transform> allies;
	/// <summary>
	/// World position of the last goal accepted by FindPath; followers aim near their leader's
	/// destination, not near the leader itself.
	/// </summary>
	public Vector3 destination;
	
	//goblin specific
	public Transform goblinFireObj;
	
	//mounted stuff
	public bool mounted, leader;
	
	void Start () {
	}
	
	/// <summary>
	/// Spawner entry point. With load true the creature comes from a save: it is removed if it lies
	/// beyond worldEdge in x or z, returning before any field is initialised, and otherwise it
	/// keeps its saved height. With load false it is dropped onto the surface below its x/z.
	/// </summary>
	public void Init ( bool load ) {
		if ( load ) {
			worldEdge = AManager<WorldManager>.getInstance().GetEdgePosition();
			if ( transform.position.x < -worldEdge || transform.position.x > worldEdge ||
				transform.position.z > worldEdge || transform.position.z < -worldEdge ) {
				AManager<UnitManager>.getInstance().RemoveEnemy(transform);
				return;
			}
		}
		
		nextPath = new Vector3[2];
		voxelSize = AManager<ChunkManager>.getInstance().voxelSize;
		worldEdge = AManager<WorldManager>.getInstance().GetEdgePosition();
		topHeight = AManager<WorldManager>.getInstance().topHeight;
		if ( !load ) {
			// Pick casts downward from the top of the world; element 0 is the chunk and element 1
			// the block of the first solid cell hit.
			Vector3[] getPos = AManager<ChunkManager>.getInstance().Pick ( new Vector3(transform.position.x,topHeight,transform.position.z), Vector3.down, false );
			// Places the creature half a voxel above that block's world position; SquareUp then
			// snaps it to the block height minus 0.1.
			transform.position = new Vector3(transform.position.x, AManager<ChunkManager>.getInstance().GetWorldPosition( getPos[0], getPos[1]).y + voxelSize / 2 , transform.position.z);
		}
		GetPosition();
		// Fills currentChunk and currentPosition, which every later grid query depends on.
		SquareUp(true);
		
		if ( tag == "Spider" && !leader ) {
			// Non-leader spiders get a uniform random scale between 0.7 and 1.0; leaders are fixed
			// at 1.75.
			float randSize = UnityEngine.Random.Range(0.7f, 1.0f);
			transform.localScale = new Vector3(randSize,randSize,randSize);
			animation["walk"].speed = 1.25f;
			animation["die"].speed = 1.2f;
			animation["watermove"].speed = 2.0f;
		}
		else if (tag == "Spider" && leader) {
			transform.localScale = new Vector3(1.75f,1.75f,1.75f);
			animation["watermove"].speed = 1.5f;
		}
		
		if ( tag == "Skeleton" ) {
			animation["walk"].speed = 0.8f;
			animation["raisedead"].speed = 0.8f;
			animation["idle"].speed = 0.15f;
		}
		
		if ( tag == "Goblin" ) {
			animation["smash"].speed = 1.15f;
		}
		
		if ( tag == "Wolf" ) {
			animation["walk"].speed = 1.15f;
			animation["attack"].speed = 0.9f;
			animation["idle"].speed = 0.8f;
			animation["sleep"].speed = 0.85f;
			animation["watermove"].speed = 1.25f;
		}
		
		// A loaded corpse with no health goes straight into the dead state so that FixedUpdate
		// ignores it.
		if ( health <= 0 ) {
			Die();
		}
		ParseHealth();
	}
	
	/// <summary>
	/// Runs per physics step, where Time.deltaTime reports the fixed step length, so every timer
	/// and pace accumulator advances by the fixed step. Dead and pinned creatures exit early;
	/// waiting and sleeping count down and then fall through, so the species method sees the new
	/// idle state in the same step.
	/// </summary>
	void FixedUpdate ( ) {
		
		if ( action == "dead" ) {
			return;
		}
		
		if ( action == "pinned" ) {
			Pinned();
			return;
		}
		
		if ( action == "waiting" ) {
			// Block value 80 directly below selects the water idle animation; the same test picks
			// water variants throughout this class.
			if ( AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down, false) == 80 ) {
		    	animation.CrossFade("wateridle", 0.1f);
			}
		    else {
				animation.CrossFade("idle", 0.3f);
			}
			waiting -= 1 * Time.deltaTime;
			if ( waiting < 0 ) {
				waiting = 0;
				action = "idle";
			}
		}
		
		if ( action == "sleeping" ) {
			waiting -= 1 * Time.deltaTime;
			if ( waiting < 0 ) {
				waiting = 0;
				action = "idle";
			}
		}
		
		// The mounted check comes first, so a mounted creature uses MountedBehavior whatever its
		// tag; tags with no branch here get no behaviour at all.
		if ( mounted ) {
			MountedBehavior();
		}
		
		else if ( tag == "Goblin" ) {
			GoblinBehavior();
		}
		
		else if ( tag == "Wolf" ) {
			WolfBehavior();
		}
		
		else if ( tag == "Skeleton" ) {
			SkeletonBehavior();
		}
		
		else if ( tag == "Spider" ) {
			SpiderBehavior();
		}
		
		else if ( tag == "Necromancer" ) {
			NecromancerBehavior();
		}
	}
	
	/// <summary>
	/// Only holds the pin animation; FixedUpdate returns before any other logic, so a pinned
	/// creature stays pinned.
	/// </summary>
	public void Pinned () {
		animation.CrossFade ( "pin", 0.1f );
	}
	
	/// <summary>
	/// Plays the raise animation for a freshly summoned skeleton; near its end a 0.1 s wait hands
	/// the skeleton back to idle through FixedUpdate.
	/// </summary>
	public void RiseUndead  ( ) {
		animation.CrossFade("raisedead");
		// normalizedTime above 0.95 means the clip is almost complete.
		if ( animation["raisedead"].normalizedTime > 0.95f ) {
			Wait(0.1f);
		}
	}
				
	/// <summary>
	/// UnitManager owns removal; nothing else in this method touches the creature.
	/// </summary>
	public void RemoveCorpse ( ) {
		AManager<UnitManager>.getInstance().RemoveEnemy(transform);		
	}

	/// <summary>
	/// Continuing activities return early. Otherwise, when not waiting, the necromancer rescans and
	/// then, by successive random rolls, casts at a unit, casts at a flammable structure, idles,
	/// fireballs a tree, summons a skeleton or walks toward the hall.
	/// </summary>
	public void NecromancerBehavior ( ) {
	
		// Any active state clears the path-failure latches, so the next idle decision retries both
		// kinds of pathing.
		if ( action != "idle" && action != "waiting" ) {
			cantPathToHall = false;
			cantPathToTarget = false;
		}
		
		if ( action == "walking" ) {
			Walk();
			return;
		}
		
		if ( action == "attacking" ) {
			Attack();
			return;
		}
		
		// Two thresholds on the same clip: at 0.75 one skeleton spawns, guarded by `summoned`, and
		// at 0.95 the flag resets and a 1.5–2.5 s wait begins.
		if ( action == "summoning" ) {
			animation.CrossFade("necro");
			if ( animation["necro"].normalizedTime > 0.95 ) {
				summoned = false;
				Wait(UnityEngine.Random.Range(1.5f, 2.5f));
			}
			else if ( animation["necro"].normalizedTime > 0.75 && !summoned ) {
				// The new skeleton starts in the "undead" state so that it plays its raise
				// animation first, and it joins `allies` for summon counting and following.
				Transform skele = AManager<UnitManager>.getInstance().AddEnemy ("skeleton", AManager<ChunkManager>.getInstance().GetWorldPosition(summonChunk, summonBlock), true, -1);
				skele.GetComponent<Enemy>().action = "undead";
				summoned = true;
				allies.Add(skele);
			}
			return;
		}
		
		// A cast needs a target; a missing one, for example one cleared elsewhere, ends the cast
		// with a wait.
		if ( action == "casting" ) {
			if ( target == null ) {
				Wait(UnityEngine.Random.Range(1.5f, 2.5f));
				return;
			}
			LookAtIgnoreHeight(target.position);

			animation.CrossFade("necro");
			// Clearing the target at the end forces a fresh scan on the next decision.
			if ( animation["necro"].normalizedTime > 0.95 ) {
				shotFired = false;
				Wait(UnityEngine.Random.Range(1.5f, 2.5f));
				target = null;
			}
			else if ( animation["necro"].normalizedTime > 0.5f && !shotFired ) {
				// The projectile spawns 0.27 above and 0.15 ahead of the caster, the same muzzle
				// point Shoot uses; `shooter` is recorded on the projectile.
				Transform arrow = Instantiate ( fireArrowObj, transform.position + new Vector3(0,0.27f,0) + 0.15f * transform.forward, Quaternion.identity) as Transform;
				arrow.transform.LookAt(target.transform.position + new Vector3(0,0.1f,0));
				shotFired = true;
				arrow.transform.LookAt(target.transform.position + new Vector3(0,0.1f,0));
				arrow.GetComponent<Arrow>().shooter = transform;
				arrow.GetComponent<Arrow>().shot = true;
			}
			return;
		}
		
		if ( action != "waiting" ) {
			
			// Clearing the target first means only this scan's result decides; the call asks for
			// line of sight and accepts animals, goblins and wolves.
			target = null;
			CheckForEnemyInRange(true, true, true, true);
			
			// The integer Random.Range excludes its maximum, so Range(0,3)==1 is a 1-in-3 chance.
			if ( UnityEngine.Random.Range(0,3) == 1 && target != null ) {
				action = "casting";
				return;
			}
			else {
				// CheckForStructureInRange sets `target` as a side effect, so a failed 1-in-4 roll
				// clears it again before later logic runs.
				if ( target == null && CheckForStructureInRange(true, true) ) {
					if ( UnityEngine.Random.Range(0,4) == 1 ) {
						action = "casting";
						return;
					}
					else {
						target = null;
					}
				}
				
				// A 1-in-3 short idle before any further option is considered.
				if ( UnityEngine.Random.Range(0,3) == 1 ) {
					Wait(UnityEngine.Random.Range(1f,2f));
					return;
				}
				
				// Summoning and hall seeking are reached only when this 1-in-4 roll fails; if the
				// roll passes but no tree is found, nothing more happens this step.
				if ( UnityEngine.Random.Range(0,4) == 1 ) {
					if ( FireBallAtTree () ) {
						return;
					}
				}
				else {
					// The summon chance shrinks as allies grow: Range(0, 3 + 3n) == 1, so 0 allies
					// give 1 in 3 and 2 allies give 1 in 9, and at 9 allies summoning stops
					// entirely.
					if ( allies.Count < 9 && UnityEngine.Random.Range(0,3+allies.Count*3) == 1 ) {
						action = "summoning";
						// The integer offsets are -2 to 1 on each axis, picked from the top of the
						// world downward.
						Vector3[] summonPos = AManager<ChunkManager>.getInstance().Pick ( new Vector3(transform.position.x + UnityEngine.Random.Range(-2,2),topHeight,transform.position.z + UnityEngine.Random.Range(-2,2)), Vector3.down, true );
						// The action has already become "summoning", so these Wait calls are what
						// cancel it.
						if ( summonPos == null ) {
							Wait(0.5f);
							return;
						}
						// Block equality alone makes the spawn cell count as the caster's own
						// cell.
						if ( summonPos[1] == currentPosition ) {
							Wait(0.1f);
							return;
						}
						summonChunk = summonPos[0];
						summonBlock = summonPos[1];
						Transform particle = Instantiate ( raiseDeadParticles, AManager<ChunkManager>.getInstance().GetWorldPosition(summonChunk, summonBlock), Quaternion.identity) as Transform;
						particle.Rotate(new Vector3(270,0,0));
						
						weaponR.particleSystem.Play();
						LookAtIgnoreHeight(particle.position);
					}
					else {
						// Hall seeking happens only without a target. On failure the necromancer
						// wanders and sets cantPathToHall, so later idle steps skip the hall
						// search until some active state clears the latch.
						if ( target == null ) {
							if ( !SeekHallDirection(0.8f,2.2f) ) {
								PathToRandomLocation(1,2);
								AlliesFollowMe(20);
								cantPathToHall = true;
							}
							else {
								AlliesFollowMe(20);
								Debug.Log(" seeking hall");
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Idle archers take the nearest player unit from UnitManager. Beyond 3 world units they walk
	/// part of the way; closer, with line of sight, they start shooting; without sight they close
	/// in. "shooting" is checked last, so a new shot starts in the same step.
	/// </summary>
	public void ArcherBehavior ( ) {
		// Breaking does not return, so the other checks still run after Smash.
		if ( action == "breaking" ) {
			Smash();
		}
		
		if ( action == "waiting" ) {
			if ( AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down, false) == 80 ) {
		    	animation.CrossFade("wateridle", 0.1f);
			}
		    else {
				animation.CrossFade("idle", 0.3f);
			}
			waiting -= 1 * Time.deltaTime;
			if ( waiting < 0 ) {
				waiting = 0;
				action = "idle";
			}
		}
		
		else if ( action == "walking" ) {
			Walk();
		}
		
		else if ( action == "idle" ) {
			FindEnemy();
			if ( target != null ) {
				if ( Vector3.Distance ( transform.position, target.position ) > 3f ) {
					PathTowardTarget();
				}
				else if ( AManager<ChunkManager>.getInstance().CheckLOS(currentChunk, currentPosition, target.GetComponent<ALivingEntity>().coordinate.chunk, target.GetComponent<ALivingEntity>().coordinate.block, false, Vector3.zero, false, false) ) {
					action = "shooting";
					shotFired = false;
				}
				else {
					PathTowardTarget();
				}
			}
		}
		
		if ( action == "shooting" ) {
			Shoot();
		}
	}
	
	public void SkeletonBehavior ( ) {

		// Night is any hour below 5 or above 22, and it raises both vision and walking speed.
		int hours = AManager<TimeManager>.getInstance().hour;
		bool night = false;
		if ( hours < 5 || hours > 22 ) {
			night = true;
		}
		if ( night ) {
			vision = 6.5f;
			walkSpeed = 0.35f;
		}
		else {
			vision = 5;
			walkSpeed = 0.3f;
		}
		
		// Any active state clears the path-failure latches.
		if ( action != "idle" && action != "waiting" ) {
			cantPathToHall = false;
			cantPathToTarget = false;
		}
		
		// Once the raise clip has fully played, the idle animation takes over.
		if ( action == "idle" && animation["raisedead"].normalizedTime > 0.99f ) {
			animation.CrossFade("idle", 0.1f);
		}
		
		if ( action == "undead" ) {
			RiseUndead();
			return;
		}
		
		if ( action == "walking" ) {
			Walk();
			return;
		}
		
		if ( action == "attacking" ) {
			Attack();
			return;
		}
		
		
		if ( action == "breaking" ) {
			Smash();
			return;
		}
		
		if ( action != "waiting" ) {
	    	// No line-of-sight check and no animals: skeletons react to player units, goblins and
	    	// wolves anywhere inside `vision`.
	    	if ( CheckForEnemyInRange(false,false,true,true) ) {
				if ( Vector3.Distance ( target.position, transform.position ) <= attackRange ) {
					Attack();
				}
				else {
					if ( PathToTarget() ) {
					}
					else {
						// The latch makes PathToTarget fail immediately on the following steps
						// until the skeleton enters an active state.
						cantPathToTarget = true;
					}
				}
				roaming = false;
			}
		}
		
		if ( action == "idle" ) {

			// For skeletons this pulls them toward the necromancer; true means they are close
			// enough or now walking, and the step ends.
			if ( CheckForLeader() ) {
				return;
			}

			// By day the roam chance is 1 in 12; at night a second 1-in-8 roll raises it to 1 −
			// (11/12)(7/8), about 20%. Roaming prefers the hall direction and falls back to a
			// random spot.
			if ( UnityEngine.Random.Range(0,12) == 1 || (night && UnityEngine.Random.Range(0,8) == 1) ) {
				if ( !SeekHallDirection(0.5f,1.5f) ) {
					PathToRandomLocation(0.5f,1.5f);
				}
			}
			else {
				Wait(UnityEngine.Random.Range(1f,3f));
			}
		}
	}

	/// <summary>
	/// Melee goblins (`arrowObj` null) hunt units and animals and path all the way, while archers
	/// ignore animals, approach only partway and shoot flammable structures when no enemy is near.
	/// Idle goblins with a road wait or head for the hall; the others wander, chop trees or gather
	/// around a shared fire.
	/// </summary>
	public void GoblinBehavior ( ) {
		if ( action != "idle" && action != "waiting" ) {
			cantPathToHall = false;
			cantPathToTarget = false;
		}
		
		if ( action == "walking" ) {
			Walk();
			return;
		}
		
		if ( action == "attacking" ) {
			Attack();
			return;
		}
		
		if ( action == "shooting" ) {
			Shoot();
			return;
		}
		
		if ( action == "breaking" ) {
			Smash();
			return;
		}
		
		// Gathering, fire-making and chopping do not return, so the enemy scan below runs in the
		// same step and can interrupt them.
		if ( action == "gathering" ) {
			Gather();
		}
		
		if ( action == "creatingfire" ) {
			CreateGoblinFire();
		}
				
		if ( action == "chopping" ) {
			GoblinChop();
		}
		
		if ( action != "waiting" ) {
			if ( CheckForEnemyInRange(true, arrowObj == null, false, false) ) {
				// While gathering, chickens and boars in range do not interrupt the work; player
				// units and other prey do.
				if ( action == "gathering" ) {
					if ( target.tag == "Chicken" || target.tag == "Boar" ) {
						return;
					}
				}
				if ( Vector3.Distance ( target.position, transform.position ) <= attackRange ) {
					Attack();
				}
				else {
					if ( arrowObj == null ) {	
						if ( PathToTarget() ) {
							roaming = false;
						}
						else {
							cantPathToTarget = true;
						}
					}
					else {
						if ( PathTowardTarget() ) {
							roaming = false;
						}
						else {
							cantPathToTarget = true;
						}						
					}
				}
			}
		}
		
		// With no enemy in range, an archer that sees a flammable built structure attacks it;
		// Attack hands archers to Shoot.
		if ( arrowObj != null && action != "waiting" && !enemyInRange && CheckForStructureInRange( true, true ) ) {
			Attack();
		}
		
		if ( action == "idle" ) {
			if ( foundRoad ) {
				// Range(0,8) > 1 holds for 2 through 7, so 75% of idle road goblins wait a second
				// and call allies within 10 units.
				if ( UnityEngine.Random.Range(0,8) > 1 ) {
					Wait(1);
					AlliesFollowMe(10);
					return;
				}
				
				if ( PathToHall() ) {
					// The earliest steps sit at the end of the list, so removing from the front
					// keeps only the next 4 to 8 steps. A 25-step path with a roll of 6 loses 19
					// entries, and the goblin re-decides after six blocks.
					if ( path.Count > 10 ) {
						path.RemoveRange(0, path.Count-UnityEngine.Random.Range(4,9));
					}
					return;
				}
				Debug.Log("Can't path to hall");
			}
			// A tree target left by PathToClosestTree is chopped only once CheckTree finds one of
			// its accepted blocks beside the goblin.
			if ( target != null ) {
				if ( target.tag == "Tree" ) {
					if ( CheckTree () ) {
						GoblinChop();
						return;
					}
				}
			}
			// Each branch draws its own roll: 1 in 3 to wander, then 1 in 12 to go to a tree, then
			// 1 in 8 to tend the fire, the last two for melee goblins only.
			if ( UnityEngine.Random.Range(0,3) == 1 ) {
				PathToRandomLocation(2,5.5f);
			}
			else if ( UnityEngine.Random.Range(0,12) == 1 && arrowObj == null ) {
				PathToClosestTree();
			}
			else if ( UnityEngine.Random.Range(0,8) == 1 && arrowObj == null ) {
				// WorldManager holds one goblin fire for all goblins; the first goblin to need one
				// builds it and the rest walk to it.
				if ( AManager<WorldManager>.getInstance().goblinFireObj == null ) {
					CreateGoblinFire();
				}
				else {
					PathToGoblinFire();
				}
			}
			else {
				// Standing on block value 80 skips this branch, leaving the goblin idle to roll
				// again next step.
				if ( AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down, false) != 80 ) {
					// Within 1.5 units of the fire it sleeps 20–60 s with a 1-in-3 chance and
					// otherwise waits, in both cases turning to face the fire.
					if ( AManager<WorldManager>.getInstance().goblinFireObj != null && Vector3.Distance(AManager<WorldManager>.getInstance().goblinFireObj.position, transform.position) < 1.5f ) {
						if ( UnityEngine.Random.Range(0,3) == 1 ) {
							Sleep ( UnityEngine.Random.Range(20,60) );
						}
						else {
							Wait(UnityEngine.Random.Range(2f,7f));
						}
						LookAtIgnoreHeight ( AManager<WorldManager>.getInstance().goblinFireObj.position );
					}
					else {
						Wait(UnityEngine.Random.Range(2f,7f));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Mounted units ignore line of sight and animals. Idle with a road they mostly wait, and
	/// otherwise head for the hall or wander 2–4 units; without a road they wander with a 1-in-3
	/// chance.
	/// </summary>
	public void MountedBehavior ( ) {
		if ( action != "idle" && action != "waiting" ) {
			cantPathToHall = false;
			cantPathToTarget = false;
		}
		
		if ( action == "walking" ) {
			Walk();
			return;
		}
		
		if ( action == "breaking" ) {
			Smash();
			return;
		}		
		
		if ( action == "attacking" ) {
			Attack();
			return;
		}
		
		if ( action != "waiting" ) {
			if ( CheckForEnemyInRange(false, false, false, false) ) {
				if ( Vector3.Distance ( target.position, transform.position ) <= attackRange ) {
					Attack();
				}
				else {
					if ( PathToTarget() ) {
						roaming = false;
					}
					else {
						cantPathToTarget = true;
					}
				}
			}
		}
		
		
		if ( action == "idle" ) {
			if ( foundRoad ) {
				// 75% of idle steps just wait one second.
				if ( UnityEngine.Random.Range(0,8) > 1 ) {
					Wait(1);
					return;
				}
				if ( !SeekHallDirection(1.8f,3) ) {
					PathToRandomLocation(2,4);
					return;
				}
			}
			if ( UnityEngine.Random.Range(0,3) == 1 ) {
				PathToRandomLocation(2,5.5f);
			}
		}
	}
	
	/// <summary>
	/// The wolf scan first looks for dead or domesticated livestock in a triple radius before
	/// considering units and other animals. Chases pull pack members within twice `vision`, and an
	/// unreachable prey leads to a short random wander rather than a latch.
	/// </summary>
	public void WolfBehavior ( ) {
		if ( action != "idle" && action != "waiting" ) {
			cantPathToHall = false;
			cantPathToTarget = false;
		}
		
		if ( action == "walking" ) {
			Walk();
			return;
		}
		
		if ( action == "attacking" ) {
			Attack();
			return;
		}
		
		if ( action == "feasting" ) {
			Feast();
			return;
		}
		
		if ( action == "breaking" ) {
			Smash();
			return;
		}
		
		if ( action != "waiting" ) {
	    	if ( CheckForEnemyInRange(true,true,false,false) ) {
				// A sleeping wolf that detects something waits 0.5–1.5 s before reacting.
				if ( action == "sleeping" ) {
					Wait ( UnityEngine.Random.Range(0.5f,1.5f) );
					return;
				}
				if ( Vector3.Distance ( target.position, transform.position ) <= attackRange ) {
					Attack();
				}
				else {
					if ( PathToTarget() ) {
						AlliesFollowMe(vision * 2);
					}
					else {
						// No latch is set here; the wolf wanders 0.5–2.5 units and rescans later.
						PathToRandomLocation(0.5f,2.5f);
					}
				}
				roaming = false;
			}
		
			else if ( action == "idle" ) {
	
				// Each branch has its own 1-in-12 roll: wander with the pack, move toward an ally
				// within three times `vision`, or sleep 60–600 s off block value 80; otherwise
				// wait 1–2 s.
				if ( UnityEngine.Random.Range(0,12) == 1 ) {
					if ( PathToRandomLocation(1,5) ) {
						AlliesFollowMe(vision * 2);
					}
				}

				else if ( UnityEngine.Random.Range(0,12) == 1 ) {
					if ( !PathToClosestAlly ( vision * 3 ) ) {
						PathToRandomLocation(1,4);
					}
					else {
						Debug.Log(transform + " pathing to ally.");
					}
				}
				
				else if ( UnityEngine.Random.Range(0,12) == 1 && AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down, false) != 80 ) {
					// Sleep durations come from the float overload, anywhere from one minute to
					// ten.
					Sleep ( UnityEngine.Random.Range(60f,600f) );
				}
				else {
					
		    		Wait(UnityEngine.Random.Range(1f,2f));
				}
			}
		}
	}
	
	/// <summary>
	/// Follower spiders defer to a nearby living leader whenever no enemy is visible. Idle spiders
	/// dig when blocks are overhead or ahead, leaders with more than four allies head toward the
	/// hall, and the rest wander or wait.
	/// </summary>
	public void SpiderBehavior ( ) {
		if ( !leader ) {
			// Short-circuit order matters: the enemy scan runs only after a leader was found and
			// followed, and a successful scan sets `target` before the step continues.
			if ( (action == "idle" || action == "waiting" || action == "digging") && CheckForLeader() && !CheckForEnemyInRange(false,false,false,false)) {
				return;
			}
		}
		
		if ( action == "walking" ) {
			Walk();
			return;
		}
		
		if ( action == "attacking" ) {
			Attack();
			return;
		}
		
		if ( action == "breaking" ) {
			Smash();
			return;
		}
		
		// Digging does not return, so the enemy scan below can interrupt it.
		if ( action == "digging" ) {
			Dig();
		}
		
		if ( action != "waiting" ) {
	    	if ( CheckForEnemyInRange(false,false,false,false) ) {
				if ( Vector3.Distance ( target.position, transform.position ) <= attackRange ) {
					Attack();
				}
				else {
					if ( PathToTarget() ) {
						// A chase clears the dig plan so that arriving does not resume digging.
						digTotal = 0; 
						digCounter = 0;
					}
					else {
						// An unreachable enemy is dropped and the spider wanders 3–6 units away.
						PathToRandomLocation(3,6);
						target = null;
					}
				}
				roaming = false;
			}
		
			else if ( action == "idle" ) {
				// Only spiders at least three chunk levels below the world top consider digging.
				if ( currentChunk.y  <  AManager<WorldManager>.getInstance().worldSizeY - 3 ) {
					// The trigger is a block value between 1 and 8 two levels above, or directly
					// ahead for non-leaders; 3 in 5 such spiders sleep 60–120 s instead of
					// digging.
					if ( (AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.up + Vector3.up, false) > 0 && AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.up + Vector3.up, false) < 9) ||
					    (AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, transform.forward, false) > 0 && AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, transform.forward, false) < 9 && !leader) ) {
						if ( UnityEngine.Random.Range(0,5) < 3 ) {
							Sleep ( UnityEngine.Random.Range(60,120) );
							return;
						}
						digCounter = 0;
						workingPace = 0;
						Dig();
						// Set after the first Dig call; the integer range gives 1 to 5 planned
						// digs.
						digTotal = UnityEngine.Random.Range(1,6);
						return;
					}
				}
				
				//seek hall
				if ( leader && allies.Count > 4 && UnityEngine.Random.Range(0,5) < 3 && SeekHallDirection(1.2f,4.2f) ) {
					// Reached when a leader with more than four allies passes a 3-in-5 roll and
					// finds a hall-ward step; the log reports the new path length.
					Debug.Log("seeking hall: " + path.Count);
					AlliesFollowMe(20);
					return;
				}
				
				if ( UnityEngine.Random.Range(0,3) == 1 ) {
					PathToRandomLocation(2,5.5f);
					AlliesFollowMe(20);
				}
				else if ( UnityEngine.Random.Range(0,20) == 1 && !leader ) {
					digCounter = 0;
					workingPace = 0;
					Dig();
					digTotal = UnityEngine.Random.Range(1,6);
				}
				else {
					// Wait replaces the timer, so leaders end up waiting 2.5–4.5 s rather than
					// 5–10 s.
					Wait(UnityEngine.Random.Range(5,10f));
					if ( leader ) {
						Wait(UnityEngine.Random.Range(2.5f,4.5f));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true when the caller should stop its decision for this step.
	/// </summary>
	public bool CheckForLeader ( ) {
		// Skeletons treat the necromancer as their leader: they register in its allies, count as
		// arrived within 2 units, and otherwise walk to a point 10–30% of the way toward it.
		if ( tag == "Skeleton" ) {
			Transform lord = AManager<UnitManager>.getInstance().GetNecromancer();
			if ( lord == null ) {
				return false;
			}
			// Registration happens on every call, so skeletons raised or loaded without summoning
			// still join the necromancer's allies.
			if ( !lord.GetComponent<Enemy>().allies.Contains(transform) ) {
				lord.GetComponent<Enemy>().allies.Add ( transform );
			}
			if ( Vector3.Distance(transform.position, lord.position) < 2 ) {
				return true;
			}
			// Example: a necromancer 10 units east with a fraction of 0.2 gives a surface point 2
			// units east, picked downward from the world top.
			Vector3[] goTo = AManager<ChunkManager>.getInstance().Pick( new Vector3(transform.position.x + (lord.position.x - transform.position.x) * UnityEngine.Random.Range(0.1f,0.3f),
				AManager<WorldManager>.getInstance().topHeight,
				transform.position.z + (lord.position.z - transform.position.z) * UnityEngine.Random.Range(0.1f,0.3f)), Vector3.down, false);
			if ( PathToClosestNeighbor( goTo[0], goTo[1], true ) ) {
				action = "walking";
				return true;
			}
			return false;
		}
		
		// Other kinds look within twice `vision` for a living leader of the same tag and follow
		// the first found. True is returned even when FollowUnit declines to move.
		Collider[] nearbyColliders = Physics.OverlapSphere(transform.position,vision*2);
		
		foreach ( Collider collider in nearbyColliders ) {
			if ( collider.transform.tag == transform.tag && collider.transform.GetComponent<Enemy>().leader ) {
				if ( collider.transform.GetComponent<Enemy>().action != "dead" ) {
					FollowUnit ( collider.transform );
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Progressive dig in the facing direction, rounded to an axis step. The pace grows at 0.05 per
	/// second: with a 0.02 s physics step that is 0.001 per call, so reaching 1 takes about 20 s. A
	/// completed stage opens the blocks and paths the spider into the hole.
	/// </summary>
	public void Dig ( ) {
		GetPosition();
		// A road block ahead and one level down stops the dig with a 3 s wait.
		if ( AManager<ChunkManager>.getInstance().CheckForRoadBlock ( currentChunk + Vector3.down,
			currentPosition, new Vector3(Mathf.Round(transform.forward.x),0,Mathf.Round(transform.forward.z))) ) {
			Wait(3f);
			return;
		}
				
		// Damage of 50 to the block ahead one level down is applied on every call, not only when a
		// stage completes.
		AManager<ChunkManager>.getInstance().DamageBlock(currentChunk + Vector3.down, currentPosition, new Vector3(Mathf.Round(transform.forward.x),0,Mathf.Round(transform.forward.z)), 50);
		int checkFrontBlock = AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk + Vector3.down, currentPosition, transform.forward, false);
		// A block value above 8 ahead, or a chunk level below 2, ends digging.
		if ( checkFrontBlock > 8 || currentChunk.y < 2 ) {
			Wait(3f);
			return;
		}
		animation.CrossFade("smash", 0.1f);
		action = "digging";
		workingPace += 0.05f * Time.deltaTime;
		// The block four chunk levels up at the same position chooses the mode. When it is
		// non-zero, one stage at pace 3 opens the block ahead at the spider's level and counts as
		// two digs; otherwise two stages dig forward and then down.
		int checkAbove = AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk + Vector3.up * 4, currentPosition, Vector3.zero, false);
		if ( checkAbove > 0 ) {
			if ( workingPace > 3f ) {
				AManager<ChunkManager>.getInstance().DamageBlock(currentChunk, currentPosition, new Vector3(Mathf.Round(transform.forward.x),0,Mathf.Round(transform.forward.z)), 50);
				if ( !FindPath(currentChunk, currentPosition + new Vector3(Mathf.Round(transform.forward.x),0,Mathf.Round(transform.forward.z)), false, true ) ) {
					Debug.Log("Can't path into hole. Current Position ->" + currentChunk + " " + currentPosition + ", " + new Vector3(Mathf.Round(transform.forward.x),0,Mathf.Round(transform.forward.z)));
				}
				action = "walking";
				CheckNextBlockInPath();
				digCounter++;
				digCounter++;
			}
		}
		else {
			if ( workingPace > 1f && workingPace < 2f ) {
				AManager<ChunkManager>.getInstance().DamageBlock(currentChunk, currentPosition, new Vector3(Mathf.Round(transform.forward.x),0,Mathf.Round(transform.forward.z)), 50);
				// Jumping to 2.5 makes the first stage fire exactly once and leaves 0.5 of pace
				// before the second window opens at 3.
				workingPace = 2.5f;
			}
			// The second stage resets the pace, paths into the lowered cell and counts one dig;
			// Walk then resumes digging until digTotal is reached.
			if ( workingPace > 3f && workingPace < 4f ) {
				AManager<ChunkManager>.getInstance().DamageBlock(currentChunk + Vector3.down, currentPosition, new Vector3(Mathf.Round(transform.forward.x),0,Mathf.Round(transform.forward.z)), 50);
				workingPace = 0;
				if ( !FindPath(currentChunk + Vector3.down, currentPosition + new Vector3(Mathf.Round(transform.forward.x),0,Mathf.Round(transform.forward.z)), false, true ) ) {
					Debug.Log("Can't path into hole. Current Position ->" + currentChunk + " " + currentPosition + ", " + new Vector3(Mathf.Round(transform.forward.x),0,Mathf.Round(transform.forward.z)));
				}
				action = "walking";
				CheckNextBlockInPath();
				digCounter++;
			}
		}
	}
	
	/// <summary>
	/// Builds the shared goblin fire on the surface 0.2 units ahead. Ground below with a block
	/// value outside 1–13 cancels with a wait; otherwise about 10 s of gather animation spawns the
	/// fire 0.1 above the block and registers it in WorldManager.
	/// </summary>
	public void CreateGoblinFire ( ) {
		Vector3[] getPos = AManager<ChunkManager>.getInstance().Pick ( new Vector3(transform.position.x, topHeight, transform.position.z) + transform.forward * 0.2f, Vector3.down, false );
		int checkBlock = AManager<ChunkManager>.getInstance().GetBlockAtPosition(getPos[0], getPos[1], Vector3.down, true );
		Debug.Log(checkBlock);
		if ( checkBlock > 13 || checkBlock < 1 ) {
			Wait(1.5f);
			return;
		}
		action = "creatingfire";
		animation.CrossFade("gather", 0.1f);
		workingPace += 1 * Time.deltaTime;
		if ( workingPace > 10 ) {
			// The surface cell is picked again at completion because the goblin may have turned
			// while working.
			getPos = AManager<ChunkManager>.getInstance().Pick ( new Vector3(transform.position.x, topHeight, transform.position.z) + transform.forward * 0.2f, Vector3.down, false );
			Transform fire = (Transform) Instantiate ( goblinFireObj, AManager<ChunkManager>.getInstance().GetWorldPosition( getPos[0], getPos[1] ) + new Vector3(0,0.1f,0), Quaternion.identity);
			workingPace = 0;
			AManager<WorldManager>.getInstance().goblinFireObj = fire;
			Wait ( 0.5f );
		}
	}
	
	/// <summary>
	/// The target is set to the tree only after a path to a neighbouring cell succeeds; no tree
	/// leaves everything unchanged.
	/// </summary>
	public void PathToClosestTree ( ) {
		Transform tree = AManager<TerrainObjectManager>.getInstance().FindClosestTree2 ( transform );
		if ( tree == null ) {
			return;
		}
		// The probe sits 0.1 below the tree's origin so that Pick lands in the cell beneath it.
		Vector3[] getTreePos = AManager<ChunkManager>.getInstance().Pick ( tree.position + new Vector3(0,-0.1f,0) );
		if ( PathToClosestNeighbor ( getTreePos[0], getTreePos[1], true ) ) {
			Debug.Log("walking to tree");
			target = tree;
			action = "walking";
			CheckNextBlockInPath();
		}
	}
	
	/// <summary>
	/// Needs a target carrying TreeFlora; after 18 seconds of accumulated pace the tree is chopped
	/// and the target cleared.
	/// </summary>
	public void GoblinChop ( ) {
		LookAtIgnoreHeight ( target.position );
		action = "chopping";
		animation.CrossFade("gobchop", 0.1f);
		workingPace += 1f * Time.deltaTime;
		if ( workingPace > 18 ) {
			target.GetComponent<TreeFlora>().Chop();
			workingPace = 0;
			Wait(0.1f);
			target = null;
		}
	}
	
	/// <summary>
	/// Tests the four side neighbours one level below for either accepted block value, in the order
	/// left, right, back, forward; failure also clears `target`.
	/// </summary>
	public bool CheckTree ( ) {
		int checkBlock = AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down + Vector3.left, false);
		
		if ( checkBlock ==  62 || checkBlock == 64 ) {
			return true;
		}
		
		checkBlock = AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down + Vector3.right, false);
		
		if ( checkBlock ==  62 || checkBlock == 64 ) {
			return true;
		}
		
		checkBlock = AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down + Vector3.back, false);
		
		if ( checkBlock ==  62 || checkBlock == 64 ) {
			return true;
		}

		checkBlock = AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down + Vector3.forward, false);
		
		if ( checkBlock ==  62 || checkBlock == 64 ) {
			return true;
		}
		target = null;
		return false;
	}

	/// <summary>
	/// Aims at a random point near the fire. Offsets run from -0.6 to 0.8 per axis, then each axis
	/// moves 0.4 further from zero by the sign of the world coordinate. For example, a fire at x =
	/// 3 with offset 0.2 gives 3.6.
	/// </summary>
	public void PathToGoblinFire ( ) {
		Debug.Log("pathing to goblin fire");
		Vector3 firePos = AManager<WorldManager>.getInstance().goblinFireObj.position;
		firePos += new Vector3(UnityEngine.Random.Range(-0.6f,0.8f), 0, UnityEngine.Random.Range(-0.6f,0.8f));
		if ( firePos.x < 0 ) {
			firePos.x -= 0.4f;
		}
		else {
			firePos.x += 0.4f;
		}
		if ( firePos.z < 0 ) {
			firePos.z -= 0.4f;
		}
		else {
			firePos.z += 0.4f;
		}
		// A null Pick, for example off the terrain, leaves the goblin idle.
		Vector3[] getFirePos = AManager<ChunkManager>.getInstance().Pick ( new Vector3(firePos.x, topHeight, firePos.z), Vector3.down, false );
		if ( getFirePos != null ) {
			if ( PathToClosestNeighbor ( getFirePos[0], getFirePos[1], true ) ) {
				action = "walking";
				CheckNextBlockInPath();
			}
		}
	}
		
	/// <summary>
	/// Chooses the nearest shrub or tree within `vision` that is not already burning and switches
	/// to casting.
	/// </summary>
	public bool FireBallAtTree ( ) {
		Collider[] nearbyColliders = Physics.OverlapSphere( transform.position , vision);
		// 1000 acts as "nothing found", so any candidate must lie closer than that.
		float bestDistance = 1000;
		
		foreach ( Collider collider in nearbyColliders ) {
			if ( ( collider.tag == "Shrub" && !collider.GetComponent<Shrub>().onFire ) ||
				( collider.tag == "Tree" && !collider.GetComponent<TreeFlora>().onFire ) ) {
				float distance = Vector3.Distance ( collider.transform.position, transform.position );
				if ( distance < bestDistance ) {
					target = collider.transform;
					bestDistance = distance;
				}
			}
		}
		if ( bestDistance != 1000 ) {
			action = "casting";
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Three cases. With no target it clears the two blocks ahead. On a door target it wears down
	/// structure health. Otherwise it damages the three stacked blocks ahead until the way is
	/// passable.
	/// </summary>
	public void Smash () {
		attackAnim = "smash";
		// Sets both cells ahead to 0 and starts a 1 s wait; execution continues below into the
		// wall branch on the same call.
		if ( target == null ) {
			AManager<ChunkManager>.getInstance().AddBlock(currentChunk, currentPosition + transform.forward, 0, false, false);
			AManager<ChunkManager>.getInstance().AddBlock(currentChunk + Vector3.up, currentPosition + transform.forward, 0, false, false);
			target = null;
			smashDoor = false;
			Wait(1);
		}
		animation.CrossFade(attackAnim, 0.1f);
		if ( smashDoor ) {
			// Doors lose 10% of attackDamage per second.
			float dmg = attackDamage * 0.1f * Time.deltaTime;
			target.GetComponent<BuildStructure>().health -= dmg;
			// For shapes other than "D6X1", both door cells are rewritten with -98 on every call
			// while smashing; "D6X1" doors are abandoned instead once their hinge reports
			// occupied.
			if ( target.GetComponent<BuildStructure>().shape != "D6X1" ) {
				AManager<ChunkManager>.getInstance().AddBlock(target.GetComponent<BuildStructure>().startingChunk, target.GetComponent<BuildStructure>().startingBlock + Vector3.up, -98, false, false);
				AManager<ChunkManager>.getInstance().AddBlock(target.GetComponent<BuildStructure>().startingChunk, target.GetComponent<BuildStructure>().startingBlock, -98, false, false);
			}
			else {
				if ( target.FindChild("HingeObject").GetComponent<Door>().occupied ) {
					target = null;
					smashDoor = false;
					Wait(0.1f);
					return;
				}
			}
			// A destroyed door has both cells cleared to 0 and is kicked open, and the smasher
			// waits 1 s.
			if ( target.GetComponent<BuildStructure>().health <= 0 ) {
				AManager<ChunkManager>.getInstance().AddBlock(target.GetComponent<BuildStructure>().startingChunk, target.GetComponent<BuildStructure>().startingBlock + Vector3.up, 0, false, false);
				AManager<ChunkManager>.getInstance().AddBlock(target.GetComponent<BuildStructure>().startingChunk, target.GetComponent<BuildStructure>().startingBlock, 0, false, false);
				target.GetComponent<BuildStructure>().KickDoorOpen();
				target = null;
				smashDoor = false;
				Wait(1);
			}
		}
		else {
			// Each call rolls a base rate of 0.125–0.25 per second, applied at 70–90% to the
			// lowest block, fully to the middle one and at 40–70% to the top one.
			float smashSpeed = UnityEngine.Random.Range(0.125f,0.25f);
			AManager<ChunkManager>.getInstance().DamageBlock ( currentChunk, currentPosition, transform.forward, smashSpeed * Time.deltaTime * UnityEngine.Random.Range(0.7f,0.9f));
			AManager<ChunkManager>.getInstance().DamageBlock ( currentChunk + Vector3.up, currentPosition, transform.forward, smashSpeed * Time.deltaTime);
			AManager<ChunkManager>.getInstance().DamageBlock ( currentChunk + Vector3.up + Vector3.up, currentPosition, transform.forward, smashSpeed * Time.deltaTime * UnityEngine.Random.Range(0.4f,0.7f));
			// Status 0 is the "walkable with no height change" result that the pathing code treats
			// as passable, so smashing stops once the way is open.
			if ( AManager<ChunkManager>.getInstance().WalkableBlock( currentChunk, currentPosition, transform.forward, false, !canSwim, false, tag == "Skeleton", collider ) == 0 ) {
				Wait (0.5f);
			}
		}
	}
	
	/// <summary>
	/// About 8 seconds of gather animation removes the target animal through UnitManager.
	/// </summary>
	public void Gather ( ) {
		action = "gathering";
		animation.CrossFade("gather", 0.1f);
		workingPace += 1 * Time.deltaTime;
		if ( workingPace > 8 ) {
			AManager<UnitManager>.getInstance().RemoveAnimal(target);
			target = null;
			workingPace = 0;
			Wait(UnityEngine.Random.Range(0.5f,3));
		}
	}
	
	/// <summary>
	/// Archers are handed to Shoot. In range, the attack clip is chosen and played, a sound plays
	/// in a short window of each loop, and past 0.6 of the clip one damage roll lands. The
	/// following 1 s Wait takes the creature out of "attacking", which limits each entry to one
	/// hit.
	/// </summary>
	public void Attack ( ) {
		if ( target == null ) {
			Wait(0.5f);
			return;
		}
		
		// Having an arrow prefab is what makes a creature ranged.
		if ( arrowObj != null ) {
			Shoot();
			return;
		}
		
		// Out of range, the creature waits until the current clip passes 0.6 and then resets to
		// idle.
		if ( Vector3.Distance ( transform.position, target.position ) <= attackRange ) {
			
			//Get attack animation
			if ( AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down, false) == 80 ) {
				attackAnim = "waterattack";
			}
			else {
				attackAnim = "attack";
			}
			
			if ( mounted ) {
				attackAnim = "mountbite";
			}
			
			if ( tag == "Skeleton" && weaponR != null ) {
				attackAnim = "1hattack";
			}
			
			// Past 0.2 the hit flag is cleared, which allows a hit in any step where the clip is
			// already beyond 0.6.
			if ( animation[attackAnim].normalizedTime > 0.2f ) {
				attackHit = false;
			}
			
			action = "attacking";
			LookAtIgnoreHeight ( target.position );
			
			animation.CrossFade ( attackAnim, 0.1f );
			
			// normalizedTime % 1 is the position within the current loop. Sounds start only in a
			// narrow window, when nothing is playing and the game is not paused (timeScale 0).
			if ( tag == "Spider" || tag == "Wolf" || tag == "Skeleton" ) {
				
				if ( animation[attackAnim].normalizedTime % 1 > 0.12 && animation[attackAnim].normalizedTime % 1 < 0.17 && !audio.isPlaying && Time.timeScale != 0 ) {
					audio.clip = attackSFX[UnityEngine.Random.Range(0,attackSFX.Length)];
					audio.volume = AManager<Options>.getInstance().soundfxVolume;
					audio.Play();
				}
			}
			else if ( tag == "Goblin" && animation[attackAnim].normalizedTime % 1 > 0.45f && animation[attackAnim].normalizedTime % 1 < 0.5f && !audio.isPlaying && Time.timeScale != 0 ) {
				audio.clip = attackSFX[UnityEngine.Random.Range(0,attackSFX.Length)];
				audio.volume = AManager<Options>.getInstance().soundfxVolume;
				audio.Play();			
			}
			
			if ( animation[attackAnim].normalizedTime > 0.6 && !attackHit ) {
				Wait (1);
				attackHit = true;
				// Example: attackDamage 10 rolls 8.0–12.0 and floors it to 8–12.
				int dmg = (int) Mathf.Floor ( UnityEngine.Random.Range(attackDamage * 0.8f,attackDamage * 1.2f) );
				// Player units take damage through their own TakeDamage; other enemies and wild
				// animals are killed outright whatever their health.
				if ( target.tag == "ControllableUnit" || target.tag == "Merchant" ) {
					target.GetComponent<APlayableEntity>().TakeDamage(transform, dmg);
					if ( !target.GetComponent<APlayableEntity>().isAlive() ) {
						if ( tag == "Wolf" ) {
							Feast();
							// The bound is re-rolled at each loop check, between 10 and 19, so 11
							// to 20 blood bursts are scheduled at random delays of 0.5–12 s.
							for ( int i = 0; i <= UnityEngine.Random.Range(10,20); i++ ) {
								StartCoroutine ( FeastBlood ( UnityEngine.Random.Range(0.5f,12f) ) );
							}
						}
						else {
							target = null;
						}
					}
				} 
				else if ( target.GetComponent<Enemy>() != null ) {
					// The enemy is marked dead before Die runs; Die sets the same state again.
					target.GetComponent<Enemy>().action = "dead";
					target.GetComponent<Enemy>().health = 0;
					target.GetComponent<Enemy>().Die();
					AManager<GUIManager>.getInstance().AddTextLine(tag+" has killed a " +target.tag+".", transform, false);
					Instantiate ( bloodParticles, target.position + new Vector3(0,0.1f,0), target.rotation);
					target = null;
				}
				else {
					// Killed animals are eaten by wolves and gathered by every other kind.
					target.GetComponent<WildFauna>().action = "dead";
					target.GetComponent<WildFauna>().Dead();
					AManager<GUIManager>.getInstance().AddTextLine(tag+" has killed a " +target.tag+".", transform, false);
					Instantiate ( bloodParticles, target.position + new Vector3(0,0.1f,0), target.rotation);
					if ( tag == "Wolf" ) {
						Feast();
						for ( int i = 0; i <= UnityEngine.Random.Range(10,20); i++ ) {
							StartCoroutine ( FeastBlood ( UnityEngine.Random.Range(0.5f,12f) ) );
						}
					}
					else {
						Gather();
					}
				}
			}
		}
		else if ( animation[attackAnim].normalizedTime > 0.6f ) {
			// Dropping to idle also clears the path and snaps to the block, so the next decision
			// starts from a clean position.
			action = "idle";
			if ( AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down, false) == 80 ) {
		    	animation.CrossFade("wateridle", 0.1f);
			}
		    else {
				animation.CrossFade("idle", 0.3f);
			}
			path.Clear();
			SquareUp(true);
		}
		else {
			Wait(0.5f);
		}
	}
	
	/// <summary>
	/// Spawns one blood effect just in front of the wolf after the delay.
	/// </summary>
	IEnumerator FeastBlood ( float delay ) {
		yield return new WaitForSeconds ( delay );
		Instantiate ( bloodParticles, transform.position + new Vector3(0,0.05f,0) + transform.forward * 0.1f, transform.rotation);
	}
	
	/// <summary>
	/// Reads the chunk and block under a point 0.1 above the feet. If Pick finds nothing, the
	/// creature is removed and the previous coordinates are left as they were.
	/// </summary>
	public void GetPosition () {
		Vector3[] valuePair = AManager<ChunkManager>.getInstance().Pick ( new Vector3(transform.position.x,transform.position.y+0.1f,transform.position.z) );
		if ( valuePair == null ) {
			AManager<UnitManager>.getInstance().RemoveEnemy(transform);
			return;
		}
		currentChunk = valuePair[0];
		currentPosition = valuePair[1];
	}
	
	/// <summary>
	/// Base value by tag and 0 for others, doubled for leaders and multiplied by 1.5 when mounted;
	/// a mounted goblin leader gives 10 × 2 × 1.5 = 30.
	/// </summary>
	public float GetThreat ( ) {
		float threat = 0;
		if ( tag == "Spider" ) {
			threat = 5;
		}
		if ( tag == "Wolf" ) {
			threat = 6;
		}
		if ( tag == "Goblin" ) {
			threat = 10;
		}
		if ( tag == "Skeleton" ) {
			threat = 11;
		}
		if ( tag == "Necromancer" ) {
			threat = 15;
		}
		if ( leader ) {
			threat *= 2;
		}
		if ( mounted ) {
			threat *= 1.5f;
		}
		return threat;
	}
	
	/// <summary>
	/// Turns to the target and plays the shot clip; one projectile leaves past the halfway point,
	/// and the clip's end resets for another shot after 0.5 s.
	/// </summary>
	public void Shoot ( ) {	
		if ( target == null ) {
			Wait(1.5f);
			return;
		}
		action = "shooting";
		LookAtIgnoreHeight ( target.position );
		animation.CrossFade("shoot", 0.1f);
		if ( animation["shoot"].normalizedTime > 0.5f && !shotFired ) {
			Transform arrow = null; 
			// Fire arrows come with a 1-in-25 roll, or a further 1-in-5 roll against structures,
			// about 23% overall against buildings.
			if ( UnityEngine.Random.Range(0,25) == 1 || (target.GetComponent<BuildStructure>() != null && UnityEngine.Random.Range(0,5) == 1) ) {
				arrow = Instantiate ( fireArrowObj, transform.position + new Vector3(0,0.27f,0) + 0.15f * transform.forward, Quaternion.identity) as Transform;
			}
			else {
				arrow = Instantiate ( arrowObj, transform.position + new Vector3(0,0.27f,0) + 0.15f * transform.forward, Quaternion.identity) as Transform;
			}
			// The aim is 0.17 above the target with up to 0.1 of random error per axis.
			arrow.transform.LookAt(target.transform.position + new Vector3(0,0.17f,0) + new Vector3(UnityEngine.Random.Range(-0.1f,0.1f),UnityEngine.Random.Range(-0.1f,0.1f),UnityEngine.Random.Range(-0.1f,0.1f)));
			arrow.GetComponent<Arrow>().shooter = transform;
			arrow.GetComponent<Arrow>().shot = true;
			// Enemy projectiles carry a 1.5 multiplier, which OnTriggerEnter applies when they hit
			// a creature.
			arrow.GetComponent<Arrow>().damageModifier = 1.5f;
			shotFired = true;
		}
		// && binds tighter than ||, so this reads as: no target, or a playable target that has
		// died.
		if ( target == null || target.GetComponent<APlayableEntity>() != null && !target.GetComponent<APlayableEntity>().isAlive() ) {
			target = null;
			Wait(1.5f);
		}
		// The end of the clip rearms `shotFired`, so a long engagement fires once per animation
		// cycle.
		if ( animation["shoot"].normalizedTime >= 0.95f ) {
			Wait(0.5f);
			shotFired = false;
		}
	}

	/// <summary>
	/// Picks a surface point 40–90% of the way to the target, with separate fractions for x and z,
	/// and walks to a neighbour of it. The target must be set.
	/// </summary>
	public bool PathTowardTarget ( ) {
		Vector3[] getPos = AManager<ChunkManager>.getInstance().Pick ( new Vector3(transform.position.x + (target.position.x - transform.position.x) * UnityEngine.Random.Range(0.4f,0.9f),
			AManager<WorldManager>.getInstance().topHeight,
			transform.position.z + (target.position.z - transform.position.z) * UnityEngine.Random.Range(0.4f,0.9f)), Vector3.down, false);
		if ( PathToClosestNeighbor ( getPos[0], getPos[1], true ) ) {
			action = "walking";
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// Each ally within range starts following after its own 1–2 s delay, so the group leaves
	/// staggered.
	/// </summary>
	public void AlliesFollowMe ( float range ) {
		if ( allies.Count == 0 ) {
			return;
		}
		foreach ( Transform ally in allies ) {
			float dist = Vector3.Distance(ally.position, transform.position);
			if ( dist < range ) {
				// FollowUnit reads this creature's `destination` only when the delay ends, so
				// followers aim at whatever goal has been set by then.
				float delay = UnityEngine.Random.Range(1f,2f);
				StartCoroutine ( FollowMe ( ally, delay )  );
			}
		}
	}
	
	/// <summary>
	/// The unit is expected to carry an Enemy component.
	/// </summary>
	IEnumerator FollowMe ( Transform unit, float delay ) {
		yield return new WaitForSeconds(delay);
		unit.GetComponent<Enemy>().FollowUnit ( transform );
	}
	
	/// <summary>
	/// Moves a non-leader to a random point near the leader's destination, but only from a calm or
	/// walking state and only without a target of its own.
	/// </summary>
	public void FollowUnit ( Transform unit ) {
		if ( leader ) {
			return;
		}
		// Reset before the state checks, so even a refused follow changes the spider dig count.
		digCounter = 0;
		if ( action == "waiting" || action == "sleeping" || action == "walking" || action == "digging" || action == "idle" ) {
			if ( target == null ) {
				// A goblin that has found a road keeps its own course.
				if ( tag == "Goblin" && foundRoad ) {
					return;
				}
				// Offsets run from -1.2 to 1.4 on x and z around the leader's destination, picked
				// downward from the world top.
				Vector3 follow = new Vector3(unit.GetComponent<Enemy>().destination.x + UnityEngine.Random.Range(-1.2f,1.4f), topHeight, unit.GetComponent<Enemy>().destination.z + UnityEngine.Random.Range(-1.2f,1.4f));
				Vector3[] getPos = AManager<ChunkManager>.getInstance().Pick( follow, Vector3.down, false ); 
				if ( PathToClosestNeighbor( getPos[0], getPos[1], true ) ) {
					action = "walking";
					// Following spiders speed up to 0.6; nothing in this method restores the
					// previous speed.
					if ( tag == "Spider" ) {
						walkSpeed = 0.6f;
					}
				}
				else {
					Debug.Log(transform + " cannot follow " + unit);
				}
			}
		}
	}

	
	public void RemoveAlly ( Transform ally ) {
		allies.Remove ( ally );
	}
	
	/// <summary>
	/// Finds the nearest living ally closer than `range`, then walks to a point 70–90% of the way
	/// to it.
	/// </summary>
	public bool PathToClosestAlly ( float range ) {
		if ( allies.Count == 0 ) {
			return false;
		}
		float bestDist = 1000;
		Transform bestAlly = null;
		foreach ( Transform ally in allies ) {
			float dist = Vector3.Distance(ally.position, transform.position);
			if ( dist < bestDist && ally.GetComponent<Enemy>().action != "dead" && dist < range ) {
				bestAlly = ally;
				bestDist = dist;
			}
		}
		
		if ( bestAlly == null ) {
			return false;
		}
		
		Vector3[] getPos = AManager<ChunkManager>.getInstance().Pick( new Vector3(transform.position.x + (bestAlly.position.x - transform.position.x) * UnityEngine.Random.Range(0.7f,0.9f),
			topHeight,
			transform.position.z + (bestAlly.position.z - transform.position.z) * UnityEngine.Random.Range(0.7f,0.9f)), Vector3.down, false);
		if ( PathToClosestNeighbor( getPos[0], getPos[1], true ) ) {
			action = "walking";
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns true and sets `target` to the nearest built structure within `vision`, optionally
	/// limited to flammable ones and to those in line of sight.
	/// </summary>
	public bool CheckForStructureInRange ( bool checkLoS, bool checkFlammable ) {
		float bestDistance = 1000;
		
		Collider[] nearbyColliders = Physics.OverlapSphere ( transform.position, vision );
		foreach ( Collider collider in nearbyColliders ) {
			if ( collider.transform.GetComponent<BuildStructure>() != null && collider.transform.GetComponent<BuildStructure>().isBuilt  ) {
				if ( !checkFlammable || collider.transform.GetComponent<BuildStructure>().flammability != 0 ) {
					Vector3 walkAhead = Vector3.zero;
					// While walking, the sight line starts from the next step's cell instead of
					// the current one.
					if ( action == "walking" ) {
						walkAhead = path[path.Count-1];
					}
					
					bool success = false;
					Vector3[] getPos = AManager<ChunkManager>.getInstance().Pick( collider.transform.position + new Vector3(0, 0.1f, 0) );
					if ( AManager<ChunkManager>.getInstance().CheckLOS(currentChunk, currentPosition + walkAhead, getPos[0], getPos[1], false, Vector3.zero, false, false) ) {
						success = true;
					}
					
					float distance = Vector3.Distance ( collider.transform.position, transform.position );
					if ( distance < bestDistance ) {
						if ( success || !checkLoS ) {
							target = collider.transform;
							bestDistance = distance;
						}
					}
				}
			}
		}
		// The 1000 sentinel means no candidate qualified; a failed search leaves `target`
		// unchanged.
		if ( bestDistance != 1000 ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns true and sets `target` to the nearest qualifying creature. Player units always
	/// qualify while alive; animals and enemy goblins or wolves qualify through the flags. It
	/// remembers the previous target so a spotting sound can play on change.
	/// </summary>
	public bool CheckForEnemyInRange ( bool checkLoS, bool animal, bool goblins, bool wolves ) {
		
		Transform saveTarget = target;
		Collider[] nearbyColliders = Physics.OverlapSphere(transform.position, vision); 
		float bestDistance = 1000;
		
		// Wolves first look three times as far for dead or domesticated livestock and return at
		// once if any is found.
		if ( tag == "Wolf" ) {
			// Because the array is replaced here, the second pass below also uses the triple
			// radius for wolves.
			nearbyColliders = Physics.OverlapSphere(transform.position, vision*3);
			
			foreach ( Collider collider in nearbyColliders ) {
				if ( collider.tag == "Boar" || collider.tag == "Chicken" || collider.tag == "Sheep" ) {
					if ( collider.transform.GetComponent<WildFauna>().action == "dead" || collider.transform.GetComponent<WildFauna>().domesticated ) {
						enemyInRange = true;
						float distance = Vector3.Distance ( collider.transform.position, transform.position );
						if ( distance < bestDistance ) {
							target = collider.transform;
							bestDistance = distance;
						}
					}
				}
			}
			if ( bestDistance != 1000 ) {
				if ( saveTarget != target ) {
					audio.clip = spotSFX[UnityEngine.Random.Range(0,spotSFX.Length)];
					audio.volume = AManager<Options>.getInstance().soundfxVolume;
					audio.Play();
				}
				return true;
			}
		}
		
		bestDistance = 1000;
		foreach ( Collider collider in nearbyColliders ) {
			// A spider leader recruits every other spider it scans into `allies`.
			if ( leader && tag == "Spider" ) {
				if ( collider.tag == "Spider" ) {
					if ( !allies.Contains( collider.transform ) && collider.transform != transform ) {
						allies.Add( collider.transform );
					}
				}
			}
			// Living livestock qualify for every kind with the animal flag, but dead livestock
			// only for wolves; goblins and wolves qualify only when the matching flag is set and
			// they are not dead.
			if ( ( ( collider.tag == "ControllableUnit" || collider.tag == "Merchant" ) && collider.transform.GetComponent<APlayableEntity>().isAlive() ) ||
			     ( animal && ( ( collider.transform.tag == "Boar" || collider.transform.tag == "Sheep" || collider.transform.tag == "Chicken" ) 
			                  && ( collider.transform.GetComponent<WildFauna>().action != "dead" || tag == "Wolf" ) ) ) ||
				 ( ( goblins && collider.transform.tag == "Goblin" || wolves && collider.transform.tag == "Wolf" ) && collider.transform.GetComponent<Enemy>().action != "dead" ) ) {
				
				
				// While walking, sight is tested from the next step's cell.
				Vector3 walkAhead = Vector3.zero;
				if ( action == "walking" ) {
					walkAhead = path[path.Count-1];
				}
				
				bool success = false;
				Vector3 wallConjunct = Vector3.zero;
				Vector3[] getPos = AManager<ChunkManager>.getInstance().Pick( collider.transform.position );
				if ( collider.tag == "ControllableUnit" || collider.tag == "Merchant" ) {
					// Seeing a player unit while the current choice is something else resets the
					// best distance, so the unit replaces it regardless of range; later non-player
					// candidates can still win if they are nearer.
					if ( target != null && target.tag != "ControllableUnit" && target.tag != "Merchant" ) {
						bestDistance = 1000;
					}
					// Sight to player units targets the cell one chunk level above their recorded
					// coordinate.
					if ( AManager<ChunkManager>.getInstance().CheckLOS(currentChunk, currentPosition + walkAhead, collider.GetComponent<APlayableEntity>().coordinate.chunk + Vector3.up, collider.GetComponent<APlayableEntity>().coordinate.block, false, Vector3.zero, false, false) ) {
						success = true;
					}
				}
				else {
					if ( AManager<ChunkManager>.getInstance().CheckLOS(currentChunk, currentPosition + walkAhead, getPos[0], getPos[1], false, wallConjunct, false, false) ) {
						success = true;
					}
				}
				// Set for every matching creature, including ones out of sight.
				enemyInRange = true;
				
				float distance = Vector3.Distance ( collider.transform.position, transform.position );
				if ( distance < bestDistance ) {
					// Without the line-of-sight flag, any match in range can win.
					if ( success || !checkLoS ) {
						target = collider.transform;
						bestDistance = distance;
					}
				}
			}
		}
		
		if ( bestDistance != 1000 ) {
			// The sound needs both a changed target and at least one clip.
			if ( saveTarget != target && spotSFX.Length != 0 ) {
				audio.clip = spotSFX[UnityEngine.Random.Range(0,spotSFX.Length)];
				audio.volume = AManager<Options>.getInstance().soundfxVolume;
				audio.Play();
			}
			return true;
		}
		// Only a scan with no match clears the flag; `target` keeps its earlier value.
		enemyInRange = false;
		return false;
	}
	
	/// <summary>
	/// Takes the nearest player unit from UnitManager; wolves switch to an animal that is strictly
	/// closer.
	/// </summary>
	public void FindEnemy ( ) {
		target = AManager<UnitManager>.getInstance().FindPlayerUnit(transform.position).transform;
		if ( tag == "Wolf" ) {
			Transform animal = AManager<UnitManager>.getInstance().FindAnyAnimal(transform.position);
			if ( animal != null && Vector3.Distance(animal.position, transform.position) < Vector3.Distance(target.position, transform.position) ) {
				target = animal;
			}
		}
	}
	
	/// <summary>
	/// Paths to a cell next to the target, with no partial paths. It returns false when latched,
	/// when already within 0.3 (after attacking directly) or when a player target has died
	/// (clearing it and waiting).
	/// </summary>
	public bool PathToTarget () {
		if ( cantPathToTarget ) {
			return false;
		}
		if ( Vector3.Distance ( transform.position, target.position ) < 0.3f ) {
			Attack ();
			GetPosition();
			return false;
		}
		// A dead player target ends the chase and is forgotten.
		if ( target.tag == "ControllableUnit" || target.tag == "Merchant" ) {
			if ( !target.GetComponent<APlayableEntity>().isAlive() ) {
				GetPosition();
				target = null;
				Wait ( UnityEngine.Random.Range(0.5f,1.25f) );
				return false;
			}
		}
		// The tag decides which component supplies the grid coordinates: player units, enemy
		// wolves or goblins, and otherwise wild fauna.
		if ( target.tag == "ControllableUnit" || target.tag == "Merchant" ) {
			enemyChunk = target.GetComponent<APlayableEntity>().coordinate.chunk;
			enemyBlock = target.GetComponent<APlayableEntity>().coordinate.block;
		}
		else if ( target.tag == "Wolf" || target.tag == "Goblin" ) {
			enemyChunk = target.GetComponent<Enemy>().currentChunk;
			enemyBlock = target.GetComponent<Enemy>().currentPosition;
		}
		else {
			enemyChunk = target.GetComponent<WildFauna>().currentChunk;
			enemyBlock = target.GetComponent<WildFauna>().currentBlock;
		}
		Vector3 walkAhead = Vector3.zero;
		// An existing path is dropped after refreshing the position, so the branch below always
		// plans from scratch.
		if ( path.Count != 0 ) {
			GetPosition ();
			path.Clear();
		}
		if ( path.Count == 0 ) {
			if ( PathToClosestNeighbor ( enemyChunk, enemyBlock + walkAhead, false ) ) {
				CheckNextBlockInPath();
				action = "walking";
				return true;
			}
			else {
				return false;
			}
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Takes one block step toward the target along the axis of larger separation, rising or
	/// dropping one level as WalkableBlock reports. An impassable step turns the creature to face
	/// it and starts breaking.
	/// </summary>
	public void PathToWall () {
		Vector3 direction = Vector3.zero;
		if ( Mathf.Abs( transform.position.x - target.position.x ) > Mathf.Abs ( transform.position.z - target.position.z ) ) {
			if ( transform.position.x > target.position.x ) {
				direction = new Vector3(-1,0,0);
			}
			else {
				direction = new Vector3(1,0,0);
			}
		}
		else {
			if ( transform.position.z > target.position.z ) {
				direction = new Vector3(0,0,-1);
			}
			else {
				direction = new Vector3(0,0,1);
			}
		}
		// Status -1 marks a blocked step, 1 a step up and 2 a step down.
		int status = AManager<ChunkManager>.getInstance().WalkableBlock( currentChunk, currentPosition, direction, false, true, false, tag == "Skeleton", collider );
		if ( status != -1 ) {
			
			if ( status == 2 ) {
				direction.y -= 1;
			}
			else if ( status == 1 ) {
				direction.y += 1;
			}
			if ( !FindPath ( currentChunk + new Vector3(0,direction.y,0), currentPosition + new Vector3(direction.x,0,direction.z), false, tag == "Spider" ) ) {
				Wait (1);
				return;
			}
			
			CheckNextBlockInPath ();
			action = "walking";
		}
		else {
			LookAtIgnoreHeight ( transform.position + direction );
			action = "breaking";
		}
	}
	
	/// <summary>
	/// Paths to a walkable side cell of the given block rather than the block itself. The side
	/// facing this creature is tried first, then forward, right, left and back.
	/// </summary>
	public bool PathToClosestNeighbor ( Vector3 chunk, Vector3 block, bool usePartial ) {
		//if its possible to walk on a block (currentChunk + chunk neighbor) and FindPath to a neighbor of that.
		//return true.  Otherwise return false.
		
		if ( tag == "Skeleton" ) {
			// Skeletons sink the goal down through cells standing on block value 80 until they
			// reach a different block.
			int tryWater = AManager<ChunkManager>.getInstance().GetBlockAtPosition(chunk, block, Vector3.down, false);
			while ( tryWater == 80 ) {
				chunk += Vector3.down;
				tryWater = AManager<ChunkManager>.getInstance().GetBlockAtPosition(chunk, block, Vector3.down, false);
			}
		}
		
		Vector3 direction;
		Vector3 targetChunkPosition = AManager<ChunkManager>.getInstance().GetWorldPosition ( chunk, block );
		// The preferred side is on this creature's side of the goal. A target lying further east
		// than it is far north gives direction (-1,0,0), the west neighbour.
		if ( Mathf.Abs ( transform.position.x - targetChunkPosition.x ) > Mathf.Abs ( transform.position.z - targetChunkPosition.z ) ) {
			if ( transform.position.x < targetChunkPosition.x ) {
				direction = new Vector3(-1,0,0);
			}
			else {
				direction = new Vector3(1,0,0);
			}
		}
		else {
			if ( transform.position.z < targetChunkPosition.z ) {
				direction = new Vector3(0,0,-1);
			}
			else {
				direction = new Vector3(0,0,1);
			}
		}
		
		// The first walkable side is committed to: if FindPath fails there, the method returns
		// false without trying the remaining sides.
		int status = AManager<ChunkManager>.getInstance().WalkableBlock( chunk, block, direction, false, !canSwim, false, tag == "Skeleton", collider );
		if ( status != -1 ) {
			if ( status == 1 ) {
				direction.y += 1;
			}
			else if ( status == 2 ) {
				direction.y -= 1;
			}
			if ( !FindPath ( chunk + new Vector3(0,direction.y,0), block + new Vector3(direction.x,0,direction.z), usePartial, tag == "Spider" ) ) {
				return false;
			}
			return true;
		}
		Vector3 checkVector = Vector3.forward;
		status = AManager<ChunkManager>.getInstance().WalkableBlock( chunk, block, checkVector, false, !canSwim, false, tag == "Skeleton", collider );
		// Fallback sides use `direction` only for the height change and `checkVector` for the
		// step, skipping the side already tried.
		if ( status != -1 && direction != checkVector ) {
			if ( status == 1 ) {
				direction.y += 1;
			}
			else if ( status == 2 ) {
				direction.y -= 1;
			}
			if ( !FindPath ( chunk + new Vector3(0,direction.y,0), block + new Vector3(checkVector.x,0,checkVector.z), usePartial, tag == "Spider" ) ) {
				return false;
			}
			return true;
		}
		checkVector = Vector3.right;
		status = AManager<ChunkManager>.getInstance().WalkableBlock( chunk, block, checkVector, false, !canSwim, false, tag == "Skeleton", collider );
		if ( status != -1 && direction != checkVector ) {
			if ( status == 1 ) {
				direction.y += 1;
			}
			else if ( status == 2 ) {
				direction.y -= 1;
			}
			if ( !FindPath ( chunk + new Vector3(0,direction.y,0), block + new Vector3(checkVector.x,0,checkVector.z), usePartial, tag == "Spider" ) ) {
				return false;
			}
			return true;
		}
		checkVector = Vector3.left;
		status = AManager<ChunkManager>.getInstance().WalkableBlock( chunk, block, checkVector, false, !canSwim, false, tag == "Skeleton", collider );
		if ( status != -1 && direction != checkVector ) {
			if ( status == 1 ) {
				direction.y += 1;
			}
			else if ( status == 2 ) {
				direction.y -= 1;
			}
			if ( !FindPath ( chunk + new Vector3(0,direction.y,0), block + new Vector3(checkVector.x,0,checkVector.z), usePartial, tag == "Spider" ) ) {
				return false;
			}
			return true;
		}
		checkVector = Vector3.back;
		status = AManager<ChunkManager>.getInstance().WalkableBlock( chunk, block, checkVector, false, !canSwim, false, tag == "Skeleton", collider );
		if ( status != -1 && direction != checkVector ) {
			if ( status == 1 ) {
				direction.y += 1;
			}
			else if ( status == 2 ) {
				direction.y -= 1;
			}
			if ( !FindPath ( chunk + new Vector3(0,direction.y,0), block + new Vector3(checkVector.x,0,checkVector.z), usePartial, tag == "Spider" ) ) {
				return false;
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// One randomly chosen axis gets a distance between the minimum and maximum, the other 0 to the
	/// maximum, each with a random sign. For min 2 and max 5.5 a result might be x = -3.1, z = 4.7.
	/// </summary>
	public bool PathToRandomLocation ( float minimumDist, float maximumDist ) {
		float randDistX, randDistZ;
		if ( UnityEngine.Random.Range(0,2) == 1 ) {
			randDistX = UnityEngine.Random.Range(minimumDist,maximumDist);
			if ( UnityEngine.Random.Range(0,2) == 1 ) {
				randDistX = -randDistX;
			}
			
			randDistZ = UnityEngine.Random.Range(0,maximumDist);
			if ( UnityEngine.Random.Range(0,2) == 1 ) {
				randDistZ = -randDistZ;
			}
		} else {
			randDistX = UnityEngine.Random.Range(0,maximumDist);
			if ( UnityEngine.Random.Range(0,2) == 1 ) {
				randDistX = -randDistX;
			}
			
			randDistZ = UnityEngine.Random.Range(minimumDist,maximumDist);
			if ( UnityEngine.Random.Range(0,2) == 1 ) {
				randDistZ = -randDistZ;
			}
		}
		
		//need to make a corrrection if randdist is going passed the worlds edge
		if ( Mathf.Abs(transform.position.x + randDistX) > worldEdge ) {
			// An offset that would pass the world edge is mirrored to the other side rather than
			// clamped.
			randDistX = -randDistX;
		}
		if ( Mathf.Abs(transform.position.z + randDistZ) > worldEdge ) {
			randDistZ = -randDistZ;
		}
		
		Vector3 rand = transform.position + new Vector3 ( randDistX, 0, randDistZ );
		// The goal is the surface below the random point; the walk accepts partial paths.
		Vector3[] valuePair = AManager<ChunkManager>.getInstance().Pick ( new Vector3(rand.x, topHeight, rand.z), Vector3.down, false );
		if ( PathToClosestNeighbor ( valuePair[0], valuePair[1], true ) ) {
			action = "walking";
			return true;
		}
		else {
			return false;
		}
	}
		
	/// <summary>
	/// A* search from the current block to the goal. Node positions are offsets from
	/// currentPosition measured in blocks across chunk boundaries. On success `path` holds the
	/// steps in reverse, and `walkToPosition` points at the first one.
	/// </summary>
	public bool FindPath ( Vector3 targetChunk, Vector3 targetBlock, bool usePartial, bool spider ) {
		// The creature's own collider, plus every ally collider for spiders, is passed to
		// WalkableBlock with each query.
		List<Collider> colliders = new List<Collider>();
		colliders.Add ( collider );
		if ( tag == "Spider" ) {
			foreach ( Transform ally in allies ) {
				colliders.Add(ally.collider);
			}
		}
		
		
		Vector3 pos = AManager<ChunkManager>.getInstance().GetWorldPosition ( targetChunk, targetBlock );
		// Goals beyond the world edge fail before any search.
		if ( Mathf.Abs(pos.x) > worldEdge || Mathf.Abs(pos.z) > worldEdge ) {
			Debug.Log("here");
			return false;
		}
		// Recorded before the chunk normalisation below, so followers see the raw world goal.
		destination = AManager<ChunkManager>.getInstance().GetWorldPosition ( targetChunk, targetBlock );
		// Block coordinates outside 0–32 move into the neighbouring chunk: block x = -1 becomes 31
		// in chunk x - 1.
		if ( targetBlock.x > 32 ) {
			targetBlock.x -= 32;
			targetChunk.x += 1;
		}
		if ( targetBlock.x < 0 ) {
			targetBlock.x += 32;
			targetChunk.x -= 1;
		}
		if ( targetBlock.z > 32 ) {
			targetBlock.z -= 32;
			targetChunk.z += 1;
		}
		if ( targetBlock.z < 0 ) {
			targetBlock.z += 32;
			targetChunk.z -= 1;
		}
		
		
		// The goal cell itself must be walkable.
		if ( AManager<ChunkManager>.getInstance().WalkableBlock( targetChunk, targetBlock, Vector3.zero, false, !canSwim, false, tag == "Skeleton", colliders ) == -1 ) {
			Debug.Log("here");
			return false;
		}

		List<Node> openList = new List<Node>();
		List<Node> closedList = new List<Node>();
		
		// When replanning mid-walk, the step in progress is kept as the first element and the new
		// steps are appended after it; the goal is also copied into `nextPath`.
		if ( path.Count > 0 ) {
			nextPath[0] = targetChunk;
			nextPath[1] = targetBlock;
			Vector3 save = path[path.Count-1];
			newPath = true;
			path.Clear();
			path.Add ( save );
		}
		else {
			newPath = false;
		}
		
		// Standing on the goal already counts as success and leaves `path` as it is.
		if ( targetChunk == currentChunk && targetBlock == currentPosition ) {
			return true;
		}
		
		// The goal is expressed in block units relative to the current chunk's origin. For
		// example, current chunk x 2, goal chunk x 3 and goal block x 4 give 4 + chunkSizeX.
		Vector3 differenceTarget = targetBlock;
		differenceTarget.x += -currentChunk.x * AManager<WorldManager>.getInstance().chunkSizeX + targetChunk.x * AManager<WorldManager>.getInstance().chunkSizeX;
		differenceTarget.y += -currentChunk.y * AManager<WorldManager>.getInstance().chunkSizeY + targetChunk.y * AManager<WorldManager>.getInstance().chunkSizeY;
		differenceTarget.z += -currentChunk.z * AManager<WorldManager>.getInstance().chunkSizeZ + targetChunk.z * AManager<WorldManager>.getInstance().chunkSizeZ;

		// The start node sits at offset zero with no parent, which is how path reconstruction
		// knows where to stop.
		Node bestNode = new Node();
		bestNode.parent = null;
		openList.Add(bestNode);
		
		//for checking how many loops were done in finding the path
		int maxLoops = 0;
		
		//Main Loop
		while ( openList.Count > 0 ) {
			
			//A* algortihm logic
			//1) Add beginning position to the open list
			//2) Repeat until the target location is added to the closed list or the open list is empty
			//   a) Look at the element with the lowest F-value and add it to the closed list
			//   b) For each of the 8 adjecent cells of the list...
			//   	i)    If the cell is impassable, ignore it
			//      ii)   Otherwise add it to the open list
			
			openList.Sort((a, b) => a.fValue.CompareTo(b.fValue));
			// Sorting ascending and taking index 0 expands the lowest f-value first; the closed
			// list is kept only for cleanup and debug drawing.
			bestNode = openList[0];
			openList.RemoveAt(0);
			closedList.Add(bestNode);
			// ChunkManager node flags are raised for each explored cell; every exit path below
			// lowers them again for all open and closed nodes.
			AManager<ChunkManager>.getInstance().NodeList ( currentChunk, currentPosition + bestNode.position, true );
			
			//Check each of the 8 adjecent cells of the lowest F-value in the list
			for ( int i=0; i < 8; i++ ) {
				
				//Set new node's position based on the check
				Node newNode = new Node();
				// Eight neighbours are generated: four orthogonal steps, then four diagonals.
				if ( i == 0 ) {
					newNode.position = bestNode.position + Vector3.forward;
				}
				else if ( i == 1 ) {
					newNode.position = bestNode.position + Vector3.back;
				}
				else if ( i == 2 ) {
					newNode.position = bestNode.position + Vector3.left;
				}
				else if ( i == 3 ) {
					newNode.position = bestNode.position + Vector3.right;
				}
				else if ( i == 4 ) {
					newNode.position = bestNode.position + Vector3.right + Vector3.forward;
				}
				else if ( i == 5 ) {
					newNode.position = bestNode.position + Vector3.right + Vector3.back;
				}
				else if ( i == 6 ) {
					newNode.position = bestNode.position + Vector3.left + Vector3.forward;
				}
				else if ( i == 7 ) {
					newNode.position = bestNode.position + Vector3.left + Vector3.back;
				}
				// The status decides the vertical move: -1 skips the cell, 1 and 2 step up or down
				// one, and values beyond ±100 encode multi-level moves. For example -103 drops 2
				// levels and 102 rises 2.
				int walkable = AManager<ChunkManager>.getInstance().WalkableBlock( currentChunk, currentPosition + bestNode.position, newNode.position - bestNode.position, spider, !canSwim, false, tag == "Skeleton", colliders );
				if ( walkable == -1 ) continue;
				
				if ( walkable == 1 ) {
					newNode.position += Vector3.up;
				}
				else if ( walkable == 2 ) {
					newNode.position += Vector3.down;
				}
				else if ( walkable < -100 ) {
					newNode.position += Vector3.down * -(walkable + 101);
				}
				else if ( walkable > 100 ) {
					newNode.position += Vector3.up * (walkable - 100);
				}
				
				//Set the rest of the node's values
				newNode.gValue = bestNode.gValue + 1;
				// Every step costs 1, diagonals and vertical moves included.
				newNode.parent = bestNode;
				
				//Get heuristic approxmation
				Vector3 nodePositionToCoorLog = currentPosition + newNode.position;
				float heuristicX;
				
				// The heuristic is the straight-line distance to the goal plus 1.5 times the
				// height difference.
				heuristicX = Vector3.Distance (differenceTarget, nodePositionToCoorLog);
				newNode.hValue += heuristicX;
				newNode.hValue += Mathf.Abs ( differenceTarget.y - (currentPosition.y + newNode.position.y) ) * 1.5f;
				
				//add a slight discount into the heuristic for nodes on a road
				if ( AManager<ChunkManager>.getInstance().CheckForRoadBlock( currentChunk + Vector3.down, currentPosition, newNode.position ) ) {
					// Road cells get their heuristic cut to 70%, which draws the search along
					// roads.
					newNode.hValue *= 0.7f;
				}

				// The heuristic carries four times the weight of the cost, which makes the search
				// greedy. For example g = 4 and h = 3 give 2 + 6 = 8.
				newNode.fValue = newNode.gValue * 0.5f + newNode.hValue * 2;

				//If new chunk position is the goal position, add it to the closed list, output results, and terminate function
				if ( nodePositionToCoorLog == differenceTarget ) {
					
					// Holding F5 draws the explored nodes as crosses for 15 s, blue for open and
					// red for closed.
					if ( Input.GetKey(KeyCode.F5) ) {
						Debug.Log("Path Found!  " + openList.Count + " Open Nodes.  " + closedList.Count + " Closed Nodes.");
						for ( int i2 = 0; i2 < openList.Count; i2++ ) {
							
							Debug.DrawLine(transform.position + openList[i2].position*0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0,0.051f), -0.09f),transform.position + openList[i2].position*0.2f + new Vector3(0.09f, 0, 0.09f), Color.blue, 15);
							Debug.DrawLine(transform.position + openList[i2].position*0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0,0.051f), 0.09f),transform.position + openList[i2].position*0.2f + new Vector3(0.09f, 0, -0.09f), Color.blue, 15);
						}
						for ( int i3 = 0; i3 < closedList.Count; i3++ ) {
							Debug.DrawLine(transform.position + closedList[i3].position*0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0,0.051f), -0.09f),transform.position + closedList[i3].position*0.2f + new Vector3(0.09f, 0, 0.09f), Color.red, 15);
							Debug.DrawLine(transform.position + closedList[i3].position*0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0,0.051f), 0.09f),transform.position + closedList[i3].position*0.2f + new Vector3(0.09f, 0, -0.09f), Color.red, 15);
						}
					}
					// Walking parents back from the goal adds the last step first, so the list
					// ends with the first step, which is where Walk reads.
					Node tempNode = newNode;
					while ( tempNode.parent != null ) {
						Node parentNode = tempNode;
						tempNode = parentNode.parent;
						path.Add(parentNode.position - tempNode.position);
					}
					if ( path.Count > 0 ) {
						// The first step's world end point starts the walk.
						walkToPosition = transform.position + voxelSize * path[path.Count-1];
					}
					// All node flags are lowered before returning.
					for ( int i1 = 0; i1 < openList.Count; i1++ ) {
						AManager<ChunkManager>.getInstance().NodeList ( currentChunk, currentPosition + openList[i1].position, false );
					}
					for ( int i2 = 0; i2 < closedList.Count; i2++ ) {
						AManager<ChunkManager>.getInstance().NodeList ( currentChunk, currentPosition + closedList[i2].position, false );
					}
					return true;
				}
				
				//4) Add it to the open list
				openList.Add(newNode);
				AManager<ChunkManager>.getInstance().NodeList ( currentChunk, currentPosition + newNode.position, true );
				AManager<ChunkManager>.getInstance().NodeList ( currentChunk, currentPosition + bestNode.position, true );
			}
			
			//At max loop value, give up and fall back to a partial path if allowed
			maxLoops++;
			// The search gives up after 1001 expansions.
			if ( maxLoops > 1000 ) {
				for ( int i1 = 0; i1 < openList.Count; i1++ ) {
					AManager<ChunkManager>.getInstance().NodeList ( currentChunk, currentPosition + openList[i1].position, false );
				}
				for ( int i2 = 0; i2 < closedList.Count; i2++ ) {
					AManager<ChunkManager>.getInstance().NodeList ( currentChunk, currentPosition + closedList[i2].position, false );
				}
				if ( Input.GetKey(KeyCode.F5) ) {
					Debug.Log(openList.Count + " Open Nodes.  " + closedList.Count + " Closed Nodes.");
					for ( int i2 = 0; i2 < openList.Count; i2++ ) {
						Debug.DrawLine(transform.position + openList[i2].position*0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0,0.051f), -0.09f),transform.position + openList[i2].position*0.2f + new Vector3(0.09f, 0, 0.09f), Color.blue, 15);
						Debug.DrawLine(transform.position + openList[i2].position*0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0,0.051f), 0.09f),transform.position + openList[i2].position*0.2f + new Vector3(0.09f, 0, -0.09f), Color.blue, 15);
					}
					for ( int i3 = 0; i3 < closedList.Count; i3++ ) {
						Debug.DrawLine(transform.position + closedList[i3].position*0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0,0.051f), -0.09f),transform.position + closedList[i3].position*0.2f + new Vector3(0.09f, 0, 0.09f), Color.red, 15);
						Debug.DrawLine(transform.position + closedList[i3].position*0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0,0.051f), 0.09f),transform.position + closedList[i3].position*0.2f + new Vector3(0.09f, 0, -0.09f), Color.red, 15);
					}
				}
				// Without partial paths a long search simply fails.
				if ( !usePartial ) {
					Debug.Log("here " + spider);
					return false;
				}
				openList.Sort((a, b) => a.fValue.CompareTo(b.fValue));
				// After the ascending sort this takes the open node with the lowest f-value, and
				// the partial path leads there.
				Node tempNode = openList[0];
				while ( tempNode.parent != null ) {
					Node parentNode = tempNode;
					tempNode = parentNode.parent;
					path.Add(parentNode.position - tempNode.position);
				}
				if ( path.Count > 0 ) {
					walkToPosition = transform.position + voxelSize * path[path.Count-1];
				}
				return true;
			}
		}
		// The open list ran dry, so the goal is unreachable from here.
		for ( int i1 = 0; i1 < openList.Count; i1++ ) {
			AManager<ChunkManager>.getInstance().NodeList ( currentChunk, currentPosition + openList[i1].position, false );
		}
		for ( int i2 = 0; i2 < closedList.Count; i2++ ) {
			AManager<ChunkManager>.getInstance().NodeList ( currentChunk, currentPosition + closedList[i2].position, false );
		}
		Debug.Log("here");
		return false;
	}
	
	/// <summary>
	/// Applies damage to a living creature, picking a random hit location that scales it, and makes
	/// the damager the target if there is none yet.
	/// </summary>
	public void TakeDamage ( Transform damager, float damage ) { 
		// Against a mounted creature, an attacker whose right-hand weapon has equipment type 2
		// deals 125%, and anything else 75%, truncated to a whole number.
		if ( damager != null && mounted ) {
			if ( damager.GetComponent<APlayableEntity>() != null && damager.GetComponent<APlayableEntity>().weaponR != null &&
				damager.GetComponent<APlayableEntity>().weaponR.GetComponent<Equipment>().type == 2 ) {
					damage = (int)(damage * 1.25f);
			}
			else {
				damage = (int)(damage * 0.75f);
			}
		}
		// Damage to a creature already at zero only refreshes its text and death state.
		if ( health <= 0 ) {
			ParseHealth();
			return;
		}
		if ( target == null ) {
			target = damager;
		}
		Instantiate ( bloodParticles, transform.position + new Vector3(0,0.15f,0), transform.rotation);
		// option runs 0–99. Value 1 kills outright (1%); 0 and 2–14 hit the head for 2–3.5× (14%);
		// 15–59 the chest for 0.5–2.5× (45%); 60–79 the legs and 80–99 the arms, each 0.75–1.5×
		// (20% each).
		int option = UnityEngine.Random.Range(0,100);
		//if heart shot
		if ( option == 1 ) {
			health = 0;
			AManager<GUIManager>.getInstance().AttackFlavorText ( transform, "heart", true, damager );
		}
		else if ( option < 15 ) {
			health -= UnityEngine.Random.Range(damage * 2,damage * 3.5f);
			AManager<GUIManager>.getInstance().AttackFlavorText ( transform, "head", false, damager );
		}
		else if ( option < 60 ) {
			health -= UnityEngine.Random.Range(damage * 0.5f,damage * 2.5f);
			AManager<GUIManager>.getInstance().AttackFlavorText ( transform, "chest", false, damager );
		}
		else if ( option < 80 ) {
			health -= UnityEngine.Random.Range(damage * 0.75f,damage * 1.5f);
			AManager<GUIManager>.getInstance().AttackFlavorText ( transform, "legs", false, damager );
		}
		else {
			health -= UnityEngine.Random.Range(damage * 0.75f,damage * 1.5f);
			AManager<GUIManager>.getInstance().AttackFlavorText ( transform, "arms", false, damager );
		}
		ParseHealth();
		// Experience goes only when health ends strictly below zero and the damager is a playable
		// unit.
		if ( health < 0 && damager.GetComponent<APlayableEntity>() != null ) {
			damager.GetComponent<APlayableEntity>().getProfession().AddExperience(100);
		}
	}
	
	/// <summary>
	/// Maps the health ratio to a condition text. Example: 45 of 100 gives 0.45, "severely
	/// wounded". Zero or less calls Die instead.
	/// </summary>
	public void ParseHealth ( ) {
		float test = (float)health/(float)maxHealth;
		// The death test comes first, so the ratio is never used for a dead creature.
		if ( health <= 0 ) {
			healthString = "dead";
			Die ();
		}
		else if ( test > 0.8f ) {
			healthString = "in good health";
		}
		else if ( test >= 0.5f ) {
			healthString = "injured";
		}
		else if ( test >= 0.2f ) {
			healthString = "severely wounded";
		}
		else {
			healthString = "near death";
		}
	}
	
	/// <summary>
	/// Only positive health counts as alive.
	/// </summary>
	public bool isAlive ( ) {
		return health > 0;
	}
	
	/// <summary>
	/// Re-checks that the next step is still walkable, for example after a block changed or another
	/// creature moved in. A blocked step clears the path, snaps the creature to its block and waits
	/// 0.5–1.5 s.
	/// </summary>
	public void CheckNextBlockInPath ( ) {
		// With no steps, or a drop next, the creature is only snapped to its block.
		if ( path.Count == 0 || path[path.Count-1].y < -1 ) {
			SquareUp(true);
			return;
		}
		List<Collider> colliders = new List<Collider>();
		colliders.Add ( collider );
		if ( tag == "Spider" ) {
			foreach ( Transform ally in allies ) {
				colliders.Add(ally.collider);
			}
		}
		// Spiders pass true as the first flag, the same value FindPath passes for them.
		int walkStatus = AManager<ChunkManager>.getInstance().WalkableBlock( currentChunk, currentPosition, path[path.Count-1], tag == "Spider", !canSwim, false, tag == "Skeleton", colliders );
		if ( walkStatus == -1 ) {
			path.Clear();
			SquareUp(true);
			Wait(UnityEngine.Random.Range(0.5f,1.5f));
			return;
		}
	}

	/// <summary>
	/// Advances along `path` one frame at a time, always working on the last element. Arrival on an
	/// axis snaps the position, pops the step, refreshes grid coordinates and validates the next
	/// step; an empty path ends the walk.
	/// </summary>
	public void Walk () {
		animation.CrossFade("walk", 0.1f);
		if ( path.Count == 0 ) {
			SquareUp(true);
			if ( tag == "Spider" ) {
				// Spiders with dig plans return to digging after each walk, and sleep 720–1800 s
				// once the plan is complete.
				if ( digCounter < digTotal ) {
					action = "digging";
					workingPace = 0;
					return;
				}
				if ( digCounter > 0 && digCounter == digTotal ) {
					digCounter = 0;
					Sleep(UnityEngine.Random.Range(720f,1800f));
					return;
				}
			}
			action = "idle";
			if ( AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down, false) == 80 ) {
		    	animation.CrossFade("wateridle", 0.1f);
			}
		    else {
				animation.CrossFade("idle", 0.3f);
			}
			return;
		}
		
		float speed = walkSpeed;
		// Moving on block value 80 runs at 40% speed for every kind except skeletons.
		if ( AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down, false) == 80 && tag != "Skeleton" ) {
			animation.CrossFade("watermove", 0.01f);
			speed *= 0.4f;
		}
		// Set when a step ends this frame, which triggers the per-step checks at the bottom.
		bool didTeleport = false;
		LookAtIgnoreHeight ( transform.position + path[path.Count-1] );
		// Positive y steps: jumps above 1 level, single climbs at exactly 1.
		if ( path[path.Count-1].y > 0 ) {
			
			//Jump up
			if ( path[path.Count-1].y > 1 ) {
				
				// A diagonal jump is split into the vertical part first, as the new last element,
				// and the horizontal part second.
				if ( path[path.Count-1].x != 0 || path[path.Count-1].z != 0 ) {
					Vector3 save = path[path.Count-1];
					path.Insert(path.Count-1, new Vector3(save.x,0,save.z));
					save = new Vector3(0,path[path.Count-1].y,0);
					path[path.Count-1] = save;
					walkToPosition = transform.position + voxelSize * path[path.Count-1];
					transform.Translate(Vector3.forward * 0.1f);
				}
				
				// Pitched -90 so that local forward points up, which turns the forward translation
				// into a rise.
				transform.Translate(Vector3.forward * Time.deltaTime * speed * 0.6f );
				transform.eulerAngles = new Vector3(-90, transform.eulerAngles.y, transform.eulerAngles.z );
			
				if ( transform.position.y > walkToPosition.y ) {
					transform.Translate(Vector3.up * 0.1f);
					Vector3 save = transform.position;
					save.y = walkToPosition.y;
					transform.position = save;
					path.RemoveAt(path.Count-1);
					GetPosition();
					walkToPosition = transform.position + voxelSize * path[path.Count-1];
				}
			}
			//Climb
			else {
				// A one-level climb moves straight up and is clamped at the step height; the
				// horizontal part of the same step is handled below.
				transform.Translate(Vector3.up * Time.deltaTime * speed);
				if ( transform.position.y > walkToPosition.y ) {
					Vector3 save = transform.position;
					save.y = walkToPosition.y;
					transform.position = save;
				}
			}
		}
		else if ( path[path.Count-1].y < 0 ) {
			
			//Drop down
			if ( path[path.Count-1].y < -1 ) {
				
				// A diagonal drop is split the other way: the horizontal part is appended as the
				// new last element so it happens first, then the vertical drop.
				if ( path[path.Count-1].x != 0 || path[path.Count-1].z != 0 ) {
					Vector3 save = path[path.Count-1];
					Vector3 save2 = new Vector3(0,path[path.Count-1].y,0);
					path[path.Count-1] = save2;
					path.Add ( new Vector3(save.x,0,save.z) );
					walkToPosition = transform.position + voxelSize * path[path.Count-1];
				}
				// Pitched 90 so that local forward points down.
				transform.Translate(Vector3.forward * Time.deltaTime * speed * 0.6f );
				transform.eulerAngles = new Vector3(90, transform.eulerAngles.y, transform.eulerAngles.z );
				if ( transform.position.y < walkToPosition.y ) {
					Vector3 save = transform.position;
					save.y = walkToPosition.y;
					transform.position = save;
					path.RemoveAt(path.Count-1);
					GetPosition();
					if ( path.Count == 0 ) {
						return;
					}
					walkToPosition = transform.position + voxelSize * path[path.Count-1];
				}
			}
			//Walk normally down steps
			else {
				// A one-level step down descends straight and is clamped at the step height.
				transform.Translate(Vector3.down * Time.deltaTime * speed);
				if ( transform.position.y < walkToPosition.y ) {
					Vector3 save = transform.position;
					save.y = walkToPosition.y;
					transform.position = save;
				}
			}
		}
		
		//two dimensional handling
		if ( path[path.Count-1].x != 0 && path[path.Count-1].z != 0 ) {
			// Diagonal steps move at 90% speed.
			transform.Translate(Vector3.forward * Time.deltaTime * speed * 0.9f );
		}
		else if ( path[path.Count-1].x != 0 || path[path.Count-1].z != 0 ) {
			transform.Translate(Vector3.forward * Time.deltaTime * speed );
		}
		
		//Check for X or Z positions
		if ( path[path.Count-1].x > 0 ) {
			// Arrival is judged on x when the step has any x part, and on z only for pure z steps.
			if (transform.position.x > walkToPosition.x) {
				// Passing the end point pops the step, snaps x to it and aims at the next step
				// from the snapped position.
				path.RemoveAt(path.Count-1);
				if ( path.Count == 0 ) {
					Vector3 save = transform.position;
					save.x = walkToPosition.x;
					transform.position = save;
					GetPosition();
					return;
				}
				else GetPosition();
				Vector3 save1 = transform.position;
				save1.x = walkToPosition.x;
				transform.position = save1;
				walkToPosition = transform.position + voxelSize * path[path.Count-1];
				didTeleport = true;
			}
		} else if ( path[path.Count-1].x < 0 ) {
			if (transform.position.x < walkToPosition.x) {
				path.RemoveAt(path.Count-1);
				if ( path.Count == 0 ) {
					Vector3 save = transform.position;
					save.x = walkToPosition.x;
					transform.position = save;
					GetPosition();
					return;
				}
				else GetPosition();
				Vector3 save1 = transform.position;
				save1.x = walkToPosition.x;
				transform.position = save1;
				walkToPosition = transform.position + voxelSize * path[path.Count-1];
				didTeleport = true;
			}
		} else if ( path[path.Count-1].z > 0 ) {
			if (transform.position.z > walkToPosition.z) {
				path.RemoveAt(path.Count-1);
				if ( path.Count == 0 ) {
					Vector3 save = transform.position;
					save.z = walkToPosition.z;
					transform.position = save;
					GetPosition();
					return;
				}
				else GetPosition();
				Vector3 save1 = transform.position;
				save1.z = walkToPosition.z;
				transform.position = save1;
				walkToPosition = transform.position + voxelSize * path[path.Count-1];
				didTeleport = true;
			}
		} else if ( path[path.Count-1].z < 0 ) {
			if (transform.position.z < walkToPosition.z) {
				path.RemoveAt(path.Count-1);
				if ( path.Count == 0 ) {
					Vector3 save = transform.position;
					save.z = walkToPosition.z;
					transform.position = save;
					GetPosition();
					return;
				}
				else GetPosition();
				Vector3 save1 = transform.position;
				save1.z = walkToPosition.z;
				transform.position = save1;
				walkToPosition = transform.position + voxelSize * path[path.Count-1];
				didTeleport = true;
			}
		}
		// Per-step checks run only when a step has just ended.
		if ( didTeleport ) {
			// A pure drop next gets a small backward nudge, and the checks are skipped for this
			// frame.
			if ( path[path.Count-1].y < -1 && path[path.Count-1].x == 0 && path[path.Count-1].z == 0 ) {
				transform.Translate(Vector3.back * 0.1f);
				return;
			}
			// Validates the next step and rescans with line of sight; wolves and goblins also
			// consider animals.
			CheckNextBlockInPath();
			CheckForEnemyInRange(true,tag == "Wolf" || tag=="Goblin", false, false);
			// A goblin's first road block ends its current walk and switches its idle logic to
			// road mode.
			if ( tag == "Goblin" && !foundRoad && AManager<ChunkManager>.getInstance().CheckForRoadBlock ( currentChunk, currentPosition, Vector3.down ) ) {
				foundRoad = true;
				path.Clear();
			}
		}
	}
	
	/// <summary>
	/// Paths to a random cell of the hall designation, one chunk level up, with no partial paths.
	/// It fails without latching when no hall exists or the creature already stands on hall ground,
	/// and latches `cantPathToHall` when the search fails.
	/// </summary>
	public bool PathToHall ( ) {
		if ( cantPathToHall ) {
			return false;
		}
		// The hall flag is read from the block record one chunk level below the current one.
		if ( AManager<ChunkManager>.getInstance().chunkArray[(int)currentChunk.x, (int)currentChunk.y-1, (int)currentChunk.z].blocks[(int)currentPosition.x, (int)currentPosition.y, (int)currentPosition.z].isHall ) {
			return false;
		}
		if ( AManager<DesignManager>.getInstance().hallZone == null ) {
			return false;
		}
		// Each attempt draws a random hall cell, so repeated attempts spread creatures across the
		// hall.
		int randHallChunk = UnityEngine.Random.Range(0,AManager<DesignManager>.getInstance().hallZone.GetComponent<HallDesignation>().chunks.Count);
		if ( FindPath ( AManager<DesignManager>.getInstance().hallZone.GetComponent<HallDesignation>().chunks[randHallChunk] + Vector3.up,
			AManager<DesignManager>.getInstance().hallZone.GetComponent<HallDesignation>().blocks[randHallChunk], false, false ) ) {
			action = "walking";
			CheckNextBlockInPath ();
			return true;
		}
		cantPathToHall = true;
		return false;
	}
	
	/// <summary>
	/// Plays the feast clip over the target; after more than five loops the body is removed and the
	/// wolf waits 1–5 s.
	/// </summary>
	public void Feast() {
		action = "feasting";
		if ( target == null ) {
			Wait(UnityEngine.Random.Range(0.2f,1.0f));
			return;
		}
		animation.CrossFade("feast", 0.1f);
		if ( animation["feast"].normalizedTime > 5 ) {
			if ( target.tag == "ControllableUnit" || target.tag == "Merchant" ) {
				AManager<UnitManager>.getInstance().RemovePlayerUnit(target.GetComponent<APlayableEntity>());
			}
			else {
				AManager<UnitManager>.getInstance().RemoveAnimal(target);
			}
			target = null;
			Wait (UnityEngine.Random.Range(1f,5f));
		}
	}
	
	/// <summary>
	/// Gives the gathering unit loot by kind and 20 experience, then removes the corpse. Wolves
	/// yield 2–5 hair, 0–2 fat and 1–2 hide; spiders 0–3 silk; goblin archers 2–8 arrows;
	/// everything else experience only.
	/// </summary>
	public void Forage ( Transform unit ) {
		//Add materials to the inventory of the unit dependant on what old unit was.
		if ( tag == "Wolf" ) {
			int rand1 = UnityEngine.Random.Range(2,6);
			int rand2 = UnityEngine.Random.Range(0,3);
			int rand3 = UnityEngine.Random.Range(1,3);
			if ( rand1 > 0 ) {
				unit.GetComponent<APlayableEntity>().inventory.Add ( 8, rand1 );
				AManager<GUIManager>.getInstance().AddTextLine( unit.GetComponent<APlayableEntity>().unitName + " gathers " + rand1 + " Animal Hair.", unit, false);
			}
			if ( rand2 > 0 ) {
				unit.GetComponent<APlayableEntity>().inventory.Add ( 28, rand2 );
				AManager<GUIManager>.getInstance().AddTextLine( unit.GetComponent<APlayableEntity>().unitName + " gathers " + rand2 + " Animal Fat.", unit, false);
			}
			if ( rand3 > 0 ) {
				unit.GetComponent<APlayableEntity>().inventory.Add ( 31, rand3 );
				AManager<GUIManager>.getInstance().AddTextLine( unit.GetComponent<APlayableEntity>().unitName + " gathers " + rand3 + " Animal Hide.", unit, false);
			}
		}
		else if ( tag == "Spider" ) {
			int adjust = UnityEngine.Random.Range(0,4);
			if ( adjust > 0 ) {
				unit.GetComponent<APlayableEntity>().inventory.Add ( 43, adjust );
				AManager<GUIManager>.getInstance().AddTextLine( unit.GetComponent<APlayableEntity>().unitName + " gathers " + adjust + " Spider Silk.", unit, false);
			}
		}
		else if ( tag == "Goblin" && arrowObj != null ) {
			int adjust = UnityEngine.Random.Range(2,9);
			unit.GetComponent<APlayableEntity>().inventory.Add ( 87, adjust );
			AManager<GUIManager>.getInstance().AddTextLine( unit.GetComponent<APlayableEntity>().unitName + " gathers " + adjust + " Stone Tipped Arrows.", unit, false);
		}
		// Experience and removal happen for every kind, including ones with no loot.
		unit.GetComponent<APlayableEntity>().getProfession().AddExperience(20);
		RemoveCorpse();
	}
	
	/// <summary>
	/// Turns only around the vertical axis by levelling the look point to the creature's own
	/// height.
	/// </summary>
	public void LookAtIgnoreHeight ( Vector3 lookAtPos ) {
		lookAtPos.y = transform.position.y;
		transform.LookAt(lookAtPos);
	}
	
	/// <summary>
	/// Snaps to 0.1 below the block's world position, which is just under the point GetPosition
	/// probes from.
	/// </summary>
	public void SquareUp ( bool getNewPosition ) {
		if ( getNewPosition ) {
			GetPosition();
		}
		transform.position = AManager<ChunkManager>.getInstance().GetWorldPosition(currentChunk, currentPosition) + new Vector3(0,-0.1f,0);
	}
	
	/// <summary>
	/// Walks a random 'minDist' to 'maxDist' units straight toward the hall, with no partial paths;
	/// it fails when latched, when no hall exists or when already within 5 units.
	/// </summary>
	public bool SeekHallDirection ( float minDist, float maxDist ) {
		if ( cantPathToHall ) {
			return false;
		}
		if ( AManager<DesignManager>.getInstance().hallZone == null ) {
			return false;
		}
		Vector3 hallDirection = AManager<DesignManager>.getInstance().hallZone.position;
		if ( Vector3.Distance ( transform.position, hallDirection ) < 5 ) {
			return false;
		}
		// This local `path` is a world point and shadows the step-list field of the same name.
		Vector3 path = (hallDirection - transform.position).normalized;
		path = transform.position + path * UnityEngine.Random.Range(minDist,maxDist);
		Vector3[] getPos = AManager<ChunkManager>.getInstance().Pick ( new Vector3(path.x, topHeight, path.z), Vector3.down, false );
		if ( PathToClosestNeighbor( getPos[0], getPos[1], false ) ) {
			action = "walking";
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Only projectiles matter. Ballista bolts run first, even on corpses; ordinary arrows affect
	/// living creatures only, and their damage depends on hit location, armour and resistances.
	/// </summary>
	public void OnTriggerEnter (Collider collider) {
		if ( collider.tag != "Arrow" ) {
			return;
		}
		
		//Special arrow case: impale gobbo
		if ( collider.transform.GetComponent<Arrow>().type == "ballistabolt" ) {
			// A goblin is impaled: turned 180 degrees, moved onto the bolt 0.15 lower and parented
			// to it, so it travels with the bolt in the pinned state.
			if ( tag == "Goblin" ) {
				Instantiate ( bloodParticles, transform.position + new Vector3(0,0.1f,0), transform.rotation);
				action = "pinned";
				Vector3 save = transform.eulerAngles;
				save.y += 180;
				transform.eulerAngles = save;
				transform.position = collider.transform.position;
				transform.position = new Vector3(transform.position.x, transform.position.y - 0.15f, transform.position.z);
				transform.parent = collider.transform;
			}
			else if ( tag == "Spider" && leader ) {
				// A spider leader survives the bolt, keeps it stuck in its body and loses 100–149
				// health.
				Instantiate ( bloodParticles, transform.position + new Vector3(0,0.1f,0), transform.rotation);
				collider.transform.parent = mainBone.transform;
				collider.transform.GetComponent<Arrow>().Stick();
				health -= UnityEngine.Random.Range(100,150);
				if ( health <= 0 ) {
					Die();
				}
			}
			else {
				// Any other creature is removed at once.
				Instantiate ( bloodExplosion, transform.position + new Vector3(0,0.1f,0), transform.rotation);
				AManager<UnitManager>.getInstance().RemoveEnemy(transform);
			}
			return;
		}
		
		//Normal arrow case
		float modifier = 1;
		if ( collider.tag == "Arrow" && action != "dead" ) {
			
			//Skeleton and ghosts are resistant to regular arrows
			if ( tag == "Skeleton" || tag == "Necromancer" ) {
				// Skeletons and necromancers take 60% damage and let one arrow in three pass
				// without sticking.
				modifier = 0.6f;
				if ( UnityEngine.Random.Range(0,3) == 1 ) {
					//did not stick
					return;
				}
			}
			
			// The arrow is parented to the body bone and stuck, so it stays in place as the
			// creature moves.
			collider.transform.parent = mainBone.transform;
			collider.transform.GetComponent<Arrow>().Stick();
			Instantiate ( bloodParticles, transform.position + new Vector3(0,0.15f,0), transform.rotation);
			// option runs 0–15. Value 1 kills (1 in 16); 0 and 2–5 hit the head (5 in 16); 6–15
			// the chest (10 in 16). A helmet cuts head damage from 70–89 to 30–49, and a chest
			// armour cuts chest damage from 50–69 to 30–49.
			int option = UnityEngine.Random.Range(0,16);
			//if heart shot
			if ( option == 1 ) {
				health = 0;
				AManager<GUIManager>.getInstance().AttackFlavorText ( transform, "heart", false, collider.transform.GetComponent<Arrow>().shooter );
			} else if ( option < 6 ) {
				// Example: an unarmoured chest hit of 60 from an enemy projectile (1.5) on a
				// skeleton (0.6) costs 54 health.
				if ( armorHelm != null ) {
					health -= UnityEngine.Random.Range(30,50) * collider.transform.GetComponent<Arrow>().damageModifier * modifier;
					AManager<GUIManager>.getInstance().AttackFlavorText ( transform, "head", false, collider.transform.GetComponent<Arrow>().shooter );
				}
				else {
					health -= UnityEngine.Random.Range(70,90) * collider.transform.GetComponent<Arrow>().damageModifier * modifier;
					AManager<GUIManager>.getInstance().AttackFlavorText ( transform, "head", false, collider.transform.GetComponent<Arrow>().shooter );
				}
			} else {
				if ( armorChest != null ) {
					health -= UnityEngine.Random.Range(30,50) * collider.transform.GetComponent<Arrow>().damageModifier * modifier;
					AManager<GUIManager>.getInstance().AttackFlavorText ( transform, "chest", false, collider.transform.GetComponent<Arrow>().shooter );
				}
				else {
					health -= UnityEngine.Random.Range(50,70) * collider.transform.GetComponent<Arrow>().damageModifier * modifier;
					AManager<GUIManager>.getInstance().AttackFlavorText ( transform, "chest", false, collider.transform.GetComponent<Arrow>().shooter );
				}
			}
			ParseHealth();
			// Experience goes only to controllable shooters, after ParseHealth has already run
			// Die.
			if ( health <= 0 && collider.transform.GetComponent<Arrow>().shooter.tag == "ControllableUnit" ) {
				collider.transform.GetComponent<Arrow>().shooter.GetComponent<APlayableEntity>().getProfession().AddExperience(100);
			}
		}
	}
	
	//Enemy dead, funnel into here instead of everywhere else.
	public void Die () {
		// A mounted goblin splits in two: a coin flip chooses whether the spawned wolf or the
		// spawned goblin is the corpse, the other stays alive, and the mounted creature is
		// removed. The rest of this method still runs on it.
		if ( tag == "Goblin" && mounted ) {
			if ( UnityEngine.Random.Range(0,2) == 1 ) {
				Transform didAdd = AManager<UnitManager>.getInstance().AddEnemy("wolf", transform.position, true, 1);
				didAdd.rotation = transform.rotation;
				// Negative health makes the spawned creature's own Die and later saves treat it as
				// dead.
				didAdd.GetComponent<Enemy>().health = -30;
				didAdd.GetComponent<Enemy>().spotted = true;
				didAdd.GetComponent<Enemy>().Die ();
				didAdd = AManager<UnitManager>.getInstance().AddEnemy("goblin", transform.position, true, 1);
				didAdd.rotation = transform.rotation;
				didAdd.GetComponent<Enemy>().spotted = true;
			}
			else {
				Transform didAdd = AManager<UnitManager>.getInstance().AddEnemy("goblin", transform.position, true, 1);
				didAdd.rotation = transform.rotation;
				didAdd.GetComponent<Enemy>().health = -30;
				didAdd.GetComponent<Enemy>().spotted = true;
				didAdd.GetComponent<Enemy>().Die ();
				didAdd = AManager<UnitManager>.getInstance().AddEnemy("wolf", transform.position, true, 1);
				didAdd.rotation = transform.rotation;
				didAdd.GetComponent<Enemy>().spotted = true;
			}
			AManager<UnitManager>.getInstance().RemoveEnemy(transform);
		}
		// Death mid-door-smash clears both door cells.
		if ( smashDoor ) {
			AManager<ChunkManager>.getInstance().AddBlock(target.GetComponent<BuildStructure>().startingChunk, target.GetComponent<BuildStructure>().startingBlock + Vector3.up, 0, false, false);
			AManager<ChunkManager>.getInstance().AddBlock(target.GetComponent<BuildStructure>().startingChunk, target.GetComponent<BuildStructure>().startingBlock, 0, false, false);
			deathCounter = 150;
		}
		SquareUp(true);
		// Corpses are moved to physics layer 11.
		gameObject.layer = 11;
		// Necromancers clear their own cell and vanish 1.9 s later instead of leaving a corpse.
		if ( tag == "Necromancer" ) {
			Transform particle = Instantiate ( raiseDeadParticles, transform.position, Quaternion.identity) as Transform;
			particle.Rotate(new Vector3(270,0,0));
			SquareUp(true);
			AManager<ChunkManager>.getInstance().AddBlock(currentChunk, currentPosition, 0, false, false);
			StartCoroutine(KillNecro (1.9f));
		}
		smashDoor = false;
		// Setting "dead" stops FixedUpdate and switches the GUI window to corpse options.
		action = "dead";
		healthString = "Dead";
		
		if ( AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk, currentPosition, Vector3.down, false) == 80 ) {
    		animation.CrossFade("waterdie", 0.1f);
		}
	    else {
			animation.CrossFade("die", 0.1f);
		}
	}

	IEnumerator KillNecro ( float delay ) {
		yield return new WaitForSeconds(delay);
		AManager<UnitManager>.getInstance().RemoveEnemy(transform);
	}
	
	/// <summary>
	/// Waiting sets the action and timer; FixedUpdate plays the idle animation and counts down.
	/// </summary>
	public void Wait(float timeInSeconds) {
		// Skeletons entering idle from a fresh idle clip copy the walk clip's time, so the idle
		// picks up from the same point.
		if ( tag == "Skeleton" && animation["idle"].normalizedTime == 0 ) {
			animation["idle"].normalizedTime = animation["walk"].normalizedTime;
		}
		action = "waiting";
		waiting = timeInSeconds;
	}
	
	/*
	 *  Nap time!
	 */
	 
	public void Sleep ( float timeInSeconds ) {
		// Same countdown as waiting, but FixedUpdate changes no animation during it; wolves and
		// goblins play their sleep clip, others idle.
		action = "sleeping";
		if ( tag == "Wolf" || tag == "Goblin" ) {
			animation.CrossFade("sleep", 0.1f);
		}
		else {
			animation.CrossFade("idle", 0.1f);
		}
		waiting = timeInSeconds;
	}
	
	/// <summary>
	/// Produces "tag/x/y/z/yaw/health/index/leader/" with a trailing slash, for example
	/// "Wolf/1.5/2/3/90/0/4/False/". Negative health is first clamped to zero on the creature
	/// itself.
	/// </summary>
	public string GetSaveData() {
		if ( health < 0 ) {
			health = 0;
		}
		string save = string.Empty + tag;
		save += "/" + transform.position.x+"/" + transform.position.y+"/" + transform.position.z;
		save += "/" + transform.localRotation.eulerAngles.y + "/";
		save += health + "/" + index +"/";
		save += leader + "/";
		return save;
	}
	
	/// <summary>
	/// Checks whether the creature stands orthogonally next to the given cell: within one chunk
	/// level vertically, either edge-to-edge across a chunk border or one block apart in x or z
	/// inside the same chunk.
	/// </summary>
	public bool CheckStandingOnNeighbor ( Vector3 checkChunk, Vector3 checkBlock ) {
		// Chunk width is taken from chunkSizeX for both x and z borders.
		int size = AManager<WorldManager>.getInstance().chunkSizeX;
		GetPosition();
		if ( Mathf.Abs(currentChunk.y-checkChunk.y) > 1 ) {
			return false;
		}
		// Across a border, the neighbour must sit on the opposite edge with the same other
		// coordinate: cell x 0 matches a standing x of size - 1.
		if ( checkChunk.x != currentChunk.x || currentChunk.z != checkChunk.z ) {
			if ( checkBlock.x == 0 ) {
				if ( currentPosition.x == size-1 && currentPosition.z == checkBlock.z ) {
					return true;
				}
			}
			if ( checkBlock.z == 0 ) {
				if ( currentPosition.z == size-1 && currentPosition.x == checkBlock.x ) {
					return true;
				}
			}
			if ( checkBlock.x == size-1 ) {
				if ( currentPosition.x == 0 && currentPosition.z == checkBlock.z ) {
					return true;
				}
			}
			if ( checkBlock.z == size-1 ) {
				if ( currentPosition.z == 0 && currentPosition.x == checkBlock.x ) {
					return true;
				}
			}
			return false;
		}
		// Inside one chunk only the horizontal difference is compared; height plays no part beyond
		// the chunk-level test above.
		Vector3 result = new Vector3(checkBlock.x,0,checkBlock.z) - new Vector3(currentPosition.x,0,currentPosition.z);
		if ( result == Vector3.left ) {
			return true;
		}
		if ( result == Vector3.right ) {
			return true;
		}
		if ( result == Vector3.forward ) {
			return true;
		}
		if ( result == Vector3.back ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Draws the selection window next to the creature. Corpses offer disposal and gathering;
	/// living enemies show their condition and a charge toggle, but only once spotted.
	/// </summary>
	public void GUIwindow () {
		GUIManager gui = AManager<GUIManager>.getInstance();
		GUI.skin = gui.skin;
		// Viewport coordinates run 0–1 with y upward, so y is flipped into GUI space and the
		// window sits 20 px to the right of the creature.
		Vector3 get = Camera.main.WorldToViewportPoint(transform.position);
		if ( action == "dead" ) {
			Rect window = new Rect ( Screen.width * get.x + 20, Screen.height - Screen.height * get.y, 206, 96 );
			// Flags the pointer as over a GUI window so that other input handling can react.
			if ( window.Contains( Event.current.mousePosition ) ) {
				AManager<GUIManager>.getInstance().mouseInGUI = true;
			}
			// Option 10 turns off the background box, leaving only the window frame.
			if ( !AManager<Options>.getInstance().toggleOptions[10] ) {
				GUI.Box( window, string.Empty, AManager<GUIManager>.getInstance().boxBGStyle );
			}
			GUI.Box ( window, string.Empty, AManager<GUIManager>.getInstance().windowStyle );
			gui.DrawTextCentered ( new Rect(window.xMin,window.yMin,window.width,24), unitName );
			// Each button also clears the player's current selection so that the window closes.
			if ( GUI.Button ( new Rect(window.xMin+8,window.yMin+30,window.width-16,24), "Dispose of Corpse", AManager<GUIManager>.getInstance().buttonStyle ) ) {
				RemoveCorpse();
				((ControlPlayer)AManager<WorldManager>.getInstance().controllerObj.GetComponent(typeof(ControlPlayer))).selectedObject = null;
			}
			// Queues the corpse with UnitManager for gathering; Forage later hands out the loot.
			if ( GUI.Button ( new Rect(window.xMin+8,window.yMin+30+30,window.width-16,24), "Gather Resources", AManager<GUIManager>.getInstance().buttonStyle ) ) {
				AManager<UnitManager>.getInstance().AddGatherableEnemy ( transform );
				((ControlPlayer)AManager<WorldManager>.getInstance().controllerObj.GetComponent(typeof(ControlPlayer))).selectedObject = null;
			}
		}
		else {
			// Living enemies stay hidden until `spotted` is set.
			if ( spotted ) {
				Rect window = new Rect ( Screen.width * get.x + 20, Screen.height - Screen.height * get.y, 280, 108 );
				if ( window.Contains( Event.current.mousePosition ) ) {
					AManager<GUIManager>.getInstance().mouseInGUI = true;
				}
				if ( !AManager<Options>.getInstance().toggleOptions[10] ) {
					GUI.Box ( window, string.Empty, AManager<GUIManager>.getInstance().boxBGStyle );
				}
				GUI.Box ( window, string.Empty, AManager<GUIManager>.getInstance().windowStyle );
				gui.DrawTextCentered ( new Rect(window.xMin,window.yMin,window.width,24), unitName );
				gui.DrawTextCentered ( new Rect(window.xMin+8,window.yMin+28,window.width-16,48), unitName + " appears to be " + healthString + "." );
				// Membership in the priority list decides whether the button cancels or issues a
				// charge.
				if ( AManager<UnitManager>.getInstance().priorityEnemies.Contains ( transform ) ) {
					// The button is drawn with empty text, and its label is drawn centred over it
					// afterward.
					if ( GUI.Button ( new Rect(window.xMin+20,window.yMax-32,window.width-40,24), string.Empty, AManager<GUIManager>.getInstance().buttonStyle )) {
						AManager<UnitManager>.getInstance().RemovePriorityEnemy ( transform );
						((ControlPlayer)AManager<WorldManager>.getInstance().controllerObj.GetComponent(typeof(ControlPlayer))).selectedObject = null;
					}
					gui.DrawTextCentered ( new Rect(window.xMin+20,window.yMax-32,window.width-40,24), "Cancel Charge" );
				}
				else {
					if ( GUI.Button ( new Rect(window.xMin+20,window.yMax-32,window.width-40,24), string.Empty, AManager<GUIManager>.getInstance().buttonStyle )) {
						AManager<UnitManager>.getInstance().AddPriorityEnemy ( transform );
						((ControlPlayer)AManager<WorldManager>.getInstance().controllerObj.GetComponent(typeof(ControlPlayer))).selectedObject = null;
					}
					gui.DrawTextCentered ( new Rect(window.xMin+20,window.yMax-32,window.width-40,24), "Charge this Enemy!" );
				}
			}
		}
	}
}
