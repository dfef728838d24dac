/*
 * An empty MonoBehaviour that has no fields and no methods.
 */
using UnityEngine;

public class SlotAction : MonoBehaviour
{
}
