/*
 * Defines five grass blocks that share one abstract base, which makes breaking them drop one unit
 * of resource 0 and building them use resource 0. The subclasses only set their texture and all
 * show the name Grass. BlockGrass0 is the only one with a separate top face.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    /// <summary>
    /// The grass variants get their drops and construction resource here and inherit everything
    /// else from SimpleSolidBlock.
    /// </summary>
    public abstract class ABlockGrass : SimpleSolidBlock
    {
        public ABlockGrass(ushort id) : base(id)
        {
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(0, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 0;
        }
    }

    /// <summary>
    /// Sides use (1,0), the same cell as plain dirt, and the top face is given (0,0).
    /// </summary>
    public class BlockGrass0 : ABlockGrass
    {
        public BlockGrass0(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(1, 0));
            this.setUVTop(new Vector2(0, 0));
        }

        public override string getName()
        {
            return "Grass";
        }
    }

    /// <summary>
    /// The remaining variants use one cell on every face: (0,1), (2,1), (1,1) and (0,2) in order.
    /// </summary>
    public class BlockGrass1 : ABlockGrass
    {
        public BlockGrass1(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(0, 1));
        }

        public override string getName()
        {
            return "Grass";
        }
    }

    public class BlockGrass2 : ABlockGrass
    {
        public BlockGrass2(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(2, 1));
        }

        public override string getName()
        {
            return "Grass";
        }
    }

    public class BlockGrass3 : ABlockGrass
    {
        public BlockGrass3(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(1, 1));
        }

        public override string getName()
        {
            return "Grass";
        }
    }

    public class BlockGrass4 : ABlockGrass
    {
        public BlockGrass4(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(0, 2));
        }

        public override string getName()
        {
            return "Grass";
        }
    }
}
