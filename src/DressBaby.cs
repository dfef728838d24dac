using UnityEngine;

/// <summary>
/// The dressing place. It is enabled when the dress animation starts forward and disabled when
/// its reverse ends (a PlayAnimation enableAtStart entry), and while enabled the baby is in its
/// dressing state.
/// </summary>
public class DressBaby : MonoBehaviour
{
	public Transform child;

	public bool dressing { get; protected set; }

	protected CharacterBase characterBase;

	protected void OnEnable()
	{
		setDressing(true);
	}

	protected void OnDisable()
	{
		setDressing(false);
	}

	protected void setDressing(bool value)
	{
		dressing = value;

		if(characterBase == null)
		{
			characterBase = child.GetComponentInChildren<CharacterBase>();
		}

		CharacterBase.State s = characterBase.state;
		s.dressing = value;
		characterBase.state = s;
		characterBase.setupAnimationNow(false);
	}
}
