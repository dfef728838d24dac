/*
 * Defines the lookup contract shared by translation components: whether a property matches, its
 * text, and its font. genericParameters bundles the match result and the text into one struct.
 */
using UnityEngine;

public abstract class InternationalizationBase : MonoBehaviour
{
	public Material font;
	/// <summary>
	/// Result of one lookup. internationalizationComponent records which component produced it, so
	/// a group can report the entry that answered.
	/// </summary>
	public struct Parameters
	{
		public bool match;
		public string value;
		public bool newPage;
		public InternationalizationBase internationalizationComponent;
	}
	public abstract string getValue(string propertyName, Language language = null, string[] tags = null);
	public abstract bool match(string propertyName, Language language = null, string[] tags = null);
	/// <summary>
	/// The text is fetched only after a positive match; otherwise value stays null. newPage is
	/// always false here.
	/// </summary>
	public virtual Parameters genericParameters(string propertyName, Language language = null, string[] tags = null)
	{
		Parameters parameters = new Parameters();
		parameters.match = match(propertyName, language, tags);
		parameters.value = parameters.match ? getValue(propertyName, language, tags) : null;
		parameters.newPage = false;
		parameters.internationalizationComponent = this;
		return parameters;
	}
	public abstract Material getFont(string propertyName, Language language, string[] tags);
}
