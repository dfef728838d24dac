/*
 * Picks the active Language and forwards lookups to the highest-priority matching LanguageEntry on
 * the same object. The language comes from an explicit argument, then autoLanguage, then the saved
 * LanguageData code or the system language, and last an entry marked defaultLanguage. start runs
 * once, lazily, to read saved data and sort the entries, so every public call invokes it first.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(LanguageEntry))]
public class LanguageSelector : InternationalizationBase
{
	public string languageDataString = "language";
	public Language autoLanguage;

	protected bool started;
	protected LanguageEntry[] entries;
	protected Language defaultLang;
	protected Language.LanguageData languageData;

	protected void Start ()
	{
		start();
	}
	
	public Language getLanguage(string lang){
		foreach(Transform t in transform){
			Language l = t.GetComponent<Language>();
			// Languages are looked up among direct children only.
			if(l==null || l.lang!=lang) continue;
			return l;
		}
		return null;
	}

	/// <summary>
	/// Saves the code so it persists, then sets autoLanguage; an unknown code leaves autoLanguage
	/// null, so the saved code drives later selection.
	/// </summary>
	public void setupLanguage(string lang){
		start();
		if(languageData!=null){
			languageData.lang = lang;
			languageData.change();
		}
		autoLanguage = getLanguage(lang);
	}

	/// <summary>
	/// Runs once. A null or empty languageDataString means no saved language is read.
	/// </summary>
	protected void start(){
		if(started) return;
		started = true;
		if(!string.IsNullOrEmpty(languageDataString)){
			SwapScene s = SwapScene.GetScene(transform);
			if(s){
				languageData = s.data[languageDataString].data as Language.LanguageData;
			}
		}
		// With descending priority, a higher-priority entry wins when several match.
		entries = GetComponents<LanguageEntry>().OrderByDescending(x=>x.priority).ToArray();
		defaultLang = getLanguage(Language.defaultLanguage());
	}

	public Language currentLanguage(Language lang = null){
		start();
		if(lang!=null){
			return lang;
		}
		if(autoLanguage!=null){
			return autoLanguage;
		}
		string langName = Language.defaultLanguage();
		if(languageData!=null && languageData.lang!=null && languageData.lang!=string.Empty){
			langName = languageData.lang;
		}
		Language fallback = null;
		// Unlike entries, this scans the components in their own order. skipLanguage entries never
		// choose the language, and the last defaultLanguage entry seen becomes the fallback.
		foreach(LanguageEntry entry in GetComponents<LanguageEntry>()){
			if(entry.skipLanguage){
				continue;
			}
			if(entry.language.lang==langName) return entry.language;
			if(entry.defaultLanguage){
				fallback = entry.language;
			}
		}
		return fallback;
	}

	public override string getValue (string propertyName, Language lang, string[] tags)
	{
		lang = currentLanguage(lang);
		foreach(LanguageEntry l in entries){
			if(l.match(propertyName,lang,tags)){
				return l.getValue(propertyName,lang,tags);
			}
		}
		return null;
	}
	
	public override bool match (string propertyName, Language lang, string[] tags)
	{
		
		lang = currentLanguage(lang);
		foreach(LanguageEntry l in entries){
			if(l.match(propertyName,lang,tags)){
				return true;
			}
		}
		return false;
	}
	
	public override Material getFont (string propertyName, Language lang, string[] tags)
	{
		
		lang = currentLanguage(lang);
		foreach(LanguageEntry l in entries){
			if(l.match(propertyName,lang,tags)){
				return l.getFont(propertyName,lang,tags);
			}
		}
		return null;
	}
}
