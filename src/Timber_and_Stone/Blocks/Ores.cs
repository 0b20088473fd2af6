/*
 * Defines six ore blocks on a common abstract base. Each ore has its own texture, name and dropped
 * resource id. Each drop is random: the ore resource comes in one to three units, always with one
 * unit of resource 1. Most ores also name the least tool needed to mine them, found through the
 * resource manager: coal and tin need object 103, iron needs 104, and silver and gold need 106.
 * Copper has no override and keeps the base requirement.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    /// <summary>
    /// Adds no members; the six ore classes share only this type.
    /// </summary>
    public abstract class ABlockOre : SimpleSolidBlock
    {
        public ABlockOre(ushort id) : base(id)
        {
        }
    }

    public class BlockCoalOre : ABlockOre
    {
        public BlockCoalOre(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(3, 4));
        }

        public override string getName()
        {
            return "Coal";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            // The integer Random.Range excludes its upper bound, so the first roll adds 1 half the
            // time and the second a third of the time. Totals come out 1 with chance 1/3, 2 with
            // chance 1/2 and 3 with chance 1/6.
            uint chance = 1;
            if (Random.Range(0, 2) == 1)
                chance += 1;
            if (Random.Range(0, 3) == 1)
                chance += 1;

            // Besides the ore, one unit of resource 1 is always dropped.
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(9, chance),
                new KeyValuePair<int, uint>(1, 1),
            };
        }

        public override Resource getMinimumRequiredTool()
        {
            // The tool is looked up anew on every call, by fetching object 103 and its Resource
            // component.
            return AManager<ResourceManager>.getInstance().resourceObjects[103].GetComponent<Resource>();
        }
    }

    /// <summary>
    /// Copper does not override getMinimumRequiredTool, so its requirement comes from
    /// SimpleSolidBlock.
    /// </summary>
    public class BlockCopperOre : ABlockOre
    {
        public BlockCopperOre(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(4, 4));
        }

        public override string getName()
        {
            return "Copper Ore";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            uint chance = 1;
            if (Random.Range(0, 2) == 1)
                chance += 1;
            if (Random.Range(0, 3) == 1)
                chance += 1;

            // Copper yields one to three units of resource 12 by the same rolls as coal.
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(12, chance),
                new KeyValuePair<int, uint>(1, 1),
            };
        }
    }

    /// <summary>
    /// Tin needs the same tool object as coal and drops resource 11.
    /// </summary>
    public class BlockTinOre : ABlockOre
    {
        public BlockTinOre(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(4, 5));
        }

        public override string getName()
        {
            return "Tin Ore";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            uint chance = 1;
            if (Random.Range(0, 2) == 1)
                chance += 1;
            if (Random.Range(0, 3) == 1)
                chance += 1;

            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(11, chance),
                new KeyValuePair<int, uint>(1, 1),
            };
        }

        public override Resource getMinimumRequiredTool()
        {
            return AManager<ResourceManager>.getInstance().resourceObjects[103].GetComponent<Resource>();
        }
    }

    /// <summary>
    /// Iron needs tool object 104 and drops resource 10.
    /// </summary>
    public class BlockIronOre : ABlockOre
    {
        public BlockIronOre(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(3, 5));
        }

        public override string getName()
        {
            return "Iron Ore";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            uint chance = 1;
            if (Random.Range(0, 2) == 1)
                chance += 1;
            if (Random.Range(0, 3) == 1)
                chance += 1;

            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(10, chance),
                new KeyValuePair<int, uint>(1, 1),
            };
        }

        public override Resource getMinimumRequiredTool()
        {
            return AManager<ResourceManager>.getInstance().resourceObjects[104].GetComponent<Resource>();
        }
    }

    /// <summary>
    /// Silver needs tool object 106 and drops resource 13.
    /// </summary>
    public class BlockSilverOre : ABlockOre
    {
        public BlockSilverOre(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(3, 6));
        }

        public override string getName()
        {
            return "Silver Ore";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            uint chance = 1;
            if (Random.Range(0, 2) == 1)
                chance += 1;
            if (Random.Range(0, 3) == 1)
                chance += 1;

            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(13, chance),
                new KeyValuePair<int, uint>(1, 1),
            };
        }

        public override Resource getMinimumRequiredTool()
        {
            return AManager<ResourceManager>.getInstance().resourceObjects[106].GetComponent<Resource>();
        }
    }

    /// <summary>
    /// Gold shares silver's tool object 106 and drops resource 15.
    /// </summary>
    public class BlockGoldOre : ABlockOre
    {
        public BlockGoldOre(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(4, 6));
        }

        public override string getName()
        {
            return "Gold Ore";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            uint chance = 1;
            if (Random.Range(0, 2) == 1)
                chance += 1;
            if (Random.Range(0, 3) == 1)
                chance += 1;

            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(15, chance),
                new KeyValuePair<int, uint>(1, 1),
            };
        }

        public override Resource getMinimumRequiredTool()
        {
            return AManager<ResourceManager>.getInstance().resourceObjects[106].GetComponent<Resource>();
        }
    }
}
