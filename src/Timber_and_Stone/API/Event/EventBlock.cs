/*
 * Block events: EventBlockSet records a coordinate with the block before and after, and only
 * newBlock can change after construction. EventBlockGrow carries no data.
 */
using Timber_and_Stone.Blocks;

namespace Timber_and_Stone.API.Event
{
    public abstract class EventBlock : AEvent
    {
    }

    public class EventBlockSet : EventBlock
	{
		public EventBlockSet(Coordinate coordinate, BlockProperties oldBlock, BlockProperties newBlock)
		{
			this.coordinate = coordinate;
			this.oldBlock = oldBlock;
			this.newBlock = newBlock;
		}

		public Coordinate coordinate { get; private set; }

        public BlockProperties oldBlock { get; private set; }

        public BlockProperties newBlock { get; set; }
	}

    public class EventBlockGrow : EventBlock
    {
    }
}
