namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// Abstract internal mouse and keyboard input methods.
    /// </summary>
    public interface IInputAutomationManager
    {
        #region Public Methods

        /// <summary>
        /// Synthesize mouse movement to the absolute coordinates.
        /// </summary>
        /// <param name="x">An absolute X coordinate where the mouse should be moved to.</param>
        /// <param name="y">An absolute Y coordinate where the mouse should be moved to.</param>
        /// <param name="isLeftDown">The mouse button state of the left mouse button.</param>
        /// <param name="isRightDown">The mouse button state of the right mouse button.</param>
        void MoveSystemCursor(int x, int y, bool isLeftDown, bool isRightDown);

        /// <summary>
        /// Synthesize mouse movement to the relative position.
        /// </summary>
        /// <param name="x">The relative X position of the mouse.</param>
        /// <param name="y">The relative Y position of the mouse.</param>
        /// <param name="isLeftDown">The mouse button state of the left mouse button.</param>
        /// <param name="isRightDown">The mouse button state of the right mouse button.</param>
        void MoveSystemCursorRelative(float x, float y, bool isLeftDown, bool isRightDown);

		/// <summary>
		/// Place an image on the Windows clipboard.
		/// </summary>
		/// <param name="filename">The filename (with full path) of the image.</param>
		void PlaceImageOnClipboard(string filename);

		/// <summary>
		/// Synthesize a keystroke.
		/// </summary>
		/// <param name="keyCode">The key to send.</param>
		/// <param name="withShift">True to send the key with the shift key held.</param>
		void SynthesizeKeystroke(CrossPlatformKeyCode keyCode, bool withShift);

		/// <summary>
		/// Synthesize a mouse left click at a physical screen location.
		/// </summary>
		/// <param name="x">Screen X coordinate.</param>
		/// <param name="y">Screen Y coordinate.</param>
		void SynthesizeMouseClick(int x, int y);

		/// <summary>
		/// Move the mouse slightly and back.
		/// </summary>
		void JiggleMouse();

        #endregion
    }
}
