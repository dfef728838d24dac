using System;

/// <summary>
/// App-level settings and flags (section "game"). A new save starts with the tutorial to play, no
/// account yet, music and cloud sync on and shadows off. The device-only settings, which
/// DataSync.forceUpdate keeps across a remote overwrite, are streamed without marking a change, so
/// they never cause an upload on their own.
/// </summary>
public class GameData : BaseData
{
	public bool withAccount = false;
	public bool withTutorial = true;
	public bool withMusic = true;
	public bool autoSync = true;
	public bool withShadows = false;
	public DateTime backup1;
	public DateTime backup2;
	public DateTime lastBackup;

	protected override void dataStream()
	{
		dataBool(ref withAccount, "withAccount", true);
		dataBool(ref withTutorial, "withTutorial", true);
		dataBool(ref withShadows, "withShadows", true);
		dataBool(ref withMusic, "withMusic", false);
		dataBool(ref autoSync, "autoSync", false);
		dataDateTime(ref backup1, "backup1", false);
		dataDateTime(ref backup2, "backup2", false);
		dataDateTime(ref lastBackup, "lastBackup", false);
	}
}
