/*
 * Runs one attack by a unit on a target transform, choosing a melee swing or a bow shot from the
 * unit's right-hand and left-hand items and its profession levels. task() only picks the
 * parameters and returns the sequence from MeleeAttack or BowAttack, so the walking, animation,
 * damage and timing happen as the task runner steps through that sequence. Both paths first bring
 * the unit into range, play an animation that is queued back to idle, and wait a channel time
 * before dealing damage or releasing an arrow. They then wait out the rest of a total time, which
 * sets the attack rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone;
using Timber_and_Stone.Profession;
using Human = Timber_and_Stone.Profession.Human;
using Timber_and_Stone.Utility;
using UnityEngine;

namespace Timber_and_Stone.Tasks {
	/// <summary>
	/// One attack cycle; TaskAttackTarget yields a new instance of it on each round while its
	/// target lives.
	/// </summary>
	internal class TaskAttack : ATask {
		public ALivingEntity unit { get; private set; }
		public Transform target { get; private set; }

		/// <summary>
		/// Names the task after the target: an Enemy's unitName, else a WildFauna's tag, else plain
		/// "Attacking" with no trailing space.
		/// </summary>
		public TaskAttack(ALivingEntity unit, Transform target) {
			this.unit = unit;
			this.target = target;
			name = "Attacking ";

			Enemy enemyTarget;
			WildFauna wildAnimalTarget;

			if (target.OutComponent<Enemy>(out enemyTarget)) {
				name += "" + enemyTarget.unitName + "";
			} else if (target.OutComponent<WildFauna>(out wildAnimalTarget)) {
				name += "" + wildAnimalTarget.tag + "";
			} else {
				name = "Attacking";
			}
		}

		/// <summary>
		/// Non-playable units, and playable units with no right-hand Equipment, reach the unarmed
		/// "workattack" swing at the end, with range 0.3 and damage 10.
		/// </summary>
		public override IEnumerable<ATask> task() {
			APlayableEntity playable = unit as APlayableEntity;

			if (playable != null) {
				Equipment weaponR = playable.weaponR != null ? playable.weaponR.GetComponent<Equipment>() : null;

				Equipment weaponL = playable.weaponL != null ? playable.weaponL.GetComponent<Equipment>() : null;

				if (weaponR != null) {
					AProfession profession = playable.getProfession<Human.Infantry>();
					AProfession archerProfession = playable.getProfession<Human.Archer>();

					// Base level for the flint axe is the current profession's level times 1.5;
					// for example, level 4 gives 6, so damage is (6 + 15) * damageMod = 21 *
					// damageMod.
					float level = playable.getProfession().getLevel() * 1.5f;

					switch (weaponR.resourceIndex) {
					//Flint Axe
					case 60:
						return MeleeAttack("hunt", weaponR.range, (level + 15) * weaponR.damageMod, 0.5f, 2.17f);
					//Copper Sword
					//Iron Sword
					//Kings Sword
					//Steel Sword
					case 61:
					case 62:
					case 63:
					case 64:
						// Swords scale with the Infantry profession level, or with 2 if the unit
						// has no Infantry profession; in that case level becomes 3 and damage is
						// 23 * damageMod.
						if (profession != null) {
							level = profession.getLevel();
						} else {
							level = 2;
						}
						level *= 1.5f;
						// A channel of 0.3 lands the hit 30% of the way through the played
						// animation, which is sped up if needed to fit within 1.24 seconds.
						return MeleeAttack("1hattack", weaponR.range, (level + 20) * weaponR.damageMod, 0.3f, 1.24f);
					//Copper Polearm
					//Iron Polearm
					//Kings Polearm
					//Steel Polearm
					case 128:
					case 129:
					case 130:
					case 131:
						// Polearms use the same Infantry scaling as swords, but they hit at 40% of
						// a swing of at most 1.34 seconds.
						if (profession != null) {
							level = profession.getLevel();
						} else {
							level = 2;
						}
						level *= 1.5f;
						return MeleeAttack("polearmattack", weaponR.range, (level + 20) * weaponR.damageMod, 0.4f, 1.34f);
					//Wooden Shortbow
					//Wooden Bow
					//Strong wood bow
					//Iron bow
					//Yew Bow
					//Composite Bow
					case 87:
					case 88:
					case 89:
					case 90:
					case 91:
					case 92:
						// A bow fires only when the left-hand item is resource 65, 66 or 67;
						// otherwise the break drops to the unarmed attack after the switch.
						if (weaponL != null) {
							if (weaponL.resourceIndex == 65 || weaponL.resourceIndex == 66 || weaponL.resourceIndex == 67) {//WOODEN ARROW - SHARP ARROW - HUNTING ARROW
								if (archerProfession != null) {
									level = archerProfession.getLevel();
								} else {
									level = 2;
								}
								level *= 1.5f;
								// The bow's and the arrow's damageMod both multiply in; for
								// example, Archer level 4 gives (6 + 20) * bowMod * arrowMod.
								return BowAttack(weaponL.range, (level + 20) * weaponR.damageMod * weaponL.damageMod);
							}
						}
						break;
					default:
						// Any other right-hand Equipment gets a fixed one-handed swing of damage
						// 15, whatever its level or damageMod.
						return MeleeAttack("1hattack", 0.3f, 15, 0.3f, 1.24f);
					}
				}
			}

			return MeleeAttack("workattack", 0.3f, 10, 0.54f, 1.5f);
		}

		/// <summary>
		/// Fires one arrow, ending early without success if the unit stands on water, the view is
		/// blocked, or a tag check fails; success is marked as soon as the arrow is spawned.
		/// </summary>
		private IEnumerable<ATask> BowAttack(float range, float damage) {
			APlayableEntity entity = unit as APlayableEntity;
			if (entity == null) {
				yield break;
			}

			Coordinate coordT = Coordinate.FromWorld(target.position);
			Coordinate coordU = entity.coordinate;

			// Default aim point is slightly above the target's origin; the tag cases below replace
			// it.
			Vector3 targetOffset = new Vector3(0, 0.1f, 0);

			float elapsedTime = 0;
			float channelTime = 1.3f;
			float totalTime = 3;

			// Checks the block directly beneath the unit.
			if (AManager<ChunkManager>.getInstance().GetBlockAt(entity.coordinate + Vector3i.down) == 80/*WATER*/) {
				yield break;
			}

			// Walks toward the target if it is out of range; distance is not checked again after
			// the walk, so the shot goes on from wherever the walk ended.
			if (Vector3.Distance(coordT.world, coordU.world) > range) {
				yield return new TaskSmartWalkMovingTarget(unit, target.transform, range / 0.2f);
			}

			// The raycast mask covers every layer except 11.
			LayerMask layerMask = 1 << 11;
			layerMask = ~layerMask;
			RaycastHit hit;
			// Casts up to 8 units from 0.25 above the archer toward the target and abandons the
			// shot if something else is hit first; hitting nothing within 8 units does not stop
			// it.
			if (Physics.Raycast(entity.transform.position + new Vector3(0, 0.25f, 0), target.transform.position - (entity.transform.position + new Vector3(0, 0.25f, 0)), out hit, 8, layerMask)) {
				if (hit.transform != target) {
					yield break;
				}
			}

			string tag = target.tag;

			// Each tag case runs a chunk line-of-sight check and sets an aim offset that leads a
			// moving target toward the last entry of its path, scaled per creature; other tags
			// skip the check and keep the default offset.
			if (tag != null) {
				switch (tag) {
				case "ArcherTarget":
					if (!AManager<ChunkManager>.getInstance().CheckLOS(coordU.chunk + Vector3.up, coordU.block, coordT.chunk + Vector3.up, coordT.block + Vector3.down, false, Vector3.zero, false, true)) {
						yield break;
					}
					targetOffset = Vector3.up * 0.282f + target.transform.forward * 0.09f;
					break;
				case "Spider":
					Vector3 targetPath;
					if (target.GetComponent<Enemy>().path.Count > 0) {
						targetPath = target.GetComponent<Enemy>().path[target.GetComponent<Enemy>().path.Count - 1];
					} else {
						targetPath = Vector3.zero;
					}
					if (!AManager<ChunkManager>.getInstance().CheckLOS(coordU.chunk + Vector3.up, coordU.block, coordT.chunk, coordT.block, false, targetPath, false, false)) {
						yield break;
					}
					targetOffset = Vector3.up * 0.03f + (Vector3)targetPath * 0.05f;
					break;
				case "Goblin":
				case "Skeleton":
				case "Necromancer":
				case "Wolf":
					if (target.GetComponent<Enemy>().path.Count > 0) {
						targetPath = target.GetComponent<Enemy>().path[target.GetComponent<Enemy>().path.Count - 1];
					} else {
						targetPath = Vector3.zero;
					}
					if (!AManager<ChunkManager>.getInstance().CheckLOS(coordU.chunk + Vector3.up, coordU.block, coordT.chunk, coordT.block, false, targetPath, false, true)) {
						yield break;
					}
					targetOffset = Vector3.up * 0.15f + (Vector3)targetPath * 0.1f;
					break;
				case "Chicken":
				case "Boar":
				case "Sheep":
					if (target.GetComponent<WildFauna>().path.Count > 0) {
						targetPath = target.GetComponent<WildFauna>().path[target.GetComponent<WildFauna>().path.Count - 1];
					} else {
						targetPath = Vector3.zero;
					}
					if (!AManager<ChunkManager>.getInstance().CheckLOS(coordU.chunk + Vector3.up, coordU.block, coordT.chunk, coordT.block, false, targetPath, false, true)) {
						yield break;
					}
					targetOffset = Vector3.up * 0.1f + (Vector3)targetPath * 0.05f;
					break;
				}
			}

			entity.LookAtIgnoreHeight(coordT);
			entity.getModel().animation.CrossFade("shoot", 0.1f);
			entity.getModel().animation.CrossFadeQueued("idle", 0.1f);
			unit.audio.clip = AManager<EntityAssetManager>.getInstance().archerySFX.RandomElement();
			unit.audio.volume = AManager<Options>.getInstance().soundfxVolume;
			unit.audio.Play();

			// Wind-up: the arrow is released 1.3 seconds after the animation starts.
			while (elapsedTime < channelTime) {
				elapsedTime += Time.deltaTime;
				yield return null;
			}

			// Repeats the blocking raycast after the wind-up, since the target or obstacles may
			// have moved, and stops the bow sound on abort.
			if (Physics.Raycast(entity.transform.position + new Vector3(0, 0.25f, 0), target.transform.position - (entity.transform.position + new Vector3(0, 0.25f, 0)), out hit, 8, layerMask)) {
				if (hit.transform != target) {
					entity.audio.Stop();
					yield break;
				}
			}

			// Spawns the arrow 0.27 above and 0.15 ahead of the archer, then points it at the
			// target plus the offset.
			Arrow arrow = ((Transform)GameObject.Instantiate(AManager<EntityAssetManager>.getInstance().humanArrow, entity.transform.position + (new Vector3(0, 0.27f, 0) + 0.15f * entity.transform.forward), Quaternion.identity)).GetComponent<Arrow>();
			arrow.transform.LookAt(target.transform.position + targetOffset);

			arrow.shooter = entity.transform;
			arrow.shot = true;
			arrow.damageModifier = 0;

			// Arrow damage multiplier is keyed by the right-hand resource index; any other index
			// leaves the 0 set above.
			int weaponRIndex = entity.weaponR.GetComponent<Equipment>().resourceIndex;
			switch (weaponRIndex) {
			case 87://WOODEN SHORTBOW;
				arrow.damageModifier = 0.75f;
				break;
			case 88://WOODEN BOW
				arrow.damageModifier = 0.9f;
				break;
			case 89://STRONG WOOD BOW
				arrow.damageModifier = 1f;
				break;
			case 90://IRON BOW
				arrow.damageModifier = 1.25f;
				break;
			case 91://YEW BOW
				arrow.damageModifier = 1.5f;
				break;
			case 92://COMPOSITE BOW
				arrow.damageModifier = 1.75f;
				break;
			}
			// Spread cone in degrees: 5 by default and (20 - level) / 4 for an Archer, so level 8
			// gives 3; a Forager keeps whichever of that and its own value is larger.
			float accuracy = 5f;
			AProfession p = entity.getProfession<Human.Archer>();
			if (p != null) {
				float currentAccuracy;
				accuracy = currentAccuracy = (20 - p.getLevel()) / 4;
				accuracy = currentAccuracy;
			}

			if (entity.getProfession() is Human.Forager) {
				accuracy = Mathf.Max(accuracy, (20 - entity.getProfession().getLevel()) / 4);
			}

			// The first spin randomises roll so the following pitch of 0 to accuracy + 0.1 degrees
			// tilts in a random direction, and a second random roll follows.
			arrow.transform.Rotate(0, 0, UnityEngine.Random.Range(-180f, 180f), Space.Self);
			arrow.transform.Rotate(UnityEngine.Random.Range(0, accuracy + 0.1f), 0.0f, UnityEngine.Random.Range(-180f, 180f), Space.Self);

			// Except against ArcherTarget-tagged targets, each shot lowers the stored count of the
			// right-hand item's resource by one and clears the right hand once that count is zero
			// or below.
			if (target.tag != "ArcherTarget") {
				AManager<ResourceManager>.getInstance().ReduceResource(entity.weaponR.GetComponent<Resource>().resourceIndex, 1, true);
				if (AManager<ResourceManager>.getInstance().materials[entity.weaponR.GetComponent<Resource>().resourceIndex] <= 0) {
					entity.SetHandR(null);
				}
			}

			completedSuccessfully = true;

			// Holds the task until 3 seconds have passed since the wind-up began.
			while (elapsedTime <= totalTime) {
				elapsedTime += Time.deltaTime;
				yield return null;
			}

			yield return null;
		}

		/// <summary>
		/// Uses the clip's own length as the total time, so its speed stays at 1.
		/// </summary>
		private IEnumerable<ATask> MeleeAttack(string animation, float range, float damage, float channelNormalized) {
			return MeleeAttack(animation, range, damage, channelNormalized, unit.getModel().animation[animation].length);
		}

		private IEnumerable<ATask> MeleeAttack(string animation, float range, float damage, float channelNormalized, float totalTime) {
			AnimationState animationState = unit.getModel().animation[animation];
			// Clips longer than totalTime are sped up to fit, and shorter ones play at normal
			// speed while the task still waits the full totalTime; for example, length 3 and
			// totalTime 1.5 give speed 2, and a channel of 0.3 puts the hit at 0.45 s.
			if (animationState.length > totalTime) {
				animationState.speed = animationState.length / totalTime;
			} else {
				animationState.speed = 1f;
			}
			float channelTime = animationState.length / animationState.speed * channelNormalized;

			// Keeps re-walking while the target stays out of range; a failed walk ends the attack
			// without success, and a walk that left the unit where it was brought it as near as it
			// can come.
			while (Vector3.Distance(target.position, unit.transform.position) > range) {
				Vector3 before = unit.transform.position;
				TaskSmartWalkMovingTarget path = new TaskSmartWalkMovingTarget(unit, target.transform);
				yield return path;
				if (!path.completedSuccessfully) {
					yield break;
				}
				if (unit.transform.position == before) {
					break;
				}
			}

			unit.LookAtIgnoreHeight(Coordinate.FromWorld(target.position));

			float elapsedTime = 0;
			IDamageable damageable = (IDamageable)target.GetComponent(typeof(IDamageable));
			// Stopping first makes repeated attacks replay the clip from its start.
			unit.getModel().animation.Stop(animation);
			unit.getModel().animation.CrossFade(animation, 0.1f);
			unit.getModel().animation.CrossFadeQueued("idle", 0.1f);

			// A target that is already dead ends the attack at once as successful, with no damage
			// dealt.
			if (damageable != null && !damageable.isAlive()) {
				completedSuccessfully = true;
				yield break;
			}

			while (elapsedTime < channelTime) {
				elapsedTime += Time.deltaTime;
				yield return null;
			}

			if (damageable != null) {
				// Damage is truncated to an int, so 21.9 becomes 21.
				damageable.TakeDamage(unit.transform, (int)damage);
			}

			// The swing sound plays only against Enemy targets.
			if (target != null && target.GetComponent<Enemy>() != null) {
				unit.audio.clip = AManager<EntityAssetManager>.getInstance().meleeSFX.RandomElement();
				unit.audio.volume = AManager<Options>.getInstance().soundfxVolume;
				unit.audio.Play();
			}
			// Waits out the rest of totalTime so each swing takes the same time.
			while (elapsedTime <= totalTime) {
				elapsedTime += Time.deltaTime;
				yield return null;
			}
		}

		public override void cleanup() {
			base.cleanup();
		}
	}
}
