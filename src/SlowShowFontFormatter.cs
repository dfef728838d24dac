/*
 * Reveals formatted text gradually in a coroutine that restarts whenever globalFilter runs. speed
 * tags set the delay between characters through a stack, and arrow wraps the arrow in its own
 * speed tag. showAll stops the animation and marks anim finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class SlowShowFontFormatter : FontBreakFormatter
{
	public SkipFontAnimation anim;

	protected Stack<float> speeds = new Stack<float>();

	public float defaultSpeed = 0.1f;
	public bool setArrowTime = true;
	public float arrowTime = 1;

	protected override void globalFilter()
	{
		base.globalFilter();

		StopAllCoroutines();
		StartCoroutine("doAnimation");
	}

	protected void OnEnable()
	{
		// Assigns rawText to itself so its setter runs again whenever the component is enabled.
		rawText = rawText;
	}

	protected override string openCloseFilteredTag(FontFormatter.Tag tag, bool open, bool outline, bool ending = true)
	{
		if(tag.name == "speed")
		{
			// Parsed with the invariant culture, so "0.05" reads the same in every locale.
			if(open)
				speeds.Push(float.Parse(tag.attributes, CultureInfo.InvariantCulture));
			else if(!ending)
				speeds.Pop();

			return string.Empty;
		}
			
		return base.openCloseFilteredTag(tag, open, outline, false);
	}
	
	protected override string arrow()
	{
		if(setArrowTime)
			return string.Format(CultureInfo.InvariantCulture, "<speed={0}>{1}</speed>", arrowTime, base.arrow());
		
		return base.arrow();
	}

	protected IEnumerator doAnimation()
	{
		speeds = new Stack<float>();
		speeds.Push(defaultSpeed);

		startString = 0;
		stopString = 0;

		yield return 0;

		stopString = 1;

		if(!complete)
			setupSubString();
		
		// correction holds time the wait overran; when it covers several delays, the inner loop
		// reveals several characters at once. Speed 0.1 with 0.25 s elapsed reveals two more,
		// leaving 0.05, so the next wait is 0.05.
		float correction = 0;

		float speed = speeds.Pop();

		while(stop <= lenString)
		{
			float time = Time.time;
			
			stopString--;
			yield return new WaitForSeconds(speed - correction);

			stopString++;
			correction += Time.time - time;
			
			while(correction >= speed && stop <= lenString)
			{
				correction -= speed;
				
				speeds = new Stack<float>();
				speeds.Push(defaultSpeed);
				
				stopString = stop + 1;

				if(!complete)
					setupSubString();
				
				speed = speeds.Pop();
			}
		}

		showAll();
	}
	
	public override void showAll()
	{
		StopAllCoroutines();
		
		stopString = -1;

		if(anim != null)
			anim.finished = true;
	}
}
