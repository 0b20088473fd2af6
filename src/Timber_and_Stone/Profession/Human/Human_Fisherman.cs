/*
 * Gives human units the fisherman role; unlike most of its siblings, this class is public. The
 * shared pool list adds fishing to the faction defaults and structure work. getProfessionTask
 * requests work from those pools through the faction's work pool, binds any task found to this
 * unit, and returns null otherwise.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	public class Fisherman : AProfession<HumanEntity>
	{
		public static List<string> workPools;
		
		static Fisherman()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.fish"
			};
		}
		public Fisherman (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanFishermanModel_F : AManager<EntityAssetManager>.getInstance().humanFishermanModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageFisherman_F : AManager<EntityAssetManager>.getInstance().imageFisherman_M;
		}
		public override string getProfessionName (){return "Fisherman";}
		
		public override ItemList GetDefaultItems ()
		{
			return ItemList.Optional(AManager<ResourceManager>.getInstance().listIndexTunic.ToReverseArray<int>());
           		}
	 	/// <summary>
	 	/// This is not the list used for lookup: every call builds a new, empty list.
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
				if(t!=null)
				{
				  t.unit = unit;
				  return t;
				}
			}
			return null;
		}
	}
}
