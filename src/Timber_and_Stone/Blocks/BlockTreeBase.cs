/*
 * Solid block textured with tile (1, 0), with tile (0, 0) then set for the top.
 */
using UnityEngine;

namespace Timber_and_Stone.Blocks
{
    public class BlockTreeBase : SimpleSolidBlock
    {
        public BlockTreeBase(ushort id) : base(id) {
            setUVAll(new Vector2(1f, 0f));
            setUVTop(new Vector2(0f, 0f));
        }
    }
}
