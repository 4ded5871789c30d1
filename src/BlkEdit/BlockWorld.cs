/*
 * Holds the blocks of the model in view as a single Chunk inside a BlockWorld component, and hands
 * out a ChunkIterator over that chunk for code that walks chunks.
 */
using UnityEngine;

namespace BlkEdit
{
    /// <summary>
    /// The block world that holds the model being shown or edited: one chunk, as models are.
    /// </summary>
    public class BlockWorld : MonoBehaviour
    {
        private readonly Chunk _chunk = new Chunk();

        public Transform CachedXform { get { return transform; } }

        public BlockContainer Blocks { get { return _chunk.Blocks; } }

        public bool IsEmpty { get { return _chunk.Blocks.Count == 0; } }

        public ChunkIterator GetActiveChunksIterator()
        {
            return new ChunkIterator(new[] { _chunk });
        }

        public void Clear()
        {
            _chunk.Blocks.Clear();
        }

        public void Load(BlockFormat.Data data)
        {
            // Clearing first keeps no block of the previous model; the cells are copied, so later
            // edits do not touch the container in data.
            Clear();
            foreach (var block in data.Blocks.Blocks)
            {
                _chunk.Blocks.SetBlockAt(block.Key, block.Value);
            }
        }
    }

    public class Chunk
    {
        public readonly BlockContainer Blocks = new BlockContainer();
    }

    public class ChunkIterator
    {
        private readonly Chunk[] _chunks;
        /// <summary>
        /// Starts at -1 so the first MoveNext lands on the first chunk; CurrentChunk is only valid
        /// after a MoveNext that returned true.
        /// </summary>
        private int _index = -1;

        public ChunkIterator(Chunk[] chunks)
        {
            _chunks = chunks;
        }

        public Chunk CurrentChunk { get { return _chunks[_index]; } }

        public bool MoveNext()
        {
            _index++;
            return _index < _chunks.Length;
        }
    }
}
