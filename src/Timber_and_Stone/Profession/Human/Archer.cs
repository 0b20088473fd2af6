/*
 * Defines the human archer profession. Its default items are three optional groups, helmet,
 * tunic-or-chain-chest and boots, built from the resource manager's index lists. To find a task,
 * it adds patrol, guard and ballista pools to default.faction according to the unit's preferences
 * and asks the faction's work pool for work. With no faction or no work found, it falls back to a
 * TaskArcher for the unit.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Profession.Human
{
    class Archer : AProfession<HumanEntity>
    {
        public static List<string> workPools;
        public Archer(HumanEntity unit, int exp) : base(unit, exp)
        { }

        static Archer()
        {
            List<string> pools = new List<string>();
            pools.Add("default.faction");

            workPools = pools;
        }

        public override Transform getModel(bool female)
        {
            return female ? AManager<EntityAssetManager>.getInstance().humanArcherModel_F : AManager<EntityAssetManager>.getInstance().humanArcherModel_M;
        }

        public override Texture2D getAvatar(bool female)
        {
            return female ? AManager<EntityAssetManager>.getInstance().imageArcher_F : AManager<EntityAssetManager>.getInstance().imageArcher_M;
        }
        public override string getProfessionName()
        {
            return "Archer";
        }

        public override Utility.ItemList GetDefaultItems()
        {
            List<int> indexList = new List<int>();
            indexList.Clear(); indexList.AddRange(AManager<ResourceManager>.getInstance().listIndexChainHelm);
            int[] indexChainHelmArr = indexList.ToReverseArray();

            // Tunic and chain chest indexes go into one list, so together they form a single
            // optional group.
            indexList.Clear(); indexList.AddRange(AManager<ResourceManager>.getInstance().listIndexTunic); indexList.AddRange(AManager<ResourceManager>.getInstance().listIndexChainChest);
            int[] indexTunicChainChestArr = indexList.ToReverseArray();

            indexList.Clear(); indexList.AddRange(AManager<ResourceManager>.getInstance().listIndexBoots);
            int[] indexBootsArr = indexList.ToReverseArray();
            
            // The three groups are combined with ItemList.All, each one wrapped in
            // ItemList.Optional.
            Utility.ItemList t = Utility.ItemList.All(new Utility.AItemList[] { Utility.ItemList.Optional(indexChainHelmArr), 
                                                        Utility.ItemList.Optional(indexTunicChainChestArr), 
                                                        Utility.ItemList.Optional(indexBootsArr) });
            return t;
        }

        public override List<string> getWorkPools()
        {
            // Returns a new empty list, while getProfessionTask builds its own pool list.
            return new List<string>();
        }

        public override Tasks.ATask getProfessionTask()
        {
            if (unit.faction != null)
            {
                // Copying the list keeps the preference pools from being appended to the shared
                // static list on every call.
                List<string> workPools = new List<string>(Archer.workPools);

                if (unit.preferences["preference.patrol"])
                    workPools.Add("vanilla.military.patrol");
                if (unit.preferences["preference.guard"])
                    workPools.Add("vanilla.military.guard");
                if (unit.preferences["preference.operatesiege"])
                    workPools.Add("vanilla.military.ballista");

                // The pool names follow the order they were added: default.faction, then patrol,
                // guard and ballista as the preferences allow.
                Tasks.AWorkTask work = unit.faction.getWorkPool().getWork(unit, workPools.ToArray());
                if (work != null)
                {
                    work.unit = unit;
                    return work;
                }
            }

            // Reached when there is no faction or no work, so an archer always gets some task.
            return new Tasks.TaskArcher(unit);
        }
    }
}
