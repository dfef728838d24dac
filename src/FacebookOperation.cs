using Facebook.Unity;
using System.Linq;

abstract partial class FacebookOperation
{
	/// <summary>
	/// Logged in, with every permission of this operation granted at login.
	/// </summary>
	protected virtual bool isAuthorized()
	{
		return granted(permissions);
	}

	protected bool granted(string[] required)
	{
		if (!FB.IsLoggedIn)
			return false;

		var permissionsGranted = AccessToken.CurrentAccessToken.Permissions;
		return required.All(p => permissionsGranted.Contains(p));
	}
}
