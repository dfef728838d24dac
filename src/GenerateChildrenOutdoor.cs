/*
 * Outdoor counterpart of the room generator: it instantiates the baby, marks it as outdoor, binds
 * it to the stored baby data and starts growth. Start then runs every attached
 * GenerateChildrenOperation.
 */
using UnityEngine;

public class GenerateChildrenOutdoor : MonoBehaviour
{
    public string babyDataString="baby";
    public SwapScene scene;
    public Transform child;
    public GrowthManager growthManager;

    public Transform baseDresses;
    protected bool firstTimeInit=false;
    protected GUIInfo guiInfo;
    protected Transform baby;

    protected void Awake()
    {
        guiInfo=GetComponentInParent<GUIInfo>();
        baby=Instantiate(child);
        baby.parent=transform;
        baby.localPosition=Vector3.zero;
        baby.localRotation=Quaternion.identity;
        baby.localScale=Vector3.one;
        baby.gameObject.SetActive(true);
        CharacterGenerateChild generateChild=baby.GetComponent<CharacterGenerateChild>();

        var characterBase=baby.GetComponent<CharacterBase>();
        // The state is read, changed and assigned back before updateCollections is called.
        var state=characterBase.state;
        state.outdoor=true;
        characterBase.state=state;
        characterBase.updateCollections();

        baby.GetComponent<Character>().environment=Character.Environment.Outdoor;
        generateChild.babyData=scene.data[babyDataString].data as BabyData;
        generateChild.initialize(baby.GetComponent<Character>());

        if(growthManager != null)
        {
            growthManager.initialize();
        }
    }

    protected void Start()
    {
        foreach(GenerateChildrenOperation i in GetComponents<GenerateChildrenOperation>())
        {
            i.operate();
        }
    }
}
