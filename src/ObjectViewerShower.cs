/*
 * Loads a preview model from Resources under this object on demand and destroys it again. init
 * builds the resource path from the ConnectedPrefab names and the path fields, and picks the
 * parent transform. loadPreview instantiates the resource there with an identity local transform
 * and copies this object's layer onto the whole new hierarchy.
 */
using UnityEngine;


[RequireComponent(typeof(ConnectedPrefab))]
public class ObjectViewerShower : MonoBehaviour {
	public string dirPath = "";
	public string completePath = "";
	public string extraPath;
	
	protected GameObject obj;
	
	public bool transformEredity = true;

	protected bool initialized =false;
	protected string path = "";
	protected Transform parent = null;
	protected ObjectViewerInfo info;

	protected void init(){
	  	if(initialized) return; 
		var baseConnectedPrefab =  GetComponent<ConnectedPrefab>();
   		// baseName takes precedence over prefabName. dirPath is then prefixed with a slash, and
   		// completePath, when set, replaces the whole result. dirPath "toys", baseName "ball" and
   		// extraPath "_big" give toys/ball_big.
   		if(baseConnectedPrefab.baseName != "")
   		    path = baseConnectedPrefab.baseName + extraPath;
   		else	
   			path = baseConnectedPrefab.prefabName + extraPath;
		if(dirPath != "")
			path = dirPath + "/" + path;
		if(completePath != "")
			path = completePath;
		if(transformEredity)
			parent = transform.GetChild(0);
		else
			parent = transform;
		info = GetComponent<ObjectViewerInfo>();
	}
	
	protected void changeLayer(Transform t){
		// Recurses through every descendant so the whole preview renders on this object's layer.
		t.gameObject.layer = gameObject.layer;
		foreach(Transform ch in t){
			changeLayer(ch);
		}
	}
	
	public bool isLoaded(){
		return obj != null;
	}
	
	public void loadPreview(ObjectViewer viewer = null){
		// Does nothing while a preview is loaded, so repeated calls never stack copies.
		if(obj != null)	return;
		init();

 		obj = (GameObject) Instantiate(Resources.Load(path));
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		changeLayer(obj.transform);
		if(viewer != null){
			viewer.setupMaterial(info, null);
		}
	}
	
	public void unloadPreview(){
		if(obj == null) return; 
      	init();
      	Destroy(obj);
		obj = null;
	}
}
