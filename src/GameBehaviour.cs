/*
 * The base class for the game's scripts. An enabled instance registers in a static list, and
 * shared static state decides which virtual Update hook runs each frame. SetGameState and
 * SetCoreGameState change that state and call the matching Start hook on every registered
 * behaviour, so a state change reaches all scripts before the next frame's updates.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameBehaviour : MonoBehaviour {
    public enum GameState {
        PickActions,
        Core,
        GameOver,
        None,
    }

    public enum CoreGameState {
        Organize,
        Execute,
    }

    /// <summary>
    /// These are static, so every subclass shares them and they keep their values across scene
    /// loads; until first set, the game state holds PickActions, the enum's zero value.
    /// </summary>
    public static GameState currentGameState;
    public static CoreGameState currentCoreGameState;

    protected void SetGameState(GameState newState) {
        currentGameState = newState;
        // None has no Start hook, so setting it only stops the per-frame updates.
        switch (newState) {
            case GameState.PickActions:
                // Handlers may disable or enable behaviours, which changes allBehaviours, so each
                // loop runs over a copy.
                foreach (var behaviour in allBehaviours.ToArray()) {
                    behaviour.StartPickActions();
                }
                break;
            case GameState.Core:
                foreach (var behaviour in allBehaviours.ToArray()) {
                    behaviour.StartCore();
                }
                break;
            case GameState.GameOver:
                foreach (var behaviour in allBehaviours.ToArray()) {
                    behaviour.StartGameOver();
                }
                break;
        }
    }

    /// <summary>
    /// Called by Cultist's execute step on each registered behaviour with the action being
    /// performed.
    /// </summary>
    public virtual void OnActionExecuted(Cultist.CultistAction action) {
        
    }

    protected void SetCoreGameState(CoreGameState newCore) {
        currentCoreGameState = newCore;
        switch (currentCoreGameState) {
            case CoreGameState.Organize:
                foreach (var behaviour in allBehaviours.ToArray()) {
                    behaviour.StartCoreOrganize();
                }
                break;
            case CoreGameState.Execute:
                foreach (var behaviour in allBehaviours.ToArray()) {
                    behaviour.StartCoreExecute();
                }
                break;
        }
    }

    /// <summary>
    /// Holds only enabled behaviours: OnEnable adds and OnDisable removes, so activating a world
    /// registers its scripts.
    /// </summary>
    protected static List<GameBehaviour> allBehaviours = new List<GameBehaviour>();

    void OnEnable() {
        allBehaviours.Add(this);
    }

    void OnDisable() {
        allBehaviours.Remove(this);
    }

    protected virtual void UpdatePickActions() {
        
    }

    protected virtual void UpdateCore() {

    }

    protected virtual void UpdateGameOver() {

    }

    public virtual void StartPickActions() {

    }

    public virtual void StartCore() {

    }

    public virtual void StartGameOver() {

    }

    public virtual void StartCoreOrganize() {

    }

    public virtual void StartCoreExecute() {

    }

    protected virtual void UpdateCoreOrganize() {
        
    }

    protected virtual void UpdateCoreExecute() {
        
    }

    /// <summary>
    /// In Core, UpdateCore runs every frame before the Organize or Execute hook; None runs nothing.
    /// </summary>
    void Update() {
        switch (currentGameState) {
            case GameState.PickActions:
                UpdatePickActions();
                break;
            case GameState.Core:
                UpdateCore();
                switch (currentCoreGameState) {
                    case CoreGameState.Organize:
                        UpdateCoreOrganize();
                        break;
                    case CoreGameState.Execute:
                        UpdateCoreExecute();
                        break;
                }
                break;
            case GameState.GameOver:
                UpdateGameOver();
                break;
        }
    }
}
