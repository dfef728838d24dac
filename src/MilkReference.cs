/*
 * Start and Update are empty, and the component holds no state.
 */
using UnityEngine;

public class MilkReference : MonoBehaviour {
    void Start() {
	}

    void Update() {
	}
}
