/*
 * Gathers the named translation components on its own GameObject, keyed by propertyName, and
 * answers for any of them. start builds the table lazily, and match and genericParameters call it
 * first. Each query tries entries in registration order, and the first entry that matches answers.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(InternationalizationBase))]
public class InternationalizationGroup : InternationalizationBase
{
	protected Dictionary<string, List<InternationalizationNamed>> dictionary;
	protected bool started = false;
	/// <summary>
	/// The started flag makes this run once, so repeated calls keep the first table.
	/// </summary>
	protected virtual void start()
	{
		if (started) return;
		started = true;
		dictionary = new Dictionary<string, List<InternationalizationNamed>>();
		foreach (InternationalizationNamed named in GetComponents<InternationalizationNamed>())
		{
			// Several components may share a propertyName. They are kept in the order
			// GetComponents returns them, and that order decides which one wins.
			if (!dictionary.ContainsKey(named.propertyName)) dictionary[named.propertyName] = new List<InternationalizationNamed>();
			dictionary[named.propertyName].Add(named);
		}
	}
	public override string getValue(string propertyName, Language language, string[] tags)
	{
		return genericParameters(propertyName, language, tags).value;
	}
	public override Material getFont(string propertyName, Language language, string[] tags)
	{
		// Uses the font of the first matching entry, or the first registered entry when none
		// match.
		foreach (InternationalizationNamed i in dictionary[propertyName]) if (i.match(propertyName, language, tags)) return i.getFont(propertyName, language, tags);
		return dictionary[propertyName][0].getFont(propertyName, language, tags);
	}
	public override bool match(string propertyName, Language language, string[] tags)
	{
		start();
		// A property with no registered entry simply does not match.
		if (!dictionary.ContainsKey(propertyName)) return false;
		foreach (InternationalizationNamed i in dictionary[propertyName]) if (i.match(propertyName, language, tags)) return true;
		return false;
	}
	public override InternationalizationBase.Parameters genericParameters(string propertyName, Language language, string[] tags)
	{
		start();
		foreach (InternationalizationNamed i in dictionary[propertyName])
		{
			Parameters parameters = i.genericParameters(propertyName, language, tags);
			if (parameters.match) return parameters;
		}
		// When nothing matches, the first entry's own result is returned, so the returned match
		// flag is false.
		return dictionary[propertyName][0].genericParameters(propertyName, language, tags);
	}
}
