/*
 * Plays the game end to end through registered scenes, simulated key presses and frame steps, and
 * checks GameBehaviour's static states, object positions and lines in Engine.log. The helpers
 * build on each other: Press is a key plus one frame, DraftFive waits out the opening delay and
 * makes five picks, StartPlay then waits for the Core state, and Organize waits for organizing,
 * replaces the action list and waits for execution. Organize needs play to have started, so tests
 * call StartPlay first. RunUntil fails a test that waits more than 900 frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Action = Cultist.CultistAction;
using State = GameBehaviour.GameState;

/// <summary>The game, played through the example's scenes and the engine's frame loop.</summary>
public class GameTests {
    public GameTests() {
        Scenes.Register();
        // Another test changes the time scale with P and O, and it is static, so it is reset here.
        Time.timeScale = 1f;
        Engine.Load("asdf");
        // Clearing the log after the load leaves the counts and sequences to cover only this
        // test's own steps.
        Engine.log.Clear();
    }

    /// <summary>
    /// Found again on each use, because tests reload the scene and the earlier object is replaced.
    /// </summary>
    static Cultist cultist => GameObject.Find("Cultist").GetComponent<Cultist>();

    static void Press(KeyCode key) {
        Engine.Press(key);
        Engine.Frame();
    }

    /// <summary>
    /// Sprite names are compared with the actions' ToString, so each slot's sprite is named after
    /// its action.
    /// </summary>
    static List<string> Offered() => cultist.draftSlots.Select(s => s.contentSprite.sprite.name).ToList();

    /// <summary>Drafts five actions with Left, A and Right, and returns what was picked.</summary>
    static List<string> DraftFive() {
        // 5.1 seconds clears the five seconds before drafting begins.
        Engine.Run(5.1f);
        var picked = new List<string>();
        // Left picks slot 0, Return and Up slot 1, and Right slot 2. The name is read before the
        // press because the press changes what is offered.
        foreach (var (key, slot) in new[] { (KeyCode.LeftArrow, 0), (KeyCode.Return, 1), (KeyCode.RightArrow, 2), (KeyCode.UpArrow, 1), (KeyCode.LeftArrow, 0) }) {
            picked.Add(Offered()[slot]);
            Press(key);
        }
        return picked;
    }

    static void RunUntil(System.Func<bool> done) {
        for (var frames = 0; !done(); frames++) {
            // 900 frames is the 30 seconds named in the message.
            Assert.True(frames < 900, "still waiting after 30 seconds");
            Engine.Frame();
        }
    }

    /// <summary>Drafts, then runs until play starts in world 0.</summary>
    static Cultist StartPlay() {
        DraftFive();
        RunUntil(() => GameBehaviour.currentGameState == State.Core);
        return cultist;
    }

    /// <summary>Once organizing has begun, puts the actions in this order and runs until execution starts.</summary>
    static void Organize(params Action[] actions) {
        RunUntil(() => GameBehaviour.currentCoreGameState == GameBehaviour.CoreGameState.Organize);
        // Setting the list directly skips reordering by keys.
        cultist.actionList = actions.ToList();
        RunUntil(() => GameBehaviour.currentCoreGameState == GameBehaviour.CoreGameState.Execute);
    }

    static int Count(string line) => Engine.log.Count(l => l == line);

    [Fact]
    public void IntroLoadsTheGameAboutThreeLogoDelaysAfterStart() {
        Engine.Load("intro");
        // By 5.5 seconds the logos have played in order and the scene is unchanged; one more
        // second loads "asdf".
        Engine.Run(5.5f);
        Assert.Equal("intro", Engine.activeScene);
        Assert.Equal(new[] { "TeamLogo: fade_in", "TeamLogo: fade_out", "Intro: plays ding", "TeamLogo: hidden", "GameLogo: shown" },
            Engine.log.Where(l => l.StartsWith("TeamLogo") || l.StartsWith("Intro") || l == "GameLogo: shown"));
        Engine.Run(1f);
        Assert.Equal("asdf", Engine.activeScene);
    }

    [Fact]
    public void NothingIsDraftedForFiveSecondsThenDraftingBegins() {
        // 4.9 and then 5.1 seconds bracket the five-second start of drafting.
        Engine.Run(4.9f);
        Assert.Equal(State.None, GameBehaviour.currentGameState);
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("DraftSlot0: "));
        Engine.Run(0.2f);
        Assert.Equal(State.PickActions, GameBehaviour.currentGameState);
        Assert.Contains(Engine.log, l => l.StartsWith("DraftSlot0: "));
    }

    /// <summary>A behaviour whose entry into play hides its own object.</summary>
    class HiddenWhenPlayStarts : GameBehaviour {
        /// <summary>
        /// Hiding an object as play starts must not log an exception, which the test below checks.
        /// </summary>
        public override void StartCore() => gameObject.SetActive(false);
    }

    [Fact]
    public void FivePicksFillTheActionSlotsThenPlayStartsInWorldZero() {
        new GameObject("Hidden").AddComponent<HiddenWhenPlayStarts>();
        var picked = DraftFive();
        var c = cultist;
        Assert.Equal(picked, c.actionList.Select(a => a.ToString()));
        Assert.Equal(picked, c.actionSlots.Select(s => s.contentSprite.sprite.name));
        Assert.Equal(5, Engine.log.Count(l => l.StartsWith("Cultist3: ")));
        // The range drops the 15 characters of "Cultist: plays " and the 6 of " sound", leaving
        // the action name.
        Assert.Equal(picked, Engine.log.Where(l => l.StartsWith("Cultist: plays ") && l.EndsWith(" sound")).Select(l => l[15..^6]));
        // Five more seconds reach organizing in world 0.
        Engine.Run(5f);
        Assert.Equal((State.Core, GameBehaviour.CoreGameState.Organize), (GameBehaviour.currentGameState, GameBehaviour.currentCoreGameState));
        Assert.True(c.worlds[0].activeSelf);
        Assert.False(c.worlds[1].activeSelf);
        Assert.True(c.otherCultists.All(o => o == null));
        Assert.DoesNotContain(Engine.log, l => l.Contains("Exception"));
    }

    [Fact]
    public void DraftsOfferThreeDistinctActionsNeverOfferNorOneAlreadyPicked() {
        // Twenty fresh games with rotating keys cover varied offers.
        for (var game = 0; game < 20; game++) {
            Engine.Load("asdf");
            Engine.Run(5.1f);
            for (var pick = 0; pick < 5; pick++) {
                var offered = Offered();
                Assert.Equal(3, offered.Distinct().Count());
                Assert.DoesNotContain("Offer", offered);
                Assert.Empty(offered.Intersect(cultist.actionList.Select(a => a.ToString())));
                // (game + pick) % 3 rotates the key through the three slots.
                Press(new[] { KeyCode.LeftArrow, KeyCode.Return, KeyCode.RightArrow }[(game + pick) % 3]);
            }
        }
    }

    [Fact]
    public void OrganizingMovesTheCursorWithinTheListSwapsAndDeselectsThenExecutes() {
        var c = StartPlay();
        c.hourGlass.AddComponent<GameBehaviour>();
        var slots = c.actionSlots.ToList();
        var actions = c.actionList.ToList();
        var positions = slots.Select(s => s.transform.localPosition).ToList();
        // The first Left shows the cursor on slot 0.
        Press(KeyCode.LeftArrow);
        Assert.True(slots[0].cursor.enabled);
        for (var i = 0; i < 5; i++) {
            Press(KeyCode.RightArrow);
        }
        // Five Right presses from slot 0 leave the cursor on slot 4, the last one.
        Assert.Equal(new[] { false, false, false, false, true }, slots.Select(s => s.cursor.enabled));
        Press(KeyCode.LeftArrow);
        Press(KeyCode.LeftArrow);
        // Two Left presses from slot 4 reach slot 2, which Return selects.
        Press(KeyCode.Return);
        Assert.True(slots[2].selected.enabled);
        Press(KeyCode.LeftArrow);
        Press(KeyCode.LeftArrow);
        // Two more Left presses reach slot 0; Return swaps it with the selected slot and clears
        // the selection.
        Press(KeyCode.Return);
        Assert.Equal(new[] { actions[2], actions[1], actions[0], actions[3], actions[4] }, c.actionList);
        Assert.Equal(new[] { slots[2], slots[1], slots[0], slots[3], slots[4] }, c.actionSlots);
        Assert.DoesNotContain(slots, s => s.selected.enabled);
        Engine.Run(0.1f);
        // The swap is animated: after 0.1 seconds the moving slot is over 5 units below where it
        // started, and by 0.3 seconds the two have traded positions.
        Assert.True(slots[2].transform.localPosition.y < positions[2].y - 5f);
        Engine.Run(0.2f);
        Assert.Equal(positions[0], slots[2].transform.localPosition);
        Assert.Equal(positions[2], slots[0].transform.localPosition);
        Press(KeyCode.UpArrow);
        Assert.True(slots[2].selected.enabled);
        // Up selects the slot under the cursor and a second Up deselects it, leaving the order
        // unchanged.
        Press(KeyCode.UpArrow);
        Assert.False(slots[2].selected.enabled);
        Assert.Equal(actions[2], c.actionList[0]);

        // Later in organizing the hourglass is hidden, then shown again, and execution starts
        // between 4.5 and 4.9 seconds after that.
        Engine.Run(5.3f);
        Assert.False(c.hourGlass.activeSelf);
        Engine.Run(1.3f);
        Assert.True(c.hourGlass.activeSelf);
        Assert.True(c.organizeBar2.fillAmount > 0f && c.organizeBar.fillAmount < 1f);
        Engine.Run(4.5f);
        Assert.Equal(GameBehaviour.CoreGameState.Organize, GameBehaviour.currentCoreGameState);
        Engine.Run(0.4f);
        Assert.Equal(GameBehaviour.CoreGameState.Execute, GameBehaviour.currentCoreGameState);
        Assert.DoesNotContain(Engine.log, l => l.Contains("Exception"));
    }

    [Fact]
    public void ExecutionPlaysFiveActionsTwoSecondsApartThenOpensTheNextWorldOrEndsTheGame() {
        var c = StartPlay();
        for (var stage = 0; stage < 3; stage++) {
            Engine.log.Clear();
            Organize(Action.Chant, Action.Kneel, Action.Jump, Action.Hit, Action.ProduceKnife);
            // Actions run two seconds apart: the first at 2 seconds and the fifth at 10, so none
            // before 1.9 seconds and all five by 10.3.
            Engine.Run(1.9f);
            Assert.DoesNotContain(Engine.log, l => l.StartsWith("EXECUTE"));
            Engine.Run(8.4f);
            Assert.Equal(new[] { "EXECUTE 0 Chant", "EXECUTE 1 Kneel", "EXECUTE 2 Jump", "EXECUTE 3 Hit", "EXECUTE 4 ProduceKnife" }, Engine.log.Where(l => l.StartsWith("EXECUTE")));
            Assert.Equal(1, Count("Cultist: chant"));
            // The same order makes the priest yell and be stabbed only in world 0, and the guard
            // yell only in world 1.
            Assert.Equal(stage == 0 ? 1 : 0, Count("Priest: start_yelling"));
            Assert.Equal(stage == 1 ? 1 : 0, Count("Guard: start_yelling"));
            Assert.Equal(stage == 0 ? 1 : 0, Count("Priest: get_stabbed"));
            // Two seconds after the fifth action the next world opens; after the third the game is
            // over.
            Engine.Run(2f);
            if (stage < 2) {
                Assert.True(c.worlds[stage + 1].activeSelf);
                Assert.Equal(GameBehaviour.CoreGameState.Organize, GameBehaviour.currentCoreGameState);
            }
        }
        Assert.Equal(State.GameOver, GameBehaviour.currentGameState);
    }

    [Fact]
    public void BystandersReactAfterTheirDelayOnTheirActionWhileTheyAndTheirGateAllow() {
        var c = StartPlay();
        Organize(Action.Chant, Action.Pirouette, Action.Kneel, Action.Jump, Action.Hit);
        // Chant runs at 2 seconds and the priest yells between 2.2 and 2.5 seconds.
        Engine.Run(2.2f);
        Assert.Equal(0, Count("Priest: start_yelling"));
        Engine.Run(0.3f);
        Assert.Equal(1, Count("Priest: start_yelling"));
        Engine.Run(2f);
        // Pirouette at 4 seconds has the maiden fall in love by 4.5.
        Assert.Equal(1, Count("Maiden: fall_in_love"));
        Engine.Run(1.5f);
        // Falling in love ended the stage after two actions: world 1 is organized.
        Assert.DoesNotContain("EXECUTE 2 Kneel", Engine.log);
        Assert.Equal(GameBehaviour.CoreGameState.Organize, GameBehaviour.currentCoreGameState);
        Assert.True(c.worlds[1].activeSelf);

        Engine.log.Clear();
        Organize(Action.Kneel, Action.Jump, Action.Hit, Action.Chant, Action.Grab);
        // 10.3 seconds covers all five actions of world 1.
        Engine.Run(10.3f);
        // The dog waits on the guard: no wave while the guard can react, a death once it is stomped.
        Assert.Equal(0, Count("Dog: wave"));
        Assert.Equal(1, Count("Guard: get_stomped"));
        Assert.Equal(1, Count("Dog: get_stabbed"));
        Assert.Equal(0, Count("Guard: start_yelling"));
        Assert.Equal(0, Count("Priest: start_yelling"));

        // A flight in the last world before its fourth action ends the game.
        Organize(Action.Chant, Action.Kneel, Action.Jump, Action.Hit, Action.Grab);
        Engine.Run(2.2f);
        // At 2.2 seconds one action has run; the flight ends the game at once, with no further
        // frame.
        Cultist.FleeTheScene(GameObject.Find("Monk").GetComponent<ActionTarget>());
        Assert.Equal(State.GameOver, GameBehaviour.currentGameState);
    }

    [Fact]
    public void ItemsAreCarriedDroppedRaisedAndFannedInTheThirdWorld() {
        var c = StartPlay();
        var farmer = GameObject.Find("Farmer").transform;
        Organize(Action.Kneel, Action.ProduceKnife, Action.RaiseHands, Action.Chant, Action.Jump);
        Engine.Run(3.9f);
        // At 3.9 seconds, before the second action, the farmer is at the item anchor.
        Assert.Equal(340f, c.transform.position.x);
        Assert.Equal(c.itemAnchor.position, farmer.position);
        Engine.Run(1.5f);
        var knife = GameObject.Find("Knife(Clone)").transform;
        Assert.Equal(c.itemAnchor.position, knife.position);
        // After ProduceKnife at 4 seconds the knife takes the anchor and the farmer sits 10 units
        // below it.
        Assert.Equal(c.itemAnchor.position - new Vector3(0f, 10f, 0f), farmer.position);
        Engine.Run(2.5f);
        // After RaiseHands at 6 seconds the knife is at (340, 80, 0).
        Assert.Equal(new Vector3(340f, 80f, 0f), knife.position);

        Organize(Action.Chant, Action.Kneel, Action.Jump, Action.Hit, Action.Grab);
        // World 1 runs a plain order; world 2 opens with Grab.
        Organize(Action.Grab, Action.Chant, Action.RaiseHands, Action.Kneel, Action.Hit);
        var monk = GameObject.Find("Monk");
        Engine.Run(6f);
        // Grab at 2 seconds has put the monk at the anchor by 6 seconds.
        Assert.Equal(c.itemAnchor.position, monk.transform.position);
        Engine.Run(0.9f);
        // By 6.9 seconds the monk is unparented and left of x 960; by 7.3 it is gone and the fan's
        // line is logged once.
        Assert.Null(monk.transform.parent);
        Assert.True(monk.transform.position.x < 960f);
        Engine.Run(0.4f);
        Assert.True(monk == null);
        Assert.Equal(1, Count("Fan: paska"));
    }

    [Fact]
    public void CameraShowsTheCultTextPansAStageAndToTheEndAndChangesSpeed() {
        var camera = GameObject.Find("Camera").transform;
        Engine.Frame();
        Assert.EndsWith(" is\nthe ultimate cult", GameObject.Find("GameOverText").GetComponent<TextMesh>().text);
        Press(KeyCode.P);
        // Two P presses reach a time scale of 3 and one O returns it to 1.
        Press(KeyCode.P);
        Assert.Equal(3f, Time.timeScale);
        Press(KeyCode.O);
        Assert.Equal(1f, Time.timeScale);

        StartPlay();
        for (var stage = 1; stage <= 3; stage++) {
            Organize(Action.Chant, Action.Kneel, Action.Jump, Action.Hit, Action.ProduceKnife);
            // The camera is at 300, 600 and then 900 as each world's execution starts, and at 1200
            // by 5.5 seconds after the last.
            Assert.Equal(300f * stage, camera.position.x);
            Engine.Run(12f);
        }
        Engine.Run(5.5f);
        Assert.Equal(1200f, camera.position.x);
    }

    [Fact]
    public void AfterGameOverAndTheWalkALoadsTheIntroAndANewGame() {
        var c = StartPlay();
        for (var stage = 0; stage < 3; stage++) {
            Organize(Action.Chant, Action.Kneel, Action.Jump, Action.Hit, Action.ProduceKnife);
            Engine.Run(12.5f);
        }
        // After game over, Return starts the walk while "asdf" stays loaded; after 4.5 seconds the
        // cultist stands 300 right of world anchor 2.
        Press(KeyCode.Return);
        Assert.Equal("asdf", Engine.activeScene);
        Engine.Run(4.5f);
        Assert.Equal(c.worldAnchors[2].position + new Vector3(300f, 0f, 0f), c.transform.position);
        // A second Return loads the intro, which loads "asdf" again by 6.5 seconds, where drafting
        // works anew.
        Press(KeyCode.Return);
        Assert.Equal("intro", Engine.activeScene);
        Engine.Run(6.5f);
        Assert.Equal("asdf", Engine.activeScene);
        Assert.Equal(5, DraftFive().Count);
        Assert.Equal(5, cultist.actionList.Count);
    }
}
