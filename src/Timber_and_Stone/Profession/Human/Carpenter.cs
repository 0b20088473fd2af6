/*
 * Gives human units the carpenter role on the crafter base, with the same four pool names as the
 * other crafters. getProfessionTask passes an array copy of those names to the faction's work
 * pool. It returns the task that comes back, assigned to this unit, or null when there is no task
 * or no faction.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Carpenter : AProfessionCrafter<HumanEntity>
	{
		public static List<string> workPools;
		
		static Carpenter()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.craft.resource","vanilla.craft.resource.keep"
			};
		}
		public Carpenter (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanCarpenterModel_F : AManager<EntityAssetManager>.getInstance().humanCarpenterModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageCarpenter_F : AManager<EntityAssetManager>.getInstance().imageCarpenter_M;
		}
		public override string getProfessionName (){return "Carpenter";}
		
		public override ItemList GetDefaultItems ()
		{
			return ItemList.Optional(AManager<ResourceManager>.getInstance().listIndexTunic.ToReverseArray<int>());
		}
	 	/// <summary>
	 	/// Returns the shared static list itself, so a caller that edits it changes the pools every
	 	/// carpenter searches.
	 	/// </summary>
	 	public override List<string> getWorkPools()
		{
			return workPools;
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
