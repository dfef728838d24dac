using UnityEngine;

/* Runs each active InputGenerator at every update,
 * passing the mask of one generator on to the next
 */

public class InputGeneratorChain: MonoBehaviour
{
	public InputGenerator[] generators;
	public bool multiTouchAtStart = true;
	
	void Awake()
	{
		multiTouch = multiTouchAtStart;
	}
	
	public bool multiTouch
	{
		get
		{
			return Input.multiTouchEnabled;
		}
		set
		{
			Input.multiTouchEnabled = value;
		}
	}

	/// <summary>
	/// Each generator receives the previous one's return value as its starting mask. Null means
	/// unrestricted.
	/// </summary>
	private void Update()
	{
		int? mask = null;
		foreach (InputGenerator gen in generators)
		{
			if (gen.gameObject.activeInHierarchy && gen.enabled)
			{
				mask = gen.step(mask, Time.deltaTime);
			}
		}
	}
}
