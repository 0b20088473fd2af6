/*
 * Defines the human adventurer profession. It picks male or female assets, reports no work pools
 * and no default items, and, for a unit with a faction, asks that faction's work pool for work
 * from the static pools. The static constructor fills those pools with default.faction alone. When
 * the unit has no faction or no work is found, it returns null, leaving no profession task.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Timber_and_Stone.Profession.Human
{
    class Adventurer : AProfession<HumanEntity>
    {
        public static List<string> workPools;

        public override Transform getModel(bool female)
        {
            return female ? AManager<EntityAssetManager>.getInstance().humanAdventurerModel_F : AManager<EntityAssetManager>.getInstance().humanAdventurerModel_M;
        }

        public override Texture2D getAvatar(bool female)
        {
            return female ? AManager<EntityAssetManager>.getInstance().imageAdventurer_F : AManager<EntityAssetManager>.getInstance().imageAdventurer_M;
        }

        public override List<string> getWorkPools()
        {
            // Returns a new empty list rather than the static workPools, which only
            // getProfessionTask reads.
            return new List<string>();
        }

        public override string getProfessionName()
        {
            return "Adventurer";
        }

        public override Utility.ItemList GetDefaultItems()
        {
            return null;
        }

        public Adventurer(HumanEntity unit, int exp) : base(unit, exp)
        { }

        static Adventurer()
        {
            List<string> pools = new List<string>();
            pools.Add("default.faction");

            workPools = pools;
        }

        public override Tasks.ATask getProfessionTask()
        {
            if (unit.faction != null)
            {
                // The static list is copied into an array on each call.
                Tasks.AWorkTask work = unit.faction.getWorkPool().getWork(unit, workPools.ToArray());
                if (work != null)
                {
                    // The unit is attached to the task before the task is returned.
                    work.unit = unit;
                    return work;
                }
            }

            return null;
        }
    }
}
