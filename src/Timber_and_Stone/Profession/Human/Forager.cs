/*
 * Gives human units the forager role, whose work choice depends on the unit's own preferences. The
 * static list holds the base pools. getProfessionTask copies it, appends one pool for each
 * preference that is switched on, and asks the faction's work pool for a task from the combined
 * set. A found task is bound to this unit; otherwise the method returns null.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Forager : AProfession<HumanEntity>
	{
		public static List<string> workPools;
		
		static Forager()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.gatherenemy"
			};
		}
		public Forager (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanForagerModel_F : AManager<EntityAssetManager>.getInstance().humanForagerModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageForager_F : AManager<EntityAssetManager>.getInstance().imageForager_M;
		}
		public override string getProfessionName (){return "Forager";}
		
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
				// Copied so the per-unit additions never reach the shared static list. Example:
				// with berries and boar preferred, the request holds five names: the three base
				// pools, then the shrub pool and the boar pool.
				List<string> listWorkPools = new List<string>(workPools);
				if(unit.preferences["preference.hunt.berries"]) 
				{
					listWorkPools.Add("vanilla.forageshrub");
				}
				if(unit.preferences["preference.hunt.chicken"]) 
				{
					listWorkPools.Add("vanilla.hunt.chicken");
				}
				if(unit.preferences["preference.hunt.sheep"]) 
				{
					listWorkPools.Add("vanilla.hunt.sheep");
				}
				if(unit.preferences["preference.hunt.boar"]) 
				{
					listWorkPools.Add("vanilla.hunt.boar");
				}
				AWorkTask t = unit.faction.getWorkPool().getWork(unit,listWorkPools.ToArray());
				if(t!=null) {
					t.unit = unit;
					return t;
				}
			}
			return null;
		}
	}
}
