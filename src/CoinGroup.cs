using UnityEngine;

/// <summary>
/// A spot where CoinGenerator may place a coin; at most one coin goes to the spots sharing a group.
/// </summary>
public class CoinGroup : MonoBehaviour
{
	public int group;
}
