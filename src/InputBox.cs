/*
 * Draws a single-line text field with the skin's style on every GUI pass, keeps keyboard focus on
 * it and stores the edits in text.
 */
using UnityEngine;

public class InputBox : MonoBehaviour {
	public GUISkin style;
	public Rect position;
	public string text = string.Empty;

	void OnGUI(){
		GUI.SetNextControlName("inputField");
		text = GUI.TextField(position, text,style.textField);
		GUI.SetNextControlName("MyTextField");
		GUI.FocusControl("inputField");
	}
}
