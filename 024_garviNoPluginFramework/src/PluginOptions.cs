using System;
using System.Collections.Generic;

namespace garviNo.PluginFramework {
    /// <summary>
    /// Base for the option sets a plugin offers. It keeps many-of-many selections per field name,
    /// and each field's list of item keys holds no duplicates.
    /// </summary>
    public abstract class PluginOptions {
        private IPlugin plugin;
        private Dictionary<String, List<String>> manyOfManySelections = new Dictionary<string, List<string>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginOptions"/> class.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        public PluginOptions(IPlugin plugin) {
            // The owning plugin is fixed at construction and exposed read-only through Plugin.
            this.plugin = plugin;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ready.
        /// </summary>
        /// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
        public virtual Boolean IsReady {
            // Defaults to ready; derived options override this when a field must be filled in
            // before the step can go on.
            get { return true; }
        }

        /// <summary>
        /// Gets the plugin.
        /// </summary>
        /// <value>The plugin.</value>
        public IPlugin Plugin {
            get { return plugin; }
        }

        /// <summary>
        /// Gets the field choices.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        public virtual IEnumerable<string> GetFieldChoices(String fieldName) {
            // The default yields a single null. Plugin.HandleFieldChoicesChanged treats that
            // one-null sequence as "no choices" and sends no message.
            yield return null;
        }

        /// <summary>
        /// Gets the field selection.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        public virtual String GetFieldSelection(String fieldName) {
            // Null means no current selection for the field.
            return null;
        }

        /// <summary>
        /// Sets the many of many selection.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="itemKey">The item key.</param>
        /// <param name="isSelected">if set to <c>true</c> [is selected].</param>
        public virtual void SetManyOfManySelection(String fieldName, String itemKey, Boolean isSelected) {
            // The first call for a field creates its list, so even a deselect leaves an empty
            // entry behind for that field.
            List<String> itemKeys = null;
            if (manyOfManySelections.ContainsKey(fieldName)) {
                itemKeys = manyOfManySelections[fieldName];
            } else {
                itemKeys = new List<String>();
                manyOfManySelections[fieldName] = itemKeys;
            }

            if (isSelected) {
                // Selecting an already selected key is ignored, so each key is stored at most
                // once.
                if (!itemKeys.Contains(itemKey)) {
                    itemKeys.Add(itemKey);
                }
            } else {
                // Deselecting a key that is not present does nothing.
                itemKeys.Remove(itemKey);
            }
        }

        /// <summary>
        /// Gets the many of many selections.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        protected IEnumerable<String> GetManyOfManySelections(String fieldName) {
            // A field that was never touched yields an empty sequence rather than throwing.
            if (manyOfManySelections.ContainsKey(fieldName)) {
                foreach (String itemKey in manyOfManySelections[fieldName]) {
                    yield return itemKey;
                }
            }
        }

        /// <summary>
        /// Gets the number of many of many selections.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
        protected int GetNumberOfManyOfManySelections(String fieldName) {
            // Zero for a field with no recorded selections.
            int numSelections = 0;
            if (manyOfManySelections.ContainsKey(fieldName)) {
                numSelections = manyOfManySelections[fieldName].Count;
            }
            return numSelections;
        }
    }
}
