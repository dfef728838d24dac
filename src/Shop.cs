/*
 * Wraps in-app billing for a set of child ShopEntry components and mirrors purchases into a shared
 * ObjectsData. Every public coroutine first runs init, which waits out any running operation,
 * builds the entry maps once, subscribes to billing events and waits for the billing-support
 * answer. The flags operation, completed and success are shared by all calls: each request clears
 * completed, issues a store call, and polls until a callback sets it. Because init waits while
 * operation is set, a second call queues behind the running one.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Prime31;

public class Shop : MonoBehaviour
{
	public string androidPublicKey;

	public string cantMakePaymentsIOS;

	public string objectsDataString;

	protected bool operation;

	protected bool supported;

	protected string supportedError;

	protected bool completed;

	protected bool oldPremium;

	protected Dictionary<string, ShopEntry> entries;

	/// <summary>
	/// Maps every store product id of every entry to its entry; a repeated id keeps the entry seen
	/// last.
	/// </summary>
	protected Dictionary<string, ShopEntry> ids;

	protected ObjectsData objectsData;

	/// <summary>
	/// Raised only by retrievePurchases; makes buyObject restore grants instead of charging coins
	/// and inserting.
	/// </summary>
	protected bool inRetrievePurchases;

	public bool success
	{
		get; protected set;
	}

	public ShopEntry this[string idx]
	{
		get
		{
			if(entries.ContainsKey(idx))
			{
				return entries[idx];
			}

			return null;
		}
	}

	protected void Awake()
	{
		StartCoroutine(init());
	}

	protected IEnumerator init()
	{
		// Waits for any running operation so the shared flags are not reset under it.
		while(operation)
		{
			yield return null;
		}

		// The maps were already built by an earlier call.
		if(objectsData != null)
		{
			yield break;
		}

		operation = true;

		objectsData = MySceneManager.getCurrent().data[objectsDataString].data as ObjectsData;

		entries = new Dictionary<string, ShopEntry>();
		ids = new Dictionary<string, ShopEntry>();

		foreach(ShopEntry entry in GetComponentsInChildren<ShopEntry>())
		{
			entries[entry.normalIndex] = entry;

			// The cast picks the generic enumerator, which lists the main id and every extra id.
			foreach(string id in (IEnumerable<string>)entry)
			{
				ids[id] = entry;
			}
		}

		GoogleIABManager.billingSupportedEvent += billingSupportedCallback;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedCallback;
		GoogleIABManager.queryInventorySucceededEvent += androidQueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += androidQueryInventoryFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseAndroidSuccess;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseAndroidFail;

		supported = true;
		completed = false;

		IAP.init(androidPublicKey);

		// Released by billingSupportedCallback or billingNotSupportedCallback; supported then
		// holds the answer.
		while(!completed)
		{
			yield return null;
		}

		operation = false;
	}

	protected void billingSupportedCallback()
	{
		supported = true;
		completed = true;
	}

	protected void billingNotSupportedCallback(string err)
	{
		supported = false;
		supportedError = err;
		completed = true;
	}

	/// <summary>
	/// Copies store title, price and currency onto each returned product's entry; it does not set
	/// completed.
	/// </summary>
	protected void purchaseCallback(List<IAPProduct> products)
	{
		if(products != null)
		{
			foreach(IAPProduct product in products)
			{
				ShopEntry entry = ids[product.productId];

				if(entry != null)
				{
					entry.title = product.title;
					entry.price = product.price;
					entry.currencyCode = product.currencyCode;
				}
			}
		}
	}

	protected void androidQueryInventorySucceededEvent(List<GooglePurchase> buy, List<GoogleSkuInfo> info)
	{
		success = true;
		completed = true;
	}

	protected void androidQueryInventoryFailedEvent(string err)
	{
		success = false;
		completed = true;
	}

	protected void boolCallback(bool result, string id)
	{
		success = result;
		completed = true;
	}

	protected void consumePurchaseAndroidSuccess(GooglePurchase googlePurchase)
	{
		completed = true;
	}

	protected void consumePurchaseAndroidFail(string error)
	{
		completed = true;
	}

	public IEnumerator updateInformations(System.Action<bool> result)
	{
		yield return StartCoroutine(init());

		if(!supported)
		{
			result(false);
			yield break;
		}

		operation = true;

		List<string> idsArrayList = new List<string>();

		foreach(KeyValuePair<string, ShopEntry> entry in entries)
		{
			foreach(string id in (IEnumerable<string>)entry.Value)
			{
				idsArrayList.Add(id);
			}
		}

		string[] idsArray = idsArrayList.ToArray();

		// Cleared before the request so a true left by an earlier callback cannot end the wait.
		completed = false;

		IAP.requestProductData(idsArray, idsArray, purchaseCallback);

		// The wait ends when a callback sets completed; the inventory query events also set
		// success.
		while(!completed)
		{
			yield return null;
		}

		if(success)
		{
			// Ownership is rebuilt from scratch: premium and buyed are reset, each purchased item
			// is replayed through buyElement with the premium value from before the reset, and
			// change runs once after skipUpdate is cleared.
			objectsData.skipUpdate = true;
			oldPremium = objectsData.premium;
			objectsData.premium = false;
			objectsData.buyed = new Dictionary<string, int>();

			foreach(GooglePurchase purchase in IAP.androidPurchasedItems)
			{
				objectsData.buyElement(ids[purchase.productId].normalIndex, true, oldPremium, ids[purchase.productId].consumable, 1);
			}

			objectsData.skipUpdate = false;
			objectsData.change();
		}

		result(success);

		operation = false;
	}

	public IEnumerator buyObject(string element, System.Action<bool> result, ObjectViewerInfo info, int i = 0, bool withCoins = false)
	{
		yield return StartCoroutine(init());

		if(!supported)
		{
			result(false);
			yield break;
		}

		operation = true;
		completed = false;

		Debug.Log(element + " " + info);

		if(withCoins)
		{
			// Succeeds only with enough unused coins, a positive price, and an item not yet bought
			// unless consumable; 50 unused coins and price 30 on a bought consumable gives true.
			success = objectsData.unusedCoins >= info.coinPrice && info.coinPrice > 0 && (!info.buyed || info.consumable);
		}
		else
		{
			// Consumables are consumed first, waiting for the consume callback to set completed,
			// before the purchase starts.
			if(entries[element].consumable)
			{
				GoogleIAB.consumeProduct(entries[element].getId(i));

				while(!completed)
				{
					yield return null;
				}

				completed = false;

				GoogleIAB.consumeProduct(entries[element].getId(i));
			}

			Debug.Log("SHOPMESSAGE2: " + entries[element].consumable);

			if(entries[element].consumable)
			{
				IAP.purchaseConsumableProduct(entries[element].getId(i), boolCallback);
			}
			else
			{
				IAP.purchaseNonconsumableProduct(entries[element].getId(i), boolCallback);
			}

			while(!completed)
			{
				yield return null;
			}
		}

		if(success)
		{
			// During a restore coins are not charged again.
			if(withCoins && !inRetrievePurchases)
			{
				objectsData.usedCoins += info.coinPrice;
			}

			info.buyed = true;

			// Uses productName when it is set or the item is consumable, else the entry key; a
			// non-consumable with empty productName grants element itself.
			string elementName = info.productName != string.Empty || info.consumable ? info.productName : element;

			if(!inRetrievePurchases)
			{
				info.tryInsert(false);

				if(elementName != string.Empty)
				{
					objectsData.buyElement(elementName, false, null, info.consumable, info.buyQuantity);
				}
			}
			else if(elementName != string.Empty)
			{
				objectsData.buyElement(elementName, true, oldPremium, info.consumable, info.buyQuantity);
			}

			// Each extra name is granted with the quantity at the same position.
			for(int ni = 0; ni < info.extraProductNames.Length; ++ ni)
			{
				if(!inRetrievePurchases)
				{
					objectsData.buyElement(info.extraProductNames[ni], false, null, info.consumable, info.extraProductQuantities[ni]);
				}
				else
				{
					objectsData.buyElement(info.extraProductNames[ni], true, oldPremium, info.consumable, info.extraProductQuantities[ni]);
				}
			}
		}

		result(success);

		operation = false;
	}

	public IEnumerator retrievePurchases(System.Action<bool> result)
	{
		// The flag is read by buyObject calls made while updateInformations runs.
		inRetrievePurchases = true;
		yield return StartCoroutine(updateInformations(result));
		inRetrievePurchases = false;
	}
}
