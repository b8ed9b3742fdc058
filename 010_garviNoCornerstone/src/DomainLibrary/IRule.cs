namespace garviNo.Cornerstone.DomainLibrary
{
	/// <summary>
	/// A named rule; Name is used as a message key rather than as display text.
	/// </summary>
	public interface IRule
	{
		/// <summary>
		/// This becomes the message associated with the broken rule.  You should use the IClientMessageAssets.GetClientMessageText implementation to provide the
		/// literal text.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Further detail about the rule, kept apart from the message key held in Name.
		/// </summary>
		string Description { get; }
	}
}
