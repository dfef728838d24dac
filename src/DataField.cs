/*
 * A Unity component that owns one named section of the save document. It lazily creates the
 * BaseData subclass chosen by type, reads and writes that section under fieldName, and links the
 * section back to itself. A change reported by the section saves the whole Data at once if one is
 * attached; otherwise it is remembered until initialize attaches a Data.
 */
using System;
using UnityEngine;

public class DataField : MonoBehaviour {

    public enum Type {
        Unknown,
        RoomData,
        BabyData,
        LanguageData,
        GameData,
        ObjectiveData,
        BabyStatusData,
        ObjectsData,
        PlayGamesData,
        DressingData,
        DataSync,
        SocialData
    }

    public string fieldName;
    public Type type;

    protected BaseData obj;

    protected bool initialized;
    protected Data _data;
    protected bool changed;

    /// <summary>
    /// Creates the section object once. Unknown leaves obj null, so read and write do nothing for
    /// this field.
    /// </summary>
    protected void init() {
        if(obj != null)
            return;
        switch(type) {
            case Type.Unknown:
                break;
            case Type.RoomData:
                obj = new RoomData();
                break;
            case Type.BabyData:
                obj = new BabyData();
                break;
            case Type.LanguageData:
                obj = new Language.LanguageData();
                break;
            case Type.GameData:
                obj = new GameData();
                break;
            case Type.ObjectiveData:
                obj = new ObjectiveManager.ObjectiveData();
                break;
            case Type.BabyStatusData:
                obj = new BabyStatusData();
                break;
            case Type.ObjectsData:
                obj = new ObjectsData();
                break;
            case Type.PlayGamesData:
                obj = new PlayGames.PlayGamesData();
                break;
            case Type.DressingData:
                obj = new CharacterManageDresses.DressingData();
                break;
            case Type.DataSync:
                obj = new DataSync.DataSyncData();
                break;
            case Type.SocialData:
                obj = new Social.SocialData();
                break;
        }
    }

    public bool changeSync {
        get {
            if(obj == null) {
                return false;
            }
            return obj.changeSync;
        }
    }

    public void discardChanges() {
        if(obj == null) {
            return;
        }
        obj.discardChanges();
    }

    public void read(ref JSONObject node) {
        init();

        if(obj == null)
            return;

        try {
            JSONObject inner = node[fieldName];
            obj.load(ref inner);
        } catch(Exception e) {
            // Node doesn't have this data field
            // Many fields have no initial save
        }
    }

    /// <summary>
    /// A field whose object was never created writes no entry at all.
    /// </summary>
    public void write(ref JSONObject node) {
        if(obj == null)
            return;
        JSONObject inner = new JSONObject(JSONObject.Type.OBJECT);
        obj.save(ref inner);
        node[fieldName] = inner;
    }

    /// <summary>
    /// Without an attached Data, the change is only flagged; initialize replays it once a Data
    /// arrives.
    /// </summary>
    public void change() {
        if(_data != null) {
            _data.save();
            changed = false;
        } else {
            changed = true;
        }
    }

    /// <summary>
    /// A call without a Data does not set initialized, so a later call can still attach one. onInit
    /// runs on every call until then.
    /// </summary>
    public void initialize(Data data = null, bool loaded = false) {
        if(initialized)
            return;
        if(data) {
            _data = data;
            if(changed)
                change();
            initialized = true;
        }
        onInit();
    }

    protected virtual void onInit() { }

    /// <summary>
    /// The getter creates the section if needed and ensures its back-reference points here, so
    /// change() can reach this field.
    /// </summary>
    public virtual BaseData data {
        get {
            initialize();
            init();
            obj.dataField = this;
            return obj;
        }
        set {
            initialize();
            value.dataField = this;
            obj = value;
        }
    }
}
