using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/*
	questo formattatore aggiunge i break sulla lunghezza della linea.
	aiuto: existing breaks are done at "/n"
	given this is a subclass of FontFormatter, the raw data from the inspector is passed through rawText
*/

public class FontBreakFormatter : FontFormatter {
	// max width of each line, in pixels (of the device screen)
	public float maxWidth;
	// null textMesh, to calculate the bounds
	public TextMesh utilityText;
	// base height (i.e. the current ones in the pixel size on the GUICamera)
	public float baseHeight = 480;
	
	protected override void globalFilter () {
		Renderer renderer = utilityText.GetComponent<Renderer>();
		TextMesh realText = GetComponent<TextMesh>();
		
		HashSet<int> theBreaks = new HashSet<int>();
		HashSet<int> removals = new HashSet<int>();
		
		int lastBreak = 0;
		int currentBest = 0;
		
		int fixStart = 0;
		int fixStop = 0;
		
		// The measuring mesh copies every font setting so its bounds match the real text.
		utilityText.font = realText.font;
		utilityText.fontSize = realText.fontSize;
		utilityText.fontStyle = realText.fontStyle;
		utilityText.characterSize = realText.characterSize;
		utilityText.lineSpacing = realText.lineSpacing;
		utilityText.tabSize = realText.tabSize;
		utilityText.richText = realText.richText;
		
		// Starts at 1, so the first character can never become a break.
		for (int i = 1; i < chars.Count; i++) {
			SingleChar singleChar = chars[i];
			// forced break: reinitialize
			if (lastBreak == i) {
				currentBest = lastBreak + 1;
				continue;
			}
			
			// Measures the text from the last break up to but not including i.
			utilityText.text = setupText(chars.GetRange(lastBreak, i-lastBreak), false);
			
			float width = renderer.bounds.size.x;
			
			// Only plain whitespace, not tags, can become the break point.
			if (singleChar.tag == null && Char.IsWhiteSpace(singleChar.c)) {
				currentBest = i;
			}
			
			// The limit is scaled from device pixels to GUI camera units: maxWidth 300 on a 960
			// pixel high screen with baseHeight 480 gives 150.
			if (width > maxWidth/Screen.height*baseHeight) {
				if (Char.IsWhiteSpace(singleChar.c)) {
					// Overflowing whitespace is dropped instead of starting a line with it.
					removals.Add(i);
				} else {
					// Breaks at the last seen space; with no space yet, the point stays just after
					// the previous break.
					theBreaks.Add(currentBest);
					lastBreak = currentBest+1;
				}
			}
		}
		List<SingleChar> newChars = new List<SingleChar>();
		for (int i = 0; i < chars.Count; i++) {
			if (removals.Contains(i)) {
				// start and stop are shifted by the characters removed or inserted before them so
				// they keep pointing at the same text.
				if (start > i) {
					fixStart--;
				}
				if (stop > i) {
					fixStop--;
				}
				// A removed space where the line breaks is replaced by the newline.
				if (!theBreaks.Contains(i)) {
					continue;
				}
			} else {
				newChars.Add(chars[i]);
			}
			if (theBreaks.Contains(i)) {
				SingleChar sc = chars[i];
				// The break keeps the char's tag stack and only replaces the character with a
				// newline, added after the original one.
				sc.c = '\n';
				newChars.Add(sc);
				if (start > i) {
					fixStart++;
				}
				if (stop > i) {
					fixStop++;
				}
			}
		}
		chars = newChars;
		start += fixStart;
		stop += fixStop;
	}
}
