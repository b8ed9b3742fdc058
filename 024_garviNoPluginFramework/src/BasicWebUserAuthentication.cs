using System;

namespace garviNo.PluginFramework {
	/// <summary>
	/// Can be used by those plugins which communicate with a web service using basic web security via url, username and password.
	/// </summary>
	[Serializable]
	public class BasicWebUserAuthentication : IPluginUserAuthentication {
        /// <summary>
        /// Initializes a new instance of the <see cref="BasicWebUserAuthentication"/> class.
        /// </summary>
        public BasicWebUserAuthentication() {
        }

		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		/// <value>The URL.</value>
		[PluginUI(Label = "Server URL", IsRequired = true)]
		public Uri Url { get; set; }

		/// <summary>
		/// Gets or sets the username.
		/// </summary>
		/// <value>The username.</value>
		[PluginUI(Label = "Username", IsRequired = true)]
		public String Username { get; set; }

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		[PluginUI(Label = "Password", IsRequired = true)]
		public String Password { get; set; }

		/// <summary>
		/// Gets or sets the authentication token returned from the web service.
		/// </summary>
		/// <value>The authentication token.</value>
		public String AuthToken { get; set; }

		#region IPluginUser Members

		/// <summary>
		/// Gets or sets the plugin.
		/// </summary>
		/// <value>The plugin.</value>
		public IPlugin Plugin { get; set; }

		#endregion

	}


}
