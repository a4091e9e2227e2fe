/*
 * Exercises three extras: a camera palette effect chosen by number keys, an example object steered
 * and coloured by the active InControl device, and the XInput bridge reading plugged virtual pads
 * and storing motor speeds. The constructor loads an empty registered scene, so each test builds
 * only the objects it checks.
 */
using InControl;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using XInputDotNetPure;
using Xunit;

// The tests share the engine's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ExtrasTests {
    public ExtrasTests() {
        Engine.RegisterScene("empty", () => { });
        Engine.Load("empty");
    }

    [Fact]
    public void PaletteStartsOnProfileThreeAndKeysPickProfilesIntoTheColorMatrix() {
        var effect = new GameObject("Camera").AddComponent<LofiEffect>();
        effect.profiles = new ColorProfile[4];
        for (var i = 0; i < 4; i++) {
            effect.profiles[i] = new ColorProfile { c0 = new Color(i, 0f, 0f), c1 = new Color(0f, i, 0f), c2 = new Color(0f, 0f, i), c3 = new Color(i, i, i, 0.5f) };
        }
        Engine.Frame();
        // After one frame with no key pressed, c2 comes from profile index 3.
        Assert.Equal(effect.profiles[3].c2, effect.c2);

        Engine.Press(KeyCode.Alpha2);
        Engine.Frame();
        var matrix = effect.material.GetMatrix("_ColorMatrix");
        // Alpha2 selects profile index 1, whose components are 0 or 1, so the matrix rows read
        // back exact ones. Row 1 matches that profile's c1 with a fourth component of 1.
        Assert.Equal(new Vector4(0f, 1f, 0f, 1f), matrix.GetRow(1));
        Assert.Equal(new Vector4(1f, 1f, 1f, 1f), matrix.GetRow(3));
    }

    [Fact]
    public void ControllerTurnsTheObjectAndColoursIt() {
        var go = new GameObject("Cube");
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BasicExample.BasicExample>();
        var device = InputManager.ActiveDevice;
        device.LeftStickX = 1f;
        device.Action1.IsPressed = true;
        // Holding the stick fully right for one second turns the object by -500 degrees about Y.
        Engine.Run(1f);
        device.LeftStickX = 0f;
        // Comparing rotated right vectors rather than quaternions accepts either sign of an equal
        // rotation.
        Assert.True(Vector3.Distance(Quaternion.Euler(0f, -500f, 0f) * Vector3.right, go.transform.rotation * Vector3.right) < 0.01f);
        // Action1 alone is red mixed half and half with Action2's white.
        Assert.Equal(new Color(1f, 0.5f, 0.5f), go.GetComponent<Renderer>().material.color);

        device.Action2.IsPressed = true;
        Engine.Frame();
        device.Action1.IsPressed = device.Action2.IsPressed = false;
        Assert.Equal(new Color(0.5f, 0.5f, 0f), go.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void GamePadReadsPluggedPadsAndSetsMotors() {
        var raw = new GamePadState.RawState { dwPacketNumber = 7, wButtons = 0x1000, bLeftTrigger = 200, sThumbLX = -1234 };
        // Index 1 is PlayerIndex.Two, because player indexes start at zero.
        Imports.Pads[1] = raw;
        var state = GamePad.GetState(PlayerIndex.Two);
        Assert.True(state.IsConnected);
        Assert.Equal(raw, state.State);
        Assert.False(GamePad.GetState(PlayerIndex.Three).IsConnected);

        GamePad.SetVibration(PlayerIndex.Four, 0.25f, 0.75f);
        // PlayerIndex.Four writes motor slot 3.
        Assert.Equal((0.25f, 0.75f), (Imports.LeftMotor[3], Imports.RightMotor[3]));
    }
}
