/*
 * Runs a full-screen viewer over the items of a ReorderableListBoxCollider. expand animates the
 * central item from its button or reference sphere to fill the screen, and places clones of its
 * next and previous showable items at the screen edges; swipe steps to a neighbour; retract
 * reverses the expansion. Index navigation wraps around the list and skips items that
 * isObjectShowed rejects. The coroutines share centralObject, the leftObject/rightObject clones,
 * the preview window around currentShowed, and input.blocked, which is held while anything
 * animates. expand and retract stop all coroutines before starting the expansion coroutine, and
 * doSwipe runs are serialized through the swiping flag.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

[RequireComponent(typeof(ObjectViewerInput))]
public class ObjectViewer : MonoBehaviour, IBackStack
{
	/// <summary>
	/// Index into objectsToExpand.list of the item shown in the centre. A negative value at Start
	/// means the last item.
	/// </summary>
	public int centralObject;
	public FullscreenPlane plane;
	public Camera referenceCamera;
	public SphereCollider reference;
	public Camera expansionCamera;
	public BarDragInfo bar;
	public GameObject receiver;
	public SequenceWait waitExpansion;
	public Transform textArea;
	public Transform textAreaStable;
	public ExtraText[] extraTexts;
	public bool expandAtStart;
	public MonoBehaviour[] enable;
	public MonoBehaviour[] disable;
	public PushableGUI[] sendEnabling;
	public BookText[] pages;
	public bool stretch;
	public GUIInfo guiInfo;
	public bool buyMode;
	/// <summary>
	/// Highlight factor that setupMaterial writes for items that are not shown as selected.
	/// </summary>
	public float baseFactor;
	public InputObject[] permanentInputs;
	public MonoBehaviour[] behavioursToEnable;
	public Transform textAreaEmpty;
	public bool withCenter;
	public PushableGUI[] pushableGuis;
	public BuyAction coinPriceAction;
	public SyncronizeOverText coinPriceSyncronizer;
	public bool likeIfOnlyOne;
	public ReorderableListBoxCollider objectsToExpand;
	[HideInInspector] public bool onlyOne;
	public InputSpecialization inputToLock;
	public InputObject inputObjectToLock;
	public bool showAll;
	public bool exclusiveMode;
	[HideInInspector] public bool skipNextDisabling;

	/// <summary>
	/// Multiplies the reference sphere radius when startingPosition measures its size on screen.
	/// </summary>
	public float referenceMultiplier = 1;
	/// <summary>
	/// Distance in front of the expansion camera at which the viewed items are placed.
	/// </summary>
	public float depth = 10;
	public float expansionTime = 0.5f;
	public bool withInput = true;
	/// <summary>
	/// Distance along the camera forward axis of the pivot that rotate turns items around.
	/// </summary>
	public float rotationDepth = 100;
	public float minimumAngle = 10;
	public float maximumAngle = 20;
	/// <summary>
	/// Scale factor for items at the screen edges. It is also the fraction of a box width that
	/// dragDisplace shifts them by.
	/// </summary>
	public float rotatedResize = 0.3f;
	public bool showOtherObjects = true;
	public bool circular = true;
	public bool expandOnClick = true;
	public bool hideOtherObjectsWithOne = true;
	/// <summary>
	/// A negative value turns preview loading off. Otherwise each side of the centre keeps 2 +
	/// preloadingPower previews loaded.
	/// </summary>
	public int preloadingPower = -1;
	public bool unloadWhenFinished = true;
	public float selectedFactor = 0.7f;
	public Color selectedColor = Color.black;
	public Color baseColor = Color.white;
	public string baseStringMoney = "store_buy_money";
	public string baseStringCoins = "store_buy_coins";
	public string objectsDataString = "objects";
	public bool selectedWhenNotDraggable = true;
	public bool unlockInput = true;
	/// <summary>
	/// Upper bound, in seconds, on each fade half of doHideShowText.
	/// </summary>
	public float showHideMaximumTime = 1;

	protected ObjectsData objectsData;
	/// <summary>
	/// Centre of the preview window that load last filled, or -1 when no window is loaded.
	/// </summary>
	protected int currentShowed = -1;
	protected int lastCurrentObject = -1;
	protected InputStack inputStack;
	protected SwapScene scene;
	public MyButton button;
	public bool immediateRetract;
	public bool showHideText;
	protected ObjectViewerInput input;
	protected ObjectiveManager objectiveManager;
	protected BarDragInfo parentBar;
	protected Renderer[] textRenderers;
	protected Renderer[] emptyRenderers;
	protected resizeText[] textInputs;
	protected Renderer[] textRenderersStable;
	protected resizeText[] textInputsStable;
	
	/// <summary>
	/// Refuses while an animation holds input.blocked. Setting goBack makes the finished retraction
	/// skip backStack.removeElement.
	/// </summary>
	bool IBackStack.back()
	{
		if(input.blocked)
			return false;
		goBack = true;
		retract ();
		return true;
	}
	
	/// <summary>
	/// Item a swipe is heading to. expansion sets it equal to centralObject, and
	/// updateCurrentInfo(true) reads it so texts describe the destination during a swipe.
	/// </summary>
	public int nextCentralObject { get; private set; }
	
	public bool expanded { get; protected set; }
	
	/// <summary>
	/// Returns None when the central item has no ObjectViewerInfo.
	/// </summary>
	public SwipeAction.Cathegory currentCathegory()
	{
		updateCurrentInfo();
		if(currentInfo != null)
			return currentInfo.swipeCathegory;
		return SwipeAction.Cathegory.None;
	}
	
	/// <summary>
	/// Looks up the ObjectViewerInfo of nextCentralObject when swipe is true, else of
	/// centralObject. currentInfo becomes null for an item without that component.
	/// </summary>
	protected void updateCurrentInfo(bool swipe = false)
	{
		if(objectsToExpand == null)
			objectsToExpand = GetComponent<ReorderableListBoxCollider>();
		int i = swipe ? nextCentralObject : centralObject;
		if(lastCurrentObject != i)
		{
			currentInfo = objectsToExpand.list[i].GetComponent<ObjectViewerInfo>();
		}
	}
	
	/// <summary>
	/// Snaps centralObject to the nearest showable item as a side effect and answers false when
	/// none exists. An item without info counts as draggable only outside exclusiveMode. Every read
	/// also calls guiInfo.change.
	/// </summary>
	public bool draggable {
		get {
			if(!draggableStatus)
				return false;
			centralObject = getCurrent(centralObject);
			if(centralObject < 0)
				return false;
			updateCurrentInfo();
			if(currentInfo == null)
				return !exclusiveMode;
			if(guiInfo == null)
				guiInfo = GetComponentInParent<GUIInfo>();
			guiInfo.change();
			return currentInfo.draggable && (!exclusiveMode || currentInfo.worksWithExclusiveMode);
		}
	}
	
	/// <summary>
	/// Slides the preview window. It collects the indices of the old window (currentShowed plus
	/// maximumShowers steps each way), loads previews around the new centre while removing those
	/// indices from the set, and unloads whatever is left. Example with 10 showable items and
	/// maximumShowers 2: old centre 3 gives {1..5}, new centre 4 loads {2..6}, and only 1 is
	/// unloaded.
	/// </summary>
	protected void load(int i)
	{
		int c = getCurrent(i);
		if(c < 0)
			return;
		// Nothing happens when preloading is off or when the target preview is already loaded.
		if(preloadingPower < 0)
			return;
		if(showers[c].isLoaded())
			return;
		// Used only as a set of indices; the values are ignored.
		SortedList<int, int> sl = new SortedList<int, int>();
		if(currentShowed != -1)
		{
			c = currentShowed;
			sl[currentShowed] = 0;
			for(int j = 0; j < maximumShowers; j++)
			{
				c = getNext(c);
				sl[c] = 0;
			}
			c = currentShowed;
			for(int j = 0; j < maximumShowers; j++)
			{
				c = getPrevious(c);
				sl[c] = 0;
			}
		}
		c = currentShowed = getCurrent(i);
		sl.Remove(currentShowed);
		showers[c].loadPreview(this);
		for(int j = 0; j < maximumShowers; j++)
		{
			c = getNext(c);
			sl.Remove(c);
			showers[c].loadPreview(this);
		}
		c = currentShowed;
		for(int j = 0; j < maximumShowers; j++)
		{
			c = getPrevious(c);
			sl.Remove(c);
			showers[c].loadPreview(this);
		}
		foreach(var v in sl)
		{
			showers[v.Key].unloadPreview();
		}
	}
	
	/// <summary>
	/// Unloads the whole window around currentShowed and marks it empty with -1, so the next load
	/// starts from nothing to unload.
	/// </summary>
	protected void unload()
	{
		if(preloadingPower < 0)
			return;
		if(currentShowed < 0)
			return;
		int c = currentShowed;
		showers[c].unloadPreview();
		for(int j = 0; j < maximumShowers; j++)
		{
			c = getNext(c);
			// An exception from a neighbour is swallowed so the rest of the window still gets
			// unloaded.
			try{
			showers[c].unloadPreview();
			}catch{}
		}
		c = currentShowed;
		for(int j = 0; j < maximumShowers; j++)
		{
			c = getPrevious(c);
			try{
			showers[c].unloadPreview();
			}catch{}
		}
		currentShowed = -1;
	}
	
	/// <summary>
	/// Same order as objectsToExpand.list, so an item index is also a showers index. It is built
	/// only when preloading is on.
	/// </summary>
	protected List<ObjectViewerShower> showers;
	protected int maximumShowers;
	/// <summary>
	/// Master switch that the draggable property checks before anything else.
	/// </summary>
	public bool draggableStatus;
	public GameObject[] extraReceivers;

	// Use this for initialization
	protected void Awake ()
	{
		if(objectsToExpand == null)
			objectsToExpand = GetComponent<ReorderableListBoxCollider>();
		expanded = false;
		parentBar = GetComponentInParent<BarDragInfo>();
	}
	
	/// <summary>
	/// highlighter must be set before setupProperties. The preview list must exist before
	/// expandAtStart, because expansion calls load.
	/// </summary>
	protected void Start()
	{
		input = GetComponent<ObjectViewerInput>();
		if(button == null)
			button = GetComponent<MyButton>();
		
		sphere = gameObject.AddComponent<SphereCollider>();

		if(button!=null)
			highlighter = button.GetComponent<InputHighlighterButton>();
		
		sphere.enabled = false;
		setupProperties();
		
		scene = SwapScene.GetScene();
		backStack = scene.backStack;
		destroyer = scene.destroyer;

		objectiveManager = GetComponentInParent<ObjectiveManager>();

		// objectsData is looked up in the scene data under objectsDataString, and isObjectShowed
		// reads it in buy mode.
		objectsData = scene.data[objectsDataString].data as ObjectsData;
		
		// Example: with 5 items a starting value of -1 becomes 4.
		if(centralObject < 0)
			centralObject = objectsToExpand.list.Count - 1;
		
		if(preloadingPower >= 0)
		{
			showers = new List<ObjectViewerShower>();
			foreach(var t in objectsToExpand)
				showers.Add(t.GetComponent<ObjectViewerShower>());
			// Example: preloadingPower 1 gives 3 neighbours per side plus the centre.
			maximumShowers = 2 + preloadingPower;
		}
		
		if(expandAtStart)
			expand();
	}
	
	/// <summary>
	/// Copies the SlotObject properties into the highlighter, or clears them when there is no
	/// SlotObject. Does nothing without a highlighter.
	/// </summary>
	public void setupProperties()
	{
		if(highlighter == null)
			return;
		SlotObject slotObject = GetComponent<SlotObject>();
		if(slotObject == null)
		{
			highlighter.properties = null;
			return;
		}
		highlighter.properties = slotObject.properties;
	}
	
	/// <summary>
	/// Places go over the screen rect of the button, or of the reference sphere projected through
	/// referenceCamera, and scales it so its BoxCollider fills that rect. This is the small pose of
	/// an expansion and the end pose of a retraction.
	/// </summary>
	protected void startingPosition(GameObject go)
	{
		go.transform.localRotation = Quaternion.identity;
		Vector2 startPosition;
		Rect startSize;
		if(reference == null)
		{
			startPosition = button.position;
			startSize = button.size;
		}
		else
		{
			if(referenceCamera == null)
				referenceCamera = Camera.main;
			Vector3 center = withCenter ? reference.center : Vector3.zero;
			var sp = referenceCamera.WorldToScreenPoint(reference.transform.position+center);
			startPosition = sp;
			// The sphere size on screen is the horizontal pixel distance from its centre to a
			// point one scaled radius to the right. That distance is used as the width and height
			// of a square centred on the sphere.
			var sp2 = referenceCamera.WorldToScreenPoint(reference.transform.position+center+Vector3.right*reference.radius*referenceMultiplier);
			float d = Mathf.Abs(sp.x - sp2.x);
			startSize = new Rect(-d/2, -d/2, d, d);
		}
		var rect = new Rect(startPosition.x+startSize.x, startPosition.y+startSize.y, startSize.width, startSize.height);
		Vector3 sv = rect.center;
		sv.z = expansionCamera.transform.localPosition.z+depth;
		Vector3 wv = expansionCamera.ScreenToWorldPoint(sv);
		// z is forced to the camera local z plus depth instead of being taken from the projection.
		wv.z = sv.z;
		go.transform.position = wv;
		// Scale is reset to one before measuring, so the screen size below is the size at unit
		// scale.
		go.transform.localScale = Vector3.one;
		var maxv = expansionCamera.WorldToScreenPoint(go.GetComponent<BoxCollider>().bounds.max);
		// Twice the pixel distance from the centre to bounds.max gives the on-screen size.
		// Example: a 100 px rect and an object that spans 400 px at scale 1 give a scale of 0.25.
		// With stretch, x and y keep separate factors; without it, both take the smaller one. z
		// takes their mean.
		var size = ((Vector2)maxv - rect.center) * 2;
		Vector3 scale = new Vector3();
		float v1 = startSize.width / size.x;
		float v2 = startSize.height / size.y;
		float v = Mathf.Min(v1, v2);
		scale.x = stretch ? v1 : v;
		scale.y = stretch ? v2 : v;
		scale.z = (scale.x+scale.y)/2;
		go.transform.localScale = scale;
	}
	
	/// <summary>
	/// Centres go in front of the expansion camera and scales it uniformly so its BoxCollider just
	/// fits the screen. Example: a box of 200×100 px at unit scale on a 1920×1080 screen gives
	/// min(9.6, 10.8) = 9.6.
	/// </summary>
	protected void endingPosition(GameObject go)
	{
		go.transform.localRotation = Quaternion.identity;
		Vector3 wv = new Vector3(0, 0, expansionCamera.transform.localPosition.z+depth);
		go.transform.position = wv;
		go.transform.localScale = Vector3.one;
		Vector3 maxv = expansionCamera.WorldToScreenPoint(go.GetComponent<BoxCollider>().bounds.max);
		Vector3 sv = expansionCamera.WorldToScreenPoint(wv);
		var size = 2*((Vector2)maxv - (Vector2)sv);
		Vector2 scale;
		scale.x = Screen.width/size.x;
		scale.y = Screen.height/size.y;
		float f = Mathf.Min(scale.x, scale.y);
		go.transform.localScale = f*Vector3.one;
	}
	
	public void clickAction()
	{
		if(expandOnClick)
			expand();
	}
	
	/// <summary>
	/// Turns the item around a pivot rotationDepth ahead of the camera, about the camera up axis,
	/// then multiplies its scale.
	/// </summary>
	protected void rotate(int i, float angle, float size)
	{
		var t = objectsToExpand.list[i].transform; 
		var v = expansionCamera.transform.TransformPoint(Vector3.forward * rotationDepth);
		var d = expansionCamera.transform.TransformDirection(Vector3.up);
		t.RotateAround(v, d, angle);
		t.localScale *= size;
	}
	
	/// <summary>
	/// d is a fraction of the camera pixel width: 0 is the left edge, 1 is the right edge, and
	/// values such as -2 or 3 are off screen. The scale is multiplied, not set, so a size of 0
	/// collapses the object. Callers reset the scale with endingPosition first.
	/// </summary>
	protected void displace(GameObject go, float d, float size)
	{
		Transform t = go.transform;
		Vector3 v = expansionCamera.ScreenToWorldPoint(new Vector3(expansionCamera.pixelWidth*d, expansionCamera.pixelHeight/2, depth));
		t.localPosition = v;
		t.localScale *= size;
	}
	
	/// <summary>
	/// Shifts along world right by size times the world width of the box. Example: 0.3 on a box 2
	/// units wide moves it 0.6.
	/// </summary>
	protected void dragDisplace(GameObject go, float size)
	{
		var box = go.GetComponent<BoxCollider>();
		var v = (Vector3.right * box.bounds.size.x);
		box.transform.localPosition += size * v;
	}
	
	/// <summary>
	/// The checks run in order: out of range is hidden, showAll shows everything, and an item
	/// without info is shown even when a category is asked for. After that, a category mismatch or
	/// forBaby false hides the item. In buy mode an item shows when it is buyable or partially
	/// bought and not among the gifts; otherwise info.showed decides.
	/// </summary>
	public bool isObjectShowed(int i, SwipeAction.Cathegory? cathegory = null)
	{
		if(i < 0 || i >= objectsToExpand.list.Count)
			return false;
		if(showAll)
			return true;
		ObjectViewerInfo info = objectsToExpand.list[i].GetComponent<ObjectViewerInfo>();
		if(!info)
			return true;
		if(cathegory.HasValue && cathegory.Value != info.swipeCathegory)
			return false;
		if(!info.forBaby)
			return false;
		// Fetched here as well, because this can run before Start has set objectsData.
		if(objectsData == null)
			objectsData = SwapScene.GetScene().data[objectsDataString].data as ObjectsData;
		if(buyMode)
		{
			return (info.buyable || info.partialBuy) &&
				(objectsData.gifts == null || !objectsData.gifts.Contains(info.index));
		}
		return info.showed;
	}
	
	/// <summary>
	/// Tries refIndex first and then walks downward with wrapping. Example with 5 items and
	/// refIndex 2: 2, 1, 0, 4, 3. Returns -1 when nothing is showable. refIndex may be as low as
	/// -Count and still give a valid index.
	/// </summary>
	public int getCurrent(int refIndex)
	{
		for(int i = objectsToExpand.list.Count; i > 0; i--)
		{
			int j = (i+refIndex+objectsToExpand.list.Count) % objectsToExpand.list.Count;
			if(isObjectShowed(j))
				return j;
		}
		return -1;
	}
	
	/// <summary>
	/// Tries refIndex+1, refIndex+2 and so on with wrapping, and refIndex itself last. A lone
	/// showable item is therefore its own next, which is how expansion detects onlyOne. Example
	/// with 5 items from 4: 0, 1, 2, 3, 4.
	/// </summary>
	public int getNext(int refIndex)
	{
		for(int i = 0; i < objectsToExpand.list.Count; i++)
		{
			int j = (i+refIndex+1) % objectsToExpand.list.Count;
			if(isObjectShowed(j))
				return j;
		}
		return -1;
	}
	
	/// <summary>
	/// Mirror of getNext: refIndex-1 downward with wrapping, refIndex last. Example with 5 items
	/// from 0: 4, 3, 2, 1, 0.
	/// </summary>
	public int getPrevious(int refIndex)
	{
		for(int i = 0; i < objectsToExpand.list.Count; i++)
		{
			int j = (2*objectsToExpand.list.Count+refIndex-i-1) % objectsToExpand.list.Count;
			if(isObjectShowed(j))
				return j;
		}
		return -1;
	}
	
	public int first(SwipeAction.Cathegory? cathegory = null)
	{
		return first(0, objectsToExpand.list.Count, cathegory);
	}
	
	/// <summary>
	/// Scans from stop-1 down to start, so it returns the highest showable index in the range.
	/// Indices are taken modulo the list count. Example: items 1 and 3 showable among 5 gives 3.
	/// </summary>
	public int first(int start, int stop, SwipeAction.Cathegory? cathegory = null)
	{
		for(int i = stop-1; i >= start; i--)
		{
			int j = i % objectsToExpand.list.Count;
			if(isObjectShowed(j, cathegory))
				return j;
		}
		return -1;
	}
	
	/// <summary>
	/// Counts showable indices from start, stepping +1 (or -1 when right is true) until stop, which
	/// is excluded. start equal to stop gives 0. stop must be a valid index, since p only takes
	/// values inside the list. Example with 5 items, start 3 and stop 1: checks 3, 4, 0.
	/// </summary>
	public int count(int start, int stop, bool right = false)
	{
		int n = 0;
		int p = start;
		while(p != stop)
		{
			if(isObjectShowed(p))
				n++;
			p = (objectsToExpand.list.Count+p+(right ? -1 : 1)) % objectsToExpand.list.Count;
		}
		return n;
	}
	
	/// <summary>
	/// Switches the Renderer of t and of every descendant, recursively, without changing active
	/// state.
	/// </summary>
	protected void setRenderers(GameObject t, bool e)
	{
		var r = t.transform.GetComponent<Renderer>();
		if(r)
			r.enabled = e;
		foreach(Transform tt in t.transform)
			setRenderers(tt.gameObject, e);
	}
	
	/// <summary>
	/// Caches the components of the three text areas on the first call, including inactive
	/// children. A missing area gets empty arrays, so later loops just do nothing. Every call then
	/// sets the alpha of TMP texts and images to 0 so the next fade starts transparent; renderer
	/// materials are not touched here.
	/// </summary>
	protected void setupTexts()
	{
		if(textRenderers == null)
		{
			if(textArea)
			{
				textRenderers = textArea.GetComponentsInChildren<Renderer>(true);
				textMeshPro = textArea.GetComponentsInChildren<TMPro.TMP_Text>(true);
				textInputs = textArea.GetComponentsInChildren<resizeText>(true);
				images = textArea.GetComponentsInChildren<UnityEngine.UI.Image>(true);
			}
			else
			{
				textRenderers = new Renderer[0];
				textInputs = new resizeText[0];
				textMeshPro = new TMPro.TMP_Text[0];
				images = new UnityEngine.UI.Image[0];
			}
		}
		foreach(var t in textMeshPro)
		{
			Color c = t.color;
			c.a = 0;
			t.color = c;
		}
		foreach(var t in images)
		{
			Color c = t.color;
			c.a = 0;
			t.color = c;
		}

		if(textRenderersStable == null)
		{
			if(textAreaStable)
			{
				textRenderersStable = textAreaStable.GetComponentsInChildren<Renderer>(true);
				textMeshProStable = textAreaStable.GetComponentsInChildren<TMPro.TMP_Text>(true);
				textInputsStable = textAreaStable.GetComponentsInChildren<resizeText>(true);
				imagesStable = textAreaStable.GetComponentsInChildren<UnityEngine.UI.Image>(true);
			}
			else
			{
				textRenderersStable = new Renderer[0];
				textInputsStable = new resizeText[0];
				textMeshProStable = new TMPro.TMP_Text[0];
				imagesStable = new UnityEngine.UI.Image[0];
			}
		}

		foreach(var t in textMeshProStable)
		{
			Color c = t.color;
			c.a = 0;
			t.color = c;
		}
		foreach(var t in imagesStable)
		{
			Color c = t.color;
			c.a = 0;
			t.color = c;
		}
		
		if(emptyRenderers == null)
		{
			if(textAreaEmpty)
			{
				emptyRenderers = textAreaEmpty.GetComponentsInChildren<Renderer>(true);
				textMeshProEmpty = textAreaEmpty.GetComponentsInChildren<TMPro.TMP_Text>(true);
				imagesEmpty = textAreaEmpty.GetComponentsInChildren<UnityEngine.UI.Image>(true);
			}
			else
			{
				emptyRenderers = new Renderer[0];
				textMeshProEmpty = new TMPro.TMP_Text[0];
				imagesEmpty = new UnityEngine.UI.Image[0];
			}
		}
		foreach(var t in textMeshProEmpty)
		{
			Color c = t.color;
			c.a = 0;
			t.color = c;
		}
		foreach(var t in imagesEmpty)
		{
			Color c = t.color;
			c.a = 0;
			t.color = c;
		}
	}
	
	protected TMPro.TMP_Text[] textMeshPro;
	protected TMPro.TMP_Text[] textMeshProEmpty;
	protected TMPro.TMP_Text[] textMeshProStable;
	protected UnityEngine.UI.Image[] images;
	protected UnityEngine.UI.Image[] imagesEmpty;
	protected UnityEngine.UI.Image[] imagesStable;
	protected bool inDeactivating;
	
	/// <summary>
	/// Hides the text areas and turns off text and GUI input.
	/// </summary>
	public void deactivateAll()
	{
		inDeactivating = true;
		activateText(false);
		activateInput(false);
	}
	
	/// <summary>
	/// True when no item was showable at the last expansion. Texts then use textAreaEmpty in place
	/// of the normal areas.
	/// </summary>
	protected bool empty;
	
	/// <summary>
	/// When showOtherObjects is off, activation requests are ignored but deactivation still runs.
	/// The normal and stable areas switch on only when not empty and always switch off. The empty
	/// area is toggled only when empty.
	/// </summary>
	protected void activateText(bool activate)
	{
		if(!showOtherObjects && activate)
			return;
		if(textArea != null)
		{
			if(!empty || !activate)
				textArea.gameObject.SetActive(activate);
		}
		if(textAreaStable != null)
		{
			if(!empty || !activate)
				textAreaStable.gameObject.SetActive(activate);
		}
		
		if(textAreaEmpty != null)
		{
			if(empty)
				textAreaEmpty.gameObject.SetActive(activate);
		}
		// Reads as (!empty && !onlyOne) || !activate: GUIs are hidden on every deactivation but
		// shown only with more than one item. Each pushable GUI needs a SwipeAction, which gets
		// pointed at this viewer.
		if(!empty && !onlyOne || !activate)
			foreach(var pp in pushableGuis)
			{
				pp.gameObject.SetActive(activate);
				pp.GetComponent<SwipeAction>().viewer = this;
			}
		
		if(!empty || !activate)
		{
			// During a swipe this reads the destination item, so the extra texts match what is
			// arriving.
			updateCurrentInfo(inSwipe);
			foreach(var et in extraTexts)
			{
				if(activate && currentInfo != null)
					et.match(currentInfo);
				else
					et.activate(false);
			}
		}
		
		// currentInfo may still be null here, since the update above is skipped when empty and
		// activating, or the central item has no info; the coin texts are then left as they are.
		if(coinPriceAction != null && currentInfo != null && currentInfo.changeCoins)
		{
			coinPriceAction.coins = currentInfo.withCoins;
			coinPriceAction.withCoins = currentInfo.withCoins;
			coinPriceSyncronizer.baseString = currentInfo.withCoins ? baseStringCoins : baseStringMoney;
		}
		
		// The broadcasts follow activation so the listeners see the active objects and the updated
		// currentInfo.
		if(activate)
		{
			if(textArea != null && !empty)
			{
				textArea.BroadcastMessage("setupOverlayText", this, SendMessageOptions.DontRequireReceiver);
				textArea.BroadcastMessage("SwipeDone", SendMessageOptions.DontRequireReceiver);
			}
			if(textAreaStable != null && !empty)
			{
				textAreaStable.BroadcastMessage("setupOverlayText", this, SendMessageOptions.DontRequireReceiver);
				textAreaStable.BroadcastMessage("SwipeDone", SendMessageOptions.DontRequireReceiver);
			}
			if(textAreaEmpty != null && empty)
			{
				textAreaEmpty.BroadcastMessage("setupOverlayText", this, SendMessageOptions.DontRequireReceiver);
				textAreaEmpty.BroadcastMessage("SwipeDone", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Switches resizeText inputs of both text areas and every InputObject under the pushable GUIs.
	/// </summary>
	protected void activateInput(bool activate)
	{
		foreach(var t in textInputs)
			t.enabled = activate;
		foreach(var t in textInputsStable)
			t.enabled = activate;
		foreach(var p in pushableGuis)
			foreach(var v in p.GetComponentsInChildren<InputObject>())
				v.enabled = activate;
	}
	
	/// <summary>
	/// Sets alpha v on everything in the active area: only the empty area when empty, otherwise the
	/// text, stable and extra texts. fast skips the stable area and the pushable GUIs, so swipe
	/// fades leave them unchanged. Renderers whose material lacks _Color are skipped, and extra
	/// texts count only when matched.
	/// </summary>
	protected void setupText(float v, bool fast = false)
	{
		if(empty)
		{
			foreach(var t in emptyRenderers)
			{
				if(!t.material.HasProperty("_Color"))
					continue;
				Color c = t.material.color;
				c.a = v;
				t.material.color = c;
			}
			foreach(var t in textMeshProEmpty)
			{
				Color c = t.color;
				c.a = v;
				t.color = c;
			}
			foreach(var t in imagesEmpty)
			{
				Color c = t.color;
				c.a = v;
				t.color = c;
			}
			return;
		}
		foreach(var t in textRenderers)
		{
			if(!t.material.HasProperty("_Color"))
				continue;
			Color c = t.material.color;
			c.a = v;
			t.material.color = c;
		}
		foreach(var t in textMeshPro)
		{
			Color c = t.color;
			c.a = v;
			t.color = c;
		}
		foreach(var t in images)
		{
			Color c = t.color;
			c.a = v;
			t.color = c;
		}

		if(!fast)
		{
			foreach(var t in textRenderersStable)
			{
				if(!t.material.HasProperty("_Color"))
					continue;
				Color c = t.material.color;
				c.a = v;
				t.material.color = c;
			}
			foreach(var t in textMeshProStable)
			{
				Color c = t.color;
				c.a = v;
				t.color = c;
			}
			foreach(var t in imagesStable)
			{
				Color c = t.color;
				c.a = v;
				t.color = c;
			}
			foreach(PushableGUI t in pushableGuis)
				t.alpha = v;
		}
		foreach(var a in extraTexts)
		{
			foreach(var t in a.renderers)
			{
				if(!a.matched)
					continue;
				Color c = t.material.color;
				c.a = v;
				t.material.color = c;
			}
			foreach(var t in a.textMeshesPro)
			{
				if(!a.matched)
					continue;
				Color c = t.color;
				c.a = v;
				t.color = c;
			}
		}
	}
	
	protected ObjectViewerInfo currentInfo;
	
	/// <summary>
	/// True when no item is showable from centralObject.
	/// </summary>
	public bool isEmpty { get { return getCurrent(centralObject) < 0; } }
	
	/// <summary>
	/// Set by swipe and cleared at the end of doSwipe. While it is set, activateText describes
	/// nextCentralObject.
	/// </summary>
	protected bool inSwipe;
	
	/// <summary>
	/// Animates expansion (expansion true) or retraction. Each moving object gets its end pose and
	/// then its start pose computed on the same transform, and is interpolated between them over
	/// expansionTime. Settings, inputs, receivers and the back stack are updated around that
	/// animation.
	/// </summary>
	protected IEnumerator expand(bool expansion)
	{
		if(expanded==expansion)
			yield break;
		if(expansion)
		{
			if(inputToLock != null)
				inputToLock.locked = true;
			if(inputObjectToLock != null)
				inputObjectToLock.locked = true;
			if(objectiveManager != null)
				objectiveManager.pubblicateMissingDays();
		}
		if(expansion)
			SendMessage("setupExpansionMessage", SendMessageOptions.DontRequireReceiver);
		
		// Stops a text fade started by name in swipe.
		StopCoroutine("doHideShowText");
		
		// expanded turns true at the start of an expansion but false only at the end of a
		// retraction, so expand() is ignored while a retraction still animates.
		if(expansion)
			expanded = true;
		foreach(var t in enable)
			t.enabled = expansion;
		// skipNextDisabling suppresses the sendEnabling notice for one retraction and is cleared
		// on every retraction.
		if(!skipNextDisabling || expansion)
			foreach(var t in sendEnabling)
				t.viewerChanged(expansion);
		if(!expansion)
			skipNextDisabling = false;
		foreach(var t in disable)
			t.enabled = !expansion;
		if(expansion)
		{
			if(parentBar != null)
				parentBar.stopAutoRetract();
			if(buyMode)
				foreach(var t in objectsToExpand)
				{
					var info = t.GetComponent<ObjectViewerInfo>();
					if(info != null)
						info.partialBuy = false;
				}
			// All inputs are disabled now. Once the expansion ends, disableInputs is called again
			// with permanentInputs.
			if(permanentInputs.Length > 0)
			{
				if(inputStack == null)
					inputStack = SwapScene.GetScene().inputStack;
				inputStack.disableInputs();
			}
			foreach(var t in pages)
				t.updateAll();
			// Layout waits, one frame at a time, until every page reports it has been updated.
			while(!pages.All(p => p.updated))
				yield return null;
		}
		else
		{
			foreach(var t in behavioursToEnable)
				t.enabled = false;
		}
		// objects holds the central, next and previous indices. When nothing is showable, oc
		// becomes 0 and all per-object work below is skipped.
		int oc = objectsToExpand.list.Count;
		int[] objects = new int [3];
		centralObject = getCurrent(centralObject);
		nextCentralObject = centralObject;
		empty = centralObject < 0;
		if(empty)
			oc = 0;
		if(oc != 0)
		{
			objects[0] = centralObject;
			objects[1] = getNext(centralObject);
			objects[2] = getPrevious(centralObject);
			if(expansion)
				load(objects[0]);
		}

		if(!expansion && oc != 0)
			objectsToExpand.list[objects[0]].BroadcastMessage("expansionObject", false, SendMessageOptions.DontRequireReceiver);
		if(expansion && oc != 0)
		{
			// objects[1] is the next item and objects[2] the previous one. The clone of the next
			// item is stored as leftObject and the clone of the previous item as rightObject, and
			// movingObjects lists them as right then left. The displacement code depends on this
			// pairing.
			leftObject = (GameObject)Instantiate(objectsToExpand.list[objects[1]].gameObject);
			rightObject = (GameObject)Instantiate(objectsToExpand.list[objects[2]].gameObject);
			StartCoroutine(goSetupMaterial(objectsToExpand.list[objects[0]].GetComponent<ObjectViewerInfo>()));
			StartCoroutine(goSetupMaterial(leftObject.GetComponent<ObjectViewerInfo>()));
			StartCoroutine(goSetupMaterial(rightObject.GetComponent<ObjectViewerInfo>()));
			leftObject.transform.parent = scene.transform;
			rightObject.transform.parent = scene.transform;
			leftObject.BroadcastMessage("shownInViewer", SendMessageOptions.DontRequireReceiver);
			rightObject.BroadcastMessage("shownInViewer", SendMessageOptions.DontRequireReceiver);
		}
		
		// objects defaults to zeros, so an empty viewer also ends up with onlyOne true.
		if(likeIfOnlyOne)
			onlyOne = true;
		else
			onlyOne = objects[0] == objects[1];
		
		// Alphas are reset to 0 first. Deactivating and then activating re-sends the setup
		// broadcasts to the text children.
		setupTexts();
		
		if(expansion)
		{
			activateText(false);
			activateText(true);
		}

		// Side items are shown only when showOtherObjects is set and either there is more than one
		// item or hideOtherObjectsWithOne is off.
		bool show = showOtherObjects && 
			((oc != 1 && objects[0] != objects[1]) || 
			!hideOtherObjectsWithOne);
			
		// On retraction the two side entries are the clones left by the expansion or by the last
		// swipe.
		GameObject[] movingObjects = oc == 0 ? null : new GameObject[]
		{
			objectsToExpand.list[objects[0]].gameObject,
			rightObject,
			leftObject,
		};
		
		if(oc != 0)
			StartCoroutine(goSetupMaterial(movingObjects[0].GetComponent<ObjectViewerInfo>()));
		
		// The central item is always rendered; the side items only when show is true.
		if(oc != 0)
			for(int i = 0; i < 3; i++)
				if(movingObjects[i] != null)
					setRenderers(movingObjects[i], i==0 || show);
		
		if(!circular && oc != 0)
		{
			if(objects[0] == 0)
				setRenderers(leftObject, false);
			if(objects[0] == oc-1)
				setRenderers(rightObject, false);
		}
		
		if(oc != 0)
			for(int i = 0; i < 3; i++)
				if(movingObjects[i] != null)
					movingObjects[i].SetActive(true);
		
		if(expansion && oc != 0)
		{
			movingObjects[0].BroadcastMessage("secondaryExpansionObject", true, SendMessageOptions.DontRequireReceiver);
			foreach(var t in extraReceivers)
				t.BroadcastMessage("secondaryExpansionObject", true, SendMessageOptions.DontRequireReceiver);
		}
		
		input.enabled = withInput;

		input.blocked = true;
		
		activateInput(false);
		// The end poses are computed first: expansion puts the central item full screen and the
		// sides at the edges, while retraction puts the central item over the button and the sides
		// off screen with zero scale. Each side calls endingPosition first, because displace
		// multiplies the current scale. Index 1, the previous clone, goes to the right edge (d =
		// 1) and index 2 to the left edge (d = 0). dragDisplace then shifts them by rotatedResize
		// box widths.
		if(oc != 0)
		{
			if(expansion)
				endingPosition(movingObjects[0]);
			else
				startingPosition(movingObjects[0]);
		}
		if(oc != 0)
			for(int i = 1; i < 3; i++)
			{
				if(movingObjects[i] == null)
					continue;
				endingPosition(movingObjects[i]);
				if(expansion)
				{
					displace(movingObjects[i], 2-i, rotatedResize);
					dragDisplace(movingObjects[i], i == 1 ? -rotatedResize : rotatedResize);
				}
				else
					displace(movingObjects[i], i == 1 ? 3 : -2, 0);
			}
		// TransformInfo is a struct, so read fills each array element in place.
		TransformInfo[] ends = new TransformInfo[3];
		if(oc != 0)
			for(int i = 0; i < 3; i++)
				if(movingObjects[i] != null)
					ends[i].read(movingObjects[i].transform);
					

		// The start poses are the same layouts swapped. The objects stay at their start pose when
		// the loop begins.
		if(oc != 0)
		{
			if(expansion)
				startingPosition(movingObjects[0]);
			else
				endingPosition(movingObjects[0]);
		}
		if(oc != 0)
			for(int i = 1; i < 3; i++)
			{
				if(movingObjects[i] == null)
					continue;
				endingPosition(movingObjects[i]);
				if(expansion)
					displace(movingObjects[i], i == 1 ? 3 : -2, 0);
				else
				{
					displace(movingObjects[i], 2-i, rotatedResize);
					dragDisplace(movingObjects[i], i == 1 ? -rotatedResize : rotatedResize);
				}
			}
		

		TransformInfo[] starts = new TransformInfo[3];
		if(oc != 0)
			for(int i = 0; i < 3; i++)
				if(movingObjects[i] != null)
					starts[i].read(movingObjects[i].transform);
		
		float startTime = Time.time;
		
		if(plane)
			plane.transparence = expansion ? 0 : 1;
		
		// A retraction with immediateRetract skips the loop, so nothing is interpolated or faded
		// before the cleanup below.
		if(expansion || !immediateRetract)
		while(true)
		{
			yield return null;
			// t can pass 1 on the last frame; interpolate clamps it and the text alpha is clamped
			// here.
			var t = (Time.time-startTime)/expansionTime;
			if(oc != 0)
				for(int i = 0; i < 3; i++)
					if(movingObjects[i] != null)
						TransformInfo.interpolate(movingObjects[i].transform, starts[i], ends[i], t);
			if(plane)
				plane.transparence = expansion ? t : 1-t;
			
			float v = Mathf.Clamp(expansion ? t : 1-t, 0, 1);
			setupText(v);
			if(t >= 1)
			{
				break;
			}
			// On every retraction frame the button is unselected and the bar's active button is
			// cleared.
			if(!expansion && button != null)
			{
				button.GetComponent<ButtonInput>().unselect();
				if(bar)
				{
					bar.activeButton = null;
					bar.setupActives(true);
				}
			}
		}
		// When unlockInput is false, input stays blocked after the animation.
		input.blocked = !unlockInput;
		activateInput(expansion);
		
		// Retraction cleanup: the central item is deactivated, both clones are destroyed and
		// viewer input is turned off.
		if(!expansion && oc != 0)
		{
			objectsToExpand.list[objects[0]].BroadcastMessage("secondaryExpansionObject", false, SendMessageOptions.DontRequireReceiver);
			foreach(var t in extraReceivers)
				t.BroadcastMessage("secondaryExpansionObject", false, SendMessageOptions.DontRequireReceiver);
			movingObjects[0].gameObject.SetActive(false);
			Destroy(leftObject);
			Destroy(rightObject);
			input.enabled = false;
		}
		
		
		if(expansion && waitExpansion != null)
			waitExpansion.terminated = true;
		if(receiver || extraReceivers.Length > 0)
		{
			if(receiver)
				receiver.SendMessage(expansion ? 
					"objectExpandShow" : "objectRectractShow", this, SendMessageOptions.DontRequireReceiver);
			foreach(var t in extraReceivers)
				t.SendMessage(expansion ? 
					"objectExpandShow" : "objectRectractShow", this, SendMessageOptions.DontRequireReceiver);
		}
		// Expansion pushes this viewer on the back stack. A retraction removes it unless it came
		// from back().
		if(expansion)
			backStack.addToStack(this);
		else
		{
			if(!goBack)
				backStack.removeElement(this);
		}
		goBack = false;
		if(!expansion)
			activateText(false);
		
		if(expansion && oc != 0)
		{
			input.setZoom();
			objectsToExpand.list[objects[0]].BroadcastMessage("expansionObject", true, SendMessageOptions.DontRequireReceiver);
		}
		if(!expansion && oc != 0)
			input.setZoom();
		
		if(expansion)
		{
			foreach(var t in behavioursToEnable)
				t.enabled = true;
		}
		else
		{
			// Restores the highlighter from the slot object of the item that was central during
			// the retraction.
			var slotObject = objectsToExpand.list[objects[0]].GetComponent<SlotObject>();
			InputHighlighterButton highlighter = null;
			if(button != null)
				highlighter = button.GetComponent<InputHighlighterButton>();
			if(slotObject && highlighter)
				highlighter.properties = slotObject.properties;
			if(guiInfo != null)
				guiInfo.change();
			if(permanentInputs.Length > 0)
				inputStack.enableInputs();
			if(parentBar != null)
				parentBar.autoRetract();
		}
		// The preview window is dropped only when unloadWhenFinished is set.
		if(!expansion && unloadWhenFinished)
			unload();
		if(!expansion)
			destroyer.cleanMemory();
		
		if(!expansion)
			expanded = false;
		
		if(!expansion)
			activateText(false);
		
		if(expansion && permanentInputs.Length > 0)
			inputStack.disableInputs(permanentInputs);
		
		if(!expansion)
			StopCoroutine("goSetupMaterial");
		
		if(!expansion)
		{
			if(inputToLock != null)
				inputToLock.locked = false;
			if(inputObjectToLock != null)
				inputObjectToLock.locked = false;
			// Coin texts go back to coin pricing once the viewer closes.
			if(coinPriceAction != null)
			{
				coinPriceAction.coins = true;
				coinPriceAction.withCoins = true;
				coinPriceSyncronizer.baseString = baseStringCoins;
			}
		}
		// Temporarily activates the item that is now central so it can broadcast objectSelected
		// and tell the extra receivers, then deactivates it again. objectSelected is skipped when
		// a GUISync exists and does not match.
		if(!empty && !expansion)
		{
			objectsToExpand.list[centralObject].gameObject.SetActive(true);
			var sync = objectsToExpand.list[centralObject].GetComponent<GUISync>();
			if(sync == null || sync.match)
				objectsToExpand.list[centralObject].BroadcastMessage("objectSelected", SendMessageOptions.DontRequireReceiver);
			foreach(var t in extraReceivers)
				t.SendMessage("objectSelectedExtra", objectsToExpand.list[centralObject], SendMessageOptions.DontRequireReceiver);
			objectsToExpand.list[centralObject].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Steps n times from the normalized centre: Left goes to previous, Right to next. Example with
	/// items 0..4, centre 1 and item 3 hidden: Right with n = 2 gives 2 and then 4.
	/// </summary>
	protected int getSwipeNumber(Swipe s, int n = 1)
	{
		int p = getCurrent(centralObject);
		for(int i = 0; i < n; i++)
			p = s == Swipe.Left ? getPrevious(p) : getNext(p);
		return p;
	}
	
	/// <summary>
	/// Waits for any running swipe, so the coroutines from multiSwipe run one after another, each
	/// starting from the centralObject the previous one left. objects holds centre, previous, next,
	/// and the item beyond in the swipe direction. A Left swipe brings the previous item to the
	/// centre; a Right swipe brings the next.
	/// </summary>
	protected IEnumerator doSwipe(Swipe s, float time)
	{
		while(swiping)
			yield return null;
		swiping = true;
		
		int oc = objectsToExpand.list.Count;
		int[] objects = new int[4];
		bool left = s==Swipe.Left;
		int newObject = left ? 1 : 2;
		int oldObject = left ? 2 : 1;
		bool show = showOtherObjects;
		objects[0] = getCurrent(centralObject);
		objects[1] = getPrevious(centralObject);
		objects[2] = getNext(centralObject);
		objects[3] = left ? getPrevious(objects[1]) : getNext(objects[2]);
		// The item entering from the far side is preloaded before the early exits below.
		load(objects[3]);
		
		// With one item or none there is nothing to animate, and the swiping flag is released.
		if(oc <= 1)
		{
			swiping = false;
			yield break;
		}
			
		// Without wrapping, a swipe stops at the raw ends of the list, matching the checks in
		// swipe.
		if(!circular)
		{
			if(!left && objects[0] == 0)
			{
				swiping = false;
				yield break;
			}
			if(left && objects[0] == oc-1)
			{
				swiping = false;
				yield break;
			}
		}
		
		input.blocked = true;
		
		// obj[0] is a clone that takes the central item's current pose while the real item is
		// hidden. obj[1] and obj[2] are the existing side clones, and obj[3] clones the incoming
		// item.
		GameObject[] obj = new GameObject[4];
		obj[0] = (GameObject)Instantiate(objectsToExpand.list[objects[0]].gameObject);
		obj[1] = rightObject;
		obj[2] = leftObject;
		obj[3] = (GameObject)Instantiate(objectsToExpand.list[objects[3]].gameObject);
		obj[0].transform.parent = scene.transform;
		obj[3].transform.parent = scene.transform;
		obj[0].BroadcastMessage("shownInViewer", SendMessageOptions.DontRequireReceiver);
		obj[3].BroadcastMessage("shownInViewer", SendMessageOptions.DontRequireReceiver);
		
		StartCoroutine(goSetupMaterial(obj[0].GetComponent<ObjectViewerInfo>()));
		var newInfo = obj[3].GetComponent<ObjectViewerInfo>();
		if(newInfo != null)
			StartCoroutine(goSetupMaterial(newInfo));
		obj[0].transform.position = objectsToExpand.list[objects[0]].transform.position;
		obj[0].transform.rotation = objectsToExpand.list[objects[0]].transform.rotation;
		obj[0].transform.localScale = objectsToExpand.list[objects[0]].transform.localScale;
		
		objectsToExpand.list[objects[0]].gameObject.SetActive(false);
		obj[3].gameObject.SetActive(true);
		setRenderers(obj[3], show);
		if(!circular)
		{
			if(left && objects[3] == 0)
				setRenderers(obj[3], false);
			if(!left && objects[3] == oc-1)
				setRenderers(obj[3], false);
		}

		// When show is set, the incoming clone starts off screen with zero scale. Otherwise it
		// sits in the centre with its renderers off.
		TransformInfo[] starts = new TransformInfo[4];
		endingPosition(obj[3]);
		if(show)
			displace(obj[3], left ? 3 : -2, 0);
		for(int i = 0; i < 4; i++)
			starts[i].read(obj[i].transform);
		
		TransformInfo[] ends = new TransformInfo[4];
		// All four are reset to the screen fit and then displaced. Example, Left swipe with show:
		// the old centre goes to the left edge (0), the next clone off the left (-1), the incoming
		// item to the right edge (1), and obj[1] stays centred at full size.
		for(int i = 0; i < 4; i++)
			endingPosition(obj[i]);
		if(left)
		{
			displace(obj[0], show ? 0 : -1, rotatedResize);
			displace(obj[2], show ? -1 : -2, rotatedResize);
			displace(obj[3], 1, rotatedResize);
			if(show)
			{
				dragDisplace(obj[0], rotatedResize);
				dragDisplace(obj[3], -rotatedResize);
			}
		}
		else
		{
			displace(obj[0], show ? 1 : 2, rotatedResize);
			displace(obj[1], show ? 2 : 3, rotatedResize);
			displace(obj[3], 0, rotatedResize);
			if(show)
			{
				dragDisplace(obj[0], -rotatedResize);
				dragDisplace(obj[3], rotatedResize);
			}
		}
		for(int i = 0; i < 4; i++)
			ends[i].read(obj[i].transform);
		
		float startTime = Time.time;
		while(true)
		{
			var t = (Time.time-startTime)/time;
			for(int i = 0; i < 4; i++)
				TransformInfo.interpolate(obj[i].transform, starts[i], ends[i], t);
			if(Time.time - startTime < time)
				yield return null;
			else
				break;
		}
		// Destroys the clone that left the screen: the next clone on Left, the previous clone on
		// Right.
		Destroy(obj[oldObject]);
		
			setRenderers(obj[0], show);
			
		// The old centre's clone and the incoming clone become the new side clones, so leftObject
		// still holds the clone of the next item.
		leftObject = obj[left ? 0 : 3];
		rightObject = obj[left ? 3 : 0];
		
		// The real list item takes over the final pose of the clone that reached the centre, and
		// that clone is destroyed.
		objectsToExpand.list[objects[newObject]].gameObject.SetActive(true);
		
		TransformInfo temp = new TransformInfo();
		temp.read(obj[newObject].transform);
		temp.write(objectsToExpand.list[objects[newObject]].transform);
		
		Destroy(obj[newObject]);
		
		centralObject = objects[newObject];
		newInfo = objectsToExpand.list[objects[newObject]].GetComponent<ObjectViewerInfo>();
		if(newInfo != null)
			setupMaterial(newInfo);
		setupProperties();
		input.setZoom();
		input.blocked = false;
		StopCoroutine("doHideShowText");
		// Text is restored to full alpha in case the fade was still running.
		setupText(1, true);
		foreach(var t in textInputs)
			t.enabled = true;
		if(textArea != null)
			textArea.BroadcastMessage("SwipeDone", SendMessageOptions.DontRequireReceiver);
		if(textAreaStable != null)
			textAreaStable.BroadcastMessage("SwipeDone", SendMessageOptions.DontRequireReceiver);
		inSwipe = false;
		swiping = false;
		destroyer.cleanMemory();
	}
	
	/// <summary>
	/// Applies setupMaterial one frame after the coroutine starts.
	/// </summary>
	protected IEnumerator goSetupMaterial(ObjectViewerInfo info)
	{
		yield return null;
		setupMaterial(info);
	}
	
	/// <summary>
	/// Fades the swiping text out, swaps it with activateText(true) (which reads the destination
	/// while inSwipe is set), then fades it back in. Each half lasts time/2 capped at
	/// showHideMaximumTime. Example: time 0.5 gives 0.25 s out and 0.25 s in.
	/// </summary>
	protected IEnumerator doHideShowText(float time)
	{
		foreach(var t in textInputs)
			t.enabled = false;
		float initialTime = Time.time;
		float halfTime = time / 2;
		float pauseTime = halfTime < showHideMaximumTime ? -1 : showHideMaximumTime - halfTime;
		halfTime = Mathf.Min(halfTime, showHideMaximumTime);
		while(Time.time - initialTime <= halfTime)
		{
			float t = Mathf.Clamp(1 - (Time.time-initialTime)/halfTime, 0, 1);
			setupText(t, true);
			yield return null;
		}
		initialTime += halfTime;
		activateText(true);
		while(Time.time-initialTime < pauseTime)
			yield return null;
		initialTime += pauseTime;
		while(Time.time - initialTime <= halfTime)
		{
			float t = Mathf.Clamp((Time.time-initialTime)/halfTime, 0, 1);
			setupText(t, true);
			yield return null;
		}
		setupText(1, true);
		foreach(var t in textInputs)
			t.enabled = true;
	}
	
	/// <summary>
	/// Starts the fade by name so StopCoroutine("doHideShowText") can cancel it. nextCentralObject
	/// is set before the fade so the swapped texts describe the target.
	/// </summary>
	public void swipe(Swipe s, float time)
	{
		if(!circular)
		{
			if(s == Swipe.Left && centralObject >= objectsToExpand.list.Count-1)
				return;
			if((s == Swipe.Right && centralObject <= 0))
				return;
		}
		inSwipe = true;
		StopCoroutine("doHideShowText");
		nextCentralObject = getSwipeNumber(s);
		StartCoroutine("doHideShowText", time);
		StartCoroutine(doSwipe(s, time));
	}

	/// <summary>
	/// Queues n swipe coroutines, which wait on one another through the swiping flag. Text areas
	/// get the whole jump through a MultiSwipe broadcast instead of the per-swipe fade.
	/// </summary>
	public void multiSwipe(Swipe s, float time, int n)
	{
		if(!circular)
		{
			if(s == Swipe.Left && centralObject + n > objectsToExpand.list.Count-1)
				return;
			if((s == Swipe.Right && centralObject - n < 0))
				return;
		}
		nextCentralObject =  getSwipeNumber(s, n);
		if(textArea != null)
			textArea.BroadcastMessage("MultiSwipe", n, SendMessageOptions.DontRequireReceiver);
		if(textAreaStable != null)
			textAreaStable.BroadcastMessage("MultiSwipe", n, SendMessageOptions.DontRequireReceiver);
		for(int i = 0; i < n; i++)
			StartCoroutine(doSwipe(s, time));
	}
	
	/// <summary>
	/// StopAllCoroutines cancels any swipe or fade in progress before the expansion starts.
	/// </summary>
	public void expand()
	{
		if(expanded)
			return;
		StopAllCoroutines();
		StartCoroutine(expand(true));
	}
	
	public void retract()
	{
		if(!expanded)
			return;
		StopAllCoroutines();
		StartCoroutine(expand(false));
	}

	protected SphereCollider sphere;
	protected bool swiping;
	protected InputHighlighterButton highlighter;
	protected GameObject leftObject;
	protected GameObject rightObject;
	protected BackStack backStack;
	protected Destroyer destroyer;
	protected bool goBack;
	/// <summary>
	/// Recomputes info.draggable from GUISync and Draggable when either is present. Items bought in
	/// buy mode that are not consumable, and non-draggable items when selectedWhenNotDraggable is
	/// set, get the selected highlight; all others get the base one. Only materials that have the
	/// matching property are changed.
	/// </summary>
	public void setupMaterial(ObjectViewerInfo info, Renderer[] renderers = null)
	{
		if(info == null)
			return;
		info.BroadcastMessage("updateSync", SendMessageOptions.DontRequireReceiver);
		if(renderers == null)
			renderers = info.GetComponentsInChildren<Renderer>();
		var sync = info.GetComponent<GUISync>();
		var drag = info.GetComponent<Draggable>();
		if(sync != null || drag != null)
			info.draggable = (sync == null || sync.match) && (drag == null ||drag.draggable());
		if((buyMode && info.buyed && !info.consumable) || (selectedWhenNotDraggable && !info.draggable))
		{
			for(int i = 0; i < renderers.Length; i++)
				foreach(var m in renderers[i].materials)
				{
					if(m.HasProperty("_HighlightColor"))
						m.SetColor("_HighlightColor", selectedColor);
					if(m.HasProperty("_HighlightFactor"))
						m.SetFloat("_HighlightFactor", selectedFactor);
				}
		}
		else
		{
			for(int i = 0; i < renderers.Length; i++)
				foreach(var m in renderers[i].materials)
				{
					if(m.HasProperty("_HighlightColor"))
						m.SetColor("_HighlightColor", baseColor);
					if(m.HasProperty("_HighlightFactor"))
						m.SetFloat("_HighlightFactor", baseFactor);
				}
		}
	}
	
	/// <summary>
	/// Implemented by components on an item to take part in deciding whether it can be dragged.
	/// </summary>
	public interface Draggable
	{
		bool draggable();
	}
	
	public enum Swipe
	{
		Left,
		Right
	}
	
	/// <summary>
	/// Snapshot of a world position, world rotation and local scale, used for the start and end
	/// poses of the animations.
	/// </summary>
	public struct TransformInfo
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
		
		public void write(Transform t)
		{
			t.position = position;
			t.rotation = rotation;
			t.localScale = scale;
		}
		public void read(Transform t)
		{
			position = t.position;
			rotation = t.rotation;
			scale = t.localScale;
		}
		/// <summary>
		/// Clamping t means an overshooting frame lands exactly on the end pose.
		/// </summary>
		public static void interpolate(Transform d, TransformInfo i, TransformInfo f, float t)
		{
			t = Mathf.Clamp(t, 0, 1);
			d.position = Vector3.Lerp(i.position, f.position, t);
			d.rotation = Quaternion.Slerp(i.rotation, f.rotation, t);
			d.localScale = Vector3.Lerp(i.scale, f.scale, t);
		}
	}
}
