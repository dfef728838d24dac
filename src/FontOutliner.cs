/*
 * Draws an outline behind a TextMesh by spawning copies of a text prefab as children, each offset
 * in a ring around the original. Start builds the offsets and the copies once. LateUpdate
 * recomputes a world-per-pixel vector from the font camera only when this renderer's bounds
 * change, then copies the source text and font settings into each copy and places it at its offset
 * times that vector. With smartUpdate set, a copy is rewritten only when its text differs from the
 * source; the outline colour is applied to every copy's material when followAlpha is set or the
 * copy was rewritten.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class FontOutliner : MonoBehaviour
{
	public Camera fontCamera;
	public Color color;
	public Transform textAsset;

	public int quality = 1;
	public float size = 2;
	public int density = 1;
	public bool followAlpha = true;
	public int layer = -1;

	public bool smartUpdate;

	protected Vector2[] displacings;
	protected Vector2[] screenDisplacement;
	protected TextMesh[] texts;
	protected TextMesh text;
	protected FontFormatter formatter;

	protected Material[] materials;

	protected Vector3 displacementVector;
	protected Bounds? oldBounds;

	private void Start()
	{
		// The ring has quality*4 angles with density copies each; for example, quality 1 and
		// density 2 give 8 copies.
		displacings = new Vector2[4 * quality * density];
		texts = new TextMesh[4 * quality * density];

		text = GetComponent<TextMesh>();

		int j = 0;

		for(int i = 0; i < quality * 4; i++)
		{
			// The angle step is PI/(2*quality), so quality 1 gives 0, 90, 180 and 270 degrees.
			float angle = Mathf.PI * i / ((float) quality * 2);
			
			for(int dens = 1; dens <= density; dens++)
			{
				// Radius is size/dens: with size 2 and density 2, the two copies on each angle sit
				// at 1 and 2 pixel units before LateUpdate scales them.
				displacings[j] = size / dens * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

				var t = (Transform) Instantiate(textAsset);
				t.gameObject.layer = gameObject.layer;

				if(layer != -1)
					t.gameObject.layer = layer;

				t.parent = transform;

				texts[j] = t.GetComponent<TextMesh>();

				j++;
			}
		}

		materials = new Material[texts.Length];

		for(int i = 0; i < texts.Length; i++)
			materials[i] = texts[i].GetComponent<Renderer>().material;
		
		formatter = GetComponent<FontFormatter>();
	}

	private void LateUpdate()
	{
		Vector3 v1, v2;

		var bounds = GetComponent<Renderer>().bounds;

		if(!oldBounds.HasValue || oldBounds.Value != bounds)
		{
			var z = fontCamera.WorldToScreenPoint(GetComponent<Renderer>().bounds.center).z + text.offsetZ;

			v1 = new Vector3(1, 1, z);
			v2 = new Vector3(0, 0, z);

			// The world distance between screen points (1,1) and (0,0) at the text's depth is the
			// size of one pixel, which turns the pixel offsets in displacings into positions.
			displacementVector = fontCamera.ScreenToWorldPoint(v1) - fontCamera.ScreenToWorldPoint(v2);

			oldBounds = bounds;
		}

		for(int i = 0; i < texts.Length; i++)
		{
			string ftext;

			if(formatter)
				ftext = formatter.outlineText;
			else
				ftext = text.text;

			// Without smartUpdate every copy is rewritten and repositioned each frame.
			bool somethingChange = !smartUpdate || texts[i].text != ftext;

			if(somethingChange)
			{
				texts[i].text = ftext;
				texts[i].font = text.font;
				texts[i].fontSize = text.fontSize;
				texts[i].fontStyle = text.fontStyle;
				texts[i].alignment = text.alignment;
				texts[i].anchor = text.anchor;
				texts[i].characterSize = text.characterSize;
				texts[i].lineSpacing = text.lineSpacing;
				texts[i].tabSize = text.tabSize;
				texts[i].richText = text.richText;

				v1 = displacings[i];
				v1.x *= displacementVector.x;
				v1.y *= displacementVector.y;
				v1.z = 0;
				
				texts[i].transform.localPosition = v1;
			}

			var m = materials[i];

			if(followAlpha)
			{
				// Overwrites the alpha of the shared color field with this object's material
				// alpha, so the outline fades with the text.
				color.a = GetComponent<Renderer>().material.color.a;
				m.color = color;
			}

			if(followAlpha || somethingChange)
				m.color = color;
		}
	}
}
