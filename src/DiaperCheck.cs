using UnityEngine;

/// <summary>
/// On the baby: whether its diaper is dirty, shown with the dirty texture, and the diaper
/// objective it belongs to (both set by ObjectiveDiaper.setupDiaper). Once that objective is done,
/// the diaper has been changed and is clean again.
/// </summary>
public class DiaperCheck : MonoBehaviour
{
	public Renderer[] renderers;
	public Texture cleanTexture, dirtyTexture;

	protected bool _dirty;

	public ObjectiveDiaper objective { get; set; }

	public bool dirty
	{
		get { return _dirty; }
		set {
			_dirty = value;
			foreach (Renderer r in renderers)
				r.material.mainTexture = value ? dirtyTexture : cleanTexture;
		}
	}

	protected void Update()
	{
		if (_dirty && objective != null && objective.done)
			dirty = false;
	}
}
