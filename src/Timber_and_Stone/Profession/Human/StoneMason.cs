/*
 * Gives human units the stone mason role on the crafter base, sharing the crafters' four pool
 * names. getProfessionTask converts that static list to an array for the faction's work pool. When
 * a task comes back, it records this unit on the task before returning it; any other outcome
 * yields null. The model and avatar are picked by gender, and tunics are the optional default
 * items.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class StoneMason : AProfessionCrafter<HumanEntity>
	{
		public static List<string> workPools;
		
		static StoneMason()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.craft.resource","vanilla.craft.resource.keep"
			};
		}
		public StoneMason (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanStoneMasonModel_F : AManager<EntityAssetManager>.getInstance().humanStoneMasonModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageStoneMason_F : AManager<EntityAssetManager>.getInstance().imageStoneMason_M;
		}
		/// <summary>
		/// The display name contains a space, unlike the class name.
		/// </summary>
		public override string getProfessionName (){return "Stone Mason";}
		
		public override ItemList GetDefaultItems ()
		{
			return ItemList.Optional(AManager<ResourceManager>.getInstance().listIndexTunic.ToReverseArray<int>());
		}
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
