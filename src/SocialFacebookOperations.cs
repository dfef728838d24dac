/*
 * Models each Facebook action as an object whose act() sequence a coroutine steps through. act
 * logs in when not yet authorized and waits until OnAuth clears isAuthorizing, then calls
 * operation and waits until the subclass's SDK callback clears isDoingOperation. Read operations
 * log in with their permissions directly; write operations first obtain a read login when the user
 * is logged out, then request publish permissions. Each concrete class reports its outcome through
 * an optional Action<bool>, or for score uploads through Social.instance.
 */
using Facebook.Unity;
using System.Collections;

abstract partial class FacebookOperation
{
	/// <summary>
	/// Raised by act before Login and cleared by OnAuth when the SDK answers.
	/// </summary>
	protected bool isAuthorizing = false;

    /// <summary>
    /// Raised by operation and cleared by the SDK callback; act polls it until then.
    /// </summary>
    protected bool isDoingOperation = false;

	protected virtual bool freezeGameOnIOS {
		get { return true; }
	}

    protected abstract string[] permissions { get; }

    protected abstract IEnumerable Login();
    protected virtual void authCallback(ILoginResult result) { }

	protected void OnAuth(ILoginResult result)
    {
        isAuthorizing = false;
		authCallback(result);
    }

    protected abstract void operation();

    public IEnumerable act()
    {
        if(!isAuthorized())
        {
            // Set before Login runs so the waits on it cover the login callback.
            isAuthorizing = true;

            foreach(var op in Login())
            {
                yield return op;
            }
            
            while (isAuthorizing)
            {
                yield return null;
            }
        }
        
        // Runs even if login failed; operations other than FacebookConnect recheck isAuthorized
        // themselves.
        operation();

        while (isDoingOperation) {
            yield return null;
        }
    }
}
    
abstract class FacebookReadOperation : FacebookOperation
{
	protected override IEnumerable Login()
	{
        // Login is requested only once the SDK has finished initializing.
        while (!FB.IsInitialized) {
            yield return null;
        }

		FB.LogInWithReadPermissions(permissions, OnAuth);
	}
}
    
abstract partial class FacebookWriteOperation : FacebookOperation
{
	protected virtual string[] readPermissions
    {
        get { return new string[0]; }
    }

    /// <summary>
    /// Also requires the read side to be authorized.
    /// </summary>
    protected override bool isAuthorized()
    {
        return base.isAuthorized() && isReadAuthorized();
    }

    protected override IEnumerable Login()
    {
        while (!FB.IsInitialized) {
            yield return null;
        }

        if (!FB.IsLoggedIn) {

            FB.LogInWithReadPermissions(readPermissions, OnAuth);
            // isAuthorizing was already raised by act, so this waits for the read login callback.
            while(isAuthorizing)
            {
                yield return null;
            }

            // OnAuth cleared the flag; raising it again makes act's wait cover the publish login.
            isAuthorizing = true;
        }

        FB.LogInWithPublishPermissions(permissions, OnAuth);
    }
}

class FacebookConnect : FacebookReadOperation
{
    protected readonly System.Action<bool> _result;

    public FacebookConnect(System.Action<bool> result = null)
    {
        _result = result;
    }

    protected override string[] permissions { get { return new string[] { "user_friends" }; } }

	/// <summary>
	/// Success means the login result carries no error; when act finds the user already authorized,
	/// no login runs and this is not called.
	/// </summary>
	protected override void authCallback(ILoginResult result)
    {
		if(_result != null)
		{
			_result(string.IsNullOrEmpty(result.Error));
		}
	}

	/// <summary>
	/// Nothing remains after login, so the operation ends at once.
	/// </summary>
	protected override void operation()
    {
		isDoingOperation = false;
    }
}

class FacebookPost : FacebookReadOperation
{
	private readonly string _linkCaption;
	private readonly string _linkDescription;
	private readonly string _linkName;
	private readonly string _image;
	private readonly string _link;
	private readonly System.Action<bool> _result;

    public FacebookPost(string linkCaption, string linkDescription, string linkName, string image, string link, System.Action<bool> result = null)
    {
        _linkCaption = linkCaption;
        _linkDescription = linkDescription;
        _linkName = linkName;
        _image = image;
        _link = link;
        _result = result;
    }

	protected override string[] permissions { get { return new string[0]; } }

