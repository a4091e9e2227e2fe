/*
 * Lets a scene object respond to the cultist's actions. When an action is broadcast through
 * OnActionExecuted, each matching Reaction starts its own delayed coroutine. That coroutine plays
 * an animator trigger and may call Cultist's static methods to hand over an item, get stomped or
 * stabbed, or end the stage. Several reactions clear canReact, which stops this target's later
 * reactions and opens reactions on other targets gated on it. Movement follows the nullable
 * moveTarget, which UpdateCore tracks only during the Core state.
 */
using UnityEngine;
using InControl;
using System.Collections;
using System.Collections.Generic;

public class ActionTarget : GameBehaviour {
    public enum ReactionType {
        GiveCultistItem,
        ExitScene,
        Yell,
        GetStomped,
        GetStabbed,
        FallInLove,
        FallApart,
        Die,
        Wave,
        PaskaTuuletin,
    }
    [System.Serializable]
    public class Reaction {
        public Cultist.CultistAction action;
        public ReactionType reactionType;
        public float delay;
        /// <summary>
        /// When set, the reaction fires only once this other target has stopped reacting; null
        /// means no gate.
        /// </summary>
        public ActionTarget thisNeedsToBeNonReacting;
    }
    public List<Reaction> reactions;
    public bool canReact = true;
    private Vector3? moveTarget;
    private bool flee;
    /// <summary>
    /// The transform that is actually moved and parented; Start falls back to this object's own
    /// transform when none is assigned.
    /// </summary>
    public Transform kludgeRoot;

    public override void OnActionExecuted(Cultist.CultistAction action) {
        foreach (var r in reactions) {
            if (r.action == action) {
                // The gate is checked when the action is broadcast, but canReact is checked again
                // after the delay, so something that happens during the wait can cancel the
                // reaction.
                if (r.thisNeedsToBeNonReacting == null || !r.thisNeedsToBeNonReacting.canReact) {
                    StartCoroutine(React(r));
                }
            }
        }
    }

    void Start() {
        if (kludgeRoot == null) {
            kludgeRoot = transform;
        }
    }

    IEnumerator React(Reaction reaction) {
        yield return new WaitForSeconds(reaction.delay);
        if (canReact) {
            switch (reaction.reactionType) {
                case ReactionType.GiveCultistItem:
                    Cultist.GiveCultistItem(this);
                    canReact = false;
                    break;
                case ReactionType.ExitScene:
                    // Example: at x = 100 the target heads for x = 300, about 3.1 seconds at 64
                    // units per second, and is destroyed on arrival because flee is set.
                    moveTarget = kludgeRoot.position + Vector3.right * 200f;
                    GetComponent<Animator>().SetTrigger("move");
                    flee = true;
                    canReact = false;
                    break;
                case ReactionType.Yell:
                    GetComponent<Animator>().SetTrigger("start_yelling");
                    break;
                case ReactionType.GetStomped:
                    GetComponent<Animator>().SetTrigger("get_stomped");
                    Cultist.Stomp(this);
                    canReact = false;
                    break;
                case ReactionType.GetStabbed:
                    Cultist.Stab(this);
                    canReact = false;
                    break;
                case ReactionType.FallInLove:
                    GetComponent<Animator>().SetTrigger("fall_in_love");
                    // canReact stays true here, so this target can keep reacting to later actions
                    // while it chases.
                    StartCoroutine(StartChasing(1f));
                    break;
                case ReactionType.FallApart:
                    GetComponent<Animator>().SetTrigger("fall_apart");
                    canReact = false;
                    break;
                case ReactionType.Die:
                    GetComponent<Animator>().SetTrigger("get_stabbed");
                    canReact = false;
                    break;
                case ReactionType.Wave:
                    GetComponent<Animator>().SetTrigger("wave");
                    break;
                case ReactionType.PaskaTuuletin:
                    GetComponent<Animator>().SetTrigger("paska");
                    break;
            }
        }
    }

    IEnumerator StartChasing(float t) {
        yield return new WaitForSeconds(t);
        // Moves 100 units right but ends the stage after only 0.5 seconds, about 32 units in;
        // FleeTheScene then starts a new Organize phase.
        moveTarget = kludgeRoot.position + Vector3.right * 100f;
        yield return new WaitForSeconds(0.5f);
        Cultist.FleeTheScene(this);
    }

    public void GetStabbed() {
       GetComponent<Animator>().SetTrigger("get_stabbed");
    }

    protected override void UpdateCore() {
        if (moveTarget != null) {
            kludgeRoot.position = Vector3.MoveTowards(kludgeRoot.position, moveTarget.Value, Time.deltaTime * 64f);
            // MoveTowards lands exactly on the target once it is within one step, so this test is
            // reached; a fleeing target is destroyed, and any other one just stops.
            if (kludgeRoot.position == moveTarget) {
                if (flee) {
                    Destroy(gameObject);
                } else {
                    moveTarget = null;
                }
            }
        }
    }

    public void SetMoveTarget(Vector3 t) {
        moveTarget = t;
    }

    public void ClearMoveTarget() {
        moveTarget = null;
    }
}
