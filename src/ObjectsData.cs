/*
 * Holds the player's objects, coins, gifts, premium state and help flags, serialised through
 * BaseData. Each ObjectViewerInfo in objects carries live counts, while the dictionaries keyed by
 * the info's index are the stored form. changedElement copies objects into the dictionaries and
 * recomputes buyedCoins; loadObjects copies the other way. dataStream calls the first when not
 * loading and the second after loading.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ObjectsData : BaseData
{
	[HideInInspector]
	public List<ObjectViewerInfo>
		objects = new List<ObjectViewerInfo>();
	[HideInInspector]
	public Dictionary<string, int>
		owned = new Dictionary<string, int>();
	[HideInInspector]
	public Dictionary<string, int>
		buyed = new Dictionary<string, int>();
	[HideInInspector]
	public Dictionary<string, int>
		inserted = new Dictionary<string, int>();
    [HideInInspector]
    public Dictionary<string, int>
        consumeObjects = new Dictionary<string, int>();
	
	public int premiumCoins = 200;
	[HideInInspector]
	public List<string>
		gifts = new List<string>();
	public bool
		premium = false;
	public bool
		premiumInserted = false;
	public string premiumString = "premium";
	/// <summary>
	/// Set while dataStream calls changedElement, so that call skips change().
	/// </summary>
	protected bool inChange = false;
	public int extraGifts = 0;
    public int extraGiftsFromPointsGiven = 0;
	public DateTime date;
	public int winCoins = 0;
	public int buyedCoins = 0;
	public int usedCoins = 0;

    public bool helpSlidesDone = false;
    public bool helpCrawlDone = false;
    public bool helpHighChairDone = false;
    public bool helpWalkerDone = false;
    public bool helpCarpetDone = false;

    [HideInInspector]
    public bool loaded = false;

    public ObjectsData()
    {
        
    }

	/// <summary>
	/// E.g. winCoins 50, buyedCoins 300 and usedCoins 120 give totalCoins 350 and unusedCoins 230.
	/// </summary>
	public int totalCoins
	{
		get{
			return winCoins + buyedCoins;
		}
	}
	public int unusedCoins
	{
		get{
			return totalCoins - usedCoins;
		}
	}

	protected override void dataStream()
	{
        // When not loading, the dictionaries are refreshed from objects without raising change,
        // since serialisation is already under way.
        inChange = true;
        if(!loading)
		    changedElement();
        inChange = false;

        // Gifts are streamed as an array and rebuilt afterwards, so a load replaces the list.
        string[] giftArray = gifts.ToArray();

		dataBool(ref premium, "premium", true);
		dataBool(ref premiumInserted, "premiumInserted", true);
		dataIntDictionary(ref owned, "owned", true);
		dataIntDictionary(ref buyed, "buyed", true);
		dataIntDictionary(ref inserted, "inserted", true);
        dataStringArray(ref giftArray, "gifts", true);
		dataDateTime(ref date, "lastGift", true);
		dataInt(ref extraGifts, "extraGifts", true);
        dataInt(ref extraGiftsFromPointsGiven, "giftsFromPoints", true);
		dataInt(ref winCoins, "winCoins", true);
		dataInt(ref buyedCoins, "buyedCoins", true);
		dataInt(ref usedCoins, "usedCoins", true);
        dataBool(ref helpSlidesDone, "helpSlidesDone", false);
        dataBool(ref helpCrawlDone, "helpCrawlDone", false);
        dataBool(ref helpHighChairDone, "helpHighChairDone", false);
        dataBool(ref helpWalkerDone, "helpWalkerDone", false);
        dataIntDictionary(ref consumeObjects, "consumeables", true);
        dataBool(ref helpCarpetDone, "helpCarpetDone", false);

        gifts = new List<string>(giftArray);

        // An empty owned dictionary after loading leaves objects and loaded untouched.
        if (loading && owned.Count != 0) {
            loadObjects();
            loaded = true;
        }
    }



    /// <summary>
    /// Clears objects, ownership, inserts, gifts, consumables, extra gifts, and coins won and used,
    /// keeping buyed and premium. A premium purchase restores one extra gift.
    /// </summary>
    public void fastReset()
    {
       
        objects = new List<ObjectViewerInfo>();
        owned = new Dictionary<string, int>();
        inserted = new Dictionary<string, int>();
        gifts = new List<string>();
       date = DateTime.Now;
        extraGifts = 0;
        extraGiftsFromPointsGiven = 0;


        if (buyed.ContainsKey (premiumString) && buyed [premiumString] > 0)
			extraGifts++;
		premiumInserted = false;
        winCoins = 0;
        usedCoins = 0;
        consumeObjects = new Dictionary<string, int>();

    }

	/// <summary>
	/// Pushes the stored counts back into objects, then clears slide help, coins won and used, and
	/// the loaded flag.
	/// </summary>
	public void reset()
	{
        loadObjects();
		helpSlidesDone = false;

        winCoins = 0;
        usedCoins = 0;
        loaded = false;
    }

	/// <summary>
	/// For consumables, buyed counts come from consumeObjects, and a missing entry becomes 0.
	/// Missing owned or inserted entries leave the info's value unchanged. buyedCoins sums every
	/// object, e.g. counts 1 and 2 at coinReceived 100 plus premium's 200 give 500.
	/// </summary>
	public void loadObjects()
	{
        // A null owned also resets the other dictionaries and both premium flags.
        if (owned == null)
        {
            owned = new Dictionary<string, int>();
            buyed = new Dictionary<string, int>();
            inserted = new Dictionary<string, int>();
            gifts = new List<string>();
            premium = false;
            premiumInserted = false;
        }

        buyedCoins = 0;

		foreach (ObjectViewerInfo info in objects) 
		{
			if (owned.ContainsKey (info.index))
				info.ownedObjects = owned [info.index];

                var relevantDict = info.consumable ? consumeObjects : buyed;
		
            if (relevantDict.ContainsKey(info.index))
            {
			    info.buyedObjects =  relevantDict[info.index];
                
            }
            else info.buyedObjects = 0;

            if (inserted.ContainsKey (info.index))
				info.insertedObjects = inserted [info.index];

			int bye = info.buyedObjects;
			buyedCoins += info.coinReceived * bye;
		}

		if (premium)
        {
            buyedCoins += premiumCoins;
        }
		
	}

    /// <summary>
    /// Counts never drop below zero, and the info is decremented even when consumeObjects lacks the
    /// key.
    /// </summary>
    public void consumeObject(ObjectViewerInfo obj)
    {
        obj.buyedObjects--;
        if (obj.buyedObjects < 0)
            obj.buyedObjects = 0;
        if (consumeObjects.ContainsKey(obj.index))
        {
            consumeObjects[obj.index]--;
            if (consumeObjects[obj.index] < 0)
                consumeObjects[obj.index] = 0;
        }
        changedElement();
    }

	/// <summary>
	/// Writes each info's counts into the dictionaries. For consumables, buyed mirrors
	/// consumeObjects and the info is set to that count. Only non-consumables add to buyedCoins;
	/// premium adds a buyed entry plus premiumCoins.
	/// </summary>
	public void changedElement()
	{
        if (skipUpdate)
            return;

        if (owned == null) {
            owned = new Dictionary<string, int>();
			buyed = new Dictionary<string, int>();
			inserted = new Dictionary<string, int>();
		}

        buyedCoins = 0;

		foreach (ObjectViewerInfo info in objects) 
		{
            

            owned [info.index] = info.ownedObjects;

            buyed [info.index] = info.consumable ? (consumeObjects.ContainsKey(info.index) ? consumeObjects [info.index] : 0): info.buyedObjects;
            if (info.consumable)
                info.buyedObjects = buyed [info.index];

            inserted [info.index] = info.insertedObjects;

			int bye = info.buyedObjects;

			if(!info.consumable)
				buyedCoins += info.coinReceived * bye;
		}

		if (premium) {
			buyed [premiumString] = 1;
            buyedCoins += premiumCoins;
		}

        if (!inChange)
            change();
	}

	/// <summary>
	/// oldPremium supplies the premium state from before the purchase; without it the current flag
	/// is used, so a first premium purchase stamps date and grants an extra gift. Consumables add
	/// quantity to consumeObjects only. Other items add it to buyed and, unless dontInsert, to
	/// inserted.
	/// </summary>
	public void buyElement(string obj, bool dontInsert = false, bool? oldPremium = null, bool consumable = false, int quantity = 1)
	{
		if (owned == null) {
			owned = new Dictionary<string, int>();
			buyed = new Dictionary<string, int>();
			inserted = new Dictionary<string, int>();
		}

        bool oldPremiumDef = oldPremium == null ? premium : oldPremium.Value;

		if (obj == premiumString) {
			premium = true;
			if (!oldPremiumDef) {
				date = DateTime.Now;
				extraGifts++;
			}

			GenerateChildren children = GameObject.FindObjectOfType<GenerateChildren>();
			if (children != null)
				children.refreshPremiumGifts ();
		}

     
        if (consumable)
        {
            if (consumeObjects.ContainsKey(obj))
                consumeObjects[obj] += quantity;
            else
                consumeObjects[obj] = quantity;
        }
        else if (buyed.ContainsKey(obj))
            buyed[obj] += quantity;
        else
            buyed[obj] = quantity;

		if (!dontInsert && !consumable) {
			if (inserted.ContainsKey (obj))
				inserted [obj]+=quantity;
			else
				inserted [obj] = quantity;
		}

        changedElement();
    }

    public int getConsumableObjectQuantity(string str)
    {
        if (consumeObjects.ContainsKey(str)) return consumeObjects[str]; else return 0;
    }

    /// <summary>
    /// Rebuilds the dictionaries and buyedCoins from objects and raises change.
    /// </summary>
    public void unbuyAll() {
        changedElement();
    }
}
