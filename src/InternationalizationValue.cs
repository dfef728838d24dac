/*
 * A localization node that always matches and formats propertyValue with the ToString results of
 * its parameters. With getFromInternationalization set, the formatted text is then used as a key
 * into the scene's internationalization.
 */
using UnityEngine;

public class InternationalizationValue : InternationalizationNamed
{
	public string propertyValue;
	public InternationalizationStringParameter[] parameters;
	public bool getFromInternationalization;
	public bool newPage;

	protected SwapScene scene;
	
	public override string getValue (string pName, Language language,  string[] tags){
		if(scene==null && getFromInternationalization){
			scene = SwapScene.GetScene(transform);
		}
		string text = propertyValue;
		if(parameters!=null && parameters.Length>=1){
			// Parameters are evaluated on each call, so the values shown stay current; with none,
			// propertyValue is returned unformatted, braces included.
			object[] parametri = System.Array.ConvertAll(parameters,x=>x.ToString());
			text = string.Format(propertyValue, parametri);
		}
		if(getFromInternationalization){
			return scene.internationalization.getValue(text, language, tags);
		}
		return text;
	}

	public override bool match (string pName, Language language, string[] tags)
	{
		return true;
	}

	public override string ToString ()
	{
		return getValue(null,null,null);
	}
	
	public void changeScene(SwapScene newScene){
		scene = newScene;
	}

	public override Parameters genericParameters (string propertyName, Language language, string[] tags)
	{
		Parameters p = base.genericParameters (propertyName, language, tags);
		p.newPage = newPage;
		return p;
	}
}
