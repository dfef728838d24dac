using UnityEngine;

/// <summary>
/// The popup of a finished objective, drawn by the shared ObjectiveShowerProxy: it shows the icon,
/// the points and, with showCoins, the coins; a touch or a Facebook post closes it, and the closing
/// animation carries points and coins to pointsPos and coinsPos. The component is enabled only
/// while its popup is up (keep it disabled in the scene): enabling it shows the popup, and
/// terminated turns true when the closing animation ends.
/// </summary>
public class ObjectiveShower : MonoBehaviour {
	public ObjectiveShowerProxy proxy;
	public Texture icon;
	public string showAnimation = "objectiveShow";
	public string endAnimation = "objectiveEnd";

	[HideInInspector]
	public bool showCoins = true;

	public bool terminated { get; protected set; }

	protected bool waitingTouch;
	protected Vector3 coinsStart, pointsStart;

	public void show(){
		terminated = false;
		enabled = true;
	}

	/// <summary>
	/// Every popup ends with points and coins back in place, so their rest positions are read here.
	/// </summary>
	protected void OnEnable(){
		terminated = false;
		waitingTouch = false;
		proxy.shower = this;
		coinsStart = proxy.coins.transform.position;
		pointsStart = proxy.points.transform.position;
		proxy.icon.material.mainTexture = icon;
		proxy.coinsElement.SetActive(showCoins);
		foreach(GameObject obj in proxy.objects){
			obj.SetActive(true);
		}
		proxy.GetComponent<Animation>().Play(showAnimation);
	}

	/// <summary>
	/// t from 0 (rest) to 1 (at the counters), driven by the proxy's animated position.
	/// </summary>
	public void setupPosition(float t){
		proxy.coins.transform.position = Vector3.Lerp(coinsStart, proxy.coinsPos.position, t);
		proxy.points.transform.position = Vector3.Lerp(pointsStart, proxy.pointsPos.position, t);
	}

	// Animation event at the end of showAnimation: from now on a touch closes the popup.
	public void animationEnded(){
		waitingTouch = true;
	}

	public void act(){
		if(!waitingTouch) return;
		waitingTouch = false;
		proxy.GetComponent<Animation>().Play(endAnimation);
	}

	// Sent by the popup's Facebook share button when the post is done.
	public void posted(){
		act();
	}

	// Animation event at the end of endAnimation.
	public void endAnimationEnded(){
		setupPosition(0);
		foreach(GameObject obj in proxy.objects){
			obj.SetActive(false);
		}
		enabled = false;
		terminated = true;
	}
}
