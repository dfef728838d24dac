using UnityEngine;

/// <summary>
/// Fills a formatter's rawText with a localized string from the scene's internationalization
/// database, keyed by baseString, language and tags. It can also swap the mesh material for the
/// database's font. update does nothing until Start has run, then runs on Start, OnEnable and
/// refresh.
/// </summary>
public class SyncronizeText : MonoBehaviour
{
	public InternationalizationBase database;
	public SwapScene scene;
	public string baseString;
	public Language language;
	public string[] tags;

	public FontFormatterBase formatter;

	public bool setupMaterial = true;
	public bool setupColorInMaterial = true;
	public bool updateWithString;

	protected bool started;

	protected Material oldMaterial;
	protected Renderer meshRenderer;

	public void update()
	{
		if(!started)
			return;

		if(scene == null)
		{
			scene = SwapScene.GetScene(transform);
		}

		if(scene != null)
		{
			database = scene.internationalization;
		}

		var text = baseString;

		// With updateWithString, baseString is used as is and the database and material are
		// skipped.
		if(!updateWithString)
		{
			text = database.getValue(baseString, language, tags);

			if(setupMaterial && !updateWithString && meshRenderer != null)
			{
				var font = database.getFont(baseString, language, tags);

				// With no font in the database, the material captured at Start is used again.
				if(font == null)
					font = oldMaterial;

				// The current material colour is copied into the new shared material before it is
				// assigned.
				if(setupColorInMaterial)
					font.color = meshRenderer.sharedMaterial.color;

				meshRenderer.sharedMaterial = font;
			}
		}

		formatter.rawText = text;
	}

	protected void Start()
	{
		started = true;
		
		if(formatter == null)
			formatter = GetComponent<FontFormatterBase>();

		meshRenderer = formatter.GetComponent<MeshRenderer>();

		if(meshRenderer != null)
			oldMaterial = meshRenderer.sharedMaterial;

		update();
	}

	protected void OnEnable()
	{
		update();
	}

	protected void refresh()
	{
		update();
	}
}
