/*
 * Holds an integer triple with component-wise addition, subtraction and scaling by an int, and
 * equality by value; Coordinate keeps its chunk and block parts in this type, shifts them with
 * these operators, and compares and hashes them through == and GetHashCode.
 */
using UnityEngine;

namespace Timber_and_Stone
{
    /// <summary>
    /// Integer block position or offset. It converts to Vector3 implicitly; a Vector3 converts back
    /// only by an explicit cast, which truncates each component as the (int) casts in ChunkManager
    /// do.
    /// </summary>
    public struct Vector3i
    {
        public int x;
        public int y;
        public int z;

        public static readonly Vector3i zero = new Vector3i(0, 0, 0);
        public static readonly Vector3i up = new Vector3i(0, 1, 0);
        public static readonly Vector3i down = new Vector3i(0, -1, 0);
        public static readonly Vector3i left = new Vector3i(-1, 0, 0);
        public static readonly Vector3i right = new Vector3i(1, 0, 0);
        public static readonly Vector3i forward = new Vector3i(0, 0, 1);
        public static readonly Vector3i backward = new Vector3i(0, 0, -1);

        public Vector3i(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3i operator +(Vector3i a, Vector3i b)
        {
            return new Vector3i(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3i operator -(Vector3i a, Vector3i b)
        {
            return new Vector3i(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3i operator *(Vector3i a, int d)
        {
            return new Vector3i(a.x * d, a.y * d, a.z * d);
        }

        public static bool operator ==(Vector3i a, Vector3i b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Vector3i a, Vector3i b)
        {
            return !(a == b);
        }

        public static implicit operator Vector3(Vector3i v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        public static explicit operator Vector3i(Vector3 v)
        {
            // Each cast truncates toward zero rather than flooring, so (-0.5, 1.9, 2) becomes (0,
            // 1, 2); Coordinate.FromWorld floors instead.
            return new Vector3i((int)v.x, (int)v.y, (int)v.z);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3i && this == (Vector3i)obj;
        }

        public override int GetHashCode()
        {
            // Depends only on the three fields, so vectors equal under == hash alike; each product
            // wraps on overflow in the default unchecked context. For example, (1, 0, 0) hashes to
            // 73856093 and (1, 1, 0) to 73856093 ^ 19349663.
            return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
        }
    }
}
