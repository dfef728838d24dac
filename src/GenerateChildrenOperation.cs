/*
 * Base for one-shot setup steps that the generators run through operate.
 */
using UnityEngine;

public abstract class GenerateChildrenOperation : MonoBehaviour
{
    public abstract void operate();
}
