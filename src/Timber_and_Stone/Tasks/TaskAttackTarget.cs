/*
 * Fights a target until it dies: it first arms the unit from its own inventory, then yields a
 * fresh TaskAttack on each round. Weapon choice follows a fixed order over ResourceManager's index
 * lists: swords, then polearms, then bows (only when the inventory passes the Contains check on
 * listIndexArrowBest), then knives. The first item that is both carried and successfully equipped
 * wins, and a bow also equips the first best arrow that fits the left hand. A tunic is chosen the
 * same way, and cleanup strips the gear again unless the profession is Infantry or Archer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Timber_and_Stone.Profession;
using Human = Timber_and_Stone.Profession.Human;
using Timber_and_Stone.Utility;
using Timber_and_Stone;

namespace Timber_and_Stone.Tasks {
	internal class TaskAttackTarget : ATask {
		public ALivingEntity unit { get; private set; }

		public Transform target { get; private set; }

		public TaskAttackTarget(ALivingEntity unit, Transform target) {
			this.unit = unit;
			this.target = target;

			Enemy enemyTarget;
			WildFauna wildAnimalTarget;

			if (target.OutComponent<Enemy>(out enemyTarget)) {
				name = "Attacking " + "" + enemyTarget.unitName + "";
			} else if (target.OutComponent<WildFauna>(out wildAnimalTarget)) {
				name = "Attacking " + "" + wildAnimalTarget.tag + "";
			} else {
				name = "Attacking" + "";
			}
		}

		public override IEnumerable<ATask> task() {
			IDamageable dTarget = (IDamageable)target.GetComponent(typeof(IDamageable));
			// A target with no IDamageable counts as done at once, with nothing equipped.
			if (dTarget == null) {
				completedSuccessfully = true;
				yield break;
			}

			ResourceManager RM = AManager<ResourceManager>.getInstance();
			APlayableEntity APE = unit.GetComponent<APlayableEntity>();

			// Only playable entities equip gear; other units attack with whatever TaskAttack
			// picks.
			if (APE) {

				List<int> weapons = new List<int> ();
				weapons.AddRange (RM.listIndexSword);
				weapons.AddRange (RM.listIndexPolearm);

				if (unit.inventory.Contains (RM.listIndexArrowBest)) {
					weapons.AddRange (RM.listIndexBow);
				}

				weapons.AddRange (RM.listIndexKnife);

				foreach (int id in weapons) {
					if (unit.inventory.Contains (id) && APE.EquipHandR (RM.resourceObjects [id].GetComponent<Resource> ())) {
						if (RM.listIndexBow.Contains (id)) {
							foreach (int arrowID in RM.listIndexArrowBest) {
								if (APE.EquipHandL (RM.resourceObjects [arrowID].GetComponent<Resource> ())) {
									break;
								}
							}
						}

						break;
					}
				}
			}

			if (APE) {
				List<int> chests = new List<int> ();
				chests.AddRange (RM.listIndexTunic);

				foreach (int id in chests) {
					if (unit.inventory.Contains (id) && APE.EquipChest(RM.resourceObjects [id].GetComponent<Resource> ())) {
						break;
					}
				}
			}

			// Equals(null) goes through the component's UnityEngine.Object.Equals, which also
			// reports a destroyed component as null, so the loop ends when the target is gone.
			while (!dTarget.Equals(null) && dTarget.isAlive()) {
				// Each round is one TaskAttack, and the extra null yield waits a frame between
				// attacks.
				yield return new TaskAttack(unit, target);
				yield return null;
			}

			completedSuccessfully = true;
			yield break;
		}

		public override void cleanup() {
			base.cleanup();

			APlayableEntity p = unit.GetComponent<APlayableEntity>();

			if (p && !(p.getProfession() is Human.Infantry) && !(p.getProfession() is Human.Archer)) {
				p.UnequipAll();
			}
		}
	}
}
