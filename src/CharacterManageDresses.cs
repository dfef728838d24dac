using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Clothes worn by the baby. Each dress is the model of an entry of the dresses catalogue,
/// registered with the Character so it plays the baby's animations and deformations; the worn
/// entries are saved by index in DressingData.
/// </summary>
public class CharacterManageDresses : MonoBehaviour
{
	/// <summary>
	/// Saved section with the catalogue indexes of the worn dresses.
	/// </summary>
	public class DressingData : BaseData
	{
		public string[] dresses = new string[0];

		protected override void dataStream ()
		{
			dataStringArray (ref dresses, "dresses", true);
		}
	}

	public class Dress
	{
		public ObjectViewerInfo info;
		/// <summary>
		/// The spawned model; null until actuate creates it.
		/// </summary>
		public Animation instance;
	}

	public string dressingDataString = "dressing";
	/// <summary>
	/// Parent of the dress models, the node the baby's own model is animated under.
	/// </summary>
	public Transform baseAnimation;
	/// <summary>
	/// Catalogue indexes of the dresses that are pajamas.
	/// </summary>
	public string[] pajamas = new string[0];

	[HideInInspector]
	public bool locked;

	public List<Dress> dresses = new List<Dress> ();

	public event Action changedDresses;

	protected DressingData data;
	protected Character character;
	protected bool hidden;

	/// <summary>
	/// Hides the dress models without removing them, as in the bath.
	/// </summary>
	public bool hide {
		get { return hidden; }
		set {
			hidden = value;
			actuate ();
		}
	}

	public bool withPajama {
		get { return dresses.Any (d => Array.IndexOf (pajamas, d.info.index) >= 0); }
	}

	protected void Awake ()
	{
		character = GetComponent<Character> ();
	}

	/// <summary>
	/// Restores the saved dresses, matching each saved index against the catalogue entries.
	/// </summary>
	public void load (ObjectViewerInfo[] infos, GenerateChildren generateChildren)
	{
		data = generateChildren.scene.data [dressingDataString].data as DressingData;
		foreach (var index in data.dresses) {
			var info = infos.FirstOrDefault (i => i.index == index);
			// Indexes no longer in the catalogue are dropped.
			if (info == null) {
				continue;
			}
			// A worn dress counts as selected, so the viewer no longer shows it.
			info.selected = true;
			dresses.Add (new Dress { info = info });
		}
		actuate ();
		if (changedDresses != null) {
			changedDresses ();
		}
	}

	/// <summary>
	/// Spawns the models of dresses that have none yet and shows or hides them all.
	/// </summary>
	public void actuate ()
	{
		foreach (var dress in dresses) {
			if (dress.instance == null) {
				var model = dress.info.GetComponent<ConnectedPrefab> ().getPrefab ();
				model.SetActive (true);
				model.transform.parent = baseAnimation;
				model.transform.localPosition = Vector3.zero;
				model.transform.localRotation = Quaternion.identity;
				model.transform.localScale = Vector3.one;
				dress.instance = model.GetComponent<Animation> ();
				character.addModel (dress.instance);
			}
			foreach (var renderer in dress.instance.GetComponentsInChildren<Renderer>(true)) {
				renderer.enabled = !hidden;
			}
		}
	}

	/// <summary>
	/// Takes every dress off, gives the entries back to the catalogue and saves.
	/// </summary>
	public void deleteAllDresses ()
	{
		foreach (var dress in dresses) {
			dress.info.selected = false;
			if (dress.instance != null) {
				// Removed from the character before it is destroyed, as CharacterAddInstance does.
				character.removeModel (dress.instance);
				Destroy (dress.instance.gameObject);
			}
		}
		dresses = new List<Dress> ();
		data.dresses = new string[0];
		data.change ();
		if (changedDresses != null) {
			changedDresses ();
		}
	}
}
