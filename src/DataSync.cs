/*
 * Keeps local save data in step with a remote copy stored as a Play Games snapshot. Start binds
 * the sync, game, language and objects sections of both Data sets, waits for a connection, then
 * polls. Each poll loads the snapshot, and lateLoad compares sync counters and seeds. It then
 * adopts the remote data (forceUpdate), pushes the local data (discardUpdate, ending in save), or
 * raises a conflict. currentLoadings and currentSavings count requests still awaiting a Play Games
 * event.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;

public class DataSync : MonoBehaviour
{

	#region DataSync class

    /// <summary>
    /// Sync bookkeeping kept on both sides: lateLoad treats updated as local edits not yet synced
    /// and a negative sync as no synced version. The sync counter starts at -1. A seed mismatch is
    /// a conflict, and zero means no seed assigned.
    /// </summary>
    public class DataSyncData : BaseData
    {
        public bool updated = false;
        public long sync = -1;
        public int seed = 0;

        protected override void dataStream()
        {
           dataBool(ref updated, "updated", false);
           dataInt64(ref sync, "sync", true);
           dataInt(ref seed, "seed", true);
        }

        public override string ToString()
        {
            return "("+updated+", "+sync+", "+seed+")";
        }
    }
    #endregion

    public Data syncData;
    public System.Action conflictAction;
    public System.Action<bool> loaded;
    public System.Action<bool> saved;
    public SwapScene startScene;

    protected bool inUpdating = false;
    protected Data data;

    protected DataSyncData dataSyncRemote;
    protected DataSyncData dataSyncLocal;

    protected GameData gameData;
    protected GameData gameDataRemote;

    protected Language.LanguageData languageData;
    protected Language.LanguageData languageDataRemote;

    protected ObjectsData objectsData;
    protected ObjectsData objectsDataRemote;

    protected PlayGames playGames;

    protected bool setupDone = false;

    public string dataSyncString = "sync";
    public string gameDataString = "game";
    public string languageDataString = "language";
    public string objectsDataString = "objects";
    
    public string snapshotNameAndroid = "default";
    public string snapshotDescriptionAndroid = "default save";

    public float pollingSeconds = 600;
    public float pollingSecondsIOS = 60;
	public float rescanStartAndroid = 1;

    protected static bool newData = false;

    public string saveKey = "defaultSave";
	public bool alwaysSync = true;

    protected System.Random random = new System.Random();

    public static bool atLeastOneLoad = false;

    public bool conflicting { get; protected set; }
    public int currentLoadings { get; protected set; }
    public int currentSavings { get; protected set; }


    /// <summary>
    /// Subscribed to loaded by setup, so any load result, even a failure, sets atLeastOneLoad.
    /// </summary>
    protected static void loadedInternal(bool loaded)
    {
        atLeastOneLoad = true;
    }

    /// <summary>
    /// The flag keeps the Play Games events from being subscribed twice, since Awake, load and save
    /// all call this.
    /// </summary>
    protected void setup()
    {
        if (setupDone)
            return;

        loaded += loadedInternal;

        setupDone = true;

           
	        Prime31.GPGManager.loadSnapshotSucceededEvent += loadSuccess;
	        Prime31.GPGManager.loadSnapshotFailedEvent += loadFailed;
	        Prime31.GPGManager.saveSnapshotSucceededEvent += saveSuccess;
	        Prime31.GPGManager.saveSnapshotFailedEvent += saveFailed;
        
        
    }

    protected void Awake()
    {
        setup();
    }

    public static void saveChanged() {
        newData = true;
    }

    protected void Start()
    {

        data = startScene.data;
        playGames = startScene.playGames;

        dataSyncRemote = syncData[dataSyncString].data as DataSyncData;
        dataSyncLocal = data[dataSyncString].data as DataSyncData;
        gameData = data[gameDataString].data as GameData;
        gameDataRemote = syncData[gameDataString].data as GameData;
        languageData = data[languageDataString].data as Language.LanguageData;
        languageDataRemote = syncData[languageDataString].data as Language.LanguageData;
        objectsData = data[objectsDataString].data as ObjectsData;
        objectsDataRemote = syncData[objectsDataString].data as ObjectsData;
        // startScene is only needed for this lookup, so the reference is dropped.
        startScene = null;

        if (gameData.autoSync || alwaysSync)
            StartCoroutine("startLate");
    }

    /// <summary>
    /// Rechecks the connection every rescanStartAndroid seconds and starts periodic syncing once
    /// connected; stopDataSync also cancels this wait.
    /// </summary>
    protected IEnumerator startLate() {
 
		while(!playGames.isConnected())
			yield return new WaitForSeconds(rescanStartAndroid);
            
		startDataSync();
    }

    /// <summary>
    /// Skips the request while an earlier load still awaits its success or failure event, so polls
    /// never stack snapshot loads.
    /// </summary>
    public void updateData()
    {
        if (currentLoadings <= 0)
            load();
    }

    /// <summary>
    /// Adopts the remote data. Device-local settings (music, autoSync, language, backups, help
    /// progress) are first copied into the remote copy, so the overwrite below keeps them.
    /// </summary>
    public void forceUpdate()
    {
        conflicting = false;


        gameDataRemote.withMusic = gameData.withMusic;
        gameDataRemote.autoSync = gameData.autoSync;
        languageDataRemote.lang = languageData.lang;
        gameDataRemote.backup1 = gameData.backup1;
        gameDataRemote.backup2 = gameData.backup2;
        gameDataRemote.lastBackup = gameData.lastBackup;

        objectsDataRemote.helpSlidesDone = objectsData.helpSlidesDone;
        objectsDataRemote.helpCrawlDone = objectsData.helpCrawlDone;

        data.readString(syncData.writeString());

        dataSyncLocal.updated = false;
        data.save();

        // A zero seed after the copy means no lineage was assigned, so discardUpdate creates one
        // and uploads.
        if (dataSyncLocal.seed == 0)
            discardUpdate();
    }

    /// <summary>
    /// Keeps the local data and pushes it. The counter becomes one above the larger of both sides,
    /// e.g. local 4 and remote 7 give 8, so this version wins the next comparison.
    /// </summary>
    public void discardUpdate()
    {
        conflicting = false;
        if (dataSyncLocal.sync < dataSyncRemote.sync)
            dataSyncLocal.sync = dataSyncRemote.sync;
        dataSyncLocal.sync++;

        // Loops because Next can return zero, which means no seed.
        while (dataSyncLocal.seed == 0)
            dataSyncLocal.seed = random.Next();

        syncData.readString(data.writeString());
        dataSyncLocal.updated = false;
        dataSyncRemote.seed = dataSyncLocal.seed;
        data.save();

        save();
    }

    public void startDataSync(bool force = false)
    {
        stopDataSync();

        inUpdating = true;
        if (gameData.autoSync || alwaysSync)
            StartCoroutine("dataSyncCoroutine");
    }

    /// <summary>
    /// Loads immediately, then every pollingSeconds, but only while gameData.autoSync is set.
    /// </summary>
    protected IEnumerator dataSyncCoroutine()
    {
        while (true)
        {
            if (gameData.autoSync)
                updateData();

            yield return new WaitForSeconds(pollingSeconds);
        }
    }

    public void stopDataSync()
    {
		StopCoroutine ("startLate");

        inUpdating = false;

        StopCoroutine("dataSyncCoroutine");
    }

    public void loadNow()
    {
        updateData();
    }

    /// <summary>
    /// Later loads report failure until forceUpdate or discardUpdate clears the flag.
    /// </summary>
    protected void manageConflict()
    {
        conflicting = true;
        if (conflictAction != null)
            conflictAction();
    }

    /// <summary>
    /// Cases are checked in order. A failed parse or a negative remote sync pushes the local data.
    /// A negative local sync adopts the remote data unless there are local edits, which conflict.
    /// Differing seeds conflict.
    /// </summary>
    protected void lateLoad(string snapshot)
    {
        if (!playGames.isConnected())
        {
            if (loaded != null)
                loaded(false);
            return;
        }

       
            bool success = true;
            if (snapshot != null)
            {
                try
                {
                    // Empty local data or an MD5 mismatch throws into the catch, marking the load
                    // as failed.
                    if (data.isEmpty)
                        throw new InvalidOperationException();

                    string md5 = Data.getMD5(snapshot);
                    string snapshotData = Data.getData(snapshot);

                    

                    // When getMD5 returns null, the checksum test is skipped.
                    if (md5 != null && md5 != Data.md5(snapshotData))
                        throw new InvalidOperationException();
               
                    syncData.readString(snapshotData);
                }
                catch
                {
                    success = false;
                }
            }

            if (conflicting)
            {
                if (loaded != null)
                    loaded(false);
                return;
            }

            conflicting = false;

            if (dataSyncLocal.sync < 0 || dataSyncRemote.sync < 0 || !success)
            {
                if (!dataSyncLocal.updated || dataSyncRemote.sync < 0 || !success)
                {
                    if (dataSyncRemote.sync < 0 || !success)
                    {
                        discardUpdate();
                    }
                    else
                        forceUpdate();
                }
                else
                    manageConflict();
                if (loaded != null)
                    loaded(success);
                return;
            }

            if (dataSyncLocal.seed != dataSyncRemote.seed)
            {
                manageConflict();
                if (loaded != null)
                    loaded(success);
                return;
            }

            // E.g. remote 7 and local 5: the remote data is adopted, or it conflicts if there are
            // local edits. Remote 5 and local 7 falls through and the local data is pushed.
            if (dataSyncRemote.sync > dataSyncLocal.sync)
            {
                if (dataSyncLocal.updated)
                    manageConflict();
                else
                    forceUpdate();
                if (loaded != null)
                    loaded(success);
                return;
            }

            // Here the remote sync is not newer, so the local data is pushed; loaded fires before
            // the push starts.
            if (loaded != null)
                loaded(success);
            discardUpdate();
       

    }

    /// <summary>
    /// Counts the request before issuing it; when not signed in, loadFailed runs at once and undoes
    /// the count.
    /// </summary>
    protected void load()
    {
        setup();
        currentLoadings++;

       
            if (Prime31.PlayGameServices.isSignedIn())
            {
                Prime31.PlayGameServices.loadSnapshot(snapshotNameAndroid);
            }
            else
            {
                loadFailed(null);
            }
        
    }

    protected void save()
    {
        // The text is sent as UTF-16 bytes, matching the decoding in loadSuccess, and the service
        // keeps the most recently modified snapshot.
        string output = Data.composeData(syncData.writeString());

        setup();
        currentSavings++;

    
            if (Prime31.PlayGameServices.isSignedIn())
            {
                Prime31.PlayGameServices.saveSnapshot(snapshotNameAndroid, true, System.Text.Encoding.Unicode.GetBytes(output),
                    snapshotDescriptionAndroid, Prime31.GPGSnapshotConflictPolicy.MOST_RECENTLY_MODIFIED);
            }
            else
            {
                saveFailed(null);
            }
        
    }

    protected void loadSuccess(Prime31.GPGSnapshot snapshot)
    {
        currentLoadings--;
        lateLoad(System.Text.Encoding.Unicode.GetString(snapshot.snapshotData));
    }
    protected void loadFailed(string error)
    {
        if (loaded != null)
            loaded(false);
        currentLoadings--;
    }
    protected void saveSuccess()
    {
        currentSavings--;

        if (saved != null)
            saved(true);
    }
    protected void saveFailed(string error)
    {
        if (saved != null)
            saved(false);
        currentSavings--;
    }

   

  
    

}
