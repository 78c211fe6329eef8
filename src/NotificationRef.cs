public class NotificationRef : ReferenceItem {
	
	/// <summary>
	/// xml if for notification banner caption
	/// </summary>
	public string messageId;
	/// <summary>
	/// Resolved from messageId on every read; the setter ignores values.
	/// </summary>
	public string message { 
		get { return Zenmetor.Localization.Strings.GetString( messageId); }
		private set {}
	}

	/// <summary>
	/// day number since last active day
	/// </summary>
	public int daysPassed;
	
	public NotificationRef (string id) : base(id) {}

}
