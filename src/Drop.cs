/*
 * A falling, fading GUITexture particle. Start draws a random size, lifetime and fall speed within
 * the min/max ranges, and setupPosition places it. Update lowers it and fades it each frame until
 * its life ends, then asks its generator to remove it.
 */
using System;
using UnityEngine;

[RequireComponent (typeof(GUITexture))]
public class Drop : MonoBehaviour
{

	public float minSize = 0.02f;
	public float maxSize = 0.05f;
	public float minLife = 2f;
	public float maxLife = 4f;
	public float minSpeed = 0.01f;
	public float maxSpeed = 0.03f;
	
	public float z = 0;
	
	protected float life;
	protected float startTime;
	protected float speed;
	protected Vector3 pos;
	
	public ChildAnimationOnDrag generator
	{ protected get; set; }

	public void Start ()
	{
		System.Random random = new System.Random ();
		  
		startTime = Time.time;
		
		life = (float)random.NextDouble () * (maxLife - minLife) + minLife;
		
		Vector3 nScale = transform.localScale;
		
		// x and y share one random value, so drops stay square.
		nScale.x = 
		nScale.y = (float)random.NextDouble () * (maxSize - minSize) + minSize;
		nScale.z = 1;
		
		transform.localScale = nScale;
		
		speed = (float)random.NextDouble () * (maxSpeed - minSpeed) + minSpeed;
	}
	
	/// <summary>
	/// Converts pixel coordinates to viewport fractions, the space GUITexture positions use.
	/// </summary>
	public void setupPosition (Vector2 position)
	{
		pos.x = position.x / Screen.width;
		pos.y = position.y / Screen.height;
		pos.z = z;
		enabled = true;
	}
	
	public void Update ()
	{
		// advance runs from 0 to 1 over life. Alpha is (1 - advance) / 2, so a drop starts at half
		// opacity and, for example, advance 0.4 gives 0.3.
		float advance = (Time.time - startTime) / life;
		GetComponent<GUITexture>().enabled = true;
		if (advance >= 1) {
			destroyDrop ();
		} else {
			Color nColor = GetComponent<GUITexture>().color;
			nColor.a = (1 - advance) / 2;
			GetComponent<GUITexture>().color = nColor;
			pos.y -= Time.deltaTime * speed;
			transform.position = pos;
		}
	}
	
	/// <summary>
	/// generator must have been set before life runs out.
	/// </summary>
	public void destroyDrop ()
	{
		generator.removeDrop (this);
	}
}
