using System;

/// <summary>
/// The saved progress of the baby (section "babyStatus"): points, age since creationTime, the
/// growth clock and the birthday flag. A new baby is created now, with its growth clock at zero.
/// </summary>
public class BabyStatusData : BaseData
{
	public enum Entry
	{
		Days,
		ParentPoints,
		HappyPoints,
		Points,
	}

	public int parentPoints = 0;
	public int happyPoints = 0;
	public DateTime creationTime = DateTime.Now;
	public DateTime lastGrowthCalculated;
	public bool hadBirthday = false;
	// Not saved: the GenerateChildren of the current scene, told to recount the gifts earned with
	// parentPoints on each save.
	public GenerateChildren generateChildren;

	public BabyStatusData()
	{
		lastGrowthCalculated = creationTime;
	}

	public int points
	{
		get { return parentPoints + happyPoints; }
	}

	protected override void dataStream()
	{
		dataInt(ref parentPoints, "parentPoints", true);
		dataInt(ref happyPoints, "happyPoints", true);
		dataDateTime(ref creationTime, "creationTime", true);
		// Moves every minute, so on its own it does not ask for a cloud upload.
		dataDateTime(ref lastGrowthCalculated, "lastGrowthCalculated", false);
		dataBool(ref hadBirthday, "hadBirthday", true);

		// updateGifts saves the objects data, which comes back here; its updating flag stops the
		// loop.
		if (!loading && generateChildren != null)
			generateChildren.updateGifts();
	}

	public string dataString(Entry entry, SwapScene scene)
	{
		switch (entry) {
			case Entry.Days:
				return (DateTime.Now - creationTime).Days.ToString();
			case Entry.ParentPoints:
				return parentPoints.ToString();
			case Entry.HappyPoints:
				return happyPoints.ToString();
			case Entry.Points:
				return points.ToString();
		}

		return string.Empty;
	}
}
