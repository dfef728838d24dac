using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Like the group, but reads entries from direct children instead of this object.
/// </summary>
public class InternationalizationNode : InternationalizationGroup
{
	protected override void start()
	{
		if (started) return;
		started = true;
		dictionary = new Dictionary<string, List<InternationalizationNamed>>();
		foreach (Transform child in transform)
			foreach (InternationalizationNamed latin in child.GetComponents<InternationalizationNamed>())
			{
				if (!dictionary.ContainsKey(latin.propertyName)) dictionary[latin.propertyName] = new List<InternationalizationNamed>();
				dictionary[latin.propertyName].Add(latin);
			}
	}
}
