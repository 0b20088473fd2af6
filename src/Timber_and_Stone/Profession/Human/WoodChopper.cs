/*
 * Gives human units the wood chopper role with a two-step work search. getProfessionTask first
 * asks the faction's work pool for tree chopping, structure and debushing work. Only if that finds
 * nothing, and the unit prefers chopping the closest tree, does it ask again with the independent
 * pool. Either way a found task is bound to this unit, and no faction or no work gives null.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class WoodChopper : AProfession<HumanEntity>
	{
		public static List<string> workPools;
		public static List<string> independentWorkPools;
		
		static WoodChopper()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.choptree","vanilla.build.structure","vanilla.debush"
			};
			independentWorkPools = new List<string>()
			{
				"vanilla.independentlychoptree"
			};
		}
		public WoodChopper (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanWoodChopperModel_F : AManager<EntityAssetManager>.getInstance().humanWoodChopperModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageWoodChopper_F : AManager<EntityAssetManager>.getInstance().imageWoodChopper_M;
		}
		public override string getProfessionName (){return "Wood Chopper";}
		
		public override ItemList GetDefaultItems ()
		{
			return ItemList.Optional(AManager<ResourceManager>.getInstance().listIndexTunic.ToReverseArray<int>());
		}
	 	/// <summary>
	 	/// Returns the shared static list itself, so a caller's edits change every wood chopper's
	 	/// search.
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
				if(unit.preferences["preference.chopclosesttree"]) 
				{
					t = unit.faction.getWorkPool().getWork(unit,independentWorkPools.ToArray());
					if(t!=null) {
						t.unit = unit;
						return t;
					}
				}
			}
			return null;
		}
	}
}
