using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/*
	questo formattatore crea un set di tags personalizzato per avere una formattazione consistente tra oggetti
	da unity dovrebbero essere sempre tutti aperti e chiusi correttamente
	
	per l'utilizzo, non modificare i tag, e passare il loro valore a rawText
	altrimenti creare un nuovo oggetto Tag (vicino alla fine del file) e aggiungerlo al SingleChar; andrà quindi aggiunto in setupText
*/

[RequireComponent(typeof(TextMesh))]
public class FontFormatter : FontFormatterBase  {
	
	// questa realmente non dovrebbe servire, ed evito di usarla
	public bool baseQuadStringEmpty;
	
	// per non formattare l'oggetto e lasciarlo stare così
	public bool skipFormatting;
	
	// passare un oggetto con 1) materiale base (la prima riga dello sprite usato) L'altezza deve essere la dimesione totale del glyph (prima riga dello sprite) + 1 pixel
	// esempio: [font].material
	// 			[font]materialWithArrow
	//			[font]materialWithStrongArrow
	//			[font]materialWithVeryInfiniteArrow
	// override con prima per vero o per sbagliato 
	public Material[] arrowMaterials;
	
	// assegnare al momento dell'write è più rapido, ma può avere dei conflitti [se possibile, evitare]
	public bool fastSetup;
	
	// testo base
	public string baseText;
	
	// moltiplicatore delle immagini rispetto alla fontsize
	public float imageMultiplier = .5f;
	
	// colore di default per l'outline del testo
	public string outlineDefaultColor = "black";
	// colore di default per il testo, finchè non viene cambiato da uno dei tag (tenere vuoto per usare il colore del testmesh)
	public string defaultColor = "white";
	
	// stringa corrente passata da rawText
	protected string currentRawText;
	// outline
	protected string _outline;
	// restituisce il testo convertito in stringa di unity
	protected string _text;
	// catch del textmesh
	protected TextMesh textMesh;
	// indice iniziale, -1 per tutto alla fine
	protected int start;
	// indice finale, -1 per tutto alla fine
	protected int stop;
	// indica se la formattazione della stringa visibile è fatta (visto che ha un costo di tempo)
	protected bool complete;
	// caratteri
	protected List<SingleChar> chars;
	// pritority queue
	protected Stack<Tag> localTags;
	
		// singolo carattere del gioco, con annessi dati di meta data
	protected struct SingleChar {
		/// <summary>
		/// Either c or tag is meaningful: a literal tag entry prints the tag in place of the
		/// character.
		/// </summary>
		public char c; // carattere di unicode
		public Tag? tag; // tag, al momento o eliminato o aggiunto
		public int validTags; // indica la quantita di tag validi del livello precedente, serve a far scrivere meno, ma bisognerebbe ricomporre tutti i tag: quindi conviene lasciarlo così
		/// <summary>
		/// A copy of the open-tag stack when this char was read, so each char can rebuild its
		/// formatting alone.
		/// </summary>
		public Stack<Tag> tags; // tag al momento attivi, ordinati come la pila (dall'ultimo a cadere, al primo)
		
		public string ToString() {
			if (tag == null) {
				return c.ToString();
			} else {
				return tag.Value.ToString();
			}
		}
	}
	
		// struttura per il tag
	protected struct Tag {
		public OpenClose openClose; // indica se questo è un tag di apertura, chiusura, o literal (un tag di quelli speciali che non hanno chiusura)
		public string name; // nome del tag
		public string sep; // separatore del nome del tag
		public string attributes; // contenuto del tag
		
		public enum OpenClose {Open, Close, Literal};
		
		public string ToString(OpenClose oc) {
			string st = "<";
			string end = ">";
			
			switch (oc) {
				case OpenClose.Close: st += "/"; break;
				// Literal tags render as self-closing, with their attributes.
				case OpenClose.Literal: end = "/>"; break;
				default: break;
			}
			if (oc == OpenClose.Close) {
				// Closing tags carry no separator or attributes.
				return st + name + end;
			} else {
				return st + name + sep + attributes + end;
			}
		}
		
