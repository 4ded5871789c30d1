using System.Collections.Generic;

namespace BlkEdit
{
    /// <summary>
    /// The coloured blocks of one chunk, by cell. A colour is 0xRRGGBB; an empty cell has no entry.
    /// </summary>
    public class BlockContainer
    {
        public const int SIZE = 16;

        private readonly SortedDictionary<int, int> _colours = new SortedDictionary<int, int>();

        public int Count { get { return _colours.Count; } }

        public static bool IsInside(int x, int y, int z)
        {
            return x >= 0 && x < SIZE && y >= 0 && y < SIZE && z >= 0 && z < SIZE;
        }

        public bool TryGetBlock(int x, int y, int z, out int colour)
        {
            return _colours.TryGetValue(CellIndex(x, y, z), out colour);
        }

        public void SetBlock(int x, int y, int z, int colour)
        {
            _colours[CellIndex(x, y, z)] = colour;
        }

        public void RemoveBlock(int x, int y, int z)
        {
            _colours.Remove(CellIndex(x, y, z));
        }

        public void Clear()
        {
            _colours.Clear();
        }

        /// <summary>
        /// Cell index (x + y * SIZE + z * SIZE * SIZE) and colour of every block, in cell order.
        /// </summary>
        public IEnumerable<KeyValuePair<int, int>> Blocks
        {
            get { return _colours; }
        }

        public void SetBlockAt(int cellIndex, int colour)
        {
            _colours[cellIndex] = colour;
        }

        private static int CellIndex(int x, int y, int z)
        {
            return x + y * SIZE + z * SIZE * SIZE;
        }
    }
}
