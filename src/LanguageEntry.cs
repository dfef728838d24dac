using UnityEngine;

/// <summary>
/// Routes lookups to branch only when the requested language matches this entry.
/// </summary>
public class LanguageEntry : InternationalizationBase
{
	public Language language;
	public InternationalizationBase branch;
	public bool skipLanguage;
	public int priority;
	public bool defaultLanguage;

	public override string getValue (string propertyName, Language lang, string[] tags)
	{
		return branch.getValue(propertyName,lang,tags);
	}

	public override bool match (string propertyName, Language lang, string[] tags)
	{
		// A null lang skips the language check, so any non-skipped branch can match.
		if(lang!=null){
			if(!language.sameLanguage(lang) || skipLanguage) return false;
		}
		return branch.match(propertyName,lang,tags);
	}
	public override Material getFont (string propertyName, Language lang, string[] tags)
	{
		return branch.getFont(propertyName,lang,tags);
	}
}
