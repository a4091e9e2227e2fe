/*
 * Builds in code the objects of the two scenes that Engine loads by name. Register hands one
 * builder per scene to Engine.RegisterScene, and it must run before Engine.Load, whose dictionary
 * lookup would otherwise have no entry for the name. Engine.Load destroys the previous scene's
 * objects, then runs the builder. Intro wires an IntroHandler to its clips, its delay and two logo
 * objects. Asdf builds a camera carrying the controller, a LofiEffect and the slot rows, then one
 * Cultist wired to its slots, props and three worlds, each world holding bystanders with the
 * actions they react to. Child, Slot and Bystander are the shared helpers that parent, place and
 * fill these objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Action = Cultist.CultistAction;
using Reaction = ActionTarget.ReactionType;

/// <summary>
/// The host's part of the scenes "intro" and "asdf": the objects that the scripts expect, made in
/// code in place of scene files. Sprites and clips are blank placeholders named after what they show.
/// </summary>
public static class Scenes {
    public static void Register() {
        Engine.RegisterScene("intro", Intro);
        Engine.RegisterScene("asdf", Asdf);
    }

    static void Intro() {
        var intro = new GameObject("Intro");
        intro.AddComponent<AudioSource>();
        var handler = intro.AddComponent<IntroHandler>();
        handler.ding = new AudioClip { name = "ding" };
        handler.chorus = new AudioClip { name = "chorus" };
        handler.logoDelay = 2f;
        handler.teamLogo = new GameObject("TeamLogo");
        handler.teamLogo.AddComponent<Animator>();
        handler.gameLogo = new GameObject("GameLogo");
        handler.gameLogo.AddComponent<Animator>();
        // The game logo starts hidden, so GameObject.Find skips it until it is shown; this call
        // also puts a "GameLogo: hidden" line in the log while the scene is built.
        handler.gameLogo.SetActive(false);
    }

    static void Asdf() {
        var camera = new GameObject("Camera");
        var cameraController = camera.AddComponent<CameraController>();
        // As a child of the camera, the game-over text stays 20 units above it wherever the camera
        // goes.
        cameraController.gameOverText = Child(camera, "GameOverText", 0f, 20f).AddComponent<TextMesh>();
        var effect = camera.AddComponent<LofiEffect>();
        // There are nine profiles, one for each pair of red step and green step from 1 to 3 (see
        // Shade). Within a profile, c0 to c3 keep the same hue and run from dark (0.1) to full
        // light (1).
        effect.profiles = Enumerable.Range(0, 9).Select(i => new ColorProfile {
            c0 = Shade(i, 0.1f), c1 = Shade(i, 0.4f), c2 = Shade(i, 0.7f), c3 = Shade(i, 1f),
        }).ToArray();
        new GameObject("GameStateManager").AddComponent<GameStateManager>();

        var cultistObject = new GameObject("Cultist");
        cultistObject.AddComponent<Animator>();
        cultistObject.AddComponent<AudioSource>();
        var cultist = cultistObject.AddComponent<Cultist>();
        cultist.actionList = new List<Action>();
        // One SlotSprite is made per value of the action enum, with a sprite and a clip named
        // after that value, so a value added to the enum gets its entry without further code here.
        cultist.slots = System.Enum.GetValues<Action>().Select(a => new Cultist.SlotSprite {
            action = a, sprite = new Sprite { name = a.ToString() }, clip = new AudioClip { name = a + " sound" },
        }).ToList();
        // The five action slots sit at x = -60, -30, 0, 30 and 60 with y = -60; the three draft
        // slots sit at x = -30, 0 and 30 with y = 0, all relative to the camera.
        cultist.actionSlots = Enumerable.Range(0, 5).Select(i => Slot(camera, "ActionSlot" + i, -60f + 30f * i, -60f)).ToList();
        cultist.draftSlots = Enumerable.Range(0, 3).Select(i => Slot(camera, "DraftSlot" + i, -30f + 30f * i, 0f)).ToList();
        cultist.hourGlass = Child(camera, "Hourglass", 0f, 60f);
        // The two bars sit 40 to each side of the hourglass, which puts them at (-40, 60) and (40,
        // 60) relative to the camera.
        cultist.organizeBar = Child(cultist.hourGlass, "OrganizeBar", -40f, 0f).AddComponent<Image>();
        cultist.organizeBar2 = Child(cultist.hourGlass, "OrganizeBar2", 40f, 0f).AddComponent<Image>();
        cultist.itemAnchor = Child(cultistObject, "ItemAnchor", 0f, 12f).transform;
        var props = new GameObject("Props");
        // Props is hidden before the knife is made under it, so the knife is never active in the
        // hierarchy until Props is shown or the knife is moved out.
        props.SetActive(false);
        // No reaction tuples are given, so the knife's ActionTarget gets an empty reaction list.
        var knife = Bystander(props, "Knife", 0f);
        cultist.knife = knife.gameObject;
        cultist.cover = new GameObject("Cover").AddComponent<SpriteRenderer>();
        cultist.startScene = new GameObject("StartScene").AddComponent<Animator>();
        cultist.otherCultists = new List<Animator> {
            new GameObject("Cultist2").AddComponent<Animator>(),
            new GameObject("Cultist3").AddComponent<Animator>(),
        };
        cultist.uiSound0 = new AudioClip { name = "click" };
        cultist.uiSound1 = new AudioClip { name = "select" };
        cultist.worlds = new List<GameObject>();
        cultist.worldAnchors = new List<Transform>();
        for (var i = 0; i < 3; i++) {
            var world = new GameObject("World" + i);
            // The worlds sit at x = 300, 600 and 900, and each anchor and sound object is placed
            // at its world's origin.
            world.transform.position = new Vector3(300f * (i + 1), 0f, 0f);
            cultist.worlds.Add(world);
            cultist.worldAnchors.Add(Child(world, "Anchor" + i, 0f, 0f).transform);
            Child(world, "Sound" + i, 0f, 0f).AddComponent<AudioSource>();
        }

        // Between them the worlds use every reaction; the lover stays out of the last world, whose
        // early end would ask for a fourth.
        Bystander(cultist.worlds[0], "Farmer", 40f, (Action.Kneel, Reaction.GiveCultistItem, 0.5f), (Action.Jump, Reaction.Wave, 0.2f));
        Bystander(cultist.worlds[0], "Priest", 70f, (Action.Chant, Reaction.Yell, 0.3f), (Action.Hit, Reaction.GetStabbed, 0f));
        Bystander(cultist.worlds[0], "Maiden", 100f, (Action.Pirouette, Reaction.FallInLove, 0.2f));
        var guard = Bystander(cultist.worlds[1], "Guard", 50f, (Action.Jump, Reaction.GetStomped, 0f), (Action.Chant, Reaction.Yell, 0.3f));
        Bystander(cultist.worlds[1], "Merchant", 30f, (Action.Grab, Reaction.GiveCultistItem, 0.5f), (Action.ProduceKnife, Reaction.ExitScene, 1f));
        var dog = Bystander(cultist.worlds[1], "Dog", 20f, (Action.Kneel, Reaction.Wave, 0f), (Action.Hit, Reaction.Die, 0.5f));
        // Indexes 0 and 1 follow the order of the tuples passed to Bystander just above, so both
        // of the dog's reactions are tied to the guard.
        dog.reactions[0].thisNeedsToBeNonReacting = dog.reactions[1].thisNeedsToBeNonReacting = guard;
        Bystander(cultist.worlds[2], "Skeleton", 40f, (Action.Jump, Reaction.FallApart, 0.3f), (Action.Hit, Reaction.Die, 0.5f));
        Bystander(cultist.worlds[2], "Monk", 60f, (Action.Grab, Reaction.GiveCultistItem, 0.5f), (Action.Pirouette, Reaction.ExitScene, 0.5f));
        // The position that Bystander set (x 8, y 0) is replaced here, lifting the fan to 90 above
        // its world's origin.
        Bystander(cultist.worlds[2], "Fan", 8f, (Action.RaiseHands, Reaction.PaskaTuuletin, 0.8f)).transform.localPosition = new Vector3(8f, 90f, 0f);
    }

    /// <summary>
    /// The red step is profile % 3 + 1 and the green step is profile / 3 + 1, each divided by 3,
    /// while blue always equals light. For example, profile 5 with light 0.7 gives (0.7, 0.47,
    /// 0.7).
    /// </summary>
    static Color Shade(int profile, float light) => new Color(light * (profile % 3 + 1) / 3f, light * (profile / 3 + 1) / 3f, light);

    /// <summary>
    /// The object is parented first and placed second, so x and y end up relative to the parent.
    /// Placing it before SetParent would keep its world spot instead, which shifts it under any
    /// parent that is not at the origin.
    /// </summary>
    static GameObject Child(GameObject parent, string name, float x, float y) {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = new Vector3(x, y, 0f);
        return child;
    }

    /// <summary>
    /// Content, selected and cursor are three sprite renderers at the slot's own spot; the content
    /// child reuses the slot's name, so log lines from the slot and from its content share one
    /// name.
    /// </summary>
    static Slot Slot(GameObject camera, string name, float x, float y) {
        var slotObject = Child(camera, name, x, y);
        var slot = slotObject.AddComponent<Slot>();
        slot.contentSprite = Child(slotObject, name, 0f, 0f).AddComponent<SpriteRenderer>();
        slot.selected = Child(slotObject, name + " selected", 0f, 0f).AddComponent<SpriteRenderer>();
        slot.cursor = Child(slotObject, name + " cursor", 0f, 0f).AddComponent<SpriteRenderer>();
        return slot;
    }

    /// <summary>
    /// Each tuple becomes one ActionTarget.Reaction, in the order given, and the object sits at (x,
    /// 0) in its world.
    /// </summary>
    static ActionTarget Bystander(GameObject world, string name, float x, params (Action action, Reaction type, float delay)[] reactions) {
        var bystander = Child(world, name, x, 0f);
        bystander.AddComponent<Animator>();
        var target = bystander.AddComponent<ActionTarget>();
        target.reactions = reactions.Select(r => new ActionTarget.Reaction { action = r.action, reactionType = r.type, delay = r.delay }).ToList();
        return target;
    }
}
