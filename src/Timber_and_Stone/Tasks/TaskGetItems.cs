namespace Timber_and_Stone.Tasks{
	using System.Collections.Generic;
	using Timber_and_Stone.Utility;
	using System;
	using UnityEngine;

	class TaskGetItems : ATask{

		private APlayableEntity unit;
		private ItemList list;
		private Dictionary<int, int> invClone;
		private float gainedMass;
		private bool filling = false;

		private bool dropoff;

		public TaskGetItems(APlayableEntity unit, ItemList list) : this(unit, true, list) {
			
		}

		private Dictionary<int, int> itemsList = new Dictionary<int, int>();

		private HashSet<int> fillItems = new HashSet<int>();

		public TaskGetItems(APlayableEntity unit, bool dropoff, ItemList list){
			this.unit = unit;
			// Wrapping the list in an All group means every top-level entry must be satisfied.
			this.list = ItemList.All(new AItemList[]{list});
			this.dropoff = dropoff;
			name = "Gathering required items";
		}

		/// <summary>
		/// Returns everything reserved in itemsList to the shared stock, so materials held by an
		/// unfinished task go back.
		/// </summary>
		public override void cleanup(){

			unit.PlayAnimation(ALivingEntity.Animations.Idle);

			ResourceManager manager = AManager<ResourceManager>.getInstance();
			foreach(KeyValuePair<int, int> item in itemsList){
				manager.materials[item.Key] += item.Value;
			}

			base.cleanup();
		}

		/// <summary>
		/// Reserves what the unit lacks, empties the inventory first when dropoff is set and the
		/// load would be too heavy, then walks from storage to storage taking the reserved items
		/// and topping up the fill items to the weight limit.
		/// </summary>
		public override IEnumerable<ATask> task(){
			ResourceManager resourceManager = AManager<ResourceManager>.getInstance();
			Transform[] resourceObjects = resourceManager.resourceObjects;

			for(int pass = 0; ; pass++){
				// What the unit carries and holds equipped counts as already gathered.
				invClone = new Dictionary<int, int>();
				foreach(KeyValuePair<Resource, int> itm in unit.inventory){
					invClone.Add(itm.Key.resourceIndex, itm.Value);
				}
				foreach(GameObject equipped in new GameObject[]{unit.weaponR, unit.weaponL, unit.armorHelm, unit.armorChest, unit.armorBoots}){
					Resource res = equipped != null ? equipped.GetComponent<Resource>() : null;
					if(res != null){
						invClone[res.resourceIndex] = (invClone.ContainsKey(res.resourceIndex) ? invClone[res.resourceIndex] : 0) + 1;
					}
				}
				gainedMass = 0;
				filling = false;
				fillItems.Clear();

				// A failed reservation ends the task; cleanup gives back what was reserved.
				if(!retrieveItemsList(invClone, list)){
					yield break;
				}

				if(!dropoff || pass > 0 || Mathf.Round((unit.GetInventoryWeight() + gainedMass) * 100) / 100 <= unit.inventoryMaxWeight){
					break;
				}

				// Too heavy: the reservation goes back, the inventory is stored, and the items are
				// counted again against what is left in it.
				foreach(KeyValuePair<int, int> item in itemsList){
					resourceManager.materials[item.Key] += item.Value;
				}
				itemsList.Clear();
				TaskEmptyInventory emptyTask = new TaskEmptyInventory(unit);
				yield return emptyTask;
				if(!emptyTask.completedSuccessfully){
					yield break;
				}
			}

			// Fill items are only fetched while the stock has some.
			HashSet<int> fillLeft = new HashSet<int>();
			foreach(int item in fillItems){
				if(resourceManager.materials[item] > 0){
					fillLeft.Add(item);
				}
			}

			// Each pass walks to the nearest reachable storage for the items still missing and
			// takes what it keeps, until nothing is left or no path is found.
			while(itemsList.Count > 0 || fillLeft.Count > 0){
				HashSet<int> storageTypes = new HashSet<int>();
				foreach(int item in itemsList.Keys){
					storageTypes.Add(resourceObjects[item].GetComponent<Resource>().storageIndex);
				}
				foreach(int item in fillLeft){
					storageTypes.Add(resourceObjects[item].GetComponent<Resource>().storageIndex);
				}

				List<Coordinate> targets = new List<Coordinate>();
				Dictionary<Coordinate, BuildStructure> structures = new Dictionary<Coordinate, BuildStructure>();
				TaskSmartWalk<TaskGetPathToBlock> pathTask = new TaskSmartWalk<TaskGetPathToBlock>(unit, delegate(Coordinate startCoord) {
					targets.Clear();
					structures.Clear();
					foreach(int type in storageTypes){
						List<Transform> storages = AManager<CraftingManager>.getInstance().FindStorage(type, unit);
						if(storages == null){
							continue;
						}
						foreach(Transform storage in storages){
							BuildStructure s = storage.GetComponent<BuildStructure>();
							foreach(Coordinate c in s.GetAllWorkingPositions(unit)){
								if(!structures.ContainsKey(c)){
									targets.Add(c);
									structures.Add(c, s);
								}
							}
						}
					}
					return new TaskGetPathToBlock(startCoord, targets.ToArray(), unit.GetComponent<Collider>());
				});
				yield return pathTask;
				if(!pathTask.completedSuccessfully){
					yield break;
				}
				BuildStructure source = structures[targets[(int)pathTask.taskPathFinder.getTargetIndex()]];

				//Storage is reached here
				unit.getModel().animation.CrossFade("gather", 0.1f);
				// Each item takes its mass in seconds, as when storing.
				float remainingTime = Time.deltaTime;
				foreach(int item in new List<int>(itemsList.Keys)){
					Resource res = resourceObjects[item].GetComponent<Resource>();
					// A wagon keeps every item type.
					if(res.storageIndex != source.storageIndex && source.tag != "Wagon"){
						continue;
					}
					// Taken one at a time, so an interruption gives back only what is still
					// reserved.
					while(itemsList.ContainsKey(item)){
						unit.inventory.Add(item, 1);
						itemsList[item]--;
						if(itemsList[item] == 0){
							itemsList.Remove(item);
						}
						while(remainingTime < res.mass){
							yield return null;
							remainingTime += Time.deltaTime;
						}
						remainingTime -= res.mass;
					}
				}

				// Fill items leave room for the reserved items still to be picked up elsewhere.
				float pendingMass = 0;
				foreach(KeyValuePair<int, int> item in itemsList){
					pendingMass += resourceObjects[item.Key].GetComponent<Resource>().mass * item.Value;
				}
				foreach(int item in new List<int>(fillLeft)){
					Resource res = resourceObjects[item].GetComponent<Resource>();
					if(res.storageIndex != source.storageIndex && source.tag != "Wagon"){
						continue;
					}
					while(resourceManager.materials[item] > 0 && unit.GetInventoryWeight() + pendingMass + res.mass <= unit.inventoryMaxWeight){
						resourceManager.materials[item]--;
						unit.inventory.Add(item, 1);
						while(remainingTime < res.mass){
							yield return null;
							remainingTime += Time.deltaTime;
						}
						remainingTime -= res.mass;
					}
					fillLeft.Remove(item);
				}
				unit.PlayAnimation(ALivingEntity.Animations.Idle);
			}

			completedSuccessfully = true;
		}

		//Checks a special "deal" with the given materials remaining in the storage
		protected void checkRequested(Dictionary<List<int>, int> requested, AItemList list) {
			// Takes one unit off the first need that lists this item and still has a positive
			// count, and removes the need when its count reaches zero.
			if(list is Item) {
				int item = ((Item) list).item;

				List<int> matchingType = null;
				foreach(KeyValuePair<List<int>, int> need in requested) {
					if(need.Key.Contains(item) && need.Value > 0) {
						matchingType = need.Key;
						break;
					}
				}
				if(matchingType != null){
					if(requested[matchingType] > 1)
						requested[matchingType] = requested[matchingType] - 1;
					else
						requested.Remove(matchingType);
				}
			} else if (list is ItemList) {
				ItemList subList = (ItemList)list;

				foreach(AItemList check in subList.choices) {
					checkRequested(requested, check);
					// In an Any group only the first choice is checked.
					if(subList.mode == ItemList.Mode.Any) {
						break;
					}
				}
			}
		}


		/// <summary>
		/// Takes an item from the unit's inventory first, otherwise reserves it from shared stock
		/// and counts its mass. Items directly under a Fill group are only marked, always succeed
		/// and reserve nothing.
		/// </summary>
		protected bool retrieveItemsList(Dictionary<int, int> inventory, AItemList list, ItemList.Mode parentMode = ItemList.Mode.Optional){
			if(list is Item){
				int item = ((Item) list).item;
				if(parentMode == ItemList.Mode.Fill) {
					fillItems.Add(item);
					filling = true;
					return true;
				} else if (inventory.ContainsKey(item) && inventory[item] > 0) {
					// Counts are decremented on a copy; emptied entries are removed so no zero
					// counts remain.
					inventory[item]--;
					if(inventory[item] == 0)
						inventory.Remove(item);
					return true;
				} else {
					ResourceManager resourceManager = AManager<ResourceManager>.getInstance();
					if(resourceManager.materials[item] > 0) {
						if(!itemsList.ContainsKey(item))
							itemsList.Add(item, 0);
						itemsList[item]++;
						// Reserved at once so other units cannot claim the same material.
						resourceManager.materials[item]--;
						gainedMass += ((Item) list).resource.mass;
						return true;
					} else 
						return false;
				}
			} else if (list is ItemList) {
				ItemList subList = (ItemList) list;
				foreach(AItemList choice in subList.choices) {
					bool result = retrieveItemsList(inventory, choice, subList.mode);

					//abort if we took a needed item, but there where no others left
					if(result == false && subList.mode == ItemList.Mode.All)
						return false;

					//if we found on of the items, we can stop for this one
					if(result && subList.mode == ItemList.Mode.Any)
						return true;
					// Optional groups stop at the first choice found; when none is found they
					// still report success.
					if(result && subList.mode == ItemList.Mode.Optional)
						return true;
				}

				if(subList.mode == ItemList.Mode.Any)
					return false;
				// All and Fill groups reach here only after every choice succeeded; Optional after
				// none did.
				return true;
			}
			return false;
		}

		//Equip best armor
		protected void EquipBestArmor(){

			// Each slot takes the first item in the reversed list that equipping accepts; the
			// lists are joined weakest kind first, so reversing starts from the strongest.
			List<int> overall = new List<int>();


			//reads unsorted items from storages
			overall.AddRange(AManager<ResourceManager>.getInstance().listIndexChainHelm);																//unsorted chain helms
			overall.AddRange(AManager<ResourceManager>.getInstance().listIndexPlateHelm);

			//must reverse so that armor is retrieved in descending order by armor value

			overall.Reverse();

			//equips best helm 
			foreach(int res in overall) {
				if(unit.EquipHelm(Resource.FromID(res)))
					break;
			}

			overall.Clear();					


			//reads unsorted items from storages
			overall.AddRange(AManager<ResourceManager>.getInstance().listIndexTunic);				//unsorted tunics
			overall.AddRange(AManager<ResourceManager>.getInstance().listIndexChainChest);										//unsorted chain chests
			overall.AddRange(AManager<ResourceManager>.getInstance().listIndexPlateChest);



			//must reverse so that armor is retrieved in descending order by armor value
			overall.Reverse();



			//equips best chest
			foreach(int res in overall) {
				if(unit.EquipChest(Resource.FromID(res)))
					break;
			}

			overall.Clear();

			//reads unsorted items from storages
			overall.AddRange(AManager<ResourceManager>.getInstance().listIndexBoots);
			




			//must reverse so that armor is retrieved in descending order by armor value
			overall.Reverse();
			//equips best boots
			foreach(int res in overall) {
				if(unit.EquipBoots(Resource.FromID(res)))
					break;
			}
		}
	}
}
