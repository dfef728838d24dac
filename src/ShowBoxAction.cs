/*
 * On an ActionSelected message, shows the box only when the cached SelectableText is activated.
 */
using UnityEngine;

[RequireComponent(typeof(SelectableText))]
public class ShowBoxAction : MonoBehaviour {

	public TextBoxShower box;
	protected SelectableText text;

	protected void ActionSelected() {
		if(text==null)
			text = GetComponent<SelectableText>();
		if(text.activated)
			box.show();
	}
}
