/*
 * Empty abstract base. Each parameter component derives from it and overrides ToString.
 */
using UnityEngine;

public abstract class InternationalizationStringParameter : MonoBehaviour
{
}
