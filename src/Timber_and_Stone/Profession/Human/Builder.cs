/*
 * Gives human units the builder role on the plain profession base, unlike the crafter professions.
 * Its shared pool list adds block building to the faction defaults and structure work.
 * getProfessionTask queries the faction's work pool with that list and returns the result bound to
 * this unit, or null. Model, avatar and tunic items follow the same pattern as the other human
 * roles.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Builder : AProfession<HumanEntity>
	{
		public static List<string> workPools;
		
		static Builder()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.build.blocks"
			};
		}
		public Builder (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanBuilderModel_F : AManager<EntityAssetManager>.getInstance().humanBuilderModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageBuilder_F : AManager<EntityAssetManager>.getInstance().imageBuilder_M;
		}
		public override string getProfessionName (){return "Builder";}
		
		public override ItemList GetDefaultItems ()
		{
			return ItemList.Optional(AManager<ResourceManager>.getInstance().listIndexTunic.ToReverseArray<int>());
           		}
	 	/// <summary>
	 	/// Each call hands out a fresh empty list, not workPools.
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
