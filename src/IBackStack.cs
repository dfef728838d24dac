/// <summary>
/// A single back operation whose bool result reports its outcome to callers.
/// </summary>
public interface IBackStack {
	bool back();
}
