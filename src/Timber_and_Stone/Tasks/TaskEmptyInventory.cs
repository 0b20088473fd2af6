/*
 * Carries what a unit holds to storage while keeping back what its inventory has requested. It
 * first works on copies, lowering the copied counts by the requested amounts so that reserved
 * items stay with the unit. Then, on each round, it collects the storage types of the remaining
 * items, walks to a reachable working position of a storage, and deposits items one at a time with
 * a delay equal to each item's mass. It drops the types handled there and repeats until nothing
 * remains or a walk fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone;
using Timber_and_Stone.Utility;
using UnityEngine;

namespace Timber_and_Stone.Tasks {
	internal class TaskEmptyInventory : ATask {
		private APlayableEntity unit;

		public TaskEmptyInventory(APlayableEntity unit) {
			this.unit = unit;
			name = "Emptying inventory";
		}

		public override IEnumerable<ATask> task() {
			// Copies are keyed by resource index so the real inventory changes only as items are
			// deposited.
			Dictionary<int, int> invClone = new Dictionary<int, int>();
			foreach (KeyValuePair<Resource,int> itm in unit.inventory) {
				invClone.Add(itm.Key.resourceIndex, itm.Value);
			}
			Dictionary<int, int> reqClone = unit.inventory.getRequestedList();
			ResourceManager rMan = AManager<ResourceManager>.getInstance();

			// Keeps back carried items listed in requestTable for each requested category, up to
			// the requested amount: holding 5 with 3 requested leaves 2 to store, while holding 2
			// with 3 requested keeps both and leaves 1 still requested.
			foreach (int reqID in new List<int>(reqClone.Keys)) {
				List<int> itemIDs = rMan.requestTable[reqID];
				List<int> deadItems = new List<int>();
				// Iterates over copied key lists because the body assigns into the dictionaries,
				// which would invalidate a live enumerator.
				foreach (int itemID in new List<int>(invClone.Keys)) {
					if (itemIDs.Contains(itemID) && invClone[itemID] > 0) {
						int amt = invClone[itemID] - reqClone[reqID];
						if (amt < 0) {
							reqClone[reqID] = Math.Abs(amt);
							invClone[itemID] = 0;
						} else {
							reqClone[reqID] = 0;
							invClone[itemID] = amt;
						}
						if (invClone[itemID] == 0) {
							deadItems.Add(itemID);
						}
					}
				}
				// Items brought down to zero are removed only after the loop.
				foreach (int itm in deadItems) {
					invClone.Remove(itm);
				}
			}

			while (invClone.Count > 0) {
				HashSet<int> storageTypes = new HashSet<int>();
				Transform[] resourceObjects = AManager<ResourceManager>.getInstance().resourceObjects;
				foreach (KeyValuePair<int, int> kvPair in invClone) {
					storageTypes.Add(resourceObjects[kvPair.Key].GetComponent<Resource>().storageIndex);
				}

				List<Coordinate> targets = new List<Coordinate>();
				Dictionary<Coordinate, BuildStructure> structures = new Dictionary<Coordinate, BuildStructure>();
				// TaskSmartWalk calls this builder with a start coordinate; it fills the target
				// list and a coordinate-to-structure map, which is used afterwards to find which
				// storage the chosen path ends at.
				TaskSmartWalk<TaskGetPathToBlock> pathTask = new TaskSmartWalk<TaskGetPathToBlock>(unit, delegate(Coordinate startCoord) {
					targets.Clear();
					structures.Clear();
					foreach (int type in storageTypes) {
						List<Transform> storages = AManager<CraftingManager>.getInstance().FindStorage(type, unit);
						if (storages == null || storages.Count == 0) {
							continue;
						}
						targets = new List<Coordinate>();
						structures = new Dictionary<Coordinate, BuildStructure>();
						for (int i = 0; i < storages.Count; i++) {
							BuildStructure s = storages[i].GetComponent<BuildStructure>();
							Coordinate[] coords = s.GetAllWorkingPositions(unit);
							foreach (Coordinate c in coords) {
								targets.Add(c);
								// A working position shared by several storages keeps the first
								// structure recorded for it.
								if (!structures.ContainsKey(c)) {
									structures.Add(c, s);
								}
							}
						}
					}
					return new TaskGetPathToBlock(startCoord, targets.ToArray(), unit.GetComponent<Collider>());
				});
				yield return pathTask;
				if (!pathTask.completedSuccessfully) {
					yield break;
				}
				// The path finder's target index picks the coordinate, and the map gives back the
				// storage it belongs to.
				BuildStructure destStorage = structures[targets[(int)pathTask.taskPathFinder.getTargetIndex()]];

				//Storage is reached here
				ResourceManager resourceManager = AManager<ResourceManager>.getInstance();
				unit.getModel().animation.CrossFade("gather", 0.1f);

				HashSet<int> doneItems = new HashSet<int>();
				// The time budget starts with this frame's delta, and each item costs its mass in
				// seconds; leftover time carries over, so several light items can go in within one
				// frame.
				float remainingTime = Time.deltaTime;
				foreach (KeyValuePair<int, int> kvPair in invClone) {
					Resource res = resourceObjects[kvPair.Key].GetComponent<Resource>();

					// A Wagon takes any resource, while other storage takes only items whose
					// storageIndex matches its own.
					if ((res != null && res.storageIndex == destStorage.storageIndex) || destStorage.tag == "Wagon") {
						for (int i = kvPair.Value; i > 0; i--) {
							// At the storage cap, a message is shown and the rest of this type
							// stays in the inventory, but the type is still marked done below, so
							// this task does not retry it.
							if (AManager<ResourceManager>.getInstance().currentStored[res.storageIndex] >= AManager<CraftingManager>.getInstance().GetStorageCap(res.storageIndex)) {
								AManager<GUIManager>.getInstance().AddTextLine("Storage cap reached! Build more " + AManager<CraftingManager>.getInstance().GetStorageString(res.storageIndex), null, true);
								break;
							}
							// Checks the real inventory, which may differ from the copy.
							if (unit.inventory.Contains(res.resourceIndex)) {
								unit.inventory.Remove(res.resourceIndex, 1);
								resourceManager.materials[res.resourceIndex]++;

								float itemTime = res.mass;

								while (remainingTime < itemTime) {
									yield return null;
									remainingTime += Time.deltaTime;
								}
								remainingTime -= itemTime;
							}
						}
						doneItems.Add(kvPair.Key);
					}
				}
				foreach (int itemID in doneItems) {
					invClone.Remove(itemID);
				}
				unit.PlayAnimation(ALivingEntity.Animations.Idle);
			}
			completedSuccessfully = true;

			yield break;
		}

		public override void cleanup() {
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
		}
	}
}
