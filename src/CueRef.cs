/// <summary>
/// Holds cue reference data; title and description look up their text ids in the localization
/// strings on every read, and their setters do nothing.
/// </summary>
public class CueRef : ReferenceItem {
	public int number;
	public string dialogId;
	public string mapTriggerId;
	public string completedMissionId;
	public string unlockedMissionId;
	
	public CueSide side;
	public string icon;
	public string titleId;
	public string descriptionId;

	public string title {
		get { return Zenmetor.Localization.Strings.GetString( titleId); }
		private set {}
	}
	
	public string description {
		get { return Zenmetor.Localization.Strings.GetString( descriptionId); }
		private set {}
	}

	public CueRef (string id) : base(id) {
	}
}
