/*
 * Erases annotation and highlighter pixels along the mouse path while the left button is held.
 * Each drag step draws the stroke segment onto the shared ghost surface. It then subtracts the
 * ghost's alpha from the annotation layer, and from the highlighter layer only when the dirty area
 * touches a highlight. Finally it clears that area of the ghost. An undo snapshot counts as valid
 * only when either of its bitmaps has a visible pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Desktop.Annotation
{
	public class EraserDrawable : DrawableBase
	{
		Bitmap[] drawingSurfaces;
		private IAnnotationManager annotationManager;

		public EraserDrawable(IAnnotationUndoManager undoManager, DrawingSurfaces surfaces)
			: base(undoManager, surfaces)
		{
			// Order matters: index 0 is the annotation layer and index 1 the highlighter layer, as
			// LButtonDownDraw uses them.
			drawingSurfaces = new Bitmap[] { surfaces.AnnotationSurface, surfaces.HighlighterSurface };
			annotationManager = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
		}

		protected override bool HasRButtonCapability { get { return false; } }

		public override bool AffectsHighlightLayer
		{
			get
			{
				return true;
			}
		}

		protected override bool LButtonDownDraw(ref Rectangle dirtyRect, ref bool hasGhosts)
		{
			bool bRet = base.LButtonDownDraw(ref dirtyRect, ref hasGhosts);

			hasGhosts = false;
			// The padding passed is twice the rounded-up pen width, so a pen of width 3.5 gives 8,
			// which keeps the wide stroke ends inside the rectangle.
			dirtyRect = GetDirtyRectangle(PreviousMousePosition, MousePosition, 2 * (int)Math.Ceiling(CurrentPen.Width));
			// When the mouse has not moved, no segment is drawn, but the subtraction below still
			// runs over the dirty rectangle.
			if (PreviousMousePosition.X != MousePosition.X || PreviousMousePosition.Y != MousePosition.Y)
			{
				using (Graphics g = Graphics.FromImage(Surfaces.GhostSurface))
				{
					// SourceCopy writes the pen's alpha straight into the ghost, so the ghost
					// alpha is exactly how much to erase.
					g.CompositingMode = CompositingMode.SourceCopy;
					g.SmoothingMode = SmoothingMode.HighQuality;
					g.DrawLine(CurrentPen,
						PreviousMousePosition.X,
						PreviousMousePosition.Y,
						MousePosition.X,
						MousePosition.Y);
				}

				bRet = true;
			}

			BltSubtract(drawingSurfaces[0], Surfaces.GhostSurface, ref dirtyRect);
			if (annotationManager.IntersectsHighlights(dirtyRect))
				BltSubtract(drawingSurfaces[1], Surfaces.GhostSurface, ref dirtyRect);

			// The ghost must be empty before the next segment, or earlier strokes would be
			// subtracted again.
			ClearBitmap(Surfaces.GhostSurface, dirtyRect);

			return bRet;
		}

		protected override bool OnLButtonUp(ref Rectangle dirtyRect)
		{
			base.OnLButtonUp(ref dirtyRect);
			// The result is false whatever the base call returns.
			return false;
		}

		protected override bool IsUndoValid(UndoItem undo)
		{
			bool bRet = false;
			// The highlighter bitmap is checked only when the annotation bitmap has no visible
			// pixel.
			bRet = AnnotationUtility.HasAnyVisiblePixels(new Rectangle(0, 0, undo.AnnotationBitmap.Width, undo.AnnotationBitmap.Height), undo.AnnotationBitmap);
			if (!bRet)
				bRet = AnnotationUtility.HasAnyVisiblePixels(new Rectangle(0, 0, undo.HighlighterBitmap.Width, undo.HighlighterBitmap.Height), undo.HighlighterBitmap);
			return bRet;
		}

		unsafe void BltSubtract(Bitmap dst, Bitmap src, ref Rectangle rect)
		{
			BitmapData bdDstLayer = dst.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			try
			{
				BitmapData bdSrcGhostSurface = src.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
				try
				{
					byte* pGhost = (byte*)bdSrcGhostSurface.Scan0;
					byte* pDstLayer = (byte*)bdDstLayer.Scan0;

					// max(0, dstAlpha - srcAlpha)
					for (int y = 0; y < rect.Height; y++)
					{
						int i = y * bdSrcGhostSurface.Stride;
						for (int iEnd = i + rect.Width * 4; i < iEnd; i += 4)
						{
							int dstAlpha = pDstLayer[i + 3];
							// Fully transparent destination pixels are skipped because there is
							// nothing left to erase.
							if (dstAlpha > 0)
							{
								byte srcAlpha = pGhost[i + 3];
								// Subtract the alpha channel from each ARGB color channel since we're working with
								// premultiplied ARGB color channels
								int newDstB = pDstLayer[i + 0] - srcAlpha;
								int newDstG = pDstLayer[i + 1] - srcAlpha;
								int newDstR = pDstLayer[i + 2] - srcAlpha;
								// Do a regular subtract although this doesn't really make much sense
								int newDstA = dstAlpha - srcAlpha;
								// A channel of 100 under a ghost alpha of 255 gives -155, which is
								// clamped to 0 so the byte cast cannot wrap.
								if (newDstB < 0)
									newDstB = 0;
								if (newDstG < 0)
									newDstG = 0;
								if (newDstR < 0)
									newDstR = 0;
								if (newDstA < 0)
									newDstA = 0;
								pDstLayer[i + 0] = (byte)newDstB;
								pDstLayer[i + 1] = (byte)newDstG;
								pDstLayer[i + 2] = (byte)newDstR;
								pDstLayer[i + 3] = (byte)newDstA;
							}
						}
					}
				}
				finally
				{
					src.UnlockBits(bdSrcGhostSurface);
				}
			}
			finally
			{
				dst.UnlockBits(bdDstLayer);
			}
		}
	}
}
