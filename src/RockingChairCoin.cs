/*
 * Placement data anim uses to decide when rocking reaches this coin.
 */
using UnityEngine;

public class RockingChairCoin : MonoBehaviour {
    public bool front;
    
    public float coinPosition = 0.9f;
}
