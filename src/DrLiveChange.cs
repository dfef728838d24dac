/*
 * Shows sprites[position] on the attached Image, reassigning it only in frames where position has
 * changed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Image))]
public class DrLiveChange : MonoBehaviour
{
	public Sprite[] sprites;
	public int position;
	protected Image image;
	/// <summary>
	/// -1 matches no valid index, so the first Update assigns a sprite.
	/// </summary>
	protected int oldPosition = -1;

	protected void Start ()
	{
		image = GetComponent<Image> ();
	}

	void Update ()
	{
		if (oldPosition != position) {
			image.sprite = sprites [position];
			oldPosition = position;
		}
	}
}
