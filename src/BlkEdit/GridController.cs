using System;

namespace BlkEdit
{
    /// <summary>
    /// The editing grid over the block world: a press on a cell adds, erases or picks the colour of
    /// a block, as the current mode says, through undoable commands.
    /// </summary>
    public class GridController
    {
        public const int DEFAULT_COLOUR = 0xFFFFFF;

        public enum Mode
        {
            AddBlocks,
            EraseBlocks,
            EyeDropper
        }

        private readonly CommandMgr _commandMgr;
        private readonly BlockWorld _blockWorld;

        public GridController(CommandMgr commandMgr, BlockWorld blockWorld)
        {
            _commandMgr = commandMgr;
            _blockWorld = blockWorld;
            CurrentColour = DEFAULT_COLOUR;
        }

        public Mode CurrentMode { get; set; }
        public int CurrentColour { get; private set; }

        /// <summary>
        /// Starts a new model: adding begins with the default colour.
        /// </summary>
        public void ClearGrid()
        {
            CurrentColour = DEFAULT_COLOUR;
        }

        /// <summary>
        /// Starts editing a loaded model: adding goes on in the colour of its first block.
        /// </summary>
        public void RebuildGrid(BlockFormat.Data data)
        {
            ClearGrid();
            foreach (var block in data.Blocks.Blocks)
            {
                CurrentColour = block.Value;
                break;
            }
        }

        /// <summary>
        /// A press on cell (x, y, z); one outside the chunk, or that would change nothing, is ignored.
        /// </summary>
        public void OnCellPressed(int x, int y, int z)
        {
            if (!BlockContainer.IsInside(x, y, z))
            {
                return;
            }
            BlockContainer blocks = _blockWorld.Blocks;
            int oldColour;
            bool hasBlock = blocks.TryGetBlock(x, y, z, out oldColour);

            if (CurrentMode == Mode.AddBlocks && !(hasBlock && oldColour == CurrentColour))
            {
                int newColour = CurrentColour;
                _commandMgr.ExecuteCommand(new Command(
                    () => blocks.SetBlock(x, y, z, newColour),
                    () => RestoreBlock(blocks, x, y, z, hasBlock, oldColour)));
            }
            else if (CurrentMode == Mode.EraseBlocks && hasBlock)
            {
                _commandMgr.ExecuteCommand(new Command(
                    () => blocks.RemoveBlock(x, y, z),
                    () => blocks.SetBlock(x, y, z, oldColour)));
            }
            else if (CurrentMode == Mode.EyeDropper && hasBlock)
            {
                int previousColour = CurrentColour;
                _commandMgr.ExecuteCommand(new Command(
                    () => CurrentColour = oldColour,
                    () => CurrentColour = previousColour));
            }
        }

        private static void RestoreBlock(BlockContainer blocks, int x, int y, int z, bool hadBlock, int colour)
        {
            if (hadBlock)
            {
                blocks.SetBlock(x, y, z, colour);
            }
            else
            {
                blocks.RemoveBlock(x, y, z);
            }
        }

        private class Command : CommandInterface
        {
            private readonly Action _execute;
            private readonly Action _undo;

            public Command(Action execute, Action undo)
            {
                _execute = execute;
                _undo = undo;
            }

            public void Execute() { _execute(); }
            public void Undo() { _undo(); }
        }
    }
}
