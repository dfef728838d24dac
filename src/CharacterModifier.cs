using UnityEngine;

/// <summary>
/// Plug-in of a Character: the character sorts its modifiers by priority, initializes the ones
/// that match its environment, disables the others, and tells them when animations start, end or
/// run out.
/// </summary>
public abstract class CharacterModifier : MonoBehaviour
{
	public int priority = 0;
	/// <summary>
	/// Environments where this modifier works; an empty list matches every environment.
	/// </summary>
	public Character.Environment[] environments = new Character.Environment[0];

	public virtual bool match (Character character)
	{
		return environments.Length == 0 || System.Array.IndexOf (environments, character.environment) >= 0;
	}

	public virtual void initialize (Character character)
	{
	}

	public virtual void newAnimation (string name)
	{
	}

	public virtual void endAnimation (string name)
	{
	}

	/// <summary>
	/// Called when the animation queue runs empty.
	/// </summary>
	public virtual void requestAnimation ()
	{
	}
}
