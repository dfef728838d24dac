using UnityEngine;

/// <summary>
/// The crawl pad. When the PlayAnimationUse animation to the pad ends the baby crawls and the run
/// is counted on the crawling objective; going back ends the crawl. While the help slides are
/// open (terminateSlides) the baby holds still.
/// </summary>
public class CrawlAction : MonoBehaviour
{
	public Transform child;
	public ObjectiveCrawling objective;
	public HelpSlides slides;
	public string objectsDataString = "objects";

	protected bool _terminateSlides;
	protected bool crawling;
	protected CharacterBase characterBase;
	protected ObjectsData objectsData;

	public bool terminateSlides
	{
		get
		{
			return _terminateSlides;
		}
		set
		{
			_terminateSlides = value;
			if (crawling) {
				setState();
			}
		}
	}

	protected void Start()
	{
		objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
	}

	/// <summary>
	/// PlayAnimationUse only gets here when objective.canRun allowed the run, so every start
	/// counts.
	/// </summary>
	protected void endPlayAnimationUse(bool reverse)
	{
		if (reverse) {
			return;
		}
		if (characterBase == null) {
			characterBase = child.GetComponentInChildren<CharacterBase>();
		}
		crawling = true;
		setState();
		objective.tryDone();

		// The help slides open automatically only on the first run, and the flag is saved.
		if (!objectsData.helpCrawlDone) {
			objectsData.helpCrawlDone = true;
			objectsData.change();
			slides.ButtonClicked();
		}
	}

	protected void startPlayAnimationUse(bool reverse)
	{
		if (!reverse || !crawling) {
			return;
		}
		crawling = false;
		slides.stop();
		setState();
	}

	protected void setState()
	{
		var state = characterBase.state;
		state.crawling = crawling;
		state.crawlingStop = crawling && _terminateSlides;
		characterBase.state = state;
		characterBase.setupAnimationNow(true);
	}
}
