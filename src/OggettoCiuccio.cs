/*
 * Pacifier object that acts on the baby it sits under. It may complete an objective, stops the
 * crying and sets the pacifier flag; on deletion it clears the flag again.
 */
using UnityEngine;

public class OggettoCiuccio : Game {
    protected CharacterBase baby;
    public string objectiveName = "cryPacifier";

	protected void instantiated() {
        baby = GetComponentInParent<CharacterBase>();
        // Crying counts only while the baby is awake. The objective is marked done only if it is
        // current, and an empty name skips the lookup.
        var wasCrying = baby.state.crying && !baby.state.sleeping;
        if(wasCrying && objectiveName != string.Empty) {
            var objective = SwapScene.GetScene(null).objectiveManager.objectives[objectiveName];
            if(objective.current) {
                objective.done = true;
            }
        }
        // While sleepNowActived is set, neither instantiation nor deletion touches crying or the
        // pacifier flag.
        if(!baby.sleepNowActived) {
            baby.stopCry();
            var state = baby.state;
            if(!state.pacifier) {
                state.pacifier = true;
                baby.state = state;
            }
        }
    }

    protected void deleted() {
        var state = baby.state;
        if(state.pacifier && !baby.sleepNowActived) {
            baby.canStartCry();
            state.pacifier = false;
            baby.state = state;
        }
    }
}
