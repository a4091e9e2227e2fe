using System;
using System.Runtime.InteropServices;
namespace XInputDotNetPure
{
    public class GamePad
    {
        /// <summary>
        /// Returns the current state of the GamePad.
        /// </summary>
        /// <param name="playerIndex">The integer index of the player.</param>
        /// <returns>The current state of the GamePad.</returns>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            // The buffer is sized to the raw struct so the native call can write a full state into
            // it.
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(GamePadState.RawState))); 
            uint resultRaw = Imports.XInputGamePadGetState((uint)playerIndex, ptr);
            // Copy the state out before the buffer is freed on the next line.
            var state = (GamePadState.RawState)Marshal.PtrToStructure(ptr, typeof(GamePadState.RawState));
            Marshal.FreeHGlobal(ptr);
         
            // A zero result code gives true; any other code gives false.
            return new GamePadState(resultRaw == 0, state);
        }

        /// <summary>
        /// Sets the level of vibration for the GamePad.
        /// </summary>
        /// <param name="playerIndex">The integer index of the player.</param>
        /// <param name="leftMotor">The level of vibration for the left motor of the GamePad.</param>
        /// <param name="rightMotor">The level of vibration for the right motor of the GamePad.</param>
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            Imports.XInputGamePadSetState((uint)playerIndex, leftMotor, rightMotor);
        }

    }
}
