using System;
using System.Collections.Generic;

namespace SteamPunkMessaging {
    /// <summary>
    /// Sent out to request a list of available plugins
    /// </summary>
    public class AvailablePluginsMessage : garviNo.Cornerstone.Messaging.Message {
        /// <summary>
        /// Initializes a new instance of the <see cref="AvailablePluginsMessage"/> class.
        /// </summary>
        public AvailablePluginsMessage() {
            // Both lists start empty rather than null, so handlers can add to them or enumerate
            // them without a null check.
            AvailablePlugins = new List<AvailablePlugin>();

            // User settings fields travel with the plugin list so the reply carries everything the
            // settings screen needs in one message.
            UserSettingsFields = new List<garviNo.PluginFramework.PluginDataField>();
        }

        /// <summary>
        /// Gets or sets the available plugins.
        /// </summary>
        /// <value>The available plugins.</value>
        public List<AvailablePlugin> AvailablePlugins { get; set; }

        /// <summary>
        /// Gets or sets the user settings fields.
        /// </summary>
        /// <value>The user settings fields.</value>
        public List<garviNo.PluginFramework.PluginDataField> UserSettingsFields { get; set; }
    }

    /// <summary>
    /// Contains information about an available plugin
    /// </summary>
    public class AvailablePlugin {
        /// <summary>
        /// Initializes a new instance of the <see cref="AvailablePlugin"/> class.
        /// </summary>
        public AvailablePlugin() {
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AvailablePlugin"/> is active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        public bool Active { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the, used to attach a dongle or AP to a denominator
        /// </summary>
        /// <value>The short name if exists, if not should be equal to name</value>
        public string ShortName { get; set; }

        /// <summary>
        /// Gets or sets the large logo URL.
        /// </summary>
        /// <value>The large logo URL.</value>
        public string LargeLogoUrl { get; set; }

        /// <summary>
        /// Gets or sets the small logo URL.
        /// </summary>
        /// <value>The small logo URL.</value>
        public string SmallLogoUrl { get; set; }

        /// <summary>
        /// Gets or sets the Capabilities of this plugin
        /// </summary>
        public List<garviNo.PluginFramework.PluginCapability> Capabilities { get; set; }
    }
}
