/*
 * Gives human units the farmer role on the plain profession base. Its static pool list joins the
 * faction defaults and structure work with the farm-blocks pool, and getProfessionTask turns that
 * into one request to the faction's work pool. A found task is bound to this unit. No faction, or
 * no matching work, yields null.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;
using System.Linq;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Farmer : AProfession<HumanEntity>
	{
		public static List<string> workPools;
		
		/// <summary>
		/// Runs once before the type is first used, so the list is ready for every Farmer.
		/// </summary>
		static Farmer()
		{
			workPools = new List<string>()
			{
				"default.faction","vanilla.build.structure","vanilla.farm.blocks"
			};
		}
		public Farmer (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanFarmerModel_F : AManager<EntityAssetManager>.getInstance().humanFarmerModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageFarmer_F : AManager<EntityAssetManager>.getInstance().imageFarmer_M;
		}
		public override string getProfessionName (){return "Farmer";}
		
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