		public string ToString() {
			return ToString(openClose);
		}
	}
	
	// aggiunge tag di apertura, chiusura
	protected string openCloseTags(Stack<Tag> olds, Stack<Tag> news, int n, bool outline, bool ending = false) {
		// The first n tags of each stack are skipped as already open and shared with the previous
		// char.
		string res = string.Empty;
		int toSkip = n;
		foreach (Tag t in olds) {
			if (toSkip > 0) {
				toSkip--;
				continue;
			}
			// Old tags are prepended so they close in reverse opening order.
			res = openCloseFilteredTag(t, false, outline, ending)+res;
		}
		// With nothing open before, every new tag must be opened, so no tag is skipped.
		if (olds.Count == 0) {
			toSkip = 0;
		} else {
			toSkip = n;
		}
		foreach (Tag t in news) {
			if (toSkip > 0) {
				toSkip--;
				continue;
			}
			res += openCloseFilteredTag(t, true, outline, ending);
		}
		return res;
	}
	
	// stringa della freccia finale
	protected virtual string arrow() {
		return "<image 1/>";
	}
	
	public override string rawText {
		get {
			return currentRawText;
		}
		set {
			currentRawText = value;
			// currentRawText keeps the text without the arrow, so reading rawText back never
			// doubles it.
			if (addArrow) {
				value += arrow();
			}
			
			// inizializzo tutto
			chars = new List<SingleChar>();
			bool idle = false; // indica se c'è un tag non di apertura/chiusura ma speciale in atto
			bool tagStart = false; // indica se ho iniziato ma non concluso l'apertura/chiusura di un tag corrente in un tag
			bool firstCharacter = true; // il primo pezzo di testo è latente nei tag? indica se è il primo personaggio della stringa se idle è falso o succcessivo al tag se è vero.
			int validTags = 0; // numero di tag valido dal tag successivo
			string tagString = string.Empty; // stringa sostituita nel tag
			string tagSep = string.Empty; // stringa sostituita nel tag
			string tagAtt = string.Empty; // stringa sostituita nel tag
			Stack<Tag> tags = new Stack<Tag>(); // stack di tag
			bool isLiteral = false;
			
			// ciclo i tag
			for (int i = 0; i < value.Length; i++) {
				char c = value[i];
				SingleChar sc;
				sc.tag = null;
				sc.c = c;
				// Each char gets its own stack copy; later pushes and pops do not change earlier
				// chars.
				sc.tags = new Stack<Tag>(tags);
				sc.validTags = validTags;
				
				// char normali
				if (!idle && !tagStart && c != '<') {
					chars.Add(sc);
					validTags = tags.Count;
					continue;
				}
				
				// negli attributi, controllo se è un tag di chiusura
				if (!idle && tagStart && c == '/') {
					// A slash after the separator marks the tag as literal (self-closing).
					firstCharacter = true;
					continue;
				}
				
				// inizio di tag speciale
				if (c == '<') {
					// A second '<' while a tag name is being read keeps the first '<' as a char
					// and restarts the name.
					if (idle) {
						chars.Add(sc);
					}
					tagString = string.Empty;
					tagAtt = string.Empty;
					tagSep = string.Empty;
					tagStart = false;
					firstCharacter = false;
					idle = true;
					isLiteral = false;
					continue;
				}
				
				// chiusura di tag speciale
				if (c == '>') {
					Tag t;
					t.name = tagString;
					t.attributes = tagAtt;
					t.sep = tagSep;
					t.openClose = Tag.OpenClose.Open;
					if (isLiteral) {
						// A slash seen while reading the name marks a closing tag.
						t.openClose = Tag.OpenClose.Close;
					}
					if (firstCharacter) {
						// A slash after the name or in the attributes wins over closing and makes
						// a literal tag.
						t.openClose = Tag.OpenClose.Literal;
					}
					switch (t.openClose) {
						case Tag.OpenClose.Open :
							tags.Push(t);
							break;
						case Tag.OpenClose.Close :
							// Closing assumes a matching open tag; an unbalanced close throws on
							// an empty stack.
							tags.Pop();
							// Keeps validTags no higher than the tags still open.
							validTags = Mathf.Max(validTags-1, tags.Count);
							break;
						default :
							sc.tag = t;
							chars.Add(sc);
							break;
					}
					idle = false;
					tagStart = false;
					continue;
				}
				
				// aggiungo l'inizio dello sptring di tag alla stringa tag speciale
				if (idle) {
					if (c == '/') {
						isLiteral = true;
						if (tagString != string.Empty) {
							firstCharacter = true;
						}
					} else if (Char.IsLetter(c)) {
						
						tagString += c;
					} else {
						// The first non-letter after the name becomes the separator; the rest up
						// to '>' is attributes.
						idle = false;
						tagStart = true;
						tagSep = c.ToString();
					}
					continue;
				}
				
				// aggiungo l'attributo
				tagAtt += c;
			}
			// Runs after parsing so subclasses can edit chars before any text is built.
			globalFilter();
			// Text is rebuilt lazily on the next read or in LateUpdate.
			complete = false;
		}
	}
	
