using System;
using System.Collections.Generic;

namespace BlkEdit
{
    /// <summary>
    /// An edit that can be done and undone.
    /// </summary>
    public interface CommandInterface
    {
        void Execute();
        void Undo();
    }

    /// <summary>
    /// Runs edits and keeps their history for undo and redo; a new edit drops what could be redone.
    /// </summary>
    public class CommandMgr
    {
        private readonly Stack<CommandInterface> _undoStack = new Stack<CommandInterface>();
        private readonly Stack<CommandInterface> _redoStack = new Stack<CommandInterface>();

        /// <summary>
        /// Raised for each new or redone command.
        /// </summary>
        public event Action<CommandInterface> OnCommandExecuted;

        public bool CanUndo { get { return _undoStack.Count > 0; } }
        public bool CanRedo { get { return _redoStack.Count > 0; } }

        /// <summary>
        /// Runs a new command and drops the undone ones, which can no longer be redone.
        /// </summary>
        public void ExecuteCommand(CommandInterface command)
        {
            _redoStack.Clear();
            Run(command);
        }

        public void UndoCommand()
        {
            if (CanUndo)
            {
                CommandInterface command = _undoStack.Pop();
                command.Undo();
                _redoStack.Push(command);
            }
        }

        public void RedoCommand()
        {
            if (CanRedo)
            {
                Run(_redoStack.Pop());
            }
        }

        public void ClearCommandHistory()
        {
            _undoStack.Clear();
            _redoStack.Clear();
        }

        private void Run(CommandInterface command)
        {
            command.Execute();
            _undoStack.Push(command);
            if (OnCommandExecuted != null)
            {
                OnCommandExecuted(command);
            }
        }
    }
}
