/*
 * Builds a phrase by formatting the base string with each parameter's value, all resolved for the
 * same property, language and tags. It matches only when the base and every parameter match.
 */
using UnityEngine;

public class LanguagePhrase : InternationalizationNamed
{

	public InternationalizationBase baseString;
	public InternationalizationBase[] parameters;

	public override string getValue (string propertyName, Language language, string[] tags)
	{
		string str = baseString.getValue(propertyName,language,tags);
		string[] values = new string[parameters.Length];
		for(int i=0;i<parameters.Length;i++){
			values[i]=parameters[i].getValue(propertyName,language,tags);
		}
		// Placeholders {0}, {1} and so on take the parameters in order.
		return string.Format(str,values);
	}

	public override bool match (string propertyName, Language language, string[] tags)
	{
		if(!baseString.match(propertyName,language,tags)) return false;
		foreach(InternationalizationBase i in parameters){
			if(!i.match(propertyName,language,tags)) return false;
		}
		return true;
	}
}