	public int startString {
		get {
			return start;
		}
		set {
			start = value;
			complete = false;
		}
	}
	
	public int stopString {
		get {
			return stop;
		}
		set {
			stop = value;
			complete = false;
		}
	}
	
	// restituisce la lungezza finale della stringa
	public int lenString {
		get {
			if (!complete) {
				setupSubString();
			}
			return chars.Count;
		}
	}
	
	// fuori sincro con lo start
	private void Awake () {
		textMesh = GetComponent<TextMesh>();
		// -1 on both ends means the whole string.
		start = stop = -1;
		rawText = baseText;
	}
	
	// imposta nel materiale la fontsize
	private void Start() {
		foreach (Material m in GetComponent<Renderer>().materials) {
			if (m.HasProperty("_TextSize")) {
				// Checks _TextSize but writes _FontSize.
				m.SetFloat("_FontSize", textMesh.fontSize*imageMultiplier);
			}
			if (m.HasProperty("_ScreenHeight")) {
				m.SetFloat("_ScreenHeight", Screen.height);
			}
			if (m.HasProperty("_ScreenWidth")) {
				m.SetFloat("_ScreenWidth", Screen.width);
			}
		}
		changeArrowMaterial();
		if (fastSetup) {
			setupSubString();
		}
	}
	
	public override void changeArrowMaterial() {
		textMesh = GetComponent<TextMesh>();
		Material[] mats = GetComponent<Renderer>().materials;
		if (mats.Length >= 2) {
			// Uses arrowNumber as the index into arrowMaterials; only the second material slot is
			// replaced.
			mats[1] = arrowMaterials[arrowNumber];
		}
		// Reassigns the array because Renderer.materials returns a copy.
		GetComponent<Renderer>().materials = mats;
	}
	
	// restituisce la stringa generata come outline del testo
	public string outlineText {
		get {
			if (!complete) {
				setupSubString();
			}
			return _outline;
		}
	}
	
	// restituisce la stringa generata come testo normale
	public string text {
		get {
			if (!complete) {
				setupSubString();
			}
			return _text;
		}
	}
	
