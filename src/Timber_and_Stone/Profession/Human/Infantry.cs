/*
 * Gives human units the infantry role, with armour as starting kit and a standing fallback task.
 * GetDefaultItems gathers the helmet, chest and boot index lists into three optional groups and
 * combines them with ItemList.All. getProfessionTask starts from the faction default pool and adds
 * military pools according to the unit's preferences. If the faction's work pool has nothing, or
 * the unit has no faction, it returns a new TaskInfantry instead of null.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Infantry : AProfession<HumanEntity>
	{
		public static List<string> workPools;
					
		static Infantry()
			{
					workPools = new List<string>()
					{
							"default.faction"
					};
			}
		public Infantry(HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanInfantryModel_F : AManager<EntityAssetManager>.getInstance().humanInfantryModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageInfantry_F : AManager<EntityAssetManager>.getInstance().imageInfantry_M;
		}
		public override string getProfessionName (){return "Infantry";}
		
		public override ItemList GetDefaultItems ()
		{
					// One scratch list is reused; each Clear below keeps a group from inheriting
					// the previous group's indices.
					List<int> temp = new List<int>();temp.Clear();
					temp.AddRange(AManager<ResourceManager>.getInstance().listIndexChainHelm);
					temp.AddRange(AManager<ResourceManager>.getInstance().listIndexPlateHelm);
					int[] helms = temp.ToReverseArray<int>();
					
					temp.Clear();
					// The chest group is built in this order: tunic, then chain, then plate
					// indices, before ToReverseArray is applied.
					temp.AddRange(AManager<ResourceManager>.getInstance().listIndexTunic);
					temp.AddRange(AManager<ResourceManager>.getInstance().listIndexChainChest);
					temp.AddRange(AManager<ResourceManager>.getInstance().listIndexPlateChest);
					int[] chests = temp.ToReverseArray<int>();
					
					temp.Clear();
					temp.AddRange(AManager<ResourceManager>.getInstance().listIndexBoots);
					int[] boots = temp.ToReverseArray<int>();

					return ItemList.All(ItemList.Optional(helms),ItemList.Optional(chests),ItemList.Optional(boots));
		}
	 	public override List<string> getWorkPools()
		{
			return new List<string>();
		}                
		public override ATask getProfessionTask()
		{
			if(unit.faction!=null) 
			{
				// This is a copy, so the preference pools are added for this call only. Example:
				// with patrol and guard switched on, the request holds three names.
				List<string> listWorkPools = new List<string>(workPools);
				if(unit.preferences["preference.patrol"]) 
				{
					listWorkPools.Add("vanilla.military.patrol");
				}
				if(unit.preferences["preference.guard"]) 
				{
					listWorkPools.Add("vanilla.military.guard");
				}
				if(unit.preferences["preference.operatesiege"]) 
				{
					listWorkPools.Add("vanilla.military.ballista");
				}
				AWorkTask t = unit.faction.getWorkPool().getWork(unit,listWorkPools.ToArray());
				if(t!=null) {
					t.unit = unit;
					return t;
				}
			}
			return new TaskInfantry(unit);
		}
	}
}
