/*
 * Solid block that uses atlas tile (1, 2) for all faces.
 */
using UnityEngine;

namespace Timber_and_Stone.Blocks
{
    public class BlockTreeBaseBurnt : SimpleSolidBlock
    {
        public BlockTreeBaseBurnt(ushort id) : base(id) {
            setUVAll(new Vector2(1f, 2f));
        }
    }
}
