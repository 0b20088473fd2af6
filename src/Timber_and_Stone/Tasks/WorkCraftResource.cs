/*
 * Runs one crafting job as a coroutine. task() first builds an item list with each input ID
 * repeated once per required unit, plus one tool choice per distinct workshop tag. It ends early
 * if any tag has no usable workshop, then fetches the items. Each workshop tag is one stage: the
 * unit walks to a free matching workshop, equips that workshop's tool and works until a pace
 * counter reaches 1, reporting overall progress through unit.workPercent. After the last stage,
 * CraftingManager.CheckCraftingFail decides between a failure with a random loss of inputs and a
 * success that swaps inputs for the product.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Timber_and_Stone.Profession.Human;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks
{
	public class WorkCraftResource : AWorkTask
	{
		/// <summary>
		/// Its resourceTypes and resourceAmounts are read as parallel arrays indexed together;
		/// workshopTags lists the stages in order.
		/// </summary>
		public Resource resource { get; private set; }

		public WorkCraftResource(iPool pool, Resource resource) : base(pool) {
			this.resource = resource;
			this.name = "Crafting " + resource.resourceName;
		}

		/// <summary>
		/// Ranked by the distance to the nearest workshop whose tag the recipe needs; a recipe
		/// without workshops ranks by its offset alone.
		/// </summary>
		public override float getPriority(Coordinate coordinate) {
			// Starting at infinity means a recipe that needs workshops, none of which exist,
			// scores infinitely far.
			float distance = resource.workshopTags.Length > 0 ? Mathf.Infinity : 0f;
			foreach (BuildStructure workshop in AManager<CraftingManager>.getInstance().workshops) {
				if (System.Array.IndexOf(resource.workshopTags, workshop.tag) >= 0) {
					distance = Mathf.Min(distance, Vector3.Distance(coordinate.absolute, Coordinate.FromWorld(workshop.transform.position).absolute));
				}
			}
			return distance + getPriorityOffset();
		}
		
		public override IEnumerable<ATask> task() {
			// Mode.All with repeated IDs: types {5} and amounts {3} put 5, 5, 5 into choices.
			ItemList itemList = new ItemList(ItemList.Mode.All);
			for (int idx = 0; idx < resource.resourceTypes.Length; idx++) {
				int resourceID = resource.resourceTypes[idx];
				for (int i = 0; i < resource.resourceAmounts[idx]; i++) {
					Resource reqRes = AManager<ResourceManager>.getInstance().resourceObjects[resourceID].GetComponent<Resource>();
					itemList.choices.Add(resourceID);
				}
			}
			if (resource.workshopTags.Length > 0) {
				// The HashSet drops duplicate tags, so a tag used for two stages is checked once
				// and its tool is requested once.
				foreach (string workshopTag in new HashSet<string>(resource.workshopTags)) {
					bool found = false;
					foreach (BuildStructure workshop in AManager<CraftingManager>.getInstance().workshops) {
						if (workshop.tag == workshopTag) {
							// An unfuelled Forge only shows a bubble and leaves found false; the
							// search continues with the remaining workshops.
							if (workshop.tag == "Forge" && workshop.hasFuel == false) {
								unit.setBubble("The " + workshop.givenName + " needs fuel.");
							}
							else {
								// The first acceptable workshop for this tag decides the tool
								// requirement; the break below stops the search there.
								found = true;
								if (workshop.workshopToolIndexes.Count > 0) {
									// The bubble shows only when no listed tool is in the
									// inventory, in the right hand, or in storage.
									if (!unit.inventory.Contains(workshop.workshopToolIndexes)) {
										if (unit.weaponR == null || !workshop.workshopToolIndexes.Contains(unit.weaponR.GetComponent<Resource>().resourceIndex)) {
											bool toolInStorage = false;
											foreach (int toolID in workshop.workshopToolIndexes) {
												if (AManager<ResourceManager>.getInstance().materials[toolID] > 0) {
													toolInStorage = true;
												}
											}
											if (!toolInStorage) {
												switch (workshop.tag) {
													case "Forge":
														unit.setBubble("I need tongs to work the forge.");
														break;
													case "Carpentry Bench":
														unit.setBubble("I need a hammer to work the workbench.");
														break;
													case "Masonry Bench":
														unit.setBubble("I need a hammer to work the workbench.");
														break;
													case "Loom":
														unit.setBubble("I need shears to work the loom.");
														break;
													case "Anvil":
														unit.setBubble("I need a hammer to work the anvil.");
														break;
												}
											}
										}
									}
									// Added whether or not a tool is available, so the item fetch
									// below fails when none can be obtained.
									itemList.choices.Add(ItemList.Any(workshop.workshopToolIndexes.ToArray()));
								}
								break;
							}
						}
					}
					// A tag with no acceptable workshop ends the task before any items are
					// fetched.
					if (!found) yield break;
				}
			}
			TaskGetItems getTask = new TaskGetItems(unit, itemList);
			yield return getTask;
			if (!getTask.completedSuccessfully) yield break;
			string[] workshopTags = resource.workshopTags;
			int stages = resource.workshopTags.Length;
			// A recipe without tags still runs one stage, skipping the walk and using the hammer
			// animation.
			if (stages == 0) stages = 1;
			for (int i = 0; i < stages; i++) {
				string workshop = string.Empty;
				if (resource.workshopTags.Length > 0) {
					workshop = resource.workshopTags[i];
					HashSet<BuildStructure> workshops = AManager<CraftingManager>.getInstance().workshops;
					Dictionary<Coordinate, BuildStructure> positions = new Dictionary<Coordinate, BuildStructure>();
					List<int> tools = new List<int>();
					foreach (BuildStructure struc in workshops) {
						if (struc.tag == workshop && !struc.beingUsed) {
							// Assigned before the forge checks, so tools comes from the last free
							// matching workshop seen, even a forge skipped below.
							tools = struc.workshopToolIndexes;
							if (workshop == "Forge") {
								if (unit.getProfession() is StoneMason && struc.stonemason == false ||
								    unit.getProfession() is Blacksmith && struc.blacksmith == false)
									continue;
								if (!struc.hasFuel) {
									continue;
								}
							}

							if (struc.GetWorkingPositions(unit) != null) {
								
								Vector3[] pos = struc.GetWorkingPositions(unit);
								// pos[0] and pos[1] give the chunk and block of the working spot;
								// keying the map by that spot lets the arrival coordinate pick the
								// workshop.
								positions[Coordinate.FromChunkBlock(pos[0], pos[1])] = struc;
							}
						}
					}
					if (tools.Count != 0) {
						foreach (int index in tools) {
							if (unit.EquipHandR(AManager<ResourceManager>.getInstance().resourceObjects[index].GetComponent<Resource>())) {
								break;
							}
						}
					} else {
						// No tool is required at this workshop, so the right hand is emptied.
						unit.EquipHandR(null);
					}
					Coordinate[] target = new Coordinate[positions.Count];
					int number = 0;
					foreach (KeyValuePair<Coordinate, BuildStructure> kv in positions) {
						target[number++] = kv.Key;
					}
					TaskSmartWalk<TaskGetPathToBlock> path = new TaskSmartWalk<TaskGetPathToBlock>(unit, delegate(Coordinate start) {
						return new TaskGetPathToBlock(start, target, unit.collider);
					});
					yield return path;
					if (!path.completedSuccessfully) yield break;
					// The workshop is found through the unit's final coordinate, so the walk must
					// end exactly on one of the target spots.
					unit.LookAtIgnoreHeight(positions[unit.coordinate].transform.position);

					if (workshop == "Forge") {
						// Fuel is used once per Forge stage on arrival, before the work starts.
						positions[unit.coordinate].UseFuel();
					}
				} else unit.EquipHandR(null);
				switch (workshop) {
					case "Loom": unit.getModel().animation.CrossFade("gather", 0.1f); break;
					case "Forge": unit.getModel().animation.CrossFade("hunt", 0.1f); break;
					default: unit.getModel().animation.CrossFade("hammer", 0.1f); break;
				}
				unit.fatigueRate = 1;
				float workPace = 0f;
				while (workPace < 1.0f) {
					if (unit.preferences["trait.hardworker"]) {
						// Example: level 2, fatigue 0.25, deltaTime 0.02, craftTime 10 gives (0.25
						// + 0.1) × 0.02 × 1.0 / 10 = 0.0007 per frame; a hardworker gets 1.25
						// times that.
						workPace += (.25f + unit.getProfession().getLevel() * .05f) * Time.deltaTime * (unit.fatigue + .75f) * 1.25f/ resource.craftTime;
					} else {
						workPace += (.25f + unit.getProfession().getLevel() * .05f) * Time.deltaTime * (unit.fatigue + .75f) / resource.craftTime;
					}
					// Overall progress across stages, e.g. halfway through stage index 1 of 2
					// gives (0.5 + 1) / 2 = 0.75.
					unit.workPercent = (workPace + i) / stages;
					yield return null;
				}
				unit.fatigueRate = 0;
				unit.workPercent = null;
				// Checked after every stage, so a multi-stage recipe risks breaking each stage's
				// tool.
				if (unit.weaponR != null && unit.weaponR.GetComponent<Equipment>().CheckForBreak(unit.preferences["trait.clumsy"])) {
					if (unit.preferences["notification.brokentool"]) 
						AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + "'s " + unit.weaponR.GetComponent<Equipment>().equipmentName + " has broken.", unit.transform, true);
					unit.SetHandR(null);
				}
			}
			if (AManager<CraftingManager>.getInstance().CheckCraftingFail(resource.difficulty, unit.getProfession().getLevel())) {
				// Over 1 to 100: up to 20 loses every input, 21–45 loses part of one input, 46–70
				// loses one unit of one input, and 71–100 loses nothing.
				int randomLoss = Random.Range(1, 101);
				if (randomLoss <= 20) {
					string textString = string.Empty;
					for (int i = 0; i < resource.resourceTypes.Length; i++) {
						unit.inventory.Remove(AManager<ResourceManager>.getInstance()
						                      .resourceObjects[resource.resourceTypes[i]].GetComponent<Resource>().resourceIndex, resource.resourceAmounts[i]);
						textString = textString + " " + resource.resourceAmounts[i] + " " + AManager<ResourceManager>.getInstance()
							.resourceObjects[resource.resourceTypes[i]].GetComponent<Resource>().resourceName;
					}
					if (unit.preferences["notification.crafterfail"]) {
						AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " failed at crafting " + resource.craftedName + ".", unit.transform, false);
						AManager<GUIManager>.getInstance().AddTextLine("The loss in resources are" + textString, null, false);
					}
				}
				else if (randomLoss <= 45) {
					int randRes = Random.Range(0, resource.resourceTypes.Length);
					// The upper bound is exclusive, so the + 1 lets the loss reach the full
					// required amount.
					int randNum = Random.Range(1, resource.resourceAmounts[randRes] + 1);
					unit.inventory.Remove(AManager<ResourceManager>.getInstance()
	                      .resourceObjects[resource.resourceTypes[randRes]].GetComponent<Resource>().resourceIndex, randNum);
					if (unit.preferences["notification.crafterfail"]) {
						AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " failed at crafting " + resource.craftedName + ".", unit.transform, false);
						AManager<GUIManager>.getInstance().AddTextLine("The loss in resources are " + randNum + " " + AManager<ResourceManager>.getInstance()
						                                               .resourceObjects[resource.resourceTypes[randRes]].GetComponent<Resource>().resourceName + ".", null, false);
					}
				}
				else if(randomLoss <= 70) {
					int randRes = Random.Range(0, resource.resourceTypes.Length);
					unit.inventory.Remove(AManager<ResourceManager>.getInstance()
	                      .resourceObjects[resource.resourceTypes[randRes]].GetComponent<Resource>().resourceIndex, 1);
					if (unit.preferences["notification.crafterfail"]) {
						AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " failed at crafting " + resource.craftedName + ".", unit.transform, false);
						AManager<GUIManager>.getInstance().AddTextLine("The only loss in resource is 1 " + AManager<ResourceManager>.getInstance()
						                                               .resourceObjects[resource.resourceTypes[randRes]].GetComponent<Resource>().resourceName + ".", null, false);
					}
				}
				else {
					if (unit.preferences["notification.crafterfail"]) {
						AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " failed at crafting " + resource.craftedName + ".", unit.transform, false);
						AManager<GUIManager>.getInstance().AddTextLine("No resource loss.", null, false);
					}
				}

			}
			else {
				if (unit.preferences["notification.craftersuccess"]) {
					AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " successfully crafts " + resource.craftedName + ".", unit.transform, false);
				}

				// On success every input is removed in full before the product is added.
				for (int i = 0; i < resource.resourceTypes.Length; i++) {
					unit.inventory.Remove(AManager<ResourceManager>.getInstance()
					                      .resourceObjects[resource.resourceTypes[i]].GetComponent<Resource>().resourceIndex, resource.resourceAmounts[i]);
				}
				unit.inventory.Add(resource.resourceIndex, resource.amountCrafted);
				AManager<ResourceManager>.getInstance().wealth += resource.worth * resource.amountCrafted;
			}
			// Experience and completedSuccessfully are granted after a failed craft as well as a
			// successful one.
			unit.getProfession().AddExperience(15);
			completedSuccessfully = true;
			// Yielded after the success flag is set, so the final unload runs as one more subtask.
			yield return new TaskEmptyInventory(this.unit);
		}
		
		/// <summary>
		/// Repeats the per-stage resets from task() and returns the unit to the idle animation
		/// before the base cleanup.
		/// </summary>
		public override void cleanup() {
			unit.fatigueRate = 0;
			unit.workPercent = null;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
		}
	}
}
