using System;
using System.Collections.Generic;

namespace Timber_and_Stone.Collections
{
    /// <summary>
    /// A sorted list kept as a chain of small arrays, so an insert shifts at most one array. Items
    /// are ordered by their IComparable; an item goes after the items it compares equal to.
    /// Dequeue takes the smallest item. The pathfinder uses it as the A* open list.
    /// </summary>
    public class SortedUnrolledLinkedList<T> where T : IComparable<T>
    {
        private class Block
        {
            public T[] items;
            public int count;
            public Block next;
        }

        private readonly int blockSize;
        private Block head;

        /// <param name="blockSize">The number of items each array holds.</param>
        public SortedUnrolledLinkedList(int blockSize)
        {
            this.blockSize = blockSize;
        }

        public void Add(T item)
        {
            if (head == null)
                head = new Block { items = new T[blockSize] };

            // The item belongs in the first array whose last item is greater than it, or in the
            // last array.
            Block block = head;
            while (block.next != null && (block.count == 0 || block.items[block.count - 1].CompareTo(item) <= 0))
                block = block.next;

            int index = block.count;
            while (index > 0 && block.items[index - 1].CompareTo(item) > 0)
                index--;

            if (block.count == blockSize)
            {
                // A full array is split in half into a new array after it.
                Block split = new Block { items = new T[blockSize], next = block.next };
                int half = blockSize / 2;
                split.count = blockSize - half;
                Array.Copy(block.items, half, split.items, 0, split.count);
                Array.Clear(block.items, half, split.count);
                block.count = half;
                block.next = split;
                if (index > half)
                {
                    index -= half;
                    block = split;
                }
            }

            Array.Copy(block.items, index, block.items, index + 1, block.count - index);
            block.items[index] = item;
            block.count++;
        }

        /// <summary>
        /// Removes the smallest item into item and returns true, or returns false when the list is
        /// empty.
        /// </summary>
        public bool Dequeue(out T item)
        {
            while (head != null && head.count == 0)
                head = head.next;

            if (head == null)
            {
                item = default(T);
                return false;
            }

            item = head.items[0];
            head.count--;
            Array.Copy(head.items, 1, head.items, 0, head.count);
            head.items[head.count] = default(T);
            return true;
        }

        public void Clear()
        {
            head = null;
        }
    }
}
