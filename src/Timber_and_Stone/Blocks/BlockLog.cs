/*
 * Defines a buildable wood log block whose sides use texture (5,0) and whose top and bottom both
 * use (3,3); breaking it drops one unit of resource 2, and building it uses resource 2.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public class BlockLog : SimpleSolidBlock
    {
        public BlockLog(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(5, 0));
            this.setUVTop(new Vector2(3, 3));
            this.setUVBottom(new Vector2(3, 3));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Wood Log";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(2, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 2;
        }
    }
}
