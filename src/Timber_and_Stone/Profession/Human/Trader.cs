/*
 * Gives human units the trader role, which never draws from the work pools. When the unit belongs
 * to a faction, getProfessionTask returns a new TaskMoveToHall for it; without a faction it
 * returns null. Its static list holds only the faction default pool, and none of this class's
 * methods read it.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Trader : AProfession<HumanEntity>
	{
		public static List<string> workPools;
		
		static Trader()
		{
			workPools = new List<string>()
			{
				"default.faction"
			};
		}
		public Trader (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().humanTraderModel_F : AManager<EntityAssetManager>.getInstance().humanTraderModel_M;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return female ? AManager<EntityAssetManager>.getInstance().imageTrader_F : AManager<EntityAssetManager>.getInstance().imageTrader_M;
		}
		public override string getProfessionName (){return "Trader";}
		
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
				// A new task object is made on every call; nothing is kept between calls.
				return new TaskMoveToHall(unit);
			}
			return null;
		}
	}
}
