using System;

namespace Timber_and_Stone.Blocks
{
    /// <summary>
    /// Easy way to access and use the faces of a Block. 
    /// </summary>
    [Flags]
    public enum BlockFaces
    {
        /// <summary>
        /// Compass names are aliases of the axis members and share their bits, so North and
        /// PositiveZ are the same value.
        /// </summary>
        Top = PositiveY,
        North = PositiveZ,
        East = PositiveX,
        South = NegativeZ,
        West = NegativeX,
        Bottom = NegativeY,
        /// <summary>
        /// Each direction holds its own bit, so faces combine with bitwise OR; for example, Top |
        /// East is 1 | 2 = 3.
        /// </summary>
        PositiveY = 1 << 0,
        PositiveX = 1 << 1,
        PositiveZ = 1 << 2,
        NegativeX = 1 << 3,
        NegativeZ = 1 << 4,
        NegativeY = 1 << 5
    };
}
