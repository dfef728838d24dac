/*
 * Builds a baby's look from babyData. It picks the hair model and texture by gender and hair
 * number, and sets the eye texture, skin texture by colour, deformations and optional cap.
 * initialize runs once; hairGroup and setupHair call it lazily.
 */
using System;
using UnityEngine;

public class CharacterGenerateChild : CharacterModifier
{
	/// <summary>
	/// Static offsets shared by all instances that convert stored hair numbers to resource numbers.
	/// </summary>
	public static int maleHairsBase = 0;
	public static int femaleHairsBase = 0;
	
	public int eyesBase = 1;

	public string maleHairs;
	public string femaleHairs;
	public int maleHairsNumber;
	public int femaleHairsNumber;
	public string eyes;

	public CharacterSetTexture[] hairSetTextures;

	public CharacterAddInstance maleHairAdd;
	public CharacterAddInstance femaleHairAdd;

	public CharacterMaterialReferenceFromInstance hairMaterialReference;

	public Renderer[] eyeRenderers;

	public Transform hairMaleModel;
	public Transform hairFemaleModel;

	public CharacterAddInstance hairModel;

	public CharacterMaterialReferenceFromInstance hairMaterial;
	
	public string hairTargetMale;
	public string hairTargetFemale;

	public Transform[] extraModelsMale;
	public Transform[] extraModelsFemale;
	public int[] extraModelsMaleHairs;
	public int[] extraModelsFemaleHairs;

	public string blackTexture;
	public string whiteTexture;
	public string brownTexture;
	
	public CharacterDeformations deformator;

	public int[] whiteMaleHairs;
	public int[] whiteFemaleHairs;
	public int[] blackMaleHairs;
	public int[] blackFemaleHairs;

	public CharacterSetTexture[] bodyTextures;

	public CharacterAddInstance capModel;

	public bool initialized;

	public BabyData babyData = new BabyData();

	protected CharacterManageDresses dresses;

	protected CharacterHairSetup[] hairGroups;

	/// <summary>
	/// Returns the first CharacterHairSetup on this object whose gender matches and whose
	/// hairColors contain the hair number, or null.
	/// </summary>
	public CharacterHairSetup hairGroup()
	{
		if (!initialized) {
			initialize(null);
		}
		if (hairGroups == null) {
			hairGroups = GetComponents<CharacterHairSetup>();
		}
		
		foreach (var h in hairGroups) {
			if (h.male == babyData.male && Array.IndexOf(h.hairColors, babyData.hairNumber) > -1) {
				return h;
			}
		}
		
		return null;
	}

	public static int normalizedHairNumber(BabyData babyData)
	{
		// With maleHairsBase 2, a male with stored hairNumber 3 gives 5; changeHair(5) stores 3
		// again.
		return babyData.hairNumber + (babyData.male ? maleHairsBase : femaleHairsBase);
	}

	public void showHair(bool show)
	{
		hairModel.show(show);
	}

	public void hideHair(int layer)
	{
		hairModel.hide(layer);
	}

	public void setupHair()
	{
		if (!initialized) {
			initialize(null);
		}

		string hairsString = string.Empty;
		var currentModel = hairModel.model;
		if (babyData.male) {
			// A hair number listed in the extra array at index k uses the extra model at the same
			// index k; otherwise the default model for that gender is used.
			int extraIndex = Array.IndexOf(extraModelsMaleHairs, babyData.hairNumber);
			if (extraIndex < 0) {
				hairModel.model = hairMaleModel;
			}
			else {
				hairModel.model = extraModelsMale[extraIndex];
			}
			hairMaterial.targetName = hairTargetMale;
			maleHairAdd.enabled = true;
			hairMaterialReference.instance = maleHairAdd;
			// The format's placeholder receives the offset hair number, forming the Resources
			// path.
			hairsString = String.Format(maleHairs, babyData.hairNumber + maleHairsBase);
		}
		else {
			int extraIndex = Array.IndexOf(extraModelsFemaleHairs, babyData.hairNumber);
			if (extraIndex < 0) {
				hairModel.model = hairFemaleModel;
			}
			else {
				hairModel.model = extraModelsFemale[extraIndex];
			}
			hairMaterial.targetName = hairTargetFemale;
			femaleHairAdd.enabled = true;
			hairMaterialReference.instance = femaleHairAdd;
			hairsString = String.Format(femaleHairs, babyData.hairNumber + femaleHairsBase);
		}
		var hairsTexture = Resources.Load(hairsString) as Texture;
		// The instance is rebuilt only when the model actually changed.
		if (currentModel != hairModel.model) {
			hairModel.reinit();
		}
		foreach (var h in hairSetTextures) {
			h.texture = hairsTexture;
			h.enabled = true;
		}

		// Depends on dresses, which initialize assigns before its first setupHair call.
		dresses.actuate();
	}

	public void changeHair(int h)
	{
		babyData.hairNumber = h - (babyData.male ? maleHairsBase : femaleHairsBase);
		babyData.change();
		
		setupHair();
	}

	public override void initialize(Character character)
	{
		if (initialized) {
			return;
		}

		dresses = GetComponent<CharacterManageDresses>();

		// Set before setupHair, so setupHair's lazy initialize check does not recurse.
		initialized = true;
		setupHair();

		if (babyData.cap) {
			capModel.enabled = true;
		}

		// eyesBase shifts the index: with the default 1, eyeNumber 0 loads the texture for number
		// 1.
		var eyesString = string.Format(eyes, babyData.eyeNumber + eyesBase);

		var eyesTexture = Resources.Load(eyesString) as Texture;
		
		deformator.values = babyData.deformations;

		string skinString;
		switch (babyData.color) {
			//white
			case 0:
				skinString = whiteTexture;
				break;
			//brown
			case 1:
				skinString = brownTexture;
				break;
			//black
			default:
				skinString = blackTexture;
				break;
		}

		var skin = Resources.Load(skinString) as Texture;
		
		foreach (var t in bodyTextures) {
			t.texture = skin;
		}
		foreach (var e in eyeRenderers) {
			e.material.mainTexture = eyesTexture;
		}
	}
}
