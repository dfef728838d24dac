/*
 * Exposes Facebook features to the game through a single static instance. Each public action
 * starts a coroutine that builds a FacebookOperation and forwards every step of its act()
 * sequence, so login, the request and its callback all happen inside that coroutine. Awake
 * initializes the SDK once, activates the app and optionally connects, and setup lets any public
 * method run that initialization early if Awake has not yet run. Persistent flags live in the
 * nested SocialData.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using System;
using Facebook.Unity;

public class Social : MonoBehaviour {

    public bool connectAtStart;
	
	public float friendsUpdatingStartingSeconds;

	public float requestsUpdatingStartingSeconds;
    
    /// <summary>
    /// Guards Awake so it runs once whether Unity or setup calls it first.
    /// </summary>
    protected bool setupDone = false;
	
	protected bool connecting = false;
	
	protected bool connectNext = false;
	
	protected bool disconnectNext = false;
    
	protected bool updatingFriends = false;
	
	protected bool updatingRequests = false;
	
	protected SocialData socialData;
	
	public float friendsUpdatingEachSeconds = 300;

	public float friendsUpdatingAfterFailure = 60;
	
	public float retryToSendScoreEachSeconds = 60;
	
	public float requestsUpdatingEachSeconds = 300;

	public float requestsUpdatingAfterFailure = 60;

	protected float lastFriendsUpdate = -1;
	
	protected float lastFriendsUpdateSuccess = -1;
	
	protected float lastRequestsUpdate = -1;
	
	protected float lastRequestsUpdateSuccess = -1;

	/// <summary>
	/// Set to the current time after a failed score upload and to -1 after a success.
	/// </summary>
	protected float uploadScoreTime = -1;

	protected int currentScore = -1;

    public string socialDataString = "social";

    public static Social instance {
        get; protected set;
    }
	
	protected List<System.Action<bool>> pendingConnections = new List<System.Action<bool>>();
	
	protected List<System.Action<bool>> pendingFriends = new List<System.Action<bool>>();

	protected List<System.Action<bool>> pendingRequests = new List<System.Action<bool>>();

    /// <summary>
    /// Called by FacebookUploadScore with the outcome of the upload.
    /// </summary>
    public void setupScoreCallback(bool success) {
        uploadScoreTime = success ? -1 : Time.time;
    }

    /// <summary>
    /// Sends a request to the one given id, or with no recipient list when id is empty; no user
    /// filter is applied.
    /// </summary>
    public void sendGift(string title, string message, string id, string request, string data = null, System.Action<bool> result = null) {
        StartCoroutine(sendGiftCoroutine(title, message, id, request, data, result));
    }

    protected IEnumerator sendGiftCoroutine(string title, string message, string id, string request, string data = null, System.Action<bool> result = null)
    {
        var op = new FacebookAppRequest(title, message, id, request, data, result, false, false);
        foreach(var v in op.act())
        {
            yield return v;
        }
    }

	public void post(string linkCaption, string linkDescription, string linkName, string image, string link, System.Action<bool> result = null) {
		StartCoroutine(sendingPostCoroutine(linkCaption, linkDescription, linkName, image, link, result));
	}
	
	protected IEnumerator sendingPostCoroutine(string linkCaption, string linkDescription, string linkName, string image, string link, System.Action<bool> result = null) {
        var op = new FacebookPost(linkCaption, linkDescription, linkName, image, link, result);
        foreach(var v in op.act())
        {
            yield return v;
        }
    }

    public void invite(string link, string image, System.Action<bool> result = null) {
        StartCoroutine(inviteCoroutine(link, image, result));
    }

	protected IEnumerator inviteCoroutine(string link, string image, System.Action<bool> result) {
        var op = new FacebookInvite(link, image, result);
        foreach(var v in op.act())
        {
            yield return v;
        }
    }

    /// <summary>
    /// invite true limits recipients to people not using the app, false to people already using it.
    /// </summary>
    public void appRequest(string title, string message, string data = "", System.Action<bool> result = null, bool invite = false)
    {
        StartCoroutine(appRequestCoroutine(title, message, data, result, invite));
    }

	protected IEnumerator appRequestCoroutine(string title, string message, string data, System.Action<bool> result, bool invite) {
        var op = new FacebookAppRequest(title, message, string.Empty, null, data, result, invite, !invite);
        foreach(var v in op.act())
        {
            yield return v;
        }
    }
	
	protected void Awake()
    {
		if(setupDone)
		{
			return;
		}

        // Setting instance here lets operations report back through Social.instance.
        instance = this;
        setupDone = true;

        socialData = (SocialData)MySceneManager.getCurrent().data[socialDataString].data;

		if(FB.IsInitialized) {
			FB.ActivateApp();
		} else {
			// The init callback activates the app and, when connectAtStart is set, starts a
			// connect with no result handler; OnHideUnity pauses the game while the SDK covers it.
			FB.Init(
				delegate() { FB.ActivateApp(); 

                if (connectAtStart)
                {
                    connect(null);
                }
                
                }, OnHideUnity);
		}
	}

    protected void OnApplicationPause (bool pauseStatus)
    {
        // On resume, re-activates the app, initializing the SDK first if needed.
        if(!pauseStatus) {
			if(FB.IsInitialized) {
			    FB.ActivateApp();
			} else {
                FB.Init(FB.ActivateApp, null);
            }
        }
    }
	
	public void uploadScore(int score) {
		StartCoroutine(uploadScoreCoroutine(score));
	}

    protected IEnumerator uploadScoreCoroutine(int score) {
        currentScore = score;
        // Dated back one retry interval, e.g. time 100 with a 60 second interval gives 40.
        uploadScoreTime = Time.time - retryToSendScoreEachSeconds;

        var op = new FacebookUploadScore(score);
        foreach(var v in op.act())
        {
            yield return v;
        }
    }
	
	/// <summary>
	/// Returns the recorded success time, -1 until one is set.
	/// </summary>
	public float lastFriendScoreUpdating() {
        return lastFriendsUpdateSuccess;
	}
	
	public float lastRequestsUpdating() {
        return lastRequestsUpdateSuccess;
	}
	
	protected void manageDisconnection()
    {
	}
	
	protected void setup()
    {
		if(!setupDone)
		{
			Awake();
		}
	}
	
	public bool isInited() {
		setup();
		return FB.IsInitialized;
	}
	
	/// <summary>
	/// Calls setup first so SDK initialization has been started before its state is read.
	/// </summary>
	public bool isConnected() {
		setup();
        return FB.IsLoggedIn;
    }
	
	public bool isConnecting() {
		return connecting;
	}
	
	public void disconnect() {
		setup();
        FB.LogOut();
    }

	/// <summary>
	/// The result handler receives true when login returns no error; it is invoked only from the
	/// login callback.
	/// </summary>
	public void connect(System.Action<bool> result = null) {
		setup();
		StartCoroutine(doConnect(result));
    }

    public IEnumerator doConnect(System.Action<bool> result = null)
    {
        var op = new FacebookConnect(result);
        foreach(var v in op.act())
        {
            yield return v;
        }
    }
		
	protected void OnHideUnity(bool isGameShown) {
		if (!isGameShown) {
			// Freezes game time while the game is hidden and restores normal speed when it
			// returns.
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
    }
    
    /// <summary>
    /// Persisted social settings; dataStream binds each field to its stored key.
    /// </summary>
    public class SocialData : BaseData
    {
        public bool showedConnection;
		public string[] removedAppRequests = new string[0];

        protected override void dataStream()
        {
            dataBool(ref showedConnection, "showedConnection", false);
			dataStringArray(ref removedAppRequests, "removedAppRequests", false);
        }
		
		/// <summary>
		/// Rebuilds the array with the request appended; duplicates are kept.
		/// </summary>
		public void addAppRequestToRemoved(string appRequest)
		{
			List<string> temp = new List<string>(removedAppRequests);
			temp.Add(appRequest);
			removedAppRequests = temp.ToArray();
		}
		
		public void removeAppRequestToRemoved(string appRequest)
		{
			List<string> temp = new List<string>(removedAppRequests);
			// List.Remove drops only the first match and does nothing when the id is absent.
			temp.Remove(appRequest);
			removedAppRequests = temp.ToArray();
		}
		
		public bool isAppRequestInRemoved(string appRequest)
		{
			// True when the request id appears anywhere in the list.
			return System.Array.IndexOf(removedAppRequests, appRequest) >= 0;
		}
		
		public void resetRemovedAppRequests()
		{
			removedAppRequests = new string[0];
		}
    }
}
