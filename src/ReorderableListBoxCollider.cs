/*
 * Closes ReorderableList over BoxCollider, giving a concrete, non-generic component type.
 */
using UnityEngine;

public class ReorderableListBoxCollider: ReorderableList<BoxCollider>
{}
