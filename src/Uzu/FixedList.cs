/*
 * A list backed by an array whose size is set once at construction. Items stay packed in slots 0
 * to Count - 1. Insert and RemoveAt shift the tail with Array.Copy, and a freed slot is reset to
 * default.
 */
using System;
using System.Collections.Generic;

namespace Uzu
{
    /// <summary>
    /// A list that never grows past the capacity it was made with.
    /// </summary>
    public class FixedList<T>
    {
        private readonly T[] _items;
        private int _count;

        public FixedList(int capacity)
        {
            _items = new T[capacity];
        }

        public int Count { get { return _count; } }

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return _items[index];
            }
        }

        public void Clear()
        {
            // Only the used slots are cleared, which lets go of any references they held.
            Array.Clear(_items, 0, _count);
            _count = 0;
        }

        public void Insert(int index, T item)
        {
            if (_count == _items.Length)
            {
                throw new InvalidOperationException("FixedList is full.");
            }
            if (index < 0 || index > _count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            // Inserting at 1 when Count is 3 copies items 1 and 2 into slots 2 and 3, then fills
            // slot 1.
            Array.Copy(_items, index, _items, index + 1, _count - index);
            _items[index] = item;
            _count++;
        }

        public void RemoveAt(int index)
        {
            CheckIndex(index);
            // Count drops first, so Count - index is the number of items after the removed one.
            // Removing at 1 from 4 items copies two items down and clears slot 3.
            _count--;
            Array.Copy(_items, index + 1, _items, index, _count - index);
            _items[_count] = default(T);
        }

        /// <summary>
        /// The item's index, or Count when it is not in the list.
        /// </summary>
        public int FindIndex(T item)
        {
            for (int i = 0; i < _count; i++)
            {
                if (EqualityComparer<T>.Default.Equals(_items[i], item))
                {
                    return i;
                }
            }
            // A missing item gives Count, not -1, so callers must compare the result with Count.
            return _count;
        }

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= _count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
        }
    }
}
