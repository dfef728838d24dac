/*
 * Identifies a language by its code string. LanguageData saves the chosen code, sameLanguage
 * compares codes, and the default code is the system language name.
 */
using UnityEngine;

public class Language : MonoBehaviour
{
	public class LanguageData : BaseData
	{
		public string lang = string.Empty;
		protected override void dataStream ()
		{
			dataString(ref lang,"language",true);
		}
	}
	public string lang;

	public bool sameLanguage(Language language){
		if(language==null) return false;
		return lang == language.lang;
	}

	public static string defaultLanguage(){
		return Application.systemLanguage.ToString();
	}
}
