/*
 * Defines five buildable wall blocks that differ only in texture, name and resource. Each breaks
 * into one unit of the same resource it is built from. The two first plank blocks share resource
 * 26, the two second plank blocks share resource 27, and plaster uses resource 24. No durability
 * override appears here, so all five take the SimpleSolidBlock value.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    /// <summary>
    /// Base plank block, with texture (5,1) and resource 26.
    /// </summary>
    public class BlockPlanks1 : SimpleSolidBlock
    {
        public BlockPlanks1(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(5, 1));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Wood Planks";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(26, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 26;
        }
    }

    /// <summary>
    /// Same resource and behaviour as BlockPlanks1; only the texture (5,2) and the name change.
    /// </summary>
    public class BlockPlanks1b : SimpleSolidBlock
    {
        public BlockPlanks1b(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(5, 2));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Wood Planks B";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(26, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 26;
        }
    }

    /// <summary>
    /// Second plank type, with texture (4,1) and resource 27.
    /// </summary>
    public class BlockPlanks2 : SimpleSolidBlock
    {
        public BlockPlanks2(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(4, 1));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Wood Planks 2";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(27, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 27;
        }
    }

    /// <summary>
    /// Matches BlockPlanks2 except for texture (4,2) and the name.
    /// </summary>
    public class BlockPlanks2b : SimpleSolidBlock
    {
        public BlockPlanks2b(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(4, 2));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Wood Planks 2B";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(27, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 27;
        }
    }
    
    /// <summary>
    /// Plaster wall with texture (6,0), dropping and built from resource 24.
    /// </summary>
    public class BlockPlaster1 : SimpleSolidBlock
    {
        public BlockPlaster1(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(6, 0));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Plaster";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(24, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 24;
        }
    }
}
