/*
 * Gives human units the tailor role on the crafter base. Work lookup in getProfessionTask uses
 * only the static four-name pool list, which the type initializer sets once. It returns the
 * faction pool's task with this unit assigned, or null. getWorkPools instead answers with a new
 * empty list on every call.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Tailor : AProfessionCrafter<HumanEntity>
	{
		public static List<string> workPools;
		
		static Tailor()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.craft.resource","vanilla.craft.resource.keep"
			};
		}
		public Tailor (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanTailorModel_F : AManager<EntityAssetManager>.getInstance().humanTailorModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageTailor_F : AManager<EntityAssetManager>.getInstance().imageTailor_M;
		}
		public override string getProfessionName (){return "Tailor";}
		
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
				// The unit is set on the task before it is returned, so the caller gets a task
				// already tied to this tailor.
				if(t!=null) {
					t.unit = unit;
					return t;
				}
			}
			return null;
		}
	}
}
