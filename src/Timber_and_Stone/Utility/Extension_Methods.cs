/*
 * General extension helpers with no shared state: sorted insertion and block moves inside a list,
 * a queue dequeue that does not throw, bit counting, random picks, Unity component lookups and an
 * inclusive rectangle overlap test. The one-argument AddSort and the signed CountBits only forward
 * to their fuller overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Timber_and_Stone.Utility
{
    static class Extension_Methods
    {
        public static void AddSort<T>(this List<T> list, T item) where T : IComparable<T>
        {
            AddSort(list, item, Comparer<T>.Default);
        }

        /// <summary>
        /// Keeps a list already ordered by comp in order. The item goes before the first element it
        /// is less than or equal to, so an equal item lands ahead of the existing ones. Example:
        /// adding 3 to [1,3,5] stops at index 1 and gives [1,3,3,5]. An empty list, or an item
        /// larger than all the others, falls through to Add.
        /// </summary>
        public static void AddSort<T>(this List<T> list, T item, Comparer<T> comp)
        {
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                if (comp.Compare(item, list[i]) <= 0)
                {
                    list.Insert(i, item);
                    return;
                }
            }
            list.Add(item);
        }

        public static T[] ToReverseArray<T>(this IEnumerable<T> source)
        {
            return source.Reverse().ToArray();
        }

        /// <summary>
        /// Moves the length elements that start at indexFrom so they start at indexTo, and slides
        /// the elements in between to fill the gap. Example: [a,b,c,d,e] with (3,1,2) buffers d and
        /// e, slides b and c right, and gives [a,d,e,b,c].
        /// </summary>
        public static void Shift<T>(this List<T> list, int indexFrom, int indexTo, int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length", "length is less then zero");
            }
            if (indexFrom < 0)
            {
                throw new ArgumentOutOfRangeException("indexFrom", "From index is less then zero");
            }
            if (indexTo < 0)
            {
                throw new ArgumentOutOfRangeException("indexTo", "To index is less then zero");
            }
            if ((indexFrom + length) > list.Count)
            {
                throw new ArgumentOutOfRangeException(string.Empty, "From index + length is out of array bounds");
            }
            if ((indexTo + length) > list.Count)
            {
                throw new ArgumentOutOfRangeException(string.Empty, "To index + length is out of array bounds");
            }
            T[] buffer = new T[length];
            for (int i = 0; i < length; ++i)
            {
                buffer[i] = list[i + indexFrom];
            }
            if (indexFrom > indexTo)
            {
                // Walks downward so each element is read before its slot is overwritten.
                for (int i = indexFrom - 1; i >= indexTo; --i)
                {
                    list[i + length] = list[i];
                }
            }
            else
            {
                // Moving forward, the elements after the block slide left over it. Ascending order
                // reads each source slot before it is written.
                for (int i = indexFrom; i < indexTo; ++i)
                {
                    list[i] = list[i + length];
                }
            }
            for (int i = 0; i < length; ++i)
            {
                list[i + indexTo] = buffer[i];
            }
        }

        /// <summary>
        /// Returns false and the default value instead of throwing when the queue is empty.
        /// </summary>
        public static bool Dequeue<T>(this Queue<T> queue, out T obj)
        {
            if (queue.Count > 0)
            {
                obj = queue.Dequeue();
                return true;
            }

            obj = default(T);
            return false;
        }
        // http://stackoverflow.com/a/109025
        public static int CountBits(this int n)
        {
            // The cast to uint counts the two's-complement bits, so -1 gives 32.
            return ((uint)n).CountBits(); // forward to the unsigned impl
        }

        public static int CountBits(this uint n)
        {
            // Each step sums neighbouring bit counts into wider fields of 2, then 4, then 8 bits.
            // The multiply adds the four byte counts into the top byte, and the shift extracts it.
            // Example: 0xFF gives 8.
            n = (n & 0x55555555) + ((n >> 1) & 0x55555555);
            n = (n & 0x33333333) + ((n >> 2) & 0x33333333);
            n = (n & 0x0f0f0f0f) + ((n >> 4) & 0x0f0f0f0f);
            return (int)((n * (uint)0x01010101) >> 24);
        }

        /// <summary>
        /// Unity's integer Range excludes its max, so the index runs from 0 to Length-1. An empty
        /// array makes the index access throw.
        /// </summary>
        public static T RandomElement<T>(this T[] array)
        {
            return array[UnityEngine.Random.Range(0, array.Length)];
        }
        /// <summary>
        /// Get a component and return false if not found
        /// </summary>
        public static bool OutComponent<T>(this Component behavior, out T o) where T : Component
        {
            o = behavior.GetComponent<T>();
            return (o != null);
        }
        /// <summary>
        /// Get a component and return false if not found
        /// </summary>
        public static bool OutComponent<T>(this GameObject behavior, out T o) where T : Component
        {
            o = behavior.GetComponent<T>();
            return (o != null);
        }
        /// <summary>
        /// Takes all relevant game objects in a list and returns the components. Note: no nulls allowed. I da bawss
        /// </summary>
        public static IEnumerable<TResult> GetComponentList<TResult>(this IEnumerable<Transform> list) where TResult : Component
        {
            foreach (Transform t in list)
            {
                Component result = t.GetComponent<TResult>();
                if (result != null)
                {
                    yield return (TResult)result;
                }
            }
            yield break;
        }

        public static bool valueInRange(float value, float min, float max)
        { return (value >= min && value <= max); }
        /// <summary>
        /// The range checks are inclusive, so rectangles that only share an edge count as
        /// overlapping. Example: with A spanning x 0..10 and B spanning x 10..20, B.xMin 10 lies in
        /// [0,10], so x overlaps.
        /// </summary>
        public static bool rectOverlap(this Rect A, Rect B)
        {
            bool xOverlap = valueInRange(A.xMin, B.xMin, B.xMin + B.width) || valueInRange(B.xMin, A.xMin, A.xMin + A.width);
            bool yOverlap = valueInRange(A.yMin, B.yMin, B.yMin + B.height) || valueInRange(B.yMin, A.yMin, A.yMin + A.height);
            if(xOverlap && yOverlap) return true;

            return false; 
        }
    }
}
