/*
 * Builds a movable student palette out of child button entities: pen, eraser and clear tools, four
 * colors, two sizes, and minimize/restore. Each click goes to a Select method that swaps button
 * images so only the chosen button looks selected, stores the chosen color or size, and raises an
 * event tagged with DeviceId. Minimize and restore swap the background, size, move grip and child
 * visibility together, and restore pulls the palette back inside its multi-user region. Setting
 * Name to "1"–"4" adds a number badge and also decides the default color, so Name should be set
 * before SelectDefaults is called.
 */
using System;
using System.Drawing;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using Lightwave.Core;

namespace garviNo.Desktop.Annotation
{
    public class StudentPalette : GraphicalEntity
    {
        #region Static

        /// <summary>
        /// Used only by the fallback branches of the three Select methods, which log when they are
        /// handed a button they do not recognize.
        /// </summary>
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(StudentPalette));

        #endregion

        #region Fields

        private GraphicalEntity penButton;
        private GraphicalEntity eraserButton;
        private GraphicalEntity clearButton;

        /// <summary>
        /// Number badge made by the Name setter; it stays null until Name is first set to "1", "2",
        /// "3" or "4".
        /// </summary>
        private GraphicalEntity label;

        private GraphicalEntity blackColorButton;
        private GraphicalEntity redColorButton;
        private GraphicalEntity greenColorButton;
        private GraphicalEntity blueColorButton;

        private GraphicalEntity smallSizeButton;
        private GraphicalEntity largeSizeButton;

        private GraphicalEntity minimizeButton;
        private GraphicalEntity restoreButton;

        /// <summary>
        /// Guards HandleMinimize and HandleRestore so a repeated click does not redo the layout;
        /// only those two handlers change it.
        /// </summary>
        private bool isMinimized;

        /// <summary>
        /// Current size and color, kept so that choosing the pen again can re-send them after the
        /// eraser was in use. The start values match the Black and Small buttons, which are created
        /// already showing their selected images.
        /// </summary>
        private Sizes selectedSize = Sizes.Small;
        private ToolColor selectedColor = ToolColor.Black;

        /// <summary>
        /// Assigned to MoveGripBounds in each state: the maximized grip spans the full 260-pixel
        /// palette width, and the minimized grip covers 52 of the 90 pixels.
        /// </summary>
        private Rectangle moveGripBoundsMaximized = new Rectangle(0, 0, 260, 26);
        private Rectangle moveGripBoundsMinimized = new Rectangle(0, 0, 52, 26);

        #endregion

        #region Constructor

