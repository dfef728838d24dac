/*
 * Chair prefab parts: rocker value, baby anchor, rocking clip and coins.
 */
using UnityEngine;

public class RockingChairInGame : MonoBehaviour {
    public int rocker;
    
    public Transform babyPosition;
    
    public Animation rockingAnimation;
    
    public RockingChairCoin[] coins;
}
