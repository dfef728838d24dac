/*
 * Works like the group, but builds its table from the named components on its direct children
 * instead of its own GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class InternationalizationNode : InternationalizationGroup
{
	protected override void start()
	{
		if (started) return;
		started = true;
		dictionary = new Dictionary<string, List<InternationalizationNamed>>();
		// Iterating a Transform visits only immediate children. Deeper descendants and this object
		// are skipped.
		foreach (Transform child in transform)
			foreach (InternationalizationNamed named in child.GetComponents<InternationalizationNamed>())
			{
				if (!dictionary.ContainsKey(named.propertyName)) dictionary[named.propertyName] = new List<InternationalizationNamed>();
				dictionary[named.propertyName].Add(named);
			}
	}
}
