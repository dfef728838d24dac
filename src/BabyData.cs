/// <summary>
/// The saved identity and looks of the baby (section "baby"). firstTooth and teethNextCouples use
/// -1 for a side not chosen yet (GrowthTooth picks it); weight is in kilograms.
/// </summary>
public class BabyData : BaseData
{
	public enum Entry
	{
		Weight,
	}

	public bool male = true;
	public int hairNumber = 0;
	public int eyeNumber = 0;
	// 0 white, 1 brown, any other value black.
	public int color = 0;
	public bool cap = false;
	public float[] deformations = new float[0];
	public float weight = 3.3f;
	public int daysForWeight = 0;
	public int firstTooth = -1;
	public int[] teethNextCouples = new int[0];
	public int deltaSeconds = 0;

	protected override void dataStream()
	{
		dataBool(ref male, "male", true);
		dataInt(ref hairNumber, "hair", true);
		dataInt(ref eyeNumber, "eyes", true);
		dataInt(ref color, "color", true);
		dataBool(ref cap, "cap", true);
		dataFloatArray(ref deformations, "deformations", true);
		dataFloat(ref weight, "weight", true);
		dataInt(ref daysForWeight, "daysForWeight", true);
		dataInt(ref firstTooth, "firstTooth", true);
		dataIntArray(ref teethNextCouples, "teeth", true);
		dataInt(ref deltaSeconds, "deltaSeconds", true);
	}

	public string ToString(Entry entry, SwapScene scene)
	{
		switch (entry) {
			case Entry.Weight:
				return weight.ToString("0.00");
		}

		return string.Empty;
	}
}
