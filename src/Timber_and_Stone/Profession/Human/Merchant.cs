/*
 * Gives human units the merchant role, which does not use faction work at all. It has one model
 * for both genders, and its avatar and default items are both null. getProfessionTask always
 * returns a new TaskMerchant for the unit, whether or not the unit belongs to a faction.
 */
using UnityEngine;
using Timber_and_Stone;
using System.Collections.Generic;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
	class Merchant : AProfession<HumanEntity>
	{
		public static List<string> workPools;
		
		static Merchant()
		{
			workPools = new List<string>()
			{
				"default.faction"
			};
		}
		
		public Merchant (HumanEntity unit,int exp) : base(unit,exp){}
		
		public override UnityEngine.Transform getModel(bool female) 
		{ 
			return AManager<EntityAssetManager>.getInstance().humanMerchantModel;
		}
		public override Texture2D getAvatar(bool female) 
		{ 
			return null;
		}
		public override string getProfessionName (){return "Merchant";}
		
		public override ItemList GetDefaultItems ()
		{
			return null;
		}
	 	public override List<string> getWorkPools()
		{
			return new List<string>();
		}                
		public override ATask getProfessionTask()
		{
			return new TaskMerchant(unit);
		}
	}
}
