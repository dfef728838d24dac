/*
 * Maps the fields of a save-data object to and from a JSONObject node, and tracks whether saved
 * values differ from a baseline. load and save set currentNode and the loading flag, then call the
 * subclass's dataStream. dataStream calls one dataX helper per field, and each helper reads from
 * the node while loading and writes into it otherwise. Because one dataStream serves both
 * directions, the field names used for reading and writing always match. On save, each helper
 * compares its value with oldNode, the node from the last load or sync, and ORs any difference
 * into changed, which changeSync reports and clears.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

public abstract class BaseData {
    /// <summary>
    /// When set, change() returns at once, so edits made in this state never ask the owning
    /// DataField to save.
    /// </summary>
    [HideInInspector]
    public bool skipUpdate;
    /// <summary>
    /// Node read or written by the current dataStream pass; after save it holds the values just
    /// written.
    /// </summary>
    protected JSONObject currentNode;
    protected bool loading;
    /// <summary>
    /// Baseline for change detection. While it is null, before any load or sync, no helper flags a
    /// change.
    /// </summary>
    protected JSONObject oldNode;
    /// <summary>
    /// Back-reference assigned by DataField.data; change() uses it to request a save of the whole
    /// Data.
    /// </summary>
    public DataField dataField;

    protected BaseData() {
    }

    /// <summary>
    /// Null nodes are ignored. After reading, the same node becomes the baseline, so a save
    /// straight after a load with untouched values flags nothing.
    /// </summary>
    public void load(ref JSONObject node) {
        if(node == null)
            return;

        currentNode = node;

        loading = true;
        dataStream();
        oldNode = node;
    }
    /// <summary>
    /// The helpers write into the caller's node through SetField. Assigning currentNode back keeps
    /// the ref argument in step. Comparison with oldNode happens inside dataStream, so changed can
    /// only be raised here, never cleared.
    /// </summary>
    public void save(ref JSONObject node) {
        if(node == null)
            return;

        currentNode = node;
        loading = false;
        dataStream();
        node = currentNode;
    }

    protected abstract void dataStream();

    /// <summary>
    /// Sticky flag: manageChange only ORs into it, so it stays true across saves until changeSync
    /// is read.
    /// </summary>
    public bool changed { get; protected set; }

    /// <summary>
    /// Reading this has side effects: it returns the accumulated flag, clears it and moves the
    /// baseline to currentNode. Two reads with no save between them therefore give true, then
    /// false.
    /// </summary>
    public virtual bool changeSync {
        get {
            bool ch = changed;
            changed = false;
            oldNode = currentNode;
            return ch;
        }
    }

    /// <summary>
    /// Accepts the current node as the new baseline but leaves changed as it is.
    /// </summary>
    public void discardChanges() {
        oldNode = currentNode;
    }

    /// <summary>
    /// The DataField either saves the whole Data now or defers the save until it is attached.
    /// Unity's bool test on dataField also treats a destroyed component as absent.
    /// </summary>
    public void change() {
        if(skipUpdate)
            return;

        if(dataField)
            dataField.change();
    }

    protected void manageChange(bool val) {
        changed |= val;
    }

    /// <summary>
    /// Shows the pattern every helper follows. On load, a missing or unreadable entry leaves the
    /// ref value untouched, so the field keeps its prior value. On save, the value is always
    /// written, and isChanging false writes it without touching changed.
    /// </summary>
    protected void dataString(ref string str, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                if(inner != null)
                    str = inner.str;
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            // A name missing from the baseline counts as a change, so a field absent from the
            // loaded node flags a change on its first save.
            if(oldNode != null && isChanging && (!oldNode[name] || str != oldNode[name].str)) {
                manageChange(isChanging);
            }
            currentNode.SetField(name, JSONObject.StringObject(str));
        }
    }

    protected void dataBool(ref bool b, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                if(inner != null)
                    b = inner.b;
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            if(oldNode != null && isChanging && (!oldNode[name] || b != oldNode[name].b)) {
                manageChange(isChanging);
            }
            currentNode.SetField(name, b);
        }
    }

    /// <summary>
    /// Accepts both the string form this method writes and a plain JSON number.
    /// </summary>
    protected void dataInt(ref int i, string name, bool isChanging = true) {
        if(loading) {
            try {
                // No null check is made here: a missing entry throws inside the try and leaves i
                // unchanged.
                JSONObject inner = currentNode[name];

                if(inner.type == JSONObject.Type.STRING) {
                    // Parsing as long and then casting wraps values outside the int range instead
                    // of failing. For example, "4294967297" (2^32+1) reads as 1.
                    i = (int)long.Parse(inner.str);
                } else {
                    i = (int)inner.n;
                }
                
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            // Compared in the string form written below, which the baseline holds.
            if(oldNode != null && isChanging && (!oldNode[name] || i.ToString() != oldNode[name].str)) {
                manageChange(isChanging);
            }
            // Stored as a JSON string rather than a number; for example, 42 is written as "42".
            currentNode.SetField(name, JSONObject.StringObject(i.ToString()));
        }
    }

    /// <summary>
    /// Written as a string and parsed back from the string, so the value never passes through a
    /// JSON number.
    /// </summary>
    protected void dataInt64(ref long i, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                if(inner != null) {
                    i = Int64.Parse(inner.str);
                }
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            // The baseline's string is parsed back to a long so the comparison is numeric.
            if(oldNode != null && isChanging && (!oldNode[name] || i != Int64.Parse(oldNode[name].str))) {
                manageChange(isChanging);
            }
            currentNode.SetField(name, JSONObject.StringObject(i.ToString()));
        }
    }

    /// <summary>
    /// Loading replaces the array with a new one sized from the node, and null elements stay 0.
    /// </summary>
    protected void dataIntArray(ref int[] ints, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                if(inner == null)
                    return;
                ints = new int[inner.Count];
                for(int i = 0; i < inner.Count; ++i) {
                    JSONObject val = inner[i];
                    if(val != null)
                        ints[i] = (int)val.n;
                }
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            // The change check runs only when both the array and a baseline entry exist. A null
            // array writes an empty JSON array and flags nothing.
            if(oldNode != null && isChanging && ints != null && oldNode[name]) {
                JSONObject old = oldNode[name];
                // A length mismatch decides at once. Otherwise elements are compared until the
                // first difference: old [1,2] against new [1,3] sets ch at index 1 and ends the
                // loop.
                bool ch = old.Count != ints.Length;
                for(int i = 0; !ch && i < old.Count; ++i) {
                    JSONObject val = old[i];
                    if(val == null) {
                        ch = true;
                        continue;
                    }
                    ch |= ints[i] != (int)val.n;
                }

                if(ch) {
                    manageChange(isChanging);
                }
            }

            // A new array node replaces the whole entry, so a shortened array leaves no old
            // elements behind.
            JSONObject li = JSONObject.arr;

            if(ints != null) {
                for(int i = 0, num = ints.Length; i < num; ++i) {
                    li.Add(ints[i]);
                }
            }

            currentNode.SetField(name, li);
        }
    }

    /// <summary>
    /// Uses exact float equality, so any difference from the baseline value counts as a change.
    /// </summary>
    protected void dataFloat(ref float f, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                if(inner != null) {
                    f = inner.f;
                }
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            if(oldNode != null && isChanging && (!oldNode[name] || f != oldNode[name].f)) {
                manageChange(isChanging);
            }
            currentNode.SetField(name, f);
        }
    }

    /// <summary>
    /// Same load, compare and write scheme as dataIntArray, with values taken through the node's
    /// float accessor.
    /// </summary>
    protected void dataFloatArray(ref float[] fs, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                if(inner == null)
                    return;
                fs = new float[inner.Count];
                for(int i = 0; i < inner.Count; ++i) {
                    JSONObject val = inner[i];
                    if(val != null)
                        fs[i] = val.f;
                }
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            if(oldNode != null && isChanging && fs != null && oldNode[name]) {
                JSONObject old = oldNode[name];
                bool ch = old.Count != fs.Length;
                for(int i = 0; !ch && i < old.Count; ++i) {
                    JSONObject val = old[i];
                    if(val == null) {
                        ch = true;
                        continue;
                    }
                    ch |= fs[i] != val.f;
                }

                if(ch) {
                    manageChange(isChanging);
                }
            }

            JSONObject li = JSONObject.arr;

            if(fs != null) {
                for(int i = 0, num = fs.Length; i < num; ++i) {
                    li.Add(fs[i]);
                }
            }

            currentNode.SetField(name, li);
        }
    }

    protected void dataStringDictionary(ref Dictionary<string, string> d, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                // Keys and values are paired by position. A missing entry or a duplicate key
                // throws inside the try, which leaves d as it was.
                d = inner.keys.Zip(inner.list, (k, v) => new { k, v }).ToDictionary(k => k.k, v => v.v.str);
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            if(oldNode != null && isChanging && d != null && oldNode[name]) {
                JSONObject old = oldNode[name];
                // With equal counts, every old key being present in d with an equal value proves
                // there is no change, because d cannot then hold extra keys.
                bool ch = old.Count != d.Count;
                if(!ch) {
                    foreach(string k in old.keys) {
                        JSONObject val = old[k];
                        if(val == null) {
                            ch = true;
                        } else {
                            ch |= !d.ContainsKey(k) || val.str != d[k];
                        }

                        if(ch)
                            break;
                    }
                }
                if(ch) {
                    manageChange(isChanging);
                }
            }
            // The entry is rebuilt as a new object on every save, so keys removed from d also
            // disappear from the node.
            currentNode[name] = JSONObject.Create(JSONObject.Type.OBJECT);
            JSONObject o = currentNode[name];
            foreach(var item in d) {
                o.SetField(item.Key, JSONObject.StringObject(item.Value));
            }
        }
    }

    /// <summary>
    /// Same scheme as dataStringDictionary, with values read and compared as bools.
    /// </summary>
    protected void dataBoolDictionary(ref Dictionary<string, bool> d, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                if(inner == null)
                    return;
                d = inner.keys.Zip(inner.list, (k, v) => new { k, v }).ToDictionary(k => k.k, v => v.v.b);
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            if(oldNode != null && isChanging && d != null && oldNode[name]) {
                JSONObject old = oldNode[name];
                bool ch = old.Count != d.Count;
                if(!ch) {
                    foreach(string k in old.keys) {
                        JSONObject val = old[k];
                        if(val == null) {
                            ch = true;
                        } else {
                            ch |= !d.ContainsKey(k) || val.b != d[k];
                        }

                        if(ch)
                            break;
                    }
                }
                if(ch) {
                    manageChange(isChanging);
                }
            }
            currentNode[name] = JSONObject.Create(JSONObject.Type.OBJECT);
            JSONObject o = currentNode[name];
            foreach(var item in d) {
                o.SetField(item.Key, item.Value);
            }
        }
    }

    protected void dataIntDictionary(ref Dictionary<string, int> d, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                if(inner == null)
                    return;
                // Values are cast from the node's number, so fractions are truncated toward zero;
                // for example, 2.9 loads as 2.
                d = inner.keys.Zip(inner.list, (k, v) => new { k, v }).ToDictionary(k => k.k, v => (int)v.v.n);
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            if(oldNode != null && isChanging && d != null && oldNode[name]) {
                JSONObject old = oldNode[name];
                bool ch = old.Count != d.Count;
                if(!ch) {
                    foreach(string k in old.keys) {
                        JSONObject val = old[k];
                        if(val == null) {
                            ch = true;
                        } else {
                            // The int from d is widened to the node's number type for the
                            // comparison.
                            ch |= !d.ContainsKey(k) || val.n != d[k];
                        }

                        if(ch)
                            break;
                    }
                }
                if(ch) {
                    manageChange(isChanging);
                }
            }
            currentNode[name] = JSONObject.Create(JSONObject.Type.OBJECT);
            JSONObject o = currentNode[name];
            foreach(var item in d) {
                o.SetField(item.Key, item.Value);
            }
        }
    }

    /// <summary>
    /// Same load, compare and write scheme as dataIntArray, applied to strings.
    /// </summary>
    protected void dataStringArray(ref string[] strs, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                if(inner == null)
                    return;
                strs = new string[inner.Count];
                for(int i = 0; i < inner.Count; ++i) {
                    strs[i] = inner[i].str;
                }
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            if(oldNode != null && isChanging && strs != null && oldNode[name]) {
                JSONObject old = oldNode[name];
                bool ch = old.Count != strs.Length;
                for(int i = 0; !ch && i < old.Count; ++i) {
                    JSONObject val = old[i];
                    if(val == null) {
                        ch = true;
                        continue;
                    }
                    ch |= strs[i] != val.str;
                }

                if(ch) {
                    manageChange(isChanging);
                }
            }

            JSONObject li = JSONObject.arr;

            if(strs != null) {
                foreach(string s in strs) {
                    li.Add(s);
                }
            }
            currentNode.SetField(name, li);
        }
    }

    /// <summary>
    /// Same load, compare and write scheme as dataIntArray, applied to bools.
    /// </summary>
    protected void dataBoolArray(ref bool[] bs, string name, bool isChanging = true) {
        if(loading) {
            try {
                JSONObject inner = currentNode[name];
                if(inner == null)
                    return;
                bs = new bool[inner.Count];
                for(int i = 0; i < inner.Count; ++i) {
                    bs[i] = inner[i].b;
                }
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            if(oldNode != null && isChanging && bs != null && oldNode[name]) {
                JSONObject old = oldNode[name];
                bool ch = old.Count != bs.Length;
                for(int i = 0; !ch && i < old.Count; ++i) {
                    JSONObject val = old[i];
                    if(val == null) {
                        ch = true;
                        continue;
                    }
                    ch |= bs[i] != val.b;
                }

                if(ch) {
                    manageChange(isChanging);
                }
            }

            JSONObject li = JSONObject.arr;

            if(bs != null) {
                foreach(bool b in bs) {
                    li.Add(b);
                }
            }
            currentNode.SetField(name, li);
        }
    }

    /// <summary>
    /// Stored as text in the universal sortable "u" pattern (yyyy-MM-dd HH:mm:ssZ). Storage and
    /// change tracking go through dataString.
    /// </summary>
    protected void dataDateTime(ref DateTime date, string name, bool isChanging = true) {
        if(loading) {
            try {
                string d = string.Empty;
                // A missing entry leaves d empty, so ParseExact throws and date keeps its value.
                dataString(ref d, name);
                date = DateTime.ParseExact(d, "u", null);
            } catch(Exception e) {
                // Node doesn't have this data field
                // Many fields have no initial save
            }
        } else {
            string d = string.Empty;
            if(d != null) {
                // ToString("u") formats the value as given; it does not convert it to UTC first.
                d = date.ToString("u");
            }
            dataString(ref d, name, isChanging);
        }
    }
}
