/*
 * Activates its elements only when the viewer's next central object carries an ObjectViewerInfo
 * whose index matches this one, and deactivates them otherwise.
 */
using UnityEngine;

public class OverlayTextShower : MonoBehaviour {
	public string index;
	public GameObject[] elements;
	protected void setupOverlayText(ObjectViewer viewer){
		ObjectViewerInfo nextObj = viewer.nextCentralObject < 0 ? null : viewer.objectsToExpand.list[viewer.nextCentralObject].GetComponent<ObjectViewerInfo>();
		// A negative nextCentralObject means there is no next object, and the elements are then
		// left as they are.
		if(viewer.nextCentralObject >= 0){
			foreach(GameObject go in elements)
				go.SetActive(nextObj.index == index);
		}
	}
}
