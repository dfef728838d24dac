/*
 * Sets up the room scene around one instantiated baby and keeps it running. Awake copies the child
 * prefab, binds it to the stored baby data, applies sex-specific textures, loads the object
 * catalogue, cleans the pending gift list and, on a first run, hands out starting items. Each
 * frame, Update turns the time of day into a LightState and passes it to update, which swaps
 * textures, toggles and rotates lights and blends intensities. Update then adds gifts from extra
 * gifts or elapsed premium time. selectObject is the shared random picker behind both the starting
 * items and the gifts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class GenerateChildren : MonoBehaviour
{
    public string babyStatusDataString="babyStatus";
    public int diaperReference=10;
    public ObjectViewer diaperViewer;
    public QuiltState quiltState;
    public SwapScene scene;
    public Transform child;
    public GameObject[] boyObjects;
    public GameObject[] girlObjects;
    public Renderer[] renderers;
    public Renderer[] constantRenderers;
    public string[] textures;
    public string[] constantTextures;
    public string basePath="stanzetta";
    public string malePath="boy";
    public string femalePath="girl";
    public string dayPath="day";
    public string nightPath="night";
    public string lightPath="light";
    public string alwaysPath="always";
    public Light[] lights;
    public float[] maximumIntensity;
    public float[] minimumIntensity;
    public float powFactor=2f;
    public Light[] dayNightLights;
    public Light[] ligthLights;
    public Light[] transformingLights;
    public Transform[] transformingLightsPositiveMax;
    public Transform[] transformingLightsPositiveMin;
    public Transform[] transformingLightsNegativeMax;
    public Transform[] transformingLightsNegativeMin;
    /// <summary>
    /// Window of room time, in seconds after midnight, over which the day/night factor runs from 1
    /// down to 0 and back to 1; outside it getState holds the factor at 1.
    /// </summary>
    public float minSeconds=7f * 3600f;
    public float maxSeconds=20f * 3600f;
    public bool lighted;
    public bool autolight;
    public float autolightMaximumFactor=0.3f;
    /// <summary>
    /// Shared random source for selectObject; it is seeded once per component.
    /// </summary>
    protected System.Random r=new System.Random();
    public ObjectViewer dressViewer;
    public GameObject areas;
    public ObjectOwnerCollection[] objectOwnerCollections;
    public string[] objectDataStrings;
    public string objectsDataString="objects";
    public int secondsForGift=3600 * 72;
    public bool forceGiftGeneration;
    protected bool firstTime=true;
    protected bool firstTimeInit=true;
    public Transform baseDresses;
    [HideInInspector]
    public float factor;
    [HideInInspector]
    public bool ext;
    public GiftAction giftAction;
    [HideInInspector]
    public DateTime giftDate;
    [HideInInspector]
    public bool forceUpdate;
    [HideInInspector]
    public static LightState staticState;
    [HideInInspector]
    public static bool isNight=false;
    public float turnableStartTime=4 * 3600f;
    public float turnableStopTime=20 * 3600f;
    /// <summary>
    /// Used by getSeconds only when it is zero or more and the caller asks for room time.
    /// </summary>
    public float fixedSeconds=-1;
    protected GUIInfo guiInfo;
    public bool fakeSeconds=false;
    public float baseFakeSeconds;
    public float speedFakeSeconds;

    public int correctionDays;
    public int objectsPerCathegory=1;

    protected CharacterBase characterBase;
    public List<ObjectViewerInfo> giftList=new List<ObjectViewerInfo>();

    public SwipeAction[] dressCathegories;
    public SwipeAction[] homeCathegories;

    public ReorderableListBoxCollider dressesObjects;
    public ReorderableListBoxCollider homeObjects;
    public ReorderableListBoxCollider gamesObjects;
    public ReorderableListBoxCollider otherObjects;
    public ReorderableListBoxCollider hairObjects;

    /// <summary>
    /// Shortcut used by the gift top-up in Update: it searches all four lists with withAll set, so
    /// non-random and non-generable objects can still be picked if giveAsGift allows them.
    /// </summary>
    public ObjectViewerInfo selectObject(List<ObjectViewerInfo> skipObjects)
    {
        return selectObject(true, true, true, true, null, skipObjects, true);
    }

    protected bool unselectable=false;
    /// <summary>
    /// Collects every candidate from the enabled lists that passes the filters and returns one
    /// picked uniformly at random, or null when none pass. The four flags line up with the four
    /// lists by position.
    /// </summary>
    public ObjectViewerInfo selectObject(
        bool withDressesObjects=true,
        bool withHomeObjects=true,
        bool withGameObjects=true,
        bool withOtherObjects=true,
        SwipeAction cathegory=null,
        List<ObjectViewerInfo> skipObjects=null,
        bool withAll=false)
    {
        List<ObjectViewerInfo> objects=new List<ObjectViewerInfo>();
        for(int j=0;j < 4;j++)
        {
            ReorderableListBoxCollider list=(new[]{dressesObjects, homeObjects, gamesObjects, otherObjects})[
                    j];
            bool use=(new[]{withDressesObjects, withHomeObjects, withGameObjects, withOtherObjects})[j];
            if(!use)
            {
                continue;
            }
            for(int i=0;i < list.list.Count;i++)
            {
                ObjectViewerInfo obj=list.list[i].GetComponent<ObjectViewerInfo>();
                if(obj == null)
                {
                    continue;
                }

                // A null category accepts every category, which the games pass in Awake relies on.
                if(cathegory != null && cathegory.cathegory != obj.swipeCathegory)
                {
                    continue;
                }

                // In normal mode an object must be forBaby. When withAll is false it must also be
                // isGeneratedRandom and generable. A non-generable object is accepted only when
                // withAll is true and it has giveAsGift set.
                if(!generateAllTheGifts)
                {
                    if(!withAll)
                    {
                        if(!obj.isGeneratedRandom)
                        {
                            continue;
                        }
                    }

                    if(!obj.forBaby)
                    {
                        continue;
                    }
                    if(!obj.generable && !withAll)
                    {
                        continue;
                    }
                    if(!obj.generable && !obj.giveAsGift)
                    {
                        continue;
                    }
                } else if(!obj.testGift)
                {
                    continue;
                }
                // Each copy of obj already in skipObjects lowers the allowance. Example:
                // maximumObjects 2, totalObjects 0 and one copy queued gives a limit of 1, so obj
                // stays a candidate; a second queued copy gives a limit of 0 and excludes it.
                int totalObjects=obj.maximumObjects;
                if(skipObjects != null)
                {
                    totalObjects-=skipObjects.Where(x => x == obj).Count();
                }
                if(obj.totalObjects >= totalObjects)
                {
                    continue;
                }
                objects.Add(obj);
            }
        }

        if(objects.Count == 0)
        {
            return null;
        }
        return objects[r.Next(objects.Count)];
    }

    /// <summary>
    /// For premium players, grants the giveAlwaisToPremium baby objects that have not been bought.
    /// If nothing is owned yet they are inserted and owned at once; otherwise those not owned and
    /// not already in the stored gifts are queued in giftList. This repeats the premium half of the
    /// matching pass in Awake.
    /// </summary>
    public void refreshPremiumGifts()
    {
        bool firstTime=objectData.owned.Count == 0;
        for(int j=0;j < 4;j++)
        {
            ReorderableListBoxCollider list=(new[]{dressesObjects, homeObjects, gamesObjects, otherObjects})[
                    j];
            for(int i=0;i < list.list.Count;i++)
            {
                ObjectViewerInfo obj=list.list[i].GetComponent<ObjectViewerInfo>();
                if(objectData.premium && obj.giveAlwaisToPremium && obj.forBaby && !obj.buyed)
                {
                    if(firstTime)
                    {
                        obj.insert(false);
                        obj.owned=true;
                    } else if(!obj.owned && !objectData.gifts.Contains(obj.index))
                    {
                        giftList.Add(obj);
                    }
                }
            }
        }
    }

    public void generate()
    {
        doGeneration=true;
    }

    protected bool updating=false;
    /// <summary>
    /// Turns the parent points into extra gifts. giftPoints[j] is a points threshold that unlocks
    /// giftAdded[j] gifts and shows giftMarkers[j], so giftMarkers needs at least as many entries
    /// as the shorter of the other two arrays. The updating flag stops a nested call from crediting
    /// twice.
    /// </summary>
    public void updateGifts()
    {
        if(updating)
        {
            return;
        }
        updating=true;
        int m=Mathf.Min(giftPoints.Length, giftAdded.Length);
        // Starts at minus what was credited before, so after the loop extra holds only the change.
        // Example: 3 credited before and 5 reached now gives +2.
        int extra=-objectData.extraGiftsFromPointsGiven;
        int points=babyStatusData.parentPoints;

        int giftsFromPoints=0;
        for(int j=0;j < m;j++)
        {
            bool active=points >= giftPoints[j];
            if(active)
            {
                extra+=giftAdded[j];
                giftsFromPoints+=giftAdded[j];
            }
            giftMarkers[j].SetActive(active);
        }
        objectData.extraGiftsFromPointsGiven=giftsFromPoints;
        // When the total has not dropped, only the difference is added. When it has dropped, the
        // new total is added again in full; for example, 3 before and 1 now adds 1.
        objectData.extraGifts+=extra >= 0 ? extra : giftsFromPoints;
        objectData.change();
        updating=false;
    }

    /// <summary>
    /// Order matters here. The baby must exist before update applies textures, objectData must be
    /// loaded before the gift cleanup and the selectObject calls, and babyStatusData must be set
    /// before updateGifts reads it.
    /// </summary>
    protected void Awake()
    {
        premiumObject.tryPremiumInsert();
        guiInfo=GetComponentInParent<GUIInfo>();
        baby=Instantiate(child);
        baby.gameObject.SetActive(true);
        baby.parent=transform;
        baby.localPosition=Vector3.zero;
        baby.localRotation=Quaternion.identity;
        baby.localScale=Vector3.one;
        CharacterGenerateChild generateChild=baby.GetComponent<CharacterGenerateChild>();
        characterBase=baby.GetComponent<CharacterBase>();
        characterBase.quiltState=quiltState;
        characterBase.updateCollections();
        if(characterBase != null)
        {
            characterBase.generateChildren=this;
        }
        // When saved BabyData exists, it replaces the generator's data and supplies deltaSeconds.
        // Otherwise the generator's own data becomes the stored entry.
        BaseData genericData=scene.data["baby"].data;
        BabyData data=genericData as BabyData;
        if(data != null)
        {
            data.cap=false;
            deltaSeconds=data.deltaSeconds;
            generateChild.babyData=data;
            genericData.change();
        } else
        {
            scene.data["baby"].data=generateChild.babyData;
        }
        male=(scene.data["baby"].data as BabyData).male;
        baby.GetComponent<Character>().environment=Character.Environment.Room;
        generateChild.initialize(baby.GetComponent<Character>());

        sexPath=male ? malePath : femalePath;
        GameObject[] sexes=male ? boyObjects : girlObjects;
        foreach(GameObject obj in sexes)
        {
            obj.SetActive(true);
        }


        // Textures that never change are loaded once from basePath/sexPath/alwaysPath; only the
        // shorter of the two arrays is walked.
        for(int i=0;i < Mathf.Min(constantRenderers.Length, constantTextures.Length);i++)
        {
            string path=Path.Combine(basePath, sexPath);
            path=Path.Combine(path, alwaysPath);
            path=Path.Combine(path, constantTextures[i]);
            var texture=(Texture2D)Resources.Load(path);
            constantRenderers[i].material.mainTexture=texture;
        }

        for(int i=0;i < Mathf.Min(renderers.Length, textures.Length);i++)
        {
            Material mat=renderers[i].material;
            // The night texture goes into _SecondTex only on materials that have that property;
            // update later blends toward it through _MixFactor.
            if(mat.HasProperty("_SecondTex"))
            {
                string path=Path.Combine(basePath, sexPath);
                path=Path.Combine(path, nightPath);
                path=Path.Combine(path, textures[i]);
                var texture=(Texture2D)Resources.Load(path);
                mat.SetTexture("_SecondTex", texture);
            }
        }
        // The first call passes all=true, which loads the day or light textures and runs the
        // GenerateChildrenOperation components once through firstTimeInit.
        update(getState(), true);

        objectData=scene.data[objectsDataString].data as ObjectsData;
        objectData.objects=new List<ObjectViewerInfo>();
        // Lists the objects in a fixed order (dresses, home, games, other, hair) before
        // loadObjects, so loaded state is matched against this list.
        for(int j=0;j < 5;j++)
        {
            ReorderableListBoxCollider list=(new[]{dressesObjects, homeObjects, gamesObjects, otherObjects, hairObjects})[
                    j];
            for(int i=0;i < list.list.Count;i++)
            {
                objectData.objects.Add(list.list[i].GetComponent<ObjectViewerInfo>());
            }
        }
        objectData.loadObjects();

        foreach(var c in hairObjects)
        {
            ObjectViewerInfo info=c.GetComponent<ObjectViewerInfo>();
            if(info != null && info.hairCurrent)
            {
                info.owned=true;
            }
        }

        var objects=dressesObjects.Concat(homeObjects).Concat(gamesObjects).Concat(otherObjects).Select(x => x.GetComponent<ObjectViewerInfo>()).Where(x => x != null);
        // Turns stored gift indexes back into objects. First throws when no object has that index,
        // and the empty catch drops that entry.
        foreach(string gift in objectData.gifts)
        {
            try
            {
                ObjectViewerInfo info=objects.Where(x => x.index == gift).First();
                if(info != null && info.forBaby)
                {
                    giftList.Add(info);
                }
            } catch
            {
            }

        }
        int count=giftList.Count;
        // Removes duplicates and keeps only gifts with no copies held; the stored indexes are
        // rewritten, and saved only when the count changed.
        giftList=giftList.Distinct().Where(x => x.totalObjects == 0).ToList();
        objectData.gifts=giftList.Select(x => x.index).ToList();
        if(count != giftList.Count)
        {
            objectData.change();
        }
        // An empty owned list is read as a new player: always-given objects are then inserted
        // directly instead of being queued as gifts.
        bool firstTime=objectData.owned.Count == 0;

        if(!generateAllTheGifts)
        {
            for(int j=0;j < 4;j++)
            {
                ReorderableListBoxCollider list=(new[]{dressesObjects, homeObjects, gamesObjects, otherObjects})[
                        j];
                for(int i=0;i < list.list.Count;i++)
                {
                    ObjectViewerInfo obj=list.list[i].GetComponent<ObjectViewerInfo>();
                    if((objectData.premium && obj.giveAlwaisToPremium) || obj.giveAlways)
                    {
                        if(obj.forBaby && !obj.buyed)
                        {
                            if(firstTime)
                            {
                                obj.insert(false);
                                obj.owned=true;
                            } else if(!obj.owned && !objectData.gifts.Contains(obj.index))
                            {
                                giftList.Add(obj);
                            }
                        }
                    }
                }
            }
        }

        giftAction.updateObjects(false);

        // Starting items: up to objectsPerCathegory picks from each dress category, each home
        // category and the games list. Each pick is owned and inserted right away, so its
        // totalObjects count can exclude it from later picks. A null pick is skipped.
        if(firstTime || forceGiftGeneration)
        {
            if(!generateAllTheGifts)
            {
                foreach(var cat in dressCathegories)
                    for(int i=0;i < objectsPerCathegory;i++)
                    {
                        ObjectViewerInfo obj=selectObject(true, false, false, false, cat, null);
                        if(obj == null)
                        {
                            continue;
                        }
                        obj.owned=true;
                        obj.insert(false);
                    }
                foreach(var cat in homeCathegories)
                    for(int i=0;i < objectsPerCathegory;i++)
                    {
                        ObjectViewerInfo obj=selectObject(false, true, false, false, cat, null);
                        if(obj == null)
                        {
                            continue;
                        }
                        obj.owned=true;
                        obj.insert(false);
                    }
                for(int i=0;i < objectsPerCathegory;i++)
                {
                    ObjectViewerInfo obj=selectObject(false, false, true, false, null);
                    if(obj == null)
                    {
                        continue;
                    }
                    obj.owned=true;
                    obj.insert(false);
                }
                // Resets the premium gift clock, so elapsed-time gifts are counted from this first
                // run.
                objectData.date=DateTime.Now;
                objectData.change();
                giftAction.updateObjects(true);
            }
        }

        giftDate=objectData.date;
        StartCoroutine(rescan());

        // Links the diaper viewer to the first baby Reference whose number equals diaperReference.
        foreach(Reference c in baby.GetComponentsInChildren<Reference>())
        {
            if(c.reference == diaperReference)
            {
                c.referenced.GetComponent<OpenObjectViewer>().target=diaperViewer;
                diaperViewer.reference=c.referenced.GetComponent<SphereCollider>();
                break;
            }
        }

        babyStatusData=scene.data[babyStatusDataString].data as BabyStatusData;
        babyStatusData.generateChildren=this;
        updateGifts();
        StartCoroutine(initializeGrowth());
    }

    /// <summary>
    /// Waits one frame before starting growth, so the setup made in Awake and the Start methods
    /// runs first.
    /// </summary>
    protected IEnumerator initializeGrowth()
    {
        yield return null;
        if(growthManager != null)
        {
            growthManager.initialize();
        }
    }

    protected void OnDestroy()
    {
        babyStatusData.generateChildren=null;
    }

    /// <summary>
    /// Broadcasts rescanAreas one frame after Awake.
    /// </summary>
    protected IEnumerator rescan()
    {
        yield return null;
        areas.BroadcastMessage("rescanAreas");
    }

    protected void Start()
    {
        // objectDataStrings[i] is paired by position with objectOwnerCollections[i], so the
        // collections array must be at least as long.
        for(int i=0;i < objectDataStrings.Length;i++)
        {
            (scene.data[objectDataStrings[i]].data as RoomData).loadOwners(new[]{objectOwnerCollections[i]});
        }
    }

    public int[] giftPoints;
    public int[] giftAdded;
    public GameObject[] giftMarkers;
    public ObjectViewerInfo premiumObject;
    public bool generateAllTheGifts=false;
    protected string sexPath;
    protected bool male;
    protected Transform baby;
    public int deltaSeconds=0;
    protected BabyStatusData babyStatusData;
    protected ObjectsData objectData;
    public GrowthManager growthManager;
    protected LightState currentState;
    protected bool doGeneration=false;

    protected void Update()
    {
        // Base dresses load on the first frame, after every Awake and Start has run.
        if(firstTime)
        {
            firstTime=false;
            baby.GetComponent<CharacterManageDresses>().load(baseDresses.GetComponentsInChildren<ObjectViewerInfo>(true), this);
        }

        LightState state=getState();
        staticState=state;

        // Textures and light sets reload only when the state kind flips between DayNight and
        // Light, or when forceUpdate asks for it once; the blend factor and intensities update
        // every frame.
        update(state, (state.state != currentState.state) || forceUpdate);
        forceUpdate=false;
        // New extra gifts clear the stop flags that an empty pick set earlier, so picking runs
        // again.
        if(objectData.extraGifts > 0)
        {
            unselectable=false;
            endedGifts=false;
        }
        if(!unselectable)
        {
            if(objectData.premium || generateAllTheGifts || objectData.extraGifts != 0)
            {
                if(!endedGifts)
                {
                    // Example: secondsForGift is 259200 (72 hours); a premium player whose date is
                    // 150 hours old gets 540000 / 259200 = 2 elapsed gifts, plus any extraGifts.
                    int dif=objectData.extraGifts;
                    if(objectData.premium)
                    {
                        dif+=(int)(System.DateTime.Now.Subtract(objectData.date).TotalSeconds / secondsForGift);
                    }

                    if(generateAllTheGifts)
                    {
                        dif=1;
                    }
                    if(dif > 0)
                    {
                        // Each gift uses up an extra gift first and otherwise moves the clock date
                        // forward by one interval, so the leftover time carries over. With
                        // generateAllTheGifts the loop runs until selectObject returns null.
                        for(int i=0;i < dif || generateAllTheGifts;i++)
                        {
                            ObjectViewerInfo info=selectObject(giftList);
                            if(info == null)
                            {
                                unselectable=true;
                                endedGifts=true;
                                break;
                            }
                            giftList.Add(info);
                            if(objectData.extraGifts > 0)
                            {
                                objectData.extraGifts--;
                            } else
                            {
                                objectData.date=objectData.date.Add(new System.TimeSpan(0, 0, secondsForGift));
                            }
                        }
                        objectData.change();
                        giftAction.updateObjects(false);
                    }
                }
            }
        }

        if(fakeSeconds)
        {
            baseFakeSeconds+=speedFakeSeconds * Time.deltaTime;
        }
        // Fake time wraps within one day, so it stays in the 0 to 86400 range.
        baseFakeSeconds%=3600f * 24;
    }

    public float timeSpeed()
    {
        if(fakeSeconds)
        {
            return speedFakeSeconds;
        }
        return 1;
    }

    /// <summary>
    /// With start below stop, the range is half-open. Example: 4h to 20h includes 14400 and
    /// excludes 72000. Otherwise it returns true only when the time is at most start and above
    /// stop.
    /// </summary>
    public bool inTime(float start, float stop, bool onlyInRoom=false)
    {
        float currentSeconds=getSeconds(onlyInRoom);
        if(start < stop)
        {
            return (start <= currentSeconds && currentSeconds < stop);
        } else
        {
            return (start >= currentSeconds && currentSeconds > stop);
        }
    }

    /// <summary>
    /// Order of sources: fixedSeconds when set and onlyRoom is true, then fake time, then the real
    /// time of day shifted by deltaSeconds. Example: deltaSeconds of -7200 at 01:00 gives -3600,
    /// which wraps to 82800 (23:00).
    /// </summary>
    public float getSeconds(bool onlyRoom=false)
    {
        if(fixedSeconds >= 0 && onlyRoom)
        {
            return fixedSeconds;
        }
        if(fakeSeconds)
        {
            return baseFakeSeconds;
        }
        float currentSeconds=(float)(DateTime.Now.TimeOfDay.TotalSeconds + deltaSeconds);
        while(currentSeconds < 0)
        {
            currentSeconds+=3600 * 24;
        }
        return (currentSeconds % (3600 * 24));
    }

    public enum LightStateEnum
    {
        DayNight,
        Light}
    ;

    /// <summary>
    /// factor is 1 at the edges of the day window and 0 at its middle. sign tells whether the time
    /// lies in the first half of the window. state selects the light-on textures and lights or the
    /// day/night blend.
    /// </summary>
    public struct LightState
    {
        public float factor;
        public LightStateEnum state;
        public bool sign;

        public LightState(float _factor, LightStateEnum _state, bool _sign)
        {
            factor=_factor;
            state=_state;
            sign=_sign;
        }
    }

    /// <summary>
    /// Example with the defaults: 10.25h is 36900 s, so seconds = (36900 − 25200) / 46800 = 0.25,
    /// cos(π/4) ≈ 0.707, and the squared factor is 0.5, with sign true.
    /// </summary>
    protected LightState getState()
    {
        if(forceLightState.HasValue)
        {
            return forceLightState.Value;
        }

        float currentSeconds=getSeconds(true);
        float seconds=(currentSeconds - minSeconds) / (maxSeconds - minSeconds);
        float timeFactor=Mathf.Cos(seconds * Mathf.PI);

        bool sign=timeFactor > 0;
        factor=Mathf.Pow(Mathf.Abs(timeFactor), powFactor);

        ext=currentSeconds < minSeconds || currentSeconds > maxSeconds;
        if(ext)
        {
            factor=1;
        }
        // Outside the window, or when the normalized time is below autolightMaximumFactor, the
        // time counts as night. Then a lit or autolit room shows Light, otherwise DayNight.
        if(ext || (seconds < autolightMaximumFactor))
        {
            isNight=true;
            return lighted || autolight ? new LightState(0, LightStateEnum.Light, sign) : new LightState(factor, LightStateEnum.DayNight, sign);
        }
        isNight=false;
        // In daytime, autolight turns Light on only while the factor is above
        // autolightMaximumFactor, near the window edges. lighted does so only when autolight is
        // off.
        return (lighted && !autolight) || autolight && factor > autolightMaximumFactor ? new LightState(0, LightStateEnum.Light, sign) : new LightState(factor, LightStateEnum.DayNight, sign);
    }

    [HideInInspector]
    public LightState? forceLightState=null;

    protected bool endedGifts=false;
    protected bool oldLight=false;

    protected void update(LightState state, bool all)
    {
        bool light=state.state == LightStateEnum.Light;
        // The switch can be turned only outside the turnable window. When the time enters the
        // window, lighted is cleared.
        bool turnable=!(inTime(turnableStartTime, turnableStopTime, true));
        bool differentTurnable=turnable != guiInfo.turnableLight;
        if(turnable == false && differentTurnable)
        {
            lighted=false;
        }
        bool currentLight=lighted || autolight || !turnable;

        // The GUI is told only when turnability or the effective light changes, or on the first
        // call.
        if(differentTurnable || currentLight != oldLight || firstTimeInit)
        {
            oldLight=currentLight;
            guiInfo.turnableLight=turnable;
            guiInfo.lighted=currentLight;
            guiInfo.change();
        }


        for(int i=0;i < Mathf.Min(renderers.Length, textures.Length);i++)
        {
            Material mat=renderers[i].material;
            if(all)
            {
                string path=Path.Combine(basePath, sexPath);
                path=Path.Combine(path, light ? lightPath : dayPath);
                path=Path.Combine(path, textures[i]);
                var texture=(Texture2D)Resources.Load(path);
                mat.mainTexture=texture;
            }
            if(mat.HasProperty("_MixFactor"))
            {
                mat.SetFloat("_MixFactor", state.factor);
            }
        }

        if(all)
        {
            foreach(Light i in dayNightLights)
            {
                i.gameObject.SetActive(!light);
            }
            foreach(Light i in ligthLights)
            {
                i.gameObject.SetActive(light);
            }
        }

        if(!light)
        {
            for(int i=0;i < transformingLights.Length;i++) 
            {
                // Factor 0 gives the Max rotation and factor 1 gives the Min one, with the
                // positive or negative pair chosen by sign. All four transform arrays must be as
                // long as transformingLights.
                transformingLights[i].transform.localRotation=Quaternion.Slerp(state.sign ? transformingLightsPositiveMax[i].localRotation : transformingLightsNegativeMax[i].localRotation, state.sign ? transformingLightsPositiveMin[i].localRotation : transformingLightsNegativeMin[i].localRotation, state.factor);
            }
        }

        for(int i=0;i < lights.Length;i++)
        {
            // Linear blend: factor 0 gives maximumIntensity and factor 1 gives minimumIntensity.
            // Example: factor 0.5 with 2 and 0.4 gives 1.2.
            lights[i].intensity=((1 - state.factor) * maximumIntensity[i]) + (state.factor * minimumIntensity[i]);
        }

        currentState=state;

        // Because firstTimeInit is cleared right after, the operations run only on the first call,
        // which comes from Awake.
        if(firstTimeInit)
        {
            foreach(GenerateChildrenOperation i in GetComponents<GenerateChildrenOperation>())
            {
                i.operate();
            }
        }
        firstTimeInit=false;
    }
}
