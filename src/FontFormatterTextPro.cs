using UnityEngine;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/* formattatore di testo, animato o meno, con la possibilità di mostrare subito tutto il contenuto
 * è possibile inserire una freccia finale, come sprite di indice arrowNumbers[arrowNumber]
*/

public class FontFormatterTextPro : FontFormatterBase {
	// struttura per il risultatpo della split string
	public struct SplitData {
		public string first;
		public string last;
	}
	
	// animazione
	public SkipFontAnimation anim;
	// textmesh
	protected TMP_Text textMesh;
	// scrittura animata carattere per carattere
	public bool teleType;
	
	// valori dell'arrow
	public int[] arrowNumbers;
	// arrow attiva
	public int continueArrow;
	
	// tempo per ogni carattere
	public float characterTime = 0.01f;
	// tempo per la freccia
	public float arrowTime = 0.02f;
	
	public override Color textColor {
		get {
			if (textMesh == null) {
				textMesh = GetComponent<TMP_Text>();
			}
			return textMesh.color;
		}
		set {
			if (textMesh == null) {
				textMesh = GetComponent<TMP_Text>();
			}
			textMesh.color = value;
		}
	}
	
	protected void init() {
		if (textMesh == null) {
			textMesh = GetComponent<TMP_Text>();
		}
	}

	public override string rawText {
		get {
			init();
			return textMesh.text;
		}
		set {
			init();
			textMesh.text = getText(value);
			// Restarts the typewriter on every new text; the coroutine is started by name so it
			// can be stopped by name.
			StopCoroutine("animation");
			if (teleType) {
				StartCoroutine("animation");
			}
		}
	}
	
	public string arrowString {
		get {
			// arrowNumber must be a valid index into arrowNumbers.
			return String.Format("<sprite={0}>", arrowNumbers[arrowNumber]);
		}
	}
	
	protected string getText(string str) {
		if (addArrow) {
			return str+arrowString;
		} else {
			return str;
		}
	}
	
	protected IEnumerator animation() {
		init();
		// Forces layout now so characterCount matches the new text.
		textMesh.ForceMeshUpdate();
		int total = textMesh.textInfo.characterCount;
		float startTime = Time.time;
		
		textMesh.maxVisibleCharacters = 0;
		for (int i = 1; i <= total; i++) {
			int normalNumber = total;
			if (addArrow) {
				normalNumber--;
			}
			// Times are absolute from startTime, so a late frame does not delay later chars.
			// Example: 10 chars with arrow, 0.01 each, arrow 0.02: the last shows at 9*0.01+0.02 =
			// 0.11 s.
			float endTime = Math.Min(i, normalNumber)*characterTime;
			if (addArrow && i == total) {
				endTime += arrowTime;
			}
			float deltaTime = endTime - (Time.time - startTime);
			if (deltaTime > 0) {
				yield return new WaitForSeconds(deltaTime);
			}
			textMesh.maxVisibleCharacters = i;
		}
		showAll();
	}
	
	public override void showAll() {
		init();
		StopCoroutine("animation");
		if (anim != null) {
			// Tells the animation component the reveal is done, whether finished or skipped.
			anim.finished = true;
		}
		textMesh.maxVisibleCharacters = textMesh.textInfo.characterCount;
	}
	
	protected void OnEnable() {
		// Coroutines stop when the object is disabled, so the reveal restarts on enable.
		StopCoroutine("animation");
		if (teleType) {
			StartCoroutine("animation");
		}
	}
	
	// splitta la stringa in pagine e partecipazioni
	public SplitData splitInPage(string str) {
		SplitData res;
		res = new SplitData();
		if (textMesh == null) {
			textMesh = GetComponent<TMP_Text>();
		}
		string old = textMesh.text;
		
		res.first = str;
		res.last = string.Empty;
		textMesh.text = getText(res.first);
		textMesh.ForceMeshUpdate();
		
		// Words are split on whitespace and wordInfo is read by the same index, assuming both
		// agree on word count.
		string[] words = str.Split();
		
		LinkedList<string> firstWords = new LinkedList<string>();
		for (int i = 0; i < words.Length; i++) {
			// Keeps the words that end within the first page, and always the first word.
			if (i > 0 && textMesh.textInfo.wordInfo[i].lastCharacterIndex > textMesh.textInfo.pageInfo[0].lastCharacterIndex) {
				break;
			}
			firstWords.AddLast(words[i]);
		}
		if (textMesh.textInfo.pageCount != 1) {
			// the continue arrow here:
			int oldArrow = arrowNumber;
			arrowNumber = continueArrow;
			
			res.first = String.Join(" ", firstWords.ToArray());
			textMesh.text = getText(res.first);
			textMesh.ForceMeshUpdate();
			// Drops trailing words until the text fits one page with the continue arrow; a single
			// word that cannot fit stays alone on the page.
			while (textMesh.textInfo.pageCount != 1 && firstWords.Count > 1) {
				firstWords.RemoveLast();
				res.first = String.Join(" ", firstWords.ToArray());
				textMesh.text = getText(res.first);
				textMesh.ForceMeshUpdate();
			}
			// Words removed from the first page start the rest, joined by single spaces.
			res.last = String.Join(" ", words.Skip(firstWords.Count).ToArray());
			arrowNumber = oldArrow;
		}
		// Restores the previous text; splitting leaves the display unchanged.
		textMesh.text = old;
		return res;
	}
}
