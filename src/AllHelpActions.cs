using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;


public class ReverseComparer<T> : IComparer<T> where T : IComparable {
    public int Compare(T object1, T object2) {
        // Negated comparison gives descending order, so higher priorities come first.
        return - object1.CompareTo(object2);
    }
}

public class HelpAction : MonoBehaviour {
    /// Help action elements to attach
    public HelpElement[] elements;
    /// GameObjects to disable during help.
    public GameObject[] disableDuringHelp;
    /// Priorized elements
    protected Dictionary<int, List<HelpElement>> prioritizedElements;
    /// Ordered priorities.
    protected int[] orderedKeys;
    /// Game data enables help.
    public bool executed = true;
    /// Game data
    protected GameData gameData;
    /// Name of the data to get.
    public string gameDataString = "game";
    /// Active object
    public bool actived = true;
    /// GUIInfo
    protected GUIInfo guiInfo;
    /// Random object.
    protected System.Random random = new System.Random();

    protected GUIInfo getInfo() {
        var scene = SwapScene.GetScene(null);
        if (scene == null)
            return null;
        return scene.GetComponentInChildren<GUIInfo>();
    }
    /*! \brief Get the prioritized items list and the game data.
     *
     */
    protected void Awake() {
        prioritizedElements = new Dictionary<int, List<HelpElement>>();
        foreach (var e in elements) {
            if (! prioritizedElements.ContainsKey(e.priority))
                prioritizedElements[e.priority] = new List<HelpElement>();
            prioritizedElements[e.priority].Add(e);
        }
        // Keys are sorted high to low, so ButtonClicked tries the highest priority first.
        orderedKeys = prioritizedElements.Keys.ToArray();
        Array.Sort<int>(orderedKeys, new ReverseComparer<int>());
        gameData = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
    }
    /*! \brief Executes a help.
     *
     *  If actived or executed is false, or gameData.withTutorial is true, nothing happens.
     *  Then it searchs in the prioritized items list for an item that is enabled and active and executes it.
     */
    protected void ButtonClicked() {
        if (!actived)
            return;
        if (!executed)
            return;
		// A tutorial in progress blocks help.
		if (gameData.withTutorial)
			return;
        if (guiInfo == null)
            guiInfo = getInfo();
        // Objects are hidden before an element is chosen; if no element turns out valid, executed
        // stays true and terminated shows them again at once.
        guiInfo.drLive = true;
        guiInfo.change();
        foreach(var x in disableDuringHelp)
            x.SetActive(false);
        foreach (var key in orderedKeys) {
            var valids = new List<HelpElement>();
            foreach (var e in prioritizedElements[key]) {
                // An element counts only when its flag, component and own GameObject are all
                // active.
                if (e.actived && e.enabled && e.gameObject.activeSelf)
                    valids.Add(e);
            }
            if (valids.Count == 0)
                continue ;
            // executed stays false until terminated, which blocks further help meanwhile.
            executed = false;
            // Within the highest priority with a valid element, one is picked at random.
            valids[random.Next(valids.Count)].execute(this);
            break;
        }
        if (executed)
            terminated();
    }
    public void startHelpElement(HelpElement element) {
        // Unlike ButtonClicked, this path ignores the actived flag.
        if (!executed)
            return;
        if (gameData.withTutorial)
            return;
        if (guiInfo == null)
            guiInfo = getInfo();
        guiInfo.drLive = true;
        guiInfo.change();
        foreach(var x in disableDuringHelp)
            x.SetActive(false);
        element.execute(this);
    }
    /*! \brief Reports that the help has ended.
     *
     */
    public void terminated() {
        // Undoes ButtonClicked: help allowed again, objects shown and the button released.
        executed = true;
        guiInfo.drLive = false;
        guiInfo.change();
        foreach(var x in disableDuringHelp)
            x.SetActive(true);
        GetComponent<MyButton>().pressIcon(false);
        GetComponent<ButtonInput>().clicked = false;
    }
}
