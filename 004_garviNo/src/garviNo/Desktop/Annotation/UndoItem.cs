/*
 * Holds one undo snapshot: the annotation and highlighter bitmaps, a location, and the meta
 * commands to replay for undo and redo. Clone gives the copy its own bitmaps and new lists that
 * hold the same command objects. Disposing one item therefore leaves the other's bitmaps intact.
 * Dispose frees whichever bitmaps are set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using garviNo.Cornerstone.Utility;

namespace garviNo.Desktop.Annotation
{
	public class UndoItem : IDisposable, garviNo.Cornerstone.Utility.ICloneable
	{
		public Bitmap AnnotationBitmap;
		public Bitmap HighlighterBitmap;
		public Point Location;
		public IList<IAnnotationMetaCommand> redoMetaCommands = new List<IAnnotationMetaCommand>();
		public IList<IAnnotationMetaCommand> undoMetaCommands = new List<IAnnotationMetaCommand>();

		#region ICloneable Members

		public object Clone()
		{
			UndoItem undo = new UndoItem();
			undo.AnnotationBitmap = (AnnotationBitmap != null) ? (Bitmap)AnnotationBitmap.Clone() : null;
			undo.HighlighterBitmap = (HighlighterBitmap != null) ? (Bitmap)HighlighterBitmap.Clone() : null;
			undo.Location = Location;
			undo.redoMetaCommands = new List<IAnnotationMetaCommand>(redoMetaCommands);
			undo.undoMetaCommands = new List<IAnnotationMetaCommand>(undoMetaCommands);
			return undo;
		}

		#endregion

		/// <summary>
		/// Reports the annotation bitmap's size first, then the highlighter's, and "None" when
		/// neither is set.
		/// </summary>
		public string SizeString
		{
			get
			{
				if (AnnotationBitmap != null)
					return AnnotationBitmap.Width + "x" + AnnotationBitmap.Height;
				else if (HighlighterBitmap != null)
					return HighlighterBitmap.Width + "x" + HighlighterBitmap.Height;
				else
					return "None";
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (AnnotationBitmap != null)
				AnnotationBitmap.Dispose();
			if (HighlighterBitmap != null)
				HighlighterBitmap.Dispose();
		}

		#endregion
	}
}
