/*
 * Walks a unit off the map along roads. It succeeds at once if the unit's coordinate is already an
 * edge road; otherwise it pathfinds, with useOnlyRoads, to the block above any edge road, and
 * takes the walk's result as its own. cleanup returns the unit to idle and destroys its GameObject
 * when both success and destroyOnExit hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone;
using Timber_and_Stone.Utility;
using UnityEngine;

namespace Timber_and_Stone.Tasks {
	internal class TaskExitMapViaRoads : ATask {
		public bool destroyOnExit { get; private set; }

		public ALivingEntity unit { get; private set; }

		/// <summary>
		/// By default the unit's GameObject is kept after it exits.
		/// </summary>
		public TaskExitMapViaRoads(ALivingEntity unit) : this(unit, false) {
		}

		public TaskExitMapViaRoads(ALivingEntity unit, bool destroyOnExit) {
			this.unit = unit;
			this.destroyOnExit = destroyOnExit;

			name = "Leaving map";
		}

		public override IEnumerable<ATask> task() {
			if (AManager<DesignManager>.getInstance().edgeRoads.Contains(unit.coordinate)) {
				completedSuccessfully = true;
				yield break;
			}
			TaskSmartWalk path = new TaskSmartWalk(unit, delegate(Coordinate start) {
				List<Coordinate> listEnds = new List<Coordinate>();
				// Each path target is the block one above an edge-road coordinate.
				Vector3i dir = (Vector3i)Vector3.up;
				foreach (Coordinate c in AManager<DesignManager>.getInstance().edgeRoads) {
					listEnds.Add(c + dir);
				}
				return new TaskGetPathToBlock(start, listEnds.ToArray(), unit.GetComponent<Collider>()) { useOnlyRoads = true };
			});
			yield return path;

			if (path.completedSuccessfully) {
				this.completedSuccessfully = true;
			}
		}

		public override void cleanup() {
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
			// Runs after base cleanup, so the GameObject is destroyed last.
			if (completedSuccessfully && destroyOnExit) {
				UnityEngine.Object.Destroy(unit.gameObject);
			}
		}
	}
}
