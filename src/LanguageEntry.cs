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
		// A null lang or skipLanguage skips the language check, so the branch can match in any language.
		if(lang!=null && !skipLanguage){
			if(!language.sameLanguage(lang)) return false;
		}
		return branch.match(propertyName,lang,tags);
	}
	public override Material getFont (string propertyName, Language lang, string[] tags)
	{
		return branch.getFont(propertyName,lang,tags);
	}
}
