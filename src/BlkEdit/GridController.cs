using System;

namespace BlkEdit
{
    /// <summary>
    /// The editing grid over the block world: a press on a cell adds, erases or picks the color of
    /// a block, as the current mode says, through undoable commands.
    /// </summary>
    public class GridController
    {
        public const int DEFAULT_COLOR = 0xFFFFFF;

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
            CurrentColor = DEFAULT_COLOR;
        }

        public Mode CurrentMode { get; set; }
        public int CurrentColor { get; private set; }

        /// <summary>
        /// Starts a new model: adding begins with the default color.
        /// </summary>
        public void ClearGrid()
        {
            CurrentColor = DEFAULT_COLOR;
        }

        /// <summary>
        /// Starts editing a loaded model: adding goes on in the color of its first block.
        /// </summary>
        public void RebuildGrid(BlockFormat.Data data)
        {
            ClearGrid();
            foreach (var block in data.Blocks.Blocks)
            {
                CurrentColor = block.Value;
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
            int oldColor;
            bool hasBlock = blocks.TryGetBlock(x, y, z, out oldColor);

            if (CurrentMode == Mode.AddBlocks && !(hasBlock && oldColor == CurrentColor))
            {
                int newColor = CurrentColor;
                _commandMgr.ExecuteCommand(new Command(
                    () => blocks.SetBlock(x, y, z, newColor),
                    () => RestoreBlock(blocks, x, y, z, hasBlock, oldColor)));
            }
            else if (CurrentMode == Mode.EraseBlocks && hasBlock)
            {
                _commandMgr.ExecuteCommand(new Command(
                    () => blocks.RemoveBlock(x, y, z),
                    () => blocks.SetBlock(x, y, z, oldColor)));
            }
            else if (CurrentMode == Mode.EyeDropper && hasBlock)
            {
                int previousColor = CurrentColor;
                _commandMgr.ExecuteCommand(new Command(
                    () => CurrentColor = oldColor,
                    () => CurrentColor = previousColor));
            }
        }

        private static void RestoreBlock(BlockContainer blocks, int x, int y, int z, bool hadBlock, int color)
        {
            if (hadBlock)
            {
                blocks.SetBlock(x, y, z, color);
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
