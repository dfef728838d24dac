/*
 * Keeps a per-scene stack of IBackStack entries and uses it for back navigation. Escape in Update,
 * or an explicit goBack call, asks the top entry to go back and pops it if it agrees. During
 * back(), an entry can set removeNextElement or skipNextElement to chain further steps, and goBack
 * works through these in a loop. When the stack is empty, the current scene's fallback text box is
 * shown instead. changeScene clears all of this state for a new scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class BackStack : MonoBehaviour {

	[HideInInspector] public bool skipNextElement = false;
	[HideInInspector] public IBackStack removeNextElement = null;
	protected bool blocked = false;
	protected SwapScene defaultScene;
	[HideInInspector] public bool backWithBack = true;
	[HideInInspector] public bool blockForSync = true;
	 
	protected Stack<IBackStack> stack = new Stack<IBackStack>();

	protected void Update () {
		// blockForSync starts true and only changeScene clears it, so Escape does nothing before
		// the first scene change.
		if ( Input.GetKeyDown(KeyCode.Escape) && backWithBack && !blockForSync ) {
			goBack();
		}
	}
	 
	protected void changeScene( SwapScene scene ) {
		skipNextElement = false;
		removeNextElement = null;
		stack = new Stack<IBackStack>();
		blocked = false;
		blockForSync = false;
		defaultScene = scene;
		
	}
	
	public bool locked { get { return blocked; } set { blocked = value; } }

	protected void goBackFallback() {
		SwapScene scene = SwapScene.GetScene();
		if ( scene == null ) scene = SwapScene.GetScene (transform);
		if ( scene == null ) scene = defaultScene;
		if ( scene == null ) return;
        TextBoxShower fallback = scene.boxFallback;
		if ( fallback != null ) fallback.show();
	}

	public void goBack() {
		// The empty check comes before the lock check, so the fallback box still shows while
		// locked.
		if ( stack.Count == 0 ) { goBackFallback(); return; }
		if ( blocked ) return;
		// An entry whose back() returns false stays on the stack.
		if ( stack.Peek().back ( ) ) stack.Pop();
		// Handles flags set by the back() calls above; skipNextElement recurses into goBack, which
		// handles whatever entry is now on top.
		while ( removeNextElement != null || skipNextElement ) {
			if ( removeNextElement != null ) {
				IBackStack next = removeNextElement;
				removeNextElement = null;
				if ( next.back ( ) ) removeElement ( next );
			}
			if ( skipNextElement ) {
				skipNextElement = false;
				goBack();
			}
		}
	}
	
	public void goBack( IBackStack element ) {
		if ( blocked ) return;
		if ( element.back ( ) ) removeElement ( element );
		while ( removeNextElement != null || skipNextElement ) {
			if ( removeNextElement != null ) {
				IBackStack next = removeNextElement;
				removeNextElement = null;
				if ( next.back ( ) ) removeElement ( next );
			}
			if ( skipNextElement ) {
				skipNextElement = false;
				goBack();
			}
		}
	}
	
	public void addToStack ( IBackStack e ) {
		stack.Push( e );
	}
	
	public void removeLast () {
		if ( stack.Count > 0 ) stack.Pop();
	}

	/// <summary>
	/// ToList gives top-first order and the Stack constructor pushes in list order, so the list is
	/// reversed to keep the old top on top. For A,B,C from the top, removing B gives [A,C],
	/// reversed [C,A], and pushing these leaves A on top.
	/// </summary>
	public void removeElement ( IBackStack element ) {
		if ( stack.Count > 0 ) {
			List<IBackStack> list = stack.ToList();
		    try {
				list.Remove( element );
				list.Reverse();
				stack = new Stack<IBackStack>( list );
			} catch {}
		}
	}

	public static BackStack getBackStack() {
		return MySceneManager.getCurrent().backStack;
	}

}
