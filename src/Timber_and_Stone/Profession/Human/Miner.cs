/*
 * Gives human units the miner role on the plain profession base. Its shared pool list adds block
 * mining to the faction defaults and structure work. getProfessionTask asks the faction's work
 * pool for a task from those pools and returns it bound to this unit. It returns null when nothing
 * is found or the unit has no faction.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Miner : AProfession<HumanEntity>
	{
		public static List<string> workPools;
		
		static Miner()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.mine.blocks"
			};
		}
		public Miner (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanMinerModel_F : AManager<EntityAssetManager>.getInstance().humanMinerModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageMiner_F : AManager<EntityAssetManager>.getInstance().imageMiner_M;
		}
		public override string getProfessionName (){return "Miner";}
		
		public override ItemList GetDefaultItems ()
		{
			return ItemList.Optional(AManager<ResourceManager>.getInstance().listIndexTunic.ToReverseArray<int>());
		}
	 	/// <summary>
	 	/// Returns a fresh empty list each time, separate from workPools.
	 	/// </summary>
	 	public override List<string> getWorkPools()
		{
			return new List<string>();
		}                
		public override ATask getProfessionTask()
		{
			if(unit.faction!=null) 
			{
				AWorkTask t = unit.faction.getWorkPool().getWork(unit,workPools.ToArray());
				if(t!=null) {
					t.unit = unit;
					return t;
				}
			}
			return null;
		}
	}
}
