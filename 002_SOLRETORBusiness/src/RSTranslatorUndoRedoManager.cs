/*
 * Keeps a bounded history of editor snapshots for undo and redo. Each snapshot copies the
 * controller state data set and the file header data set when it is built, so later edits do not
 * change it. The manager holds two linked lists with the newest state first: a push clears redo,
 * Undo moves the caller's current state onto redo and pops undo, and Redo does the reverse.
 * NotChangedState remembers the last non-dirty state passed in, and each returned state's IsDirty
 * is reset by comparing it with that state.
 */
using System;
using System.Collections.Generic;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business
{
	public class RSTranslatorUndoRedoState
	{
		public RSTranslatorControllerStateDO StateDO { get; private set; }
		public Int32 LayerPositionID { get; private set; }
		public LayerType LayerType { get; private set; }
		public bool IsDirty { get; set; }
		public bool EnablePostProcessing { get; private set; }
		public RSTranslatorMappingFileHeader FileHeader { get; private set; }

		public RSTranslatorUndoRedoState( 
			 RSTranslatorControllerStateDO stateDO,
			 RSTranslatorMappingFileHeader fileHeader,
			 LayerType layerType,
			 Int32 layerPositionID,
			 bool isDirty,
			 bool enablePostProcessing )
		{
			// Copying both data sets makes the snapshot independent of later edits to the live
			// state.
			StateDO = stateDO.Copy() as RSTranslatorControllerStateDO;
			LayerType = layerType;
			LayerPositionID = layerPositionID;
			IsDirty = isDirty;
			EnablePostProcessing = enablePostProcessing;
			FileHeader = new RSTranslatorMappingFileHeader( fileHeader.FileHeaderDO.Copy() as RSTranslatorMappingFileHeaderDO );
		}
	}

	public class RSTranslatorUndoRedoManager
	{
		/// <summary>
		/// The check runs after AddFirst with &gt;=, so the undo list holds at most 24 entries:
		/// when a push brings the count to 25, the oldest is dropped back to 24.
		/// </summary>
		private static int UNDO_REDO_STACK_DEPTH = 25;
		private LinkedList<RSTranslatorUndoRedoState> undoStack;
		private LinkedList<RSTranslatorUndoRedoState> redoStack;

		/// <summary>
		/// The last state passed in with IsDirty false; it is used to decide whether a restored
		/// state counts as unsaved.
		/// </summary>
		public RSTranslatorUndoRedoState NotChangedState { get; private set; }

		public RSTranslatorUndoRedoManager()
		{
			undoStack = new LinkedList<RSTranslatorUndoRedoState>();
			redoStack = new LinkedList<RSTranslatorUndoRedoState>();
			NotChangedState = null;
		}

		/// <summary>
		/// NotChangedState is kept, so a later undo can still recognise the clean state.
		/// </summary>
		public void Clear()
		{
			undoStack.Clear();
			redoStack.Clear();
		}

		/// <summary>
		/// A new push clears the redo stack.
		/// </summary>
		public void PushState( RSTranslatorUndoRedoState state )
		{
			CheckAndRememberNotChangedState( null, state );

			redoStack.Clear();

			undoStack.AddFirst( state );
			if( undoStack.Count >= UNDO_REDO_STACK_DEPTH )
			{
				undoStack.RemoveLast();
			}
		}

		public RSTranslatorUndoRedoState Undo( RSTranslatorUndoRedoState currentState )
		{
			if( !CanUndo() )
			{
				return null;
			}

			// The caller's current state is what a later Redo returns, so it must be a full
			// snapshot.
			redoStack.AddFirst( currentState );
			LinkedListNode<RSTranslatorUndoRedoState> returnNode = undoStack.First;
			undoStack.RemoveFirst();

			// With no Equals override on the state class, the comparison is by reference: the
			// restored state is clean only if it is the very object last remembered as not dirty.
			returnNode.Value.IsDirty = CheckAndRememberNotChangedState( returnNode.Value, currentState );

			return returnNode.Value;
		}

		public RSTranslatorUndoRedoState Redo( RSTranslatorUndoRedoState currentState )
		{
			if( !CanRedo() )
			{
				return null;
			}

			undoStack.AddFirst( currentState );
			LinkedListNode<RSTranslatorUndoRedoState> returnNode = redoStack.First;
			redoStack.RemoveFirst();

			returnNode.Value.IsDirty = CheckAndRememberNotChangedState( returnNode.Value, currentState );

			return returnNode.Value;
		}

		public bool CanUndo()
		{
			return undoStack.Count > 0;
		}

		public bool CanRedo()
		{
			return redoStack.Count > 0;
		}

		/// <summary>
		/// The result is computed before NotChangedState is replaced; a null previous state, as
		/// passed by PushState, always gives true.
		/// </summary>
		private bool CheckAndRememberNotChangedState( RSTranslatorUndoRedoState prevState, RSTranslatorUndoRedoState currentState )
		{
			bool retVal = prevState == null || !prevState.Equals( NotChangedState );
			if( !currentState.IsDirty )
			{
				NotChangedState = currentState;
			}

			return retVal;
		}
	}
}
