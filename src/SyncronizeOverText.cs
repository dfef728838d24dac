/*
 * Fills this object's TextMeshPro or TextMesh with the localized string for baseString. The
 * database comes from the enclosing SwapScene when one is found. Afterwards an attached resizeText
 * is asked to regenerate its rect.
 */
using UnityEngine;
using System.Collections;

public class SyncronizeOverText : MonoBehaviour {
	public InternationalizationBase database; 
	public SwapScene scene;
	public string baseString;
	public Language language;
	public string[] tags;
	public TextMesh textMesh = null;
	public bool upperCase;
	protected TMPro.TMP_Text textMeshPro;
	
	protected bool _updated = false;
	public bool updated{
		get{
			return _updated;
		}
		protected set{
			_updated = value;
		}
	}
	
	
	public void update () {
		// updated is raised even when no text can be set yet.
		updated = true;
		if(scene == null){
			scene = GetComponentInParent<SwapScene>();
		}
		if(scene != null){
			database = scene.internationalization;
		}
		if(database != null){
			// TextMeshPro is preferred. The TextMesh is fetched only when no TMP_Text component
			// exists.
			if(textMesh == null && textMeshPro == null){
				textMeshPro = GetComponent<TMPro.TMP_Text>();
				if(textMeshPro == null) textMesh = GetComponent<TextMesh>();
			}
			if(!string.IsNullOrEmpty(baseString)){
				var message = database.getValue (baseString, language, tags);
				if(upperCase) message = message.ToUpper();
				if(textMeshPro != null) textMeshPro.text = message;
				else if(textMesh != null) textMesh.text = message;
			}
			var r = GetComponent<resizeText>();
			if(r != null){
				r.generateRect(false);
			}
		}
	}
	
	protected void OnEnable(){
		StartCoroutine(enable());
	}
	
	protected IEnumerator enable(){
		// Repeats the update on three consecutive frames after the object is enabled.
		for(var i = 0; i < 3; i++){
			update();
			yield return null;
		}
	}
}
