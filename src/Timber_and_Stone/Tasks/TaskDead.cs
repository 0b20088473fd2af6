/*
 * Plays a death animation, choosing it by whether water lies below the unit, and clears the unit's
 * faction. It then loops forever, counting down while the unit is not alive and removing it
 * through UnitManager once the counter reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone;
using Timber_and_Stone.Profession;
using Timber_and_Stone.Utility;
using UnityEngine;

namespace Timber_and_Stone.Tasks {
	internal class TaskDead : ATask {
		public ALivingEntity unit { get; private set; }

		/// <summary>
		/// Seconds remaining before the body is removed; task() lowers it by the frame time on each
		/// frame.
		/// </summary>
		public float deathCounter = 600;

		public TaskDead(ALivingEntity unit) {
			this.unit = unit;
			name = "Dead";
		}

		public override IEnumerable<ATask> task() {
			//Unit is dead! Don't do anything.
			if (AManager<ChunkManager>.getInstance().GetBlockAtPosition(unit.coordinate.chunk, unit.coordinate.block, Vector3.down, false) == 80/*WATER*/) {
				unit.getModel().animation.CrossFade("waterdie", 0.1f);
			} else {
				unit.getModel().animation.CrossFade("die", 0.1f);
			}
			unit.faction = null;

			while (true) {
				//Remove dead body from game after 600 seconds
				if (!unit.isAlive()) {
					deathCounter -= Time.deltaTime;
					if (deathCounter <= 0) {
						AManager<UnitManager>.getInstance().RemoveUnit(unit);
					}
				}
				yield return null;
			}
		}

		public override void cleanup() {
			base.cleanup();
		}
	}
}
