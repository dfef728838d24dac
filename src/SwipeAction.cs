/*
 * Drives a category button for an ObjectViewer. Selecting it plays a sound and either swipes once
 * in a fixed direction or runs the shortest multi-swipe to the first object of its category.
 * SwipeDone then updates the button's highlight and texture, and while swipeCounter is above zero
 * the texture is left unchanged.
 */
using UnityEngine;

public class SwipeAction : MonoBehaviour {

	public enum Cathegory {None, Accessories, Suits, Shirts, Pants, Shoes, Craddle, Floor, Wall, Library, Shelf};
	public GenerateChildren child;
	public ObjectViewer viewer;
	public bool singleSwipe;
	public ObjectViewer.Swipe singleSwipeDirection;
	public float singleTime = .2f;
	public float maximumTime = 2.0f;
	public Cathegory cathegory;
	public AudioSource audioSource;

	protected SelectableText selectableText;
	protected resizeText resizer;

	protected int swipeCounter; //SWIPE contatore dello SWIPE
	
	protected void Start()
	{
		if(selectableText == null)
		{
			// Both components are fetched together, so a null selectableText also means that
			// resizer has not been looked up yet.
			selectableText = GetComponent<SelectableText>();
			resizer = GetComponent<resizeText>();
		}
	}
	
	protected void SetupSwipe()
	{
		Debug.Log(this);
		bool isCurrent = current();
		if(isCurrent != selectableText.activated)
		{
			selectableText.enable(isCurrent, false);
		}
	}
	
	protected void OnEnabled()
	{
		if(resizer != null)
		{	
			bool isCurrent = current();
			resizer.updateMesh = true;
			resizer.changeTexture(isCurrent); //SWIPE aggiorno la texture del pulsante prodotto
			// The mesh keeps updating only when no swipes are pending or this button is not the
			// current one.
			resizer.updateMesh = (swipeCounter <= 0) || !isCurrent;
		}
	}
	
	public bool current()
	{
		return viewer.currentCathegory() == cathegory;
	}
	
	protected void MultiSwipe(int n)
	{
		swipeCounter = n;
	}
	
	protected void SwipeDone()
	{
		// swipeCounter holds the swipes left after MultiSwipe and stops at zero.
		if (swipeCounter > 0) //SWIPE Contatore dello swipe
			swipeCounter--;
		if(selectableText == null)
		{
			Start();
			selectableText.setup();
		}
		ObjectViewerInfo info = null;
		// A negative centralObject means there is no central object, so info stays null and the
		// viewer's category decides.
		if(viewer.centralObject >= 0)
			info = viewer.objectsToExpand.list[viewer.centralObject].GetComponent<ObjectViewerInfo>();
		bool isCurrent = current();
		// When both this button and the central object have a category, their match overrides the
		// viewer's current category.
		if((info != null) && (cathegory != Cathegory.None) && (info.swipeCathegory != Cathegory.None))
		{
			isCurrent = (cathegory == info.swipeCathegory);
		}
		if(resizer != null)
		{
			resizer.updateMesh = true;
			if(swipeCounter <= 0) //SWIPE se sto swipeando (cioè swipeCounter>0) non devo aggiornare la texture
				resizer.changeTexture(isCurrent); //SWIPE aggiungo la texture al pulsante prodotto
			resizer.updateMesh = !((swipeCounter > 0) || (isCurrent)); //SWIPE devo aggiornare la mesh sse non sto swipeando e non siamo nel prodotto corrente
		}
		if(isCurrent != selectableText.activated)
		{
			selectableText.enable(isCurrent, false);
		}
	}
	
	protected void ActionSelected()
	{
		if(audioSource != null)
		{
			audioSource.Play();
		}
		
		if (singleSwipe)
        {
			viewer.swipe(singleSwipeDirection,singleTime);
            return;
        }

       int one;
       one = viewer.first(cathegory);
       // A result of -1 means the category has no object in the viewer, so nothing happens.
       if (one == -1)
           return;
       int total_l,total_r;

       total_l = viewer.count(viewer.centralObject, one);
       total_r = viewer.count(viewer.centralObject, one, true);

       // If either count is zero, no swipe is started.
       if (total_l==0 || total_r==0)
           return;

       // The shorter side sets the duration, capped at maximumTime, for example 3 left and 5 right
       // give min(0.6, 2) = 0.6 seconds, so there are 3 swipes of 0.2 each, while 20 steps give 2
       // seconds at 0.1 each.
       float time =  Mathf.Min(Mathf.Min(total_l,total_r)*singleTime, maximumTime);

       if (total_l<total_r)
           viewer.multiSwipe(ObjectViewer.Swipe.Right, time/total_l,total_l);
       else
           viewer.multiSwipe(ObjectViewer.Swipe.Left, time/total_r,total_r);
	}
}
