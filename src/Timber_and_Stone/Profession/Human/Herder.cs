/*
 * Gives human units the herder role on the plain profession base. Its shared pool list adds animal
 * herding and trough filling to the faction defaults and structure work. getProfessionTask sends
 * those names to the faction's work pool and returns the task found, with its unit set to this
 * herder.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Herder : AProfession<HumanEntity>
	{
		public static List<string> workPools;
		
		static Herder()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.herd.animal","vanilla.fill.trough"
			};
		}
		public Herder (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanHerderModel_F : AManager<EntityAssetManager>.getInstance().humanHerderModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageHerder_F : AManager<EntityAssetManager>.getInstance().imageHerder_M;
		}
		public override string getProfessionName (){return "Herder";}
		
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
			// A unit outside any faction has no pool to ask, so the method returns null, as it
			// also does when no work is found.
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
