using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Action = Cultist.CultistAction;
using State = GameBehaviour.GameState;

/// <summary>The game's jobs, played through the example's scenes and the engine's frame loop.</summary>
public class GameTests {
    public GameTests() {
        Scenes.Register();
        Time.timeScale = 1f;
        Engine.Load("asdf");
        Engine.log.Clear();
    }

    static Cultist cultist => GameObject.Find("Cultist").GetComponent<Cultist>();

    static void Press(KeyCode key) {
        Engine.Press(key);
        Engine.Frame();
    }

    static List<string> Offered() => cultist.draftSlots.Select(s => s.contentSprite.sprite.name).ToList();

    /// <summary>Drafts five actions with Left, A and Right, and returns what was picked.</summary>
    static List<string> DraftFive() {
        Engine.Run(5.1f);
        var picked = new List<string>();
        foreach (var (key, slot) in new[] { (KeyCode.LeftArrow, 0), (KeyCode.Return, 1), (KeyCode.RightArrow, 2), (KeyCode.UpArrow, 1), (KeyCode.LeftArrow, 0) }) {
            picked.Add(Offered()[slot]);
            Press(key);
        }
        return picked;
    }

    [Fact]
    public void IntroLoadsTheGameAboutThreeLogoDelaysAfterStart() {
        Engine.Load("intro");
        Engine.Run(5.5f);
        Assert.Equal("intro", Engine.activeScene);
        Assert.Equal(new[] { "TeamLogo: fade_in", "TeamLogo: fade_out", "Intro: plays ding", "TeamLogo: hidden", "GameLogo: shown" },
            Engine.log.Where(l => l.StartsWith("TeamLogo") || l.StartsWith("Intro") || l == "GameLogo: shown"));
        Engine.Run(1f);
        Assert.Equal("asdf", Engine.activeScene);
    }

    [Fact]
    public void NothingIsDraftedForFiveSecondsThenDraftingBegins() {
        Engine.Run(4.9f);
        Assert.Equal(State.None, GameBehaviour.currentGameState);
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("DraftSlot0: "));
        Engine.Run(0.2f);
        Assert.Equal(State.PickActions, GameBehaviour.currentGameState);
        Assert.Contains(Engine.log, l => l.StartsWith("DraftSlot0: "));
    }

    [Fact]
    public void FivePicksFillTheActionSlotsThenPlayStartsInWorldZero() {
        var picked = DraftFive();
        var c = cultist;
        Assert.Equal(picked, c.actionList.Select(a => a.ToString()));
        Assert.Equal(picked, c.actionSlots.Select(s => s.contentSprite.sprite.name));
        Assert.Equal(5, Engine.log.Count(l => l.StartsWith("Cultist3: ")));
        Assert.Equal(picked, Engine.log.Where(l => l.StartsWith("Cultist: plays ") && l.EndsWith(" sound")).Select(l => l[15..^6]));
        Engine.Run(5f);
        Assert.Equal((State.Core, GameBehaviour.CoreGameState.Organize), (GameBehaviour.currentGameState, GameBehaviour.currentCoreGameState));
        Assert.True(c.worlds[0].activeSelf);
        Assert.False(c.worlds[1].activeSelf);
        Assert.True(c.otherCultists.All(o => o == null));
    }
}
