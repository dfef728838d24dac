abstract partial class FacebookWriteOperation
{
	/// <summary>
	/// Logged in, with every read permission this operation needs besides its publish ones.
	/// </summary>
	protected bool isReadAuthorized()
	{
		return granted(readPermissions);
	}
}
