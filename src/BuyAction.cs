/*
 * Runs a shop purchase for the object shown by an expanded viewer and fills the price, points and
 * coins parameters used by the overlay text. ActionSelected takes the first expanded viewer with a
 * valid central object, disables inputs, starts the waiter and runs the shop's buyObject
 * coroutine. Its callback, endBuy, stops the waiter and then either updates the object or shows
 * the text box. setupOverlayText reads the viewer's next central object and greys the text when
 * the coin price is negative or above the unused coins.
 */
using UnityEngine;
using TMPro;

public class BuyAction : MonoBehaviour
{
	public string objectsDataString = "objects";
	public string priceParameter = "store_price";
	public string pointsParameter = "store_points";
	public bool withCoins = true;
	public string normalString = "<quad material=0 size={1} x=0 y=0 width=0 height=0 /> {0}";
	public string coinsString = "<quad material=1 size={1} x=0 y=0 width=1 height=1 /> {0}";
	public float sizeMultiplier = 50;
	public string coinsParameter = "store_coins";
	public string coinsGivenParameter = "store_coinsGiven";
	public Color startColor = Color.white;
	public Color endColor = Color.gray;
	
	public ObjectViewer[] viewers;
	public SwapScene scene;
	public SyncronizeOverText[] syncronizers;
	public Objective objective;
	public TextBoxShower textBox;
	
	protected ObjectsData objectsData;
	public bool coins;
	protected TMP_Text textMesh;
	protected ResizeTextElements resizeTextElements;
	
	protected void Awake()
	{
		textMesh = GetComponent<TMP_Text>();
		resizeTextElements = GetComponent<ResizeTextElements>();
		// The data entry under objectsDataString must hold an ObjectsData, or the cast throws, and
		// scene must be assigned before Awake runs.
		objectsData = (ObjectsData)scene.data[objectsDataString].data;
	}
	
	protected void ActionSelected()
	{
		ObjectViewerInfo info = null;
		ObjectViewer _viewer = null;
		foreach (ObjectViewer viewer in viewers)
		{
			if (!viewer.expanded || viewer.centralObject < 0)
				continue;
			
			info = viewer.objectsToExpand.list[viewer.centralObject].GetComponent<ObjectViewerInfo>();
			_viewer = viewer;
			break;
		}
		if (info == null)
			return;
		
		if (!info.buyable)
			return;
		
		// Inputs are disabled only once a buy starts, so the early returns above leave them as
		// they are.
		scene.inputStack.disableInputs((InputObject[])null, true);
		scene.waiter.startWait(false);
		StartCoroutine(scene.shop.buyObject(info.index, (result) => { endBuy(_viewer, info, result); }, info, info.buyedObjects, withCoins));
	}
	
	protected void setupOverlayText(ObjectViewer viewer)
	{
		ObjectViewerInfo info = (viewer.nextCentralObject < 0) ? null : viewer.objectsToExpand.list[viewer.nextCentralObject].GetComponent<ObjectViewerInfo>();
		if (viewer.nextCentralObject >= 0)
		{
			// Example: a font size of 0.4 with the default multiplier of 50 gives 20, so the quad
			// tag gets size 20.
			float fontSize = textMesh.fontSize*sizeMultiplier;

			ShopEntry entry = scene.shop[info.index];
			string pString = string.Empty;
			if (entry != null)
			{
				pString = string.Format(normalString, entry.price, (int)Mathf.Round(fontSize));
			}
			InternationalizationNamedParameter.setupValue(priceParameter, pString);
			InternationalizationNamedParameter.setupValue(pointsParameter, info.parentPoints.ToString());
			InternationalizationNamedParameter.setupValue(coinsGivenParameter, info.coinReceived.ToString());
			
			if (coins)
			{
				// A negative coin price is shown as 0, but the check below still selects endColor
				// for it.
				string cString = string.Format(coinsString, Mathf.Max(info.coinPrice, 0), (int)Mathf.Round(fontSize));
				InternationalizationNamedParameter.setupValue(coinsParameter, cString);
				
				if (info.coinPrice < 0 || info.coinPrice > objectsData.unusedCoins)
					textMesh.color = endColor;
				else
					textMesh.color = startColor;
			}
			else
			{
				textMesh.color = startColor;
			}
		}
		
		// Syncronizers are updated even when there is no next central object, and the parameters
		// then keep their earlier values.
		foreach (SyncronizeOverText syncronizer in syncronizers)
		{
			syncronizer.update();
		}
	}
	
	protected void endBuy(ObjectViewer viewer, ObjectViewerInfo info, bool result)
	{
		scene.waiter.stopWait(false);
		if (info != null)
			info.partialBuy = true;
		
		if (result)
		{
			info.tryPremiumInsert();
			
			if (info != null && !info.buyable && !info.consumable)
			{
				viewer.setupMaterial(info, null);
			}
			
			if (objective != null && objective.current)
			{
				objective.done = true;
			}
		}
		else
		{
			// On failure, the text box gets the input stack's current exclusive objects as its
			// next inputs, and they are read before it is shown.
			textBox.nextInputs = scene.inputStack.exclusiveObjects.ToArray();
			textBox.show();
		}
	}
}
