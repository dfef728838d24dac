using UnityEngine;
using Utilities;

/// <summary>
/// The baby walker; its box marks the floor space that placed objects must keep free.
/// </summary>
public class WalkerInGame : MonoBehaviour
{
	public new BoxCollider collider;

	public RotableRect flatCollider
	{
		get
		{
			return collider.flat();
		}
	}
}
