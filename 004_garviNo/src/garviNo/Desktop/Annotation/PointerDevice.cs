/*
 * Holds the annotation state of one pointer, including its own tool set, the current tool and
 * cursor, the drawable it owns, the last processed input, visibility flags and meta commands. The
 * constructor calls Reset, which disposes any current drawable, rebuilds the six tools as new
 * instances and selects Pointer. The owned drawable is disposed when it is replaced, reset or
 * disposed, and CopyTo carries tool settings over to another device.
 */
namespace garviNo.Desktop.Annotation
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using garviNo.Cornerstone.Utility;
  using Lightwave.Core.AnnotationTools;
  
  public class PointerDevice : IDisposable
  {
    internal AnnotationToolBase currentTool;
    internal CustomCursor currentCursor;
    private DrawableBase currentDrawable;
    internal string multiUserName;
    internal bool previousProcessedWasLeftDown;
    internal bool previousProcessedWasRightDown;
    internal int previousProcessedX;
    internal int previousProcessedY;
    internal uint id;
    internal bool wasLeftButtonDown;
    internal GraphicalEntity mouseCapturedEntity;
    internal bool hasMoved;
    internal bool isAnnotationCursorVisible = true;
    internal bool isActive = true;
    internal IList<IAnnotationMetaCommand> metaCommands = new List<IAnnotationMetaCommand>();
    internal bool areAnnotationsVisible = true;
    
    /// <summary>
    /// Both positions start at negative coordinates, before any input has moved them.
    /// </summary>
    internal Point cursorPos = new Point(-100, -100);
    internal Point previousCursorPos = new Point(-100, -100);
    internal SteamPunkMessaging.PointerInputMessage previousPointerInputMessage = new SteamPunkMessaging.PointerInputMessage();

    // Each user needs their own corresponding tools.
    internal Lightwave.Core.AnnotationToolDictionary tools = new Lightwave.Core.AnnotationToolDictionary();

    internal PointerDevice()
    {
      this.Reset();
    }

    internal void Reset()
    {
      if (this.currentDrawable != null)
      {
        this.currentDrawable.Dispose();
        this.currentDrawable = null;
      }
      // Clearing first means every tool is replaced by a new instance and loses any earlier
      // settings.
      this.tools.Clear();
      this.tools.Add(Lightwave.Core.AnnotationTool.Eraser, new EraserTool());
      this.tools.Add(Lightwave.Core.AnnotationTool.Highlighter, new HighlighterTool());
      this.tools.Add(Lightwave.Core.AnnotationTool.Line, new LineTool());
      this.tools.Add(Lightwave.Core.AnnotationTool.Pen, new PenTool());
      this.tools.Add(Lightwave.Core.AnnotationTool.Pointer, new PointerTool());
      this.tools.Add(Lightwave.Core.AnnotationTool.Shape, new ShapeTool());
      this.currentTool = this.tools[Lightwave.Core.AnnotationTool.Pointer];
      this.multiUserName = null;
      this.metaCommands.Clear();
      this.areAnnotationsVisible = true;
    }
    
    internal DrawableBase CurrentDrawable 
    {
      get { return this.currentDrawable; }
      set
      {
        // Assigning the same drawable again does nothing, while a different one disposes the old
        // one first. A caller therefore must not keep using a drawable after replacing it.
        if (this.currentDrawable != value)
        {
          if (this.currentDrawable != null)
          {
            this.currentDrawable.Dispose();
          }
          this.currentDrawable = value;
        }
      }
    }

    internal bool IsShowingCustomCursor
    {
      get
      {
        // Every tool other than Pointer and None uses a custom cursor, and the property is false
        // when no tool is set.
        return (this.currentTool != null) && 
          this.currentTool.ToolType != Lightwave.Core.AnnotationTool.Pointer && this.currentTool.ToolType != Lightwave.Core.AnnotationTool.None;
      }
    }

    internal void CopyTo(PointerDevice other)
    {
      // Each tool's state is copied into the tool of the same kind on other, so other needs every
      // key this device has, which Reset provides.
      foreach (Lightwave.Core.AnnotationTool tool in this.tools.Keys)
      {
        this.tools[tool].CopyTo(other.tools[tool]);
      }
    }

    public void Dispose()
    {
      if (this.currentDrawable != null)
      {
        this.currentDrawable.Dispose();
      }
      // After the first call the field is null, so a second call does nothing.
      this.currentDrawable = null;
    }
  }
}
