/*
 * Base for translation entries identified by propertyName. Its font is the assigned material,
 * whatever the arguments.
 */
using UnityEngine;

public abstract class InternationalizationNamed : InternationalizationBase
{
		public string propertyName, comment;
		public override Material getFont(string propertyName, Language language, string[] tags)
		{
			return font;
		}
}