	// preparazione della stringa al momento della visualizzazione
	protected virtual void setupSubString() {
		localTags = new Stack<Tag>();
		_text = string.Empty;
		_outline = string.Empty;
		if (!skipFormatting) {
			if (defaultColor != string.Empty) {
				// The empty material=1 block and the opening color wrap the whole text; the
				// endings in the closing block must match.
				_text = "<material=0><material=1></material><color=" + defaultColor + ">";
			} else {
				_text = "<material=0><material=1></material>";
			}
			_outline = "<material=0><material=1></material><color=" + outlineDefaultColor + ">";
		}
		complete = true;
		
		int startIndex = Mathf.Max(start, 0);
		// Reading lenString here sees complete already true, so it returns chars.Count without
		// recursing.
		int stopIndex = Mathf.Min(stop, lenString);
		if (stop < 0) {
			stopIndex = lenString;
		}
		// Negative stop means to the end; start and stop must otherwise lie within chars.
		List<SingleChar> subChars = chars.GetRange(startIndex, stopIndex-startIndex);
		_text += setupText(subChars);
		_outline += setupOutline(subChars);
		if (!skipFormatting) {
			if (defaultColor != string.Empty) {
				_text += endString()+"</color></material>";
			} else {
				_text += endString()+"</material>";
			}
			_outline += endString()+"</color></material>";
		}
		textMesh.text = _text;
		// Tells other components on this object, if any, that the text was rebuilt.
		SendMessage("setupSubStringMessage", SendMessageOptions.DontRequireReceiver);
	}
	
	/*
		alcuni tag bisogna convertirli in qualcosa di più complesso
	*/
	protected virtual string openCloseFilteredTag(Tag tag, bool open, bool outline, bool ending = false) {
		// Text colors are dropped from the outline pass, and outlineColor is used only there,
		// renamed to color.
		if (tag.name == "color" && outline) {
			return string.Empty;
		}
		if (tag.name == "outlineColor") {
			if (!outline) {
				return string.Empty;
			} else {
				tag.name = "color";
			}
		}
		return tag.ToString(open ? Tag.OpenClose.Open : Tag.OpenClose.Close);
	}
	
	/*
		string per la fine della stringa nei tag
	*/
	protected virtual string endString() {
		// A zero-width quad on material 1 ends the string; fontSize 40 with imageMultiplier .5
		// gives size=20.
		string s = baseQuadStringEmpty ? string.Empty : "<quad material={1} size={0} x=0 y=0 width=0 height=0/>";
		float f = textMesh.fontSize*imageMultiplier;
		return String.Format(s, Mathf.Round(f), 1);
	}
	
	/*
		element single string
	*/
	protected virtual string elementString(SingleChar c, bool outline) {
		if (c.tag != null) {
			Tag tag = c.tag.Value;
			if (tag.name == "image") {
				string s = "material={0} size={1} x=0 y=0 width=1 height=1";
				if (outline) {
					// In the outline pass images keep their advance but get zero height, so they
					// are not drawn twice.
					s = "material={0} size={1} x=0 y=0 width=1 height=0";
				}
				float f = textMesh.fontSize*imageMultiplier;
				tag.name = "quad";
				// The image tag's attributes become the material index of the quad.
				tag.attributes = String.Format(s, tag.attributes, Mathf.Round(f));
				return tag.ToString();
			}
		}
		return c.ToString();
	}
	
	/*
		stringa per i tag, da sovrascrivere accedendo alla variabile chars
	*/
	protected virtual string setupText(List<SingleChar> chars, bool outline = false) {
		Stack<Tag> lastTags = new Stack<Tag>();
		string res = string.Empty;
		foreach (SingleChar sc in chars) {
			res += openCloseTags(lastTags, sc.tags, sc.validTags, outline, false);
			lastTags = sc.tags;
			res += elementString(sc, outline);
		}
		// Closes every tag still open at the end of the range.
		res += openCloseTags(lastTags, new Stack<Tag>(), 0, outline, true);
		return res;
	}
	
	// stringa per l'outline
	protected virtual string setupOutline(List<SingleChar> chars) {
		return setupText(chars, true);
	}
	
	private void LateUpdate() {
		if (!complete) {
			setupSubString();
		}
	}
	
	public void setup () {
		if (!complete) {
			setupSubString();
		}
	}
	
	// filter chiamato per effettuare modifiche sull'array di tag
	protected virtual void globalFilter() {
	}
}
