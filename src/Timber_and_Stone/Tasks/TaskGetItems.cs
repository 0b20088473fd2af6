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
