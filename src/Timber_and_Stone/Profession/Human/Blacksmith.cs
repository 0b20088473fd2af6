/*
 * Gives human units the blacksmith role, built on the crafter base. A static constructor fills one
 * shared list of work-pool names, and getProfessionTask sends an array copy of it to the faction's
 * work pool. It returns the task found, tied to this unit. The other overrides choose a
 * gender-specific model and avatar and offer the tunic lists as optional starting items.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Blacksmith : AProfessionCrafter<HumanEntity>
	{
		public static List<string> workPools;
		
		static Blacksmith()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.craft.resource","vanilla.craft.resource.keep"
			};
		}
		public Blacksmith (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanBlacksmithModel_F : AManager<EntityAssetManager>.getInstance().humanBlacksmithModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageBlacksmith_F : AManager<EntityAssetManager>.getInstance().imageBlacksmith_M;
		}
		public override string getProfessionName (){return "Blacksmith";}
		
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
			// Without a faction there is no pool to query, so the unit gets no profession task and
			// the method returns null.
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
