/*
 * Event carrying a loaded chunk's coordinate and data, both set only in the constructor.
 */
using Timber_and_Stone.API;

namespace Timber_and_Stone.API.Event
{
    public class EventChunkLoad : AEvent
    {
        public EventChunkLoad(ChunkData cd, Vector3i co)
        {
            chunk = co;
            chunkData = cd;
        }
        public Vector3i chunk { get; private set; }
        public ChunkData chunkData { get; private set; }
    }
}
