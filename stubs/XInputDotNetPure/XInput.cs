// Stand-in for XInputDotNet's native bridge to XInput (XInputDotNetPure): four virtual pads that a
// caller can plug in, in place of the game pads that the native library reads.
using System;
using System.Runtime.InteropServices;

namespace XInputDotNetPure {
    public enum PlayerIndex {
        One,
        Two,
        Three,
        Four,
    }

    public struct GamePadState {
        /// <summary>Laid out as XInput's XINPUT_STATE: the packet number, then XINPUT_GAMEPAD.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RawState {
            public uint dwPacketNumber;
            public ushort wButtons;
            public byte bLeftTrigger;
            public byte bRightTrigger;
            public short sThumbLX;
            public short sThumbLY;
            public short sThumbRX;
            public short sThumbRY;
        }

        public GamePadState(bool isConnected, RawState rawState) {
            IsConnected = isConnected;
            State = rawState;
        }

        public bool IsConnected { get; }
        public RawState State { get; }
    }

    public static class Imports {
        /// <summary>The pads plugged in, by player index; null where none is.</summary>
        public static readonly GamePadState.RawState?[] Pads = new GamePadState.RawState?[4];
        public static readonly float[] LeftMotor = new float[4];
        public static readonly float[] RightMotor = new float[4];

        /// <summary>Copies the plugged pad's state into the buffer and returns 0, or returns 1167 (not connected).</summary>
        public static uint XInputGamePadGetState(uint playerIndex, IntPtr state) {
            Marshal.StructureToPtr(Pads[playerIndex] ?? default, state, false);
            return Pads[playerIndex] == null ? 1167u : 0u;
        }

        public static void XInputGamePadSetState(uint playerIndex, float leftMotor, float rightMotor) {
            LeftMotor[playerIndex] = leftMotor;
            RightMotor[playerIndex] = rightMotor;
        }
    }
}
