/*
 * Enters the idle None state when the scene starts, then starts the pick phase five seconds later.
 */
using UnityEngine;
using System.Collections;


public class GameStateManager : GameBehaviour {
    void Start() {
        SetGameState(GameState.None);
        StartCoroutine(StartPickActionsAfterDelay());
    }

    IEnumerator StartPickActionsAfterDelay() {
        yield return new WaitForSeconds(5f);
        SetGameState(GameState.PickActions);
    }
}
