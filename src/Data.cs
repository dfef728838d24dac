/*
 * Persists a set of DataField sections as one JSON document, preceded by an MD5 line, across three
 * numbered slot files so that an interrupted save can be recovered. save writes the full document
 * to slot 1 and then to slot 0, with slot 2 as a marker. load inspects which slots exist to pick
 * the complete copy. If that fails, load falls back to the newest verified rotating progressive
 * save, and then to one of two cloned Data components that hold backup copies. Failed saves are
 * retried from Update with a growing frame delay, and Start drives the periodic backup and
 * progressive-save loops.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;

public class Data : MonoBehaviour {
    public DataField[] fields;

    public bool skipSaving;
    public Data backup1;
    public Data backup2;

    public DataField dataSync;
    public DataField gameData;

    public int version = 1;
    public float maxTimeToSave = 300;
    public string saveString = "save";
    public string backup1String = "backup1";
    public string backup2String = "backup2";
    /// <summary>
    /// Format string for progressive slot file names, filled with the slot index; an empty value
    /// turns progressive saves off.
    /// </summary>
    public string progressiveSaves = string.Empty;
    public float timeBetweenProgressiveSaves = 60;
    public int numberOfProgressiveSaves = 60;
    /// <summary>
    /// Minimum gap between backup rotations, one day in seconds.
    /// </summary>
    public float minimumSecondsForBackup = 3600 * 24;
    public float secondsForEachBackup = 60;

    public bool instantiateBackups = false;
    /// <summary>
    /// Retry state: frames left before the next attempt, the delay to use on the next failure, and
    /// the seconds elapsed since the failure.
    /// </summary>
    protected int currentFramesToSave;
    protected int incrementalFramesToSave = 1;
    protected float currentElapsedTimeToSave;
    protected bool pendingSave = false;
    /// <summary>
    /// -1 means no verified progressive slot has been found or written yet.
    /// </summary>
    protected int currentProgressiveSave = -1;
    protected DateTime currentProgressiveTime;

    public bool isEmpty { get; protected set; }
    public bool backup1IsEmpty {
        get {
            initialize();
            return backup1.isEmpty;
        }
    }
    public bool backup2IsEmpty {
        get {
            initialize();
            return backup2.isEmpty;
        }
    }

    /// <summary>
    /// Copies the chosen backup's in-memory state into this instance and persists it. Index 0
    /// selects backup1; any other value selects backup2.
    /// </summary>
    public void loadBackup(int index) {
        if(index == 0) {
            readString(backup1.writeString());
        } else {
            readString(backup2.writeString());
        }

        save();
    }

    public bool backupIsEmpty(int index) {
        if(index == 0) {
            return backup1IsEmpty;
        } else {
            return backup2IsEmpty;
        }
    }

    /// <summary>
    /// A backup counts as usable only if it holds data and its GameData reports withAccount.
    /// </summary>
    public bool backupReady(int index) {
        return !backupIsEmpty(index) && ((index == 0 ? backup1 : backup2).gameData.data as GameData).withAccount;
    }

    protected void Awake() {
        isEmpty = true;
    }

    protected bool initialized = false;

    /// <summary>
    /// Rotates backups when the minimum gap has passed or backup1 is empty, and only for data with
    /// an account. Any failure skips this round, and the loop in Start tries again later.
    /// </summary>
    protected void tryNewBackup() {
        initialize();
        if(backup1 == null)
            return;
        if(isEmpty)
            return;

        try {
            GameData game = gameData.data as GameData;
            if((DateTime.Now - game.lastBackup).TotalSeconds >= minimumSecondsForBackup || backup1IsEmpty) {
                if((gameData.data as GameData).withAccount) {
                    (backup1.gameData.data as GameData).lastBackup = DateTime.Now;
                    // backup1 is copied into backup2 before it is overwritten, so backup2 keeps
                    // the previous generation.
                    if(backup2 != null && !backup1IsEmpty && (backup1.gameData.data as GameData).withAccount) {
                        backup2.readString(backup1.writeString());
                        backup2.save();
                    }
                    game.lastBackup = DateTime.Now;
                    backup1.readString(writeString());
                    backup1.save();
                    save();
                }
            }
        } catch(Exception e) {

        }
    }

    /// <summary>
    /// Scans every slot and skips files that are unreadable, lack a hash line, are empty or fail
    /// the hash check. It keeps the index with the latest "date", so saving resumes after the
    /// newest copy.
    /// </summary>
    protected void setupCurrentProgressiveSave() {
        for(int i = 0; i < numberOfProgressiveSaves; ++i) {
            var stream = default(StreamReader);
            try {
                string path = Application.persistentDataPath + "/" + string.Format(progressiveSaves, i);
                stream = new StreamReader(path, Encoding.UTF8);
                string md5 = stream.ReadLine();
                if(md5 == null) {
                    stream.Close();
                    stream = null;
                    continue;
                }
                string data = stream.ReadToEnd();
                stream.Close();
                stream = null;

                if(string.IsNullOrEmpty(data))
                    continue;

                if(Data.md5(data) != md5)
                    continue;

                var j = new JSONObject(data);
                if(j == null)
                    continue;
                var date = j["date"];
                if(date == null)
                    continue;
                if(string.IsNullOrEmpty(date.str))
                    continue;
                DateTime time = DateTime.ParseExact(date.str, "u", null);

                if(currentProgressiveSave < 0 || time > currentProgressiveTime) {
                    currentProgressiveSave = i;
                    currentProgressiveTime = time;
                }
            } catch(Exception e) {
                if(stream != null) {
                    stream.Close();
                }
            }
        }
    }

    protected void saveProgressive() {
        var stream = default(StreamWriter);

        // The slot index wraps: with 60 slots, slot 0 follows slot 59, and from -1 the first write
        // goes to slot 0.
        int nextSlot = (currentProgressiveSave + 1) % numberOfProgressiveSaves;

        try {
            string data = writeString();
            string hash = md5(data);

            string path = Application.persistentDataPath + "/" + string.Format(progressiveSaves, nextSlot);
            stream = new StreamWriter(path, false, Encoding.UTF8);
            stream.WriteLine(hash);
            stream.Write(data);
            currentProgressiveSave = nextSlot;
            currentProgressiveTime = DateTime.UtcNow;
            stream.Flush();
        } catch(Exception e) {

        } finally {
            if(stream != null) {
                stream.Close();
            }
        }
    }

    /// <summary>
    /// Throws when no verified slot exists, so load moves on to the backups. A file without a hash
    /// line is loaded unverified, as in read.
    /// </summary>
    protected void loadProgressive() {
        if(currentProgressiveSave < 0)
            throw new Exception();
        string path = Application.persistentDataPath + "/" + string.Format(progressiveSaves, currentProgressiveSave);
        var stream = new StreamReader(path, Encoding.UTF8);
        Debug.Log("LOAD START");
        try {
            string str = stream.ReadToEnd();
            Debug.Log("LOAD READED");
            string compare = getMD5(str);
            Debug.Log("LOAD READED MD5");
            string data = getData(str);
            Debug.Log("LOAD READED DATA");
            if(compare != null) {
                if(compare != md5(data)) {
                    throw new Exception();
                }
            }
            Debug.Log("LOAD NOT THROWED");
            readString(data);
            Debug.Log("LOAD READSTRING");
        } finally {
            stream.Close();
        }
        Debug.Log("LOAD END");
    }

    /// <summary>
    /// Runs every frame. It waits while nothing is loaded and no slot exists, then saves when no
    /// slot has been written yet or the interval since the last progressive save has passed.
    /// </summary>
    protected IEnumerator progressiveSavesCoroutine() {
        while(true) {
            yield return null;
            if(isEmpty && currentProgressiveSave < 0)
                continue;
            if(currentProgressiveSave < 0 || currentProgressiveTime.AddSeconds(timeBetweenProgressiveSaves) <= DateTime.UtcNow) {
                saveProgressive();
            }
        }
    }

    /// <summary>
    /// Only an instance with instantiateBackups set runs these loops, and the clones made in
    /// initialize start with it false. The loops begin after a one-frame wait.
    /// </summary>
    protected IEnumerator Start() {
        if(!instantiateBackups)
            yield break;
        yield return null;
        if(!string.IsNullOrEmpty(progressiveSaves))
            StartCoroutine(progressiveSavesCoroutine());
        while(true) {
            tryNewBackup();
            yield return new WaitForSeconds(secondsForEachBackup);
        }
    }

    protected void Update() {
        if(!pendingSave)
            return;
        // Retries when the frame countdown or the time cap runs out. Reaching the frame limit
        // doubles the next delay, so repeated failures retry after 1, 2, 4, 8… frames, with
        // maxTimeToSave seconds as an upper bound.
        currentFramesToSave = Mathf.Max(currentFramesToSave - 1, 0);
        currentElapsedTimeToSave = Mathf.Min(currentElapsedTimeToSave + Time.deltaTime, maxTimeToSave);
        if(currentFramesToSave == 0 || currentElapsedTimeToSave == maxTimeToSave) {
            if(currentFramesToSave == 0)
                incrementalFramesToSave *= 2;
            save();
        }
    }

    /// <summary>
    /// The flag is set before cloning and loading, so the nested calls that reach initialize
    /// through load return at once.
    /// </summary>
    protected void initialize(bool loading = false) {
        if(initialized)
            return;
        if(instantiateBackups && !string.IsNullOrEmpty(progressiveSaves))
            setupCurrentProgressiveSave();
        initialized = true;

        foreach(var field in fields) {
            field.initialize(this);
        }

        if(instantiateBackups) {
            // The flag is cleared while cloning so the copies inherit false and do not clone
            // themselves again when initialized; it is restored afterwards.
            instantiateBackups = false;
            var back1 = UnityEngine.Object.Instantiate(this);
            var back2 = UnityEngine.Object.Instantiate(this);

            backup1 = back1;
            backup2 = back2;
            backup1.saveString = backup1String;
            backup1.transform.parent = transform;
            backup1.instantiateBackups = false;
            // Each clone gets its own saveString, so initialize makes it load its own slot files.
            backup1.initialize();

            backup2.saveString = backup2String;
            backup2.transform.parent = transform;
            backup2.initialize();
            backup2.instantiateBackups = false;

            instantiateBackups = true;
        }
        // load itself calls initialize, which now returns early.
        if(!loading) {
            load();
        }
    }

    /// <summary>
    /// Linear search by fieldName; returns null when no field matches.
    /// </summary>
    public DataField this[string fieldName] {
        get {
            initialize();
            foreach(var field in fields) {
                if(fieldName == field.fieldName)
                    return field;
            }
            return null;
        }
    }

    /// <summary>
    /// For example, saveString "save" and slot 1 give persistentDataPath + "/save1".
    /// </summary>
    public string getPath(int i) {
        return Application.persistentDataPath + "/" + saveString + i;
    }

    /// <summary>
    /// With checkEmpties, an empty string marks the instance empty. The parsed JSON goes to every
    /// field, and each field reads its own entry.
    /// </summary>
    public void readString(string str, bool checkEmpties = false) {
        if(checkEmpties) {
            isEmpty = string.IsNullOrEmpty(str);
        }
        var j = new JSONObject(str);

        foreach(var field in fields) {
            field.read(ref j);
        }
    }

    /// <summary>
    /// A stored hash is checked before any field is touched. Only a read of slot 0 updates isEmpty.
    /// </summary>
    protected void read(int i) {
        var stream = new StreamReader(getPath(i), Encoding.UTF8);
        try {
            string str = stream.ReadToEnd();
            string compare = getMD5(str);
            string data = getData(str);

            if(compare != null) {
                if(compare != md5(data)) {
                    throw new Exception();
                }
            }

            readString(data, i == 0);
        } finally {
            stream.Close();
        }
    }

    /// <summary>
    /// Schedules a retry through Update, using the current backoff delay.
    /// </summary>
    protected void failedSave() {
        pendingSave = true;
        currentFramesToSave = incrementalFramesToSave;
        currentElapsedTimeToSave = 0;
    }

    /// <summary>
    /// Uppercase hex of the MD5 of the UTF-8 bytes, two characters per byte; for example, byte 0x0A
    /// becomes "0A".
    /// </summary>
    public static string md5(string str) {
        var md5 = new MD5CryptoServiceProvider();
        var bytes = new UTF8Encoding().GetBytes(str);
        var result = md5.ComputeHash(bytes);
        var sb = new StringBuilder();
        sb.EnsureCapacity(32);
        foreach(var b in result) {
            sb.Append(b.ToString("X2"));
        }

        return sb.ToString().PadLeft(32, '0');
    }

    public static string composeData(string str) {
        return md5(str) + Environment.NewLine + str;
    }

    /// <summary>
    /// Returns null for content that starts with '{' or has no line break, which callers treat as
    /// carrying no hash.
    /// </summary>
    public static string getMD5(string str) {
        if(str.Length == 0 || str[0] == '{')
            return null;
        // Environment.NewLine matches what StreamWriter.WriteLine emits by default, so this split
        // lines up with the files write produces.
        int index = str.IndexOf(Environment.NewLine);
        if(index < 0)
            return null;
        return str.Substring(0, index);
    }

    /// <summary>
    /// Strips the hash line when present; content starting with '{', or with no line break, is
    /// returned whole.
    /// </summary>
    public static string getData(string str) {
        if(str[0] == '{')
            return str;
        int index = str.IndexOf(Environment.NewLine);
        if(index < 0) {
            return str;
        }
        return str.Remove(0, index + Environment.NewLine.Length);
    }

    /// <summary>
    /// Each field's section is written first, and only then are the change flags examined.
    /// </summary>
    public string writeString(int i = 0) {
        var j = new JSONObject(JSONObject.Type.OBJECT);

        foreach(var field in fields) {
            field.write(ref j);
        }

        if(dataSync != null) {
            // The loop stops at the first field reporting a change. Reading changeSync clears a
            // field's flag, so fields after the first changed one keep theirs for a later call.
            if(!(dataSync.data as DataSync.DataSyncData).updated) {
                bool hasChange = false;
                foreach(var field in fields) {
                    hasChange |= field.changeSync;
                    if(hasChange)
                        break;
                }

                if(hasChange) {
                    (dataSync.data as DataSync.DataSyncData).updated = true;
                    dataSync.write(ref j);
                    dataSync.discardChanges();
                }
            }
        }

        // version and date are stamped on every document; progressive-slot selection compares the
        // date.
        j.SetField("version", version);
        j.SetField("date", DateTime.UtcNow.ToString("u"));
        return j.ToString();
    }

    /// <summary>
    /// Clearing pendingSave before writing means an exception here leaves it false until save calls
    /// failedSave.
    /// </summary>
    protected void write(int i) {
        pendingSave = false;
        string j = writeString(i);

        string md5 = Data.md5(j);

        var stream = new StreamWriter(getPath(i), false, Encoding.UTF8);
        stream.WriteLine(md5);
        stream.Write(j);
        stream.Flush();
        stream.Close();
    }

    protected bool exists(int i) {
        return File.Exists(getPath(i));
    }

    protected void remove(int i) {
        File.Delete(getPath(i));
    }

    /// <summary>
    /// File.Delete does not throw for a missing file, so clearing slots that do not exist is
    /// harmless.
    /// </summary>
    public void deleteSave() {
        isEmpty = true;
        remove(0);
        remove(1);
        remove(2);
    }

    protected void create(int i) {
        File.Create(getPath(i)).Close();
    }

    /// <summary>
    /// Step order keeps one complete copy on disk at every point. Slot 2 marks that slot 1 is being
    /// written, slot 1 holds the full copy while slot 0 is rewritten, and a failure at any step
    /// schedules a retry.
    /// </summary>
    public void save() {
        if(skipSaving)
            return;
        initialize();

        try {
            create(2);

            remove(1);

            write(1);

            remove(2);

            remove(0);

            write(0);

            remove(1);

            DataSync.saveChanged();
            isEmpty = false;
        } catch(Exception e) {
            failedSave();
        }
    }

    public void load() {
        initialize();
        bool skipSave = skipSaving;
        // skipSaving suppresses save() while sections are read, including the save inside
        // loadBackup; write(0) below bypasses it.
        skipSaving = true;
        bool isActualData = true;
        bool f0 = exists(0);
        bool f1 = exists(1);
        bool f2 = exists(2);
        isEmpty = true;
        try {
            // A marker in slot 2 means slot 1 may be incomplete, while slot 0 was not yet touched,
            // so slot 0 is read and the other two are discarded.
            if(f2) {
                if(f0) {
                    read(0);
                }
                if(f1) {
                    remove(1);
                }
                remove(2);
            } else {
                // Slot 1 without the marker is a complete copy left before slot 0 was rewritten,
                // so it is promoted to slot 0.
                if(f1) {
                    read(1);
                    write(0);
                    remove(1);
                } else if(f0) {
                    read(0);
                } else {
                    throw new Exception();
                }
            }
        } catch(Exception e) {
            try {
                loadProgressive();
            } catch(Exception o) {
                // isActualData false tells the fields that what they hold came from a backup or
                // from no file at all.
                isActualData = false;
                isEmpty = true;
                if(instantiateBackups) {
                    for(int i = 0; i < 2; ++i) {
                        if(backupReady(i)) {
                            loadBackup(i);
                            isEmpty = false;
                            break;
                        }
                    }
                }
            }

        }

        // Fields are initialized even when nothing could be loaded.
        foreach(var field in fields) {
            field.initialize(this, isActualData);
        }

        skipSaving = skipSave;
    }
}
