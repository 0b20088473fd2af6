using UnityEngine;

namespace Timber_and_Stone
{
    /// <summary>
    /// A block's place in the world as a chunk index and a block index inside that chunk. Every
    /// factory normalises as ChunkManager.normalizeCoordinates does: block x and z carry into the
    /// chunk in steps of 32, and block y is added to chunk y, because each chunk is one block high.
    /// The normalised form is unique, so equal places compare equal and hash alike.
    /// </summary>
    public struct Coordinate
    {
        public Vector3i chunk { get; private set; }
        public Vector3i block { get; private set; }

        /// <summary>
        /// The block counted from the world's origin: x and z are chunk * 32 + block, y is the
        /// chunk layer.
        /// </summary>
        public Vector3i absolute
        {
            get { return new Vector3i(chunk.x * Chunk.size + block.x, chunk.y + block.y, chunk.z * Chunk.size + block.z); }
        }

        /// <summary>
        /// The block's centre in world space, computed as ChunkManager.GetWorldPosition does from
        /// the chunk object's place, which CreateChunkData and LoadChunkData set from the same
        /// sizes.
        /// </summary>
        public Vector3 world
        {
            get
            {
                ChunkManager cm = AManager<ChunkManager>.getInstance();
                float voxel = cm.voxelSize;
                Vector3 size = cm.chunkSize;
                Vector3 worldSize = cm.worldSize;
                Vector3 returnPos;
                returnPos.x = (voxel * size.x * chunk.x - voxel * size.x * worldSize.x / 2) + block.x * voxel + voxel / 2;
                returnPos.y = (voxel * size.y * chunk.y - voxel * size.y * worldSize.y / 2) + block.y * voxel + voxel / 2;
                returnPos.z = (voxel * size.z * chunk.z - voxel * size.z * worldSize.z / 2) + block.z * voxel + voxel / 2;
                return returnPos;
            }
        }

        public static Coordinate FromChunkBlock(int chunkX, int chunkY, int chunkZ, int blockX, int blockY, int blockZ)
        {
            Coordinate c = new Coordinate();
            // The arithmetic shift floors, so block -1 becomes block 31 of the chunk before.
            c.chunk = new Vector3i(chunkX + (blockX >> 5), chunkY + blockY, chunkZ + (blockZ >> 5));
            c.block = new Vector3i(blockX & 31, 0, blockZ & 31);
            return c;
        }

        public static Coordinate FromChunkBlock(Vector3i chunk, Vector3i block)
        {
            return FromChunkBlock(chunk.x, chunk.y, chunk.z, block.x, block.y, block.z);
        }

        public static Coordinate FromChunkBlock(Vector3 chunk, Vector3 block)
        {
            return FromChunkBlock((int)chunk.x, (int)chunk.y, (int)chunk.z, (int)block.x, (int)block.y, (int)block.z);
        }

        /// <summary>
        /// The inverse of absolute.
        /// </summary>
        public static Coordinate FromBlock(Vector3i absolute)
        {
            return FromChunkBlock(0, 0, 0, absolute.x, absolute.y, absolute.z);
        }

        /// <summary>
        /// The block that holds a world position, by the top-down ChunkManager.Pick maths: the chunk
        /// from the position over the chunk's world size, the block from the offset to the chunk's
        /// corner, and block y 0.
        /// </summary>
        public static Coordinate FromWorld(Vector3 pos)
        {
            ChunkManager cm = AManager<ChunkManager>.getInstance();
            float voxel = cm.voxelSize;
            Vector3 size = cm.chunkSize;
            Vector3 worldSize = cm.worldSize;
            int chunkX = (int)Mathf.Floor(pos.x / (size.x * voxel) + worldSize.x / 2);
            // A position on a cell's bottom face, which float rounding can put a hair below it,
            // belongs to that cell.
            int chunkY = (int)Mathf.Floor(pos.y / (size.y * voxel) + worldSize.y / 2 + 0.001f);
            int chunkZ = (int)Mathf.Floor(pos.z / (size.z * voxel) + worldSize.z / 2);
            int x = (int)Mathf.Floor((pos.x - (voxel * size.x * chunkX - voxel * size.x * worldSize.x / 2)) / voxel);
            int z = (int)Mathf.Floor((pos.z - (voxel * size.z * chunkZ - voxel * size.z * worldSize.z / 2)) / voxel);
            return FromChunkBlock(chunkX, chunkY, chunkZ, x, 0, z);
        }

        public static Coordinate operator +(Coordinate c, Vector3i offset)
        {
            return FromChunkBlock(c.chunk, c.block + offset);
        }

        /// <summary>
        /// A Vector3 offset is cast to whole blocks as (Vector3i) does.
        /// </summary>
        public static Coordinate operator +(Coordinate c, Vector3 offset)
        {
            return c + (Vector3i)offset;
        }

        public static Coordinate operator -(Coordinate c, Vector3i offset)
        {
            return FromChunkBlock(c.chunk, c.block - offset);
        }

        public static bool operator ==(Coordinate a, Coordinate b)
        {
            return a.chunk == b.chunk && a.block == b.block;
        }

        public static bool operator !=(Coordinate a, Coordinate b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Coordinate && this == (Coordinate)obj;
        }

        public override int GetHashCode()
        {
            return chunk.GetHashCode() * 31 + block.GetHashCode();
        }
    }
}