	protected override void operation()
	{
		isDoingOperation = true;

		// When isAuthorized is false, reports failure at once and clears the flag so act returns.
		if (!isAuthorized())
        {
			isDoingOperation = false;

			if(_result != null)
			{
				_result(false);
			}

            return;
        }

        FacebookDelegate<IShareResult> callback = delegate(IShareResult result)
        {
			if(_result != null)
			{
				// A share counts as successful only when the SDK returns a post id.
				_result(!string.IsNullOrEmpty(result.PostId));
			}

            isDoingOperation = false;
        };
        
        FB.FeedShare(mediaSource: string.Empty, 
			toId: string.Empty,
			link: new System.Uri(_link), 
			linkName: _linkName,
			linkCaption: _linkCaption, 
			linkDescription: _linkDescription,
			picture: new System.Uri(_image), 
			callback: callback);
    }
}

class FacebookAppRequest : FacebookReadOperation
{
	private readonly string _title;
	private readonly string _message;
	private readonly string[] _ids;
	private readonly string _request;
	private readonly string _data;
	private readonly System.Action<bool> _result;
    private readonly string[] _filters = new string[0];

    public FacebookAppRequest(string title, string message, string id, string request, string data = null, System.Action<bool> result = null, bool onlyNonPlaying = true, bool onlyPlaying = false) {

		_title = title;
		_message = message;
		
		// An empty id means no explicit recipients, so to is passed as null.
		if(string.IsNullOrEmpty(id)) {
			_ids = null;
		} else {
			_ids = new string[] { id }; 
		}

		_request = request;
		_data = data;
		_result = result;

		// onlyNonPlaying wins when both are true; with neither, the filter stays empty.
		if(onlyNonPlaying) {
			_filters = new string[] { "app_non_users" };
		} else if(onlyPlaying) {
			_filters = new string[] { "app_users" };
		}
		
	}
	
	protected override string[] permissions { get { return new string[0]; } }

    protected void callback(IAppRequestResult result)
    {
		if(_result != null)
		{
			// Success means the SDK returned a request id.
			_result(!string.IsNullOrEmpty(result.RequestID));
		}

		isDoingOperation = false;
    }
	
	protected override void operation() {
		isDoingOperation = true;
		
		// Same unauthorized early exit as FacebookPost.
		if (!isAuthorized())
        {
			isDoingOperation = false;

			if(_result != null)
			{
				_result(false);
			}

            return;
        }

		FB.AppRequest(message: _message,
						to: _ids,
						filters: _filters,
						excludeIds: null,
						maxRecipients: null,
						data: _data,
						title: _title,
						callback: callback);
	}
}

class FacebookInvite : FacebookReadOperation
{
	private readonly string _link;
	private readonly string _image;
	private readonly System.Action<bool> _result;
	private readonly string[] _filters = new string[0];

    public FacebookInvite(string link, string image, System.Action<bool> result = null) {
		
		_link = link;
		_image = image;
		_result = result;
	}
	
	protected override string[] permissions { get { return new string[] { "user_friends" }; } }

    protected void callback(IAppInviteResult result)
    {
		if(_result != null)
		{
			// Success means the invite result has no error.
			_result(string.IsNullOrEmpty(result.Error));
		}

		isDoingOperation = false;
    }
	
	protected override void operation() {
		isDoingOperation = true;
		
		if (!isAuthorized())
        {
			isDoingOperation = false;

			if(_result != null)
			{
				_result(false);
			}

            return;
        }

		FB.Mobile.AppInvite(appLinkUrl: new System.Uri(_link), 
					   previewImageUrl: new System.Uri(_image), 
					   callback: callback);
	}

}

class FacebookUploadScore : FacebookWriteOperation
{
	private readonly int _score;

    public FacebookUploadScore(int score) {

		_score = score;
	}
	
	protected override string[] permissions { get { return new string[] { "publish_actions" }; } }

    protected void callback(IGraphResult result)
    {
        // Releases act's wait; the outcome goes to the log and to Social.instance.
        isDoingOperation = false;

		bool success = string.IsNullOrEmpty(result.Error);

        UnityEngine.Debug.Log("FB: Score " + success);

        // Social records a failure time, or -1 on success.
        Social.instance.setupScoreCallback(success);
	}
	
	protected override void operation()
    {
		isDoingOperation = true;

		// An unauthorized attempt is reported as a failed upload.
		if (!isAuthorized())
        {
			isDoingOperation = false;

            UnityEngine.Debug.Log("FB: Score unauthorized");

            Social.instance.setupScoreCallback(false);
			return;
        }
		
		// Posts the score as a string form field to the current user's scores.
		FB.API("/me/scores", 
		       HttpMethod.POST,
		       callback,
		       new System.Collections.Generic.Dictionary<string, string> { { "score", _score.ToString() } });
    }
}
