/*
 * Gives human units the engineer role on the crafter base. One static list of pool names, set once
 * by the type initializer, drives work lookup. getProfessionTask asks the faction's work pool for
 * a task from those pools and, if one comes back, sets its unit before returning it. ToArray gives
 * the lookup its own array, so the lookup cannot alter the shared list through it.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Engineer : AProfessionCrafter<HumanEntity>
	{
		public static List<string> workPools;
		
		static Engineer()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.craft.resource","vanilla.craft.resource.keep"
			};
		}
		public Engineer (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanEngineerModel_F : AManager<EntityAssetManager>.getInstance().humanEngineerModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageEngineer_F : AManager<EntityAssetManager>.getInstance().imageEngineer_M;
		}
		public override string getProfessionName (){return "Engineer";}
		
		public override ItemList GetDefaultItems ()
		{
			return ItemList.Optional(AManager<ResourceManager>.getInstance().listIndexTunic.ToReverseArray<int>());
		}
	 	/// <summary>
	 	/// Each call returns a new empty list; lookup in getProfessionTask reads workPools directly
	 	/// and does not use this.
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
