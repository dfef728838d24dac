/*
 * Decides whether a help element is active by running tests in order: objectives, GUI states, the
 * GUIInfo flags, then the current place. It returns false at the first failed test.
 */
using UnityEngine;

public class StandardHelpElement : HelpElement {
	public Objective[] activeObjectives;
		
	public Objective[] inactiveObjectives;

	public GUIInfo guiInfo;
	public GUIState.Place[] places;
	public AnimationBoolean.BooleanValue lighted;
	public AnimationBoolean.BooleanValue wash = AnimationBoolean.BooleanValue.Ignored;
	public AnimationBoolean.BooleanValue quiltUp = AnimationBoolean.BooleanValue.Ignored;
	public AnimationBoolean.BooleanValue gifts = AnimationBoolean.BooleanValue.Ignored;
	public AnimationBoolean.BooleanValue sleeping = AnimationBoolean.BooleanValue.Ignored;
	public GUIState[] states;
	public bool normallySkip = false;
	public override bool actived{
		get{
			if(normallySkip) return false;
			// An empty list passes. Otherwise at least one listed objective must be current.
			bool ok = activeObjectives.Length == 0;
			foreach(Objective obj in activeObjectives){
				if(obj.current){
					ok = true;
					break;
				}
			}
			if(!ok) return false;
			// Any current objective in this list vetoes the help.
			foreach(Objective obj in inactiveObjectives){
				if(obj.current){
					return false;
				}
			}
			// States work like activeObjectives: an empty array passes, otherwise at least one
			// state must match.
			ok = states.Length == 0;
			foreach(GUIState state in states){
				if(state.match()){
					ok = true;
					break;
				}
			}
			if(!ok) return false;
			// Each flag test passes on Ignored, which every flag except lighted has as its
			// initializer. Otherwise the GUIInfo flag must equal the wanted value.
			switch(lighted){
				case AnimationBoolean.BooleanValue.True:
					if(!guiInfo.lighted) return false;
					break;
				case AnimationBoolean.BooleanValue.False:
					if(guiInfo.lighted) return false;
					break;
			}
			switch(wash){
				case AnimationBoolean.BooleanValue.True:
					if(!guiInfo.wash) return false;
					break;
				case AnimationBoolean.BooleanValue.False:
					if(guiInfo.wash) return false;
					break;
			}
			switch(gifts){
				case AnimationBoolean.BooleanValue.True:
					if(!guiInfo.gifts) return false;
					break;
				case AnimationBoolean.BooleanValue.False:
					if(guiInfo.gifts) return false;
					break;
			}
			switch(quiltUp){
				case AnimationBoolean.BooleanValue.True:
					if(!guiInfo.quiltUp) return false;
					break;
				case AnimationBoolean.BooleanValue.False:
					if(guiInfo.quiltUp) return false;
					break;
			}
			switch(sleeping){
				case AnimationBoolean.BooleanValue.True:
					if(!guiInfo.sleeping) return false;
					break;
				case AnimationBoolean.BooleanValue.False:
					if(guiInfo.sleeping) return false;
					break;
			}
			// An empty places list allows every place. Otherwise the GUIInfo place must be one of
			// those listed.
			if(places.Length == 0) return true;
			foreach(GUIState.Place place in places){
				if(guiInfo.getPlace() == place){
					return true;
				}
			}
			return false;
		}
		
	}
}
