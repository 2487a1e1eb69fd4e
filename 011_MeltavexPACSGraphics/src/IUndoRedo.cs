using System;

namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// An undo/redo stack with transactions.
	/// </summary>
	public interface IUndoRedo {
		event EventHandler<UndoRedoArgs> UndoRedoStateChanged;

		bool CanUndo { get; }

		bool CanRedo { get; }

		void Undo();

		void Redo();

		void BeginTransaction();

		void RollbackTransaction();

		void CommitTransaction();
	}
}
