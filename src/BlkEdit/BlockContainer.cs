using System.Collections.Generic;

namespace BlkEdit
{
    /// <summary>
    /// The colored blocks of one chunk, by cell. A color is 0xRRGGBB; an empty cell has no entry.
    /// </summary>
    public class BlockContainer
    {
        public const int SIZE = 16;

        private readonly SortedDictionary<int, int> _colors = new SortedDictionary<int, int>();

        public int Count { get { return _colors.Count; } }

        public static bool IsInside(int x, int y, int z)
        {
            return x >= 0 && x < SIZE && y >= 0 && y < SIZE && z >= 0 && z < SIZE;
        }

        public bool TryGetBlock(int x, int y, int z, out int color)
        {
            return _colors.TryGetValue(CellIndex(x, y, z), out color);
        }

        public void SetBlock(int x, int y, int z, int color)
        {
            _colors[CellIndex(x, y, z)] = color;
        }

        public void RemoveBlock(int x, int y, int z)
        {
            _colors.Remove(CellIndex(x, y, z));
        }

        public void Clear()
        {
            _colors.Clear();
        }

        /// <summary>
        /// Cell index (x + y * SIZE + z * SIZE * SIZE) and color of every block, in cell order.
        /// </summary>
        public IEnumerable<KeyValuePair<int, int>> Blocks
        {
            get { return _colors; }
        }

        public void SetBlockAt(int cellIndex, int color)
        {
            _colors[cellIndex] = color;
        }

        private static int CellIndex(int x, int y, int z)
        {
            return x + y * SIZE + z * SIZE * SIZE;
        }
    }
}