        public StudentPalette()
        {
            this.CanMove = true;

            // The four numbers are the button's x and y passed to MoveTo, then its width and
            // height.
            this.penButton = CreateButton("Pen", "StudentPalettePenIcon.png", "StudentPalettePenMouseover.png", 38, 31, 32, 32);
            this.eraserButton = CreateButton("Eraser", "StudentPaletteEraserIcon.png", "StudentPaletteEraserMouseover.png", 96, 31, 32, 32);
            this.clearButton = CreateButton("Clear", "StudentPaletteClearIcon.png", "StudentPaletteClearMouseover.png", 186, 31, 32, 32);

            // Black and Small get their selected image for both normal and mouse-over states, so
            // the palette starts out showing the black, small pen state held in selectedColor and
            // selectedSize.
            this.blackColorButton = CreateButton("Black", "BlackButtonSelected.png", "BlackButtonSelected.png", 20, 76, 24, 24);
            this.redColorButton = CreateButton("Red", "RedButton.png", "RedButtonMouseOver.png", 57, 76, 24, 24);
            this.greenColorButton = CreateButton("Green", "GreenButton.png", "GreenButtonMouseOver.png", 89, 76, 24, 24);
            this.blueColorButton = CreateButton("Blue", "BlueButton.png", "BlueButtonMouseOver.png", 121, 76, 24, 24);

            this.smallSizeButton = CreateButton("Small", "SmallSizeButtonSelected.png", "SmallSizeButtonSelected.png", 176, 76, 24, 24);
            this.largeSizeButton = CreateButton("Large", "LargeSizeButton.png", "LargeSizeButtonMouseOver.png", 207, 76, 24, 24);

            // No mouse-over image is given here, so CreateButton skips SetMouseOverBackground.
            // Restore starts hidden and sits at x 52, next to the 52-pixel minimized grip.
            this.minimizeButton = CreateButton("Minimize", "StudentPaletteMinimize.png", null, 215, 12, 15, 15);
            this.restoreButton = CreateButton("Restore", "StudentPaletteRestore.png", null, 52, 10, 15, 15);
            this.restoreButton.IsVisible = false;

            // A chained assignment, so each listed button receives the same true value.
            this.blackColorButton.IsVisible = 
                this.redColorButton.IsVisible = 
                this.greenColorButton.IsVisible = 
                this.blueColorButton.IsVisible = 
                this.smallSizeButton.IsVisible = 
                this.largeSizeButton.IsVisible = true;

            this.SetBackground("MultiUser/HorizontalStudentPaletteWithFlyout.png");

            this.Size = new Size(260, 132);

            // Matches the grip to the 260x132 maximized layout set just above.
            this.MoveGripBounds = this.moveGripBoundsMaximized;

            this.penButton.IsVisible = 
                this.eraserButton.IsVisible = 
                this.clearButton.IsVisible = true;

            this.penButton.OnClicked += HandleToolClicked;
            this.eraserButton.OnClicked += HandleToolClicked;
            // Clear keeps no selection state and ignores the clicked entity; it only forwards
            // DeviceId to any OnClearClicked listener.
            this.clearButton.OnClicked += x => { if (this.OnClearClicked != null) this.OnClearClicked(this.DeviceId); };
            this.blackColorButton.OnClicked += HandleColorClicked;
            this.redColorButton.OnClicked += HandleColorClicked;
            this.greenColorButton.OnClicked += HandleColorClicked;
            this.blueColorButton.OnClicked += HandleColorClicked;
            this.smallSizeButton.OnClicked += HandleSizeClicked;
            this.largeSizeButton.OnClicked += HandleSizeClicked;
            this.minimizeButton.OnClicked += HandleMinimize;
            this.restoreButton.OnClicked += HandleRestore;
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Each event passes DeviceId first, so one listener can serve several palettes and tell
        /// them apart.
        /// </summary>
        public event Action<uint, AnnotationTool> OnToolSelected;

        public event Action<uint> OnClearClicked;

        public event Action<uint, ToolColor> OnColorSelected;

        public event Action<uint, Sizes> OnSizeSelected;

        #endregion
        
        #region Event Handlers

        /// <summary>
        /// Collapses the palette to 90x45 and hides every button, including minimize itself,
        /// leaving restore as the only way back. The number badge is not in the list, so it stays
        /// visible.
        /// </summary>
        private void HandleMinimize(GraphicalEntity minimizeButton)
        {
            if (!this.isMinimized)
            {
                this.SetBackground("MultiUser/MinimizedStudentPalette.png");

                this.Size = new Size(90, 45);

                this.MoveGripBounds = this.moveGripBoundsMinimized;

                this.penButton.IsVisible =
                    this.largeSizeButton.IsVisible =
                    this.smallSizeButton.IsVisible =
                    this.blueColorButton.IsVisible =
                    this.greenColorButton.IsVisible =
                    this.redColorButton.IsVisible =
                    this.blackColorButton.IsVisible =
                    this.minimizeButton.IsVisible =
                    this.clearButton.IsVisible =
                    this.eraserButton.IsVisible = false;

                this.restoreButton.IsVisible = true;

                this.isMinimized = true;
            }
        }

        /// <summary>
        /// Reverses HandleMinimize, then nudges the palette so the larger maximized size still fits
        /// inside the multi-user region.
        /// </summary>
        private void HandleRestore(GraphicalEntity restoreButton)
        {
            if (this.isMinimized)
            {
                this.SetBackground("MultiUser/HorizontalStudentPaletteWithFlyout.png");

                this.Size = new Size(260, 132);

                this.MoveGripBounds = this.moveGripBoundsMaximized;

                this.penButton.IsVisible =
                    this.minimizeButton.IsVisible =
                    this.clearButton.IsVisible =
                    this.eraserButton.IsVisible =
                    this.largeSizeButton.IsVisible =
                    this.smallSizeButton.IsVisible =
                    this.blueColorButton.IsVisible =
                    this.greenColorButton.IsVisible =
                    this.redColorButton.IsVisible =
                    this.blackColorButton.IsVisible = true;

                this.restoreButton.IsVisible = false;

                this.isMinimized = false;

                //Check to make sure the palette is still on the screen
                var annotationManager = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();

                // The region bounds come from the annotation manager, looked up by this palette's
                // Region.
                Rectangle multiUserZoneBounds = annotationManager.GetMultiUserRegionBounds(this.Region);

                // Only the bottom and right edges are checked, because growing from 90x45 to
                // 260x132 extends the palette right and down. For example, with the region bottom
                // at 1000 and Y at 900, 900 + 132 = 1032 is past the edge, so Y moves to 1000 -
                // 132 - 1 = 867, one pixel inside.
                if (this.GlobalBounds.Y + this.Size.Height > multiUserZoneBounds.Bottom)
                {
                    this.MoveTo(this.GlobalBounds.X, multiUserZoneBounds.Bottom - this.Size.Height - 1);
                }

                // Reads GlobalBounds again, so the Y set by the bottom check above is kept when X
                // is corrected.
                if (this.GlobalBounds.X + this.Size.Width > multiUserZoneBounds.Right)
                {
                    this.MoveTo(multiUserZoneBounds.Right - this.Size.Width - 1, this.GlobalBounds.Y);
                }
            }
        }

        /// <summary>
        /// The three click handlers get the clicked entity, which the Select methods compare by
        /// reference against the stored buttons.
        /// </summary>
        private void HandleToolClicked(GraphicalEntity toolButton)
        {
            SelectToolButton(toolButton);
        }

        private void HandleColorClicked(GraphicalEntity colorButton)
        {
            SelectColorButton(colorButton);
        }

        private void HandleSizeClicked(GraphicalEntity sizeButton)
        {
            SelectSizeButton(sizeButton);
        } 

        #endregion

        #region GraphicalEntity Overrides

        /// <summary>
        /// The setter acts only when the name actually changes. It first detaches any old badge by
        /// clearing its Parent, so renaming does not stack badges.
        /// </summary>
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                if (this.Name != value)
                {
                    base.Name = value;

                    if (this.label != null)
                    {
                        this.label.Parent = null;
                    }

                    // Any other name gets no badge; the old one has already been detached above.
                    if (this.Name == "1" || this.Name == "2" || this.Name == "3" || this.Name == "4")
                    {
                        // Passing this makes the badge a child of the palette, in the same way
                        // CreateButton does for buttons.
                        this.label = new GraphicalEntity(this);
                        this.label.Size = new Size(12, 12);

                        if (this.Name == "1")
                        {
                            this.label.SetBackground("MultiUser/One.png");
                        }
                        else if (this.Name == "2")
                        {
                            this.label.SetBackground("MultiUser/Two.png");
                        }
                        else if (this.Name == "3")
                        {
                            this.label.SetBackground("MultiUser/Three.png");
                        }
                        else if (this.Name == "4")
                        {
                            this.label.SetBackground("MultiUser/Four.png");
                        }

                        // Puts the 12x12 badge near the top-left corner, inside the move-grip
                        // area.
                        this.label.MoveTo(14, 11);
                        this.label.NativeCursor = default(SystemCursor);
                    }
                }
            }
        } 

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Order matters for listeners. Selecting the pen raises tool, size and color events using
        /// the stored values, then the size and color calls raise them again with the defaults, so
        /// the last events carry the final state. Name "1" gives red, "2" green, "3" blue, and
        /// anything else, including "4" or no name, gives black.
        /// </summary>
        public void SelectDefaults()
        {
            SelectToolButton(this.penButton);
            SelectSizeButton(this.smallSizeButton);

            if (this.Name == "1")
            {
                SelectColorButton(this.redColorButton);
            }
            else if (this.Name == "2")
            {
                SelectColorButton(this.greenColorButton);
            }
            else if (this.Name == "3")
            {
                SelectColorButton(this.blueColorButton);
            }
            else
            {
                SelectColorButton(this.blackColorButton);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the "MultiUser/" folder prefix to each image name. Every button becomes a child of
        /// this palette with the pointer cursor; a null mouse-over image leaves the hover image
        /// unset.
        /// </summary>
        private GraphicalEntity CreateButton(string name, string background, string mouseOverBackground, int x, int y, int width, int height)
        {
            GraphicalEntity button = new GraphicalEntity(this);

            button.Name = name;
            button.Size = new Size(width, height);
            button.SetBackground("MultiUser/" + background);

            if (mouseOverBackground != null)
            {
                button.SetMouseOverBackground("MultiUser/" + mouseOverBackground);
            }

            button.MoveTo(x, y);
            button.EntityCursor = CustomCursor.PointerCursor;

            button.NativeCursor = default(SystemCursor);

            return button;
        }

        /// <summary>
        /// Returns the default cursor whatever the coordinates, the same value CreateButton gives
        /// each button's NativeCursor.
        /// </summary>
        public override SystemCursor GetSystemCursor(int x, int y)
        {
            return default(SystemCursor);
        }

        /// <summary>
        /// Swaps the pen and eraser images so that only the chosen tool looks selected. The clear
        /// images are reset in both branches, since clear clicks never reach this method.
        /// </summary>
        private void SelectToolButton(GraphicalEntity toolButton)
        {
            if (toolButton == this.penButton)
            {
                this.penButton.SetBackground("MultiUser/StudentPalettePenSelected.png");
                this.penButton.SetMouseOverBackground("MultiUser/StudentPalettePenSelectedMouseover.png");

                this.eraserButton.SetBackground("MultiUser/StudentPaletteEraserIcon.png");
                this.eraserButton.SetMouseOverBackground("MultiUser/StudentPaletteEraserMouseover.png");

                this.clearButton.SetBackground("MultiUser/StudentPaletteClearIcon.png");
                this.clearButton.SetMouseOverBackground("MultiUser/StudentPaletteClearMouseover.png");

                // Choosing the pen sends the tool, then the stored size and color, so a listener
                // coming back from the eraser gets the full pen state.
                if (this.OnToolSelected != null)
                {
                    this.OnToolSelected(this.DeviceId, AnnotationTool.HorizontalPen);
                }

                if (this.OnSizeSelected != null)
                {
                    this.OnSizeSelected(this.DeviceId, this.selectedSize);
                }

                if (this.OnColorSelected != null)
                {
                    this.OnColorSelected(this.DeviceId, this.selectedColor);
                }
            }
            else if (toolButton == this.eraserButton)
            {
                this.penButton.SetBackground("MultiUser/StudentPalettePenIcon.png");
                this.penButton.SetMouseOverBackground("MultiUser/StudentPalettePenMouseover.png");

                this.eraserButton.SetBackground("MultiUser/StudentPaletteEraserSelected.png");
                this.eraserButton.SetMouseOverBackground("MultiUser/StudentPaletteEraserSelectedMouseover.png");

                this.clearButton.SetBackground("MultiUser/StudentPaletteClearIcon.png");
                this.clearButton.SetMouseOverBackground("MultiUser/StudentPaletteClearMouseover.png");

                // The eraser branch sends the tool and the stored size but no color.
                if (this.OnToolSelected != null)
                {
                    this.OnToolSelected(this.DeviceId, AnnotationTool.Eraser);
                }

                if (this.OnSizeSelected != null)
                {
                    this.OnSizeSelected(this.DeviceId, this.selectedSize);
                }
            }
            else
            {
                // An unknown button is only logged; no images change and no events are raised.
                log.Error("Unable to select tool");
            }            
        }

        /// <summary>
        /// Each branch rewrites all four color buttons, giving the chosen one its selected image
        /// for both normal and hover. It updates selectedColor before raising the event, so a later
        /// pen selection re-sends this color.
        /// </summary>
        private void SelectColorButton(GraphicalEntity colorButton)
        {
            if (colorButton == this.blackColorButton)
            {
                this.blackColorButton.SetBackground("MultiUser/BlackButtonSelected.png");
                this.blackColorButton.SetMouseOverBackground("MultiUser/BlackButtonSelected.png");

                this.redColorButton.SetBackground("MultiUser/RedButton.png");
                this.redColorButton.SetMouseOverBackground("MultiUser/RedButtonMouseOver.png");

                this.greenColorButton.SetBackground("MultiUser/GreenButton.png");
                this.greenColorButton.SetMouseOverBackground("MultiUser/GreenButtonMouseOver.png");

                this.blueColorButton.SetBackground("MultiUser/BlueButton.png");
                this.blueColorButton.SetMouseOverBackground("MultiUser/BlueButtonMouseOver.png");

                this.selectedColor = ToolColor.Black;

                if (this.OnColorSelected != null)
                {
                    this.OnColorSelected(this.DeviceId, ToolColor.Black);
                }
            }
            else if (colorButton == this.redColorButton)
            {
                this.blackColorButton.SetBackground("MultiUser/BlackButton.png");
                this.blackColorButton.SetMouseOverBackground("MultiUser/BlackButtonMouseOver.png");

                this.redColorButton.SetBackground("MultiUser/RedButtonSelected.png");
                this.redColorButton.SetMouseOverBackground("MultiUser/RedButtonSelected.png");

                this.greenColorButton.SetBackground("MultiUser/GreenButton.png");
                this.greenColorButton.SetMouseOverBackground("MultiUser/GreenButtonMouseOver.png");

                this.blueColorButton.SetBackground("MultiUser/BlueButton.png");
                this.blueColorButton.SetMouseOverBackground("MultiUser/BlueButtonMouseOver.png");

                this.selectedColor = ToolColor.Red;

                if (this.OnColorSelected != null)
                {
                    this.OnColorSelected(this.DeviceId, ToolColor.Red);
                }
            }
            else if (colorButton == this.greenColorButton)
            {
                this.blackColorButton.SetBackground("MultiUser/BlackButton.png");
                this.blackColorButton.SetMouseOverBackground("MultiUser/BlackButtonMouseOver.png");

                this.redColorButton.SetBackground("MultiUser/RedButton.png");
                this.redColorButton.SetMouseOverBackground("MultiUser/RedButtonMouseOver.png");

                this.greenColorButton.SetBackground("MultiUser/GreenButtonSelected.png");
                this.greenColorButton.SetMouseOverBackground("MultiUser/GreenButtonSelected.png");

                this.blueColorButton.SetBackground("MultiUser/BlueButton.png");
                this.blueColorButton.SetMouseOverBackground("MultiUser/BlueButtonMouseOver.png");

                this.selectedColor = ToolColor.Green;

                if (this.OnColorSelected != null)
                {
                    this.OnColorSelected(this.DeviceId, ToolColor.Green);
                }
            }
            else if (colorButton == this.blueColorButton)
            {
                this.blackColorButton.SetBackground("MultiUser/BlackButton.png");
                this.blackColorButton.SetMouseOverBackground("MultiUser/BlackButtonMouseOver.png");

                this.redColorButton.SetBackground("MultiUser/RedButton.png");
                this.redColorButton.SetMouseOverBackground("MultiUser/RedButtonMouseOver.png");

                this.greenColorButton.SetBackground("MultiUser/GreenButton.png");
                this.greenColorButton.SetMouseOverBackground("MultiUser/GreenButtonMouseOver.png");

                this.blueColorButton.SetBackground("MultiUser/BlueButtonSelected.png");
                this.blueColorButton.SetMouseOverBackground("MultiUser/BlueButtonSelected.png");

                this.selectedColor = ToolColor.Blue;

                if (this.OnColorSelected != null)
                {
                    this.OnColorSelected(this.DeviceId, ToolColor.Blue);
                }
            }
            else
            {
                log.Error("Unable to select color");
            }
        }

        /// <summary>
        /// Works the same way as SelectColorButton for the two size buttons: it updates both
        /// images, stores selectedSize, and then raises OnSizeSelected.
        /// </summary>
        private void SelectSizeButton(GraphicalEntity sizeButton)
        {
            if (sizeButton == this.smallSizeButton)
            {
                this.smallSizeButton.SetBackground("MultiUser/SmallSizeButtonSelected.png");
                this.smallSizeButton.SetMouseOverBackground("MultiUser/SmallSizeButtonSelected.png");

                this.largeSizeButton.SetBackground("MultiUser/LargeSizeButton.png");
                this.largeSizeButton.SetMouseOverBackground("MultiUser/LargeSizeButtonMouseOver.png");

                this.selectedSize = Sizes.Small;

                if (this.OnSizeSelected != null)
                {
                    this.OnSizeSelected(this.DeviceId, Sizes.Small);
                }
            }
            else if (sizeButton == this.largeSizeButton)
            {
                this.smallSizeButton.SetBackground("MultiUser/SmallSizeButton.png");
                this.smallSizeButton.SetMouseOverBackground("MultiUser/SmallSizeButtonMouseOver.png");

                this.largeSizeButton.SetBackground("MultiUser/LargeSizeButtonSelected.png");
                this.largeSizeButton.SetMouseOverBackground("MultiUser/LargeSizeButtonSelected.png");

                this.selectedSize = Sizes.Large;

                if (this.OnSizeSelected != null)
                {
                    this.OnSizeSelected(this.DeviceId, Sizes.Large);
                }
            }
            else
            {
                log.Error("Unable to select size");
            }
        } 

        #endregion
    }
}
