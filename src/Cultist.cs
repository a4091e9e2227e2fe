/*
 * Drives the player's cultist through the game. In the pick phase it offers three random actions
 * at a time until five are chosen. In each stage's Organize phase the player reorders those five
 * within a 12-second timer, and in Execute they are broadcast one every 2 seconds to every
 * registered behaviour. completedStages indexes worlds and worldAnchors; a stage ends after the
 * fifth action, or early when a target calls FleeTheScene. A static instance lets ActionTargets
 * call back to hand over items, request a stomp or stab, or end the stage, and heldItem tracks the
 * one item parented to itemAnchor.
 */
using System;
using UnityEngine;
using InControl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Cultist : GameBehaviour {
    /// <summary>
    /// Draft casts random indices from zero up to the number of names, so these members must keep
    /// their default consecutive values.
    /// </summary>
    public enum CultistAction {
        Hit,
        Kneel,
        Chant,
        Pirouette,
        Jump,
        Grab,
        ProduceKnife,
        Offer,
        RaiseHands,
    }
    [System.Serializable]
    public class SlotSprite {
        public CultistAction action;
        public Sprite sprite;
        public AudioClip clip;
    }
    /// <summary>
    /// The player's five-action sequence: filled by Pick, reordered in Organize and played in order
    /// during Execute.
    /// </summary>
    public List<CultistAction> actionList;
    /// <summary>
    /// Index of the next action to execute; it reaches 5 once the last one has been broadcast.
    /// </summary>
    public int currentAction;
    private int actionCursor;
    /// <summary>
    /// Index of the slot marked for a swap in Organize, or null while none is marked.
    /// </summary>
    private int? currentSelected;
    public List<Slot> actionSlots;
    public List<Slot> draftSlots;
    /// <summary>
    /// Three offered actions; indices 0, 1 and 2 match the Left, A and Right inputs.
    /// </summary>
    private List<CultistAction> currentDraft;
    public List<SlotSprite> slots;
    private MyCharacterActions myCharacterActions;
    public Vector3 moveTarget;
    /// <summary>
    /// Index of the current stage into worlds and worldAnchors; reaching worlds.Count ends the
    /// game.
    /// </summary>
    private int completedStages;
    private float organizeTimer;
    public Image organizeBar;
    public Image organizeBar2;

    /// <summary>
    /// The item attached to itemAnchor, or null; receiving a new item drops the previous one.
    /// </summary>
    private ActionTarget heldItem;
    
    public class MyCharacterActions : PlayerActionSet {
        public PlayerAction Left;
        public PlayerAction Right;
        public PlayerAction A;

        public MyCharacterActions() {
            Left = CreatePlayerAction("Left");
            Right = CreatePlayerAction("Right");
            A = CreatePlayerAction("A");
        }
    }

    /// <summary>
    /// Set by Start; the static entry points below route to this object, so they need a Cultist
    /// whose Start has already run.
    /// </summary>
    private static Cultist instance;

    public Transform itemAnchor;

    void Start() {
        instance = this;

        myCharacterActions = new MyCharacterActions();
        myCharacterActions.Left.AddDefaultBinding(Key.LeftArrow);
        myCharacterActions.Right.AddDefaultBinding(Key.RightArrow);
        myCharacterActions.A.AddDefaultBinding(Key.Return);
        myCharacterActions.A.AddDefaultBinding(Key.UpArrow);
        // Hides the hourglass and every world, so later only the current stage's world is switched
        // on.
        hourGlass.SetActive(false);

        foreach (var w in worlds) {
            w.SetActive(false);
        }
    }

    public GameObject knife;
    public SpriteRenderer cover;
    public Animator startScene;
    public List<Animator> otherCultists;
    public List<GameObject> worlds;
    public List<Transform> worldAnchors;

    public GameObject hourGlass;

    public override void StartPickActions() {
        organizeBar.fillAmount = 0f;
        actionList = new List<CultistAction>();
        currentAction = 0;
        // Draft runs after actionList is reset because it skips actions already chosen.
        Draft();
        completedStages = 0;
        hourGlass.SetActive(false);
        startScene.SetTrigger("pick");
    }

    void Draft() {
        currentDraft = new List<CultistAction>();

        // Rerolls until the action is new to both lists and is not Offer. Eight actions are
        // eligible, so after four picks 8 - 4 = 4 candidates remain, enough for three.
        for (var i = 0; i < 3; i++) {
            var action = (CultistAction) UnityEngine.Random.Range(0, Enum.GetNames(typeof(CultistAction)).Length);
            while (currentDraft.Contains(action) || actionList.Contains(action) || action == CultistAction.Offer) {
                action = (CultistAction) UnityEngine.Random.Range(0, Enum.GetNames(typeof(CultistAction)).Length);
            }
            currentDraft.Add(action);
        }
        // draftSlots may hold no more than three slots, one per drafted action.
        for (var i = 0; i < draftSlots.Count; i++) {
            draftSlots[i].SetContent(GetSprite(currentDraft[i]));
        }
    }

    public Sprite GetSprite(CultistAction action) {
        foreach (var s in slots) {
            if (s.action == action) {
                return s.sprite;
            }
        }
        return null;
    }

    public AudioClip GetSound(CultistAction action) {
        foreach (var s in slots) {
            if (s.action == action) {
                return s.clip;
            }
        }
        return null;
    }

    public AudioClip uiSound0;
    public AudioClip uiSound1;

    protected override void UpdatePickActions() {
        // Input is ignored once five actions are chosen, while StartCoreAfterApocalypse runs.
        if (actionList.Count >= 5) {
            return;
        }

        // Left, A and Right take drafted actions 0, 1 and 2, matching the slots' left-to-right
        // order.
        if (myCharacterActions.Left.WasPressed) {
            GetComponent<AudioSource>().PlayOneShot(uiSound0);
            Pick(0);
        }
        if (myCharacterActions.Right.WasPressed) {
            GetComponent<AudioSource>().PlayOneShot(uiSound0);
            Pick(2);
        }
        if (myCharacterActions.A.WasPressed) {
            GetComponent<AudioSource>().PlayOneShot(uiSound1);
            Pick(1);
        }
    }

    void Pick(int pick) {
        // Plays the picked action on this cultist and on every other cultist, using the same
        // trigger names that OnActionExecuted uses later.
        actionList.Add(currentDraft[pick]);
        GetComponent<AudioSource>().PlayOneShot(GetSound(currentDraft[pick]));
        switch (currentDraft[pick]) {
            case CultistAction.Jump:
                GetComponent<Animator>().SetTrigger("jump");
                foreach (var c in otherCultists) {
                    c.SetTrigger("jump");
                }
                break;
            case CultistAction.ProduceKnife:
                GetComponent<Animator>().SetTrigger("produce");
                // ProduceKnife also puts a knife in the cultist's hand here; StartCore destroys it
                // when Core begins.
                StartCoroutine(ProduceKnife());
                foreach (var c in otherCultists) {
                    c.SetTrigger("produce");
                }
                break;
            case CultistAction.Chant:
                GetComponent<Animator>().SetTrigger("chant");
                foreach (var c in otherCultists) {
                    c.SetTrigger("chant");
                }
                break;
            case CultistAction.Hit:
                GetComponent<Animator>().SetTrigger("stab");
                foreach (var c in otherCultists) {
                    c.SetTrigger("stab");
                }
                break;
            case CultistAction.Grab:
                GetComponent<Animator>().SetTrigger("grab");
                foreach (var c in otherCultists) {
                    c.SetTrigger("grab");
                }
                break;
            case CultistAction.Kneel:
                GetComponent<Animator>().SetTrigger("kneel");
                foreach (var c in otherCultists) {
                    c.SetTrigger("kneel");
                }
                break;
            case CultistAction.Pirouette:
                GetComponent<Animator>().SetTrigger("spin");
                foreach (var c in otherCultists) {
                    c.SetTrigger("spin");
                }
                break;
            case CultistAction.Offer:
                GetComponent<Animator>().SetTrigger("offer");
                foreach (var c in otherCultists) {
                    c.SetTrigger("offer");
                }
                break;
            case CultistAction.RaiseHands:
                GetComponent<Animator>().SetTrigger("raise");
                foreach (var c in otherCultists) {
                    c.SetTrigger("raise");
                }
                break;
        }
        // Refreshes every filled slot from actionList, so actionSlots needs at least five entries.
        for (var i = 0; i < actionList.Count; i++) {
            actionSlots[i].SetContent(GetSprite(actionList[i]));
        }
        if (actionList.Count == 5) {
            StartCoroutine(StartCoreAfterApocalypse());
        } else {
            Draft();
        }
    }

    /// <summary>
    /// Takes 4.7 seconds in total: 1 s, the apocalypse trigger, 0.7 s, removal of the other
    /// cultists, then 3 s more.
    /// </summary>
    IEnumerator StartCoreAfterApocalypse() {
        yield return new WaitForSeconds(1f);
        startScene.SetTrigger("apocalypse");
        yield return new WaitForSeconds(0.7f);
        foreach (var c in otherCultists) {
            Destroy(c.gameObject);
        }
        yield return new WaitForSeconds(3f);
        cover.enabled = false;
        // Core is entered before the world is switched on, so StartCore runs first. The world is
        // activated before Organize so that its behaviours register in OnEnable and also receive
        // StartCoreOrganize.
        SetGameState(GameState.Core);
        worlds[completedStages].SetActive(true);
        SetCoreGameState(CoreGameState.Organize);
    }

    protected override void UpdateCore() {
        // Walks toward moveTarget at 64 units per second in both Core phases and turns 180 degrees
        // about Y to face left. The idle trigger fires on the frame the cultist arrives.
        if (transform.position != moveTarget) {
            transform.position = Vector3.MoveTowards(transform.position, moveTarget, Time.deltaTime * 64f);
            if (transform.position == moveTarget) {
                GetComponent<Animator>().SetTrigger("idle");
            }
            if (moveTarget.x < transform.position.x) {
                transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            } else {
                transform.localRotation = Quaternion.identity;
            }
        }
    }

    protected override void UpdateCoreOrganize() {
        if (myCharacterActions.Left.WasPressed) {
            GetComponent<AudioSource>().PlayOneShot(uiSound0);
            actionCursor = Mathf.Max(actionCursor - 1, 0);
        }

        if (myCharacterActions.Right.WasPressed) {
            GetComponent<AudioSource>().PlayOneShot(uiSound0);
            actionCursor = Mathf.Min(actionList.Count - 1, actionCursor + 1);
        }

        if (myCharacterActions.A.WasPressed) {
            GetComponent<AudioSource>().PlayOneShot(uiSound1);
            // The first A press marks the slot under the cursor. A second press on the same slot
            // unmarks it; a press on another slot swaps the two.
            if (currentSelected != null) {
                if (currentSelected == actionCursor) {
                    currentSelected = null;
                } else {
                    var t = actionList[currentSelected.Value];
                    actionList[currentSelected.Value] = actionList[actionCursor];
                    actionList[actionCursor] = t;

                    // The two slot objects trade screen positions over 0.2 seconds and then trade
                    // list places, so actionSlots[i] keeps showing actionList[i].
                    var p = actionSlots[currentSelected.Value].moveTarget;
                    
                    actionSlots[currentSelected.Value].MoveTo(actionSlots[actionCursor].moveTarget, 0.2f);
                    actionSlots[actionCursor].MoveTo(p, 0.2f);

                    var tt = actionSlots[currentSelected.Value];
                    actionSlots[currentSelected.Value] = actionSlots[actionCursor];
                    actionSlots[actionCursor] = tt;
                }
                currentSelected = null;
            } else {
                currentSelected = actionCursor;
            }
        }

        for (var i = 0; i < actionList.Count; i++) {
            actionSlots[i].SetCursor(actionCursor == i);
            actionSlots[i].SetSelected(currentSelected != null && currentSelected.Value == i);
        }
        // The hourglass shows during the last 5 seconds of the 12-second timer.
        hourGlass.SetActive(organizeTimer <= 5f);
        organizeTimer -= Time.deltaTime;
        // prog runs from 0 at 5 s left to 1 at 0 s, and fillAmount clamps to 0..1, so both bars
        // hold still before that. Example: at 2.5 s left, prog = 0.5 and each bar is half full.
        var prog = (5f - organizeTimer) * 0.2f;
        organizeBar.fillAmount = 1f - prog;
        organizeBar2.fillAmount = prog;
        if (organizeTimer <= 0f) {
            SetCoreGameState(CoreGameState.Execute);
        }
    }

    public override void StartCoreOrganize() {
        actionCursor = 0;
        currentSelected = null;
        // Gives 12 seconds: 7 seconds of free time, then the 5-second hourglass countdown.
        organizeTimer = 12f;
        organizeBar.fillAmount = 0f;
        // Silences the previous world by destroying the objects carrying its AudioSources; the
        // world itself stays visible until DestroyLastWorld runs at the start of Execute.
        if (completedStages > 0) {
            foreach (var a in worlds[completedStages - 1].GetComponentsInChildren<AudioSource>()) {
                Destroy(a.gameObject);
            }
        }
        moveTarget = worldAnchors[completedStages].position;
        GetComponent<Animator>().SetTrigger("move");
    }

    public override void StartCoreExecute() {
        hourGlass.SetActive(false);
        organizeBar.fillAmount = 0f;
        currentSelected = null;
        for (var i = 0; i < actionSlots.Count; i++) {
            actionSlots[i].SetSelected(false);
            actionSlots[i].SetCursor(false);
        }
        currentAction = 0;
        executeTimer = 2f;
        StartCoroutine(DestroyLastWorld());
    }

    IEnumerator DestroyLastWorld() {
        // Waits to the end of the frame, then hides the previous world, which stays on screen
        // through Organize while the cultist walks to the new anchor.
        yield return new WaitForEndOfFrame();
        print(completedStages);
        if (completedStages > 0) {
            worlds[completedStages - 1].SetActive(false);
        }
    }

    float executeTimer = 2f;

    protected override void UpdateCoreExecute() {
        executeTimer -= Time.deltaTime;
        if (executeTimer <= 0f) {
            // After five actions and one more 2-second wait, the stage counts as done. Timeline:
            // actions at 2, 4, 6, 8 and 10 s, and the stage ends at 12 s.
            if (currentAction >= 5) {
                completedStages++;
                if (completedStages >= worlds.Count) {
                    SetGameState(GameState.GameOver);
                } else {
                    worlds[completedStages].SetActive(true);
                    SetCoreGameState(CoreGameState.Organize);
                }
                return;
            }
            executeTimer = 2f;
            
            print("EXECUTE " + currentAction + " " + actionList[currentAction].ToString());

            // Every registered behaviour, this cultist included, receives the action, and
            // ActionTargets match it against their reactions.
            foreach (var behaviour in allBehaviours) {
                behaviour.OnActionExecuted(actionList[currentAction]);
            }

            for (var i = 0; i < actionList.Count; i++) {
                actionSlots[i].SetSelected(currentAction == i);
            }
            currentAction++;
        }
    }

    IEnumerator DestroyItem() {
        // Destroyed objects compare equal to null in Unity, so the field reads as empty afterwards
        // even though it is not cleared.
        yield return new WaitForEndOfFrame();
        if (heldItem != null) {
            Destroy(heldItem.gameObject);
        }
    }

    public override void OnActionExecuted(Cultist.CultistAction action) {
        GetComponent<AudioSource>().PlayOneShot(GetSound(action));
        switch (action) {
            case CultistAction.ProduceKnife:
                GetComponent<Animator>().SetTrigger("produce");
                StartCoroutine(ProduceKnife());
                break;
            case CultistAction.RaiseHands:
                // Raising hands releases the held item. At stage index 2 it flies to a fixed point
                // and is destroyed after 1 second; in other stages it rises to y = 80 at its
                // current x.
                if (heldItem != null) {
                    heldItem.kludgeRoot.SetParent(null);
                    heldItem.SetMoveTarget(completedStages == 2 ? new Vector3(908f, 90f,0) : new Vector3(heldItem.kludgeRoot.position.x, 80f, 0));
                    if (completedStages == 2) {
                        StartCoroutine(HitTheFan(heldItem, 1f));
                    }
                    heldItem = null;
                }
                GetComponent<Animator>().SetTrigger("raise");
                break;
            case CultistAction.Chant:
                GetComponent<Animator>().SetTrigger("chant");
                break;
            case CultistAction.Hit:
                // While StabbyStab or GoToItem is still walking to a target, the Hit or Grab
                // trigger is skipped, so only the arrival plays that animation.
                if (!stabbin) {
                    GetComponent<Animator>().SetTrigger("stab");
                }
                break;
            case CultistAction.Grab:
                if (!grabbin) {
                    GetComponent<Animator>().SetTrigger("grab");
                }
                break;
            case CultistAction.Kneel:
                GetComponent<Animator>().SetTrigger("kneel");
                break;
            case CultistAction.Pirouette:
                GetComponent<Animator>().SetTrigger("spin");
                break;
            case CultistAction.Offer:
                GetComponent<Animator>().SetTrigger("offer");
                break;
            case CultistAction.Jump:
                GetComponent<Animator>().SetTrigger("jump");
                break;
        }
    }


    IEnumerator ProduceKnife() {
        // The knife is created at the end of the frame, and its prefab must carry an ActionTarget
        // for the hand-over.
        yield return new WaitForEndOfFrame();
        var newKnife = Instantiate(knife);
        var at = newKnife.GetComponent<ActionTarget>();

        StartCoroutine(ReceiveItem(0f, at));
    }

    IEnumerator HitTheFan(ActionTarget item, float t) {
        yield return new WaitForSeconds(t);
        Destroy(item.gameObject);
    }

    protected override void UpdateGameOver() {
        // Walks off using the same movement as UpdateCore; A reloads the intro scene only once the
        // cultist is standing still.
        if (transform.position != moveTarget) {
            transform.position = Vector3.MoveTowards(transform.position, moveTarget, Time.deltaTime * 64f);
            if (transform.position == moveTarget) {
                GetComponent<Animator>().SetTrigger("idle");
            }
            if (moveTarget.x < transform.position.x) {
                transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            } else {
                transform.localRotation = Quaternion.identity;
            }
        } else {
            if (myCharacterActions.A.WasPressed) {
                UnityEngine.SceneManagement.SceneManager.LoadScene("intro");
            }
        }
    }

    public override void StartCore() {
        // Entering Core discards any item still held, such as a knife from the pick phase.
        if (heldItem != null) {
            StartCoroutine(DestroyItem());
        }
        organizeBar.fillAmount = 0f;
    }

    public override void StartGameOver() {
        // Sends the cultist 300 units further right for UpdateGameOver to walk.
        moveTarget += Vector3.right * 300f;
    }

    public void GetItem(ActionTarget item) {
        // grabbin stays set until GoToItem finishes, which suppresses the Grab animation in
        // OnActionExecuted in the meantime.
        grabbin = true;
        // Only the item's x is used, so the cultist walks along y = 0.
        moveTarget = new Vector3(item.transform.position.x, 0f, 0f);
        GetComponent<Animator>().SetTrigger("move");
        StartCoroutine(GoToItem(item));
    }

    IEnumerator ReceiveItem(float t, ActionTarget item) {
        yield return new WaitForSeconds(t);
        // Drops the previous item: it is unparented and slides 10 units down, then stops there
        // unless it was set to flee.
        if (heldItem != null) {
            heldItem.kludgeRoot.parent = null;
            heldItem.SetMoveTarget(heldItem.kludgeRoot.position - new Vector3(0f, 10f, 0f));
        }
        heldItem = item;
        item.kludgeRoot.SetParent(itemAnchor);
        item.kludgeRoot.localPosition = Vector3.zero;
        item.kludgeRoot.localRotation = Quaternion.identity;
        // UpdateCore moves kludgeRoot in world space, so without clearing the move target it would
        // drag the item off the anchor.
        item.ClearMoveTarget();
    }

    IEnumerator GoToItem(ActionTarget item) {
        // Polls once per frame until within 1 unit, then grabs after 0.5 seconds. The hand-over
        // repeats ReceiveItem's steps, so the two should stay in step.
        while (Vector3.Distance(moveTarget, transform.position) > 1f) {
            yield return new WaitForEndOfFrame();
        }
        GetComponent<Animator>().SetTrigger("grab");
        yield return new WaitForSeconds(0.5f);
        if (heldItem != null) {
            heldItem.kludgeRoot.parent = null;
            heldItem.SetMoveTarget(heldItem.kludgeRoot.position - new Vector3(0f, 10f, 0f));
        }
        heldItem = item;
        item.kludgeRoot.SetParent(itemAnchor);
        item.kludgeRoot.localPosition = Vector3.zero;
        item.kludgeRoot.localRotation = Quaternion.identity;
        item.ClearMoveTarget();
        grabbin = false;
    }

    /// <summary>
    /// Static entry point used by ActionTarget reactions; these wrappers send each request to the
    /// single instance.
    /// </summary>
    public static void GiveCultistItem(ActionTarget item) {
        instance.GetItem(item);
    }

    void StompTarget(ActionTarget target) {
        // A stomp only walks the cultist to the target's full position; the target plays its own
        // stomped animation.
        moveTarget = target.transform.position;
    }

    public static void Stomp(ActionTarget target) {
        instance.StompTarget(target);
    }

    bool stabbin;
    bool grabbin;

    void StabTarget(ActionTarget target) {
        moveTarget = target.transform.position;
        StartCoroutine(StabbyStab(target));
    }

    IEnumerator StabbyStab(ActionTarget t) {
        stabbin = true;
        // Stabs from within 5 units of the target, a wider reach than the 1 unit GoToItem uses.
        while (Vector3.Distance(moveTarget, transform.position) > 5f) {
            yield return new WaitForEndOfFrame();
        }
        GetComponent<Animator>().SetTrigger("stab");
        t.GetStabbed();
        stabbin = false;
    }

    public static void Stab(ActionTarget target) {
        instance.StabTarget(target);
    }

    void Flee(ActionTarget target) {
        // Ends the stage early, counting it only when fewer than four actions have run; otherwise
        // the same world index is reactivated. Past the last world the game ends.
        if (currentAction < 4) {
            completedStages++;
        }
        if (completedStages >= worlds.Count) {
            SetGameState(GameState.GameOver);
        } else {
            worlds[completedStages].SetActive(true);
            SetCoreGameState(CoreGameState.Organize);
        }
    }

    /// <summary>
    /// Called from an ActionTarget's chase to end the stage before the execute timer does.
    /// </summary>
    public static void FleeTheScene(ActionTarget target) {
        instance.Flee(target);
    }
}
