// Stand-in for the Ouya controller, which this machine does not have: an SDL virtual game
// controller that MonoGame reads as GamePad player one, worked from the keyboard. It reports the
// left stick as the Ouya did, with up as negative Y. Tests set its buttons and axes directly.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Shmup
{
    /// <summary>
    /// Keys: arrows = left stick and d-pad, Z = A (the Ouya's O), X = B, C = X, V = Y,
    /// Enter = Start, Escape = Back.
    /// </summary>
    public unsafe class OuyaController : GameComponent
    {
        #region members
        // SDL's game controller button and axis numbers, which the mapping below keeps.
        public const int ButtonA = 0, ButtonB = 1, ButtonX = 2, ButtonY = 3, ButtonBack = 4, ButtonStart = 6;
        public const int DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;
        public const int AxisLeftX = 0, AxisLeftY = 1, AxisRightTrigger = 5;

        private const string Mapping = "{0},Ouya Stand-in,a:b0,b:b1,x:b2,y:b3,back:b4,guide:b5,start:b6," +
            "leftstick:b7,rightstick:b8,leftshoulder:b9,rightshoulder:b10,dpup:b11,dpdown:b12,dpleft:b13," +
            "dpright:b14,leftx:a0,lefty:a1,rightx:a2,righty:a3,lefttrigger:a4,righttrigger:a5,";

        [StructLayout(LayoutKind.Sequential)]
        private struct VirtualJoystickDesc
        {
            public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
            public uint button_mask, axis_mask;
            public IntPtr name, userdata, update, set_player_index, rumble, rumble_triggers, set_led, send_effect;
        }

        private static delegate* unmanaged<uint, uint> sm_was_init;
        private static delegate* unmanaged<VirtualJoystickDesc*, int> sm_attach;
        private static delegate* unmanaged<int, int> sm_detach;
        private static delegate* unmanaged<int, Guid> sm_device_guid;
        private static delegate* unmanaged<Guid, byte*, int, void> sm_guid_string;
        private static delegate* unmanaged<byte*, int> sm_add_mapping;
        private static delegate* unmanaged<int, IntPtr> sm_open;
        private static delegate* unmanaged<IntPtr, int, byte, int> sm_set_button;
        private static delegate* unmanaged<IntPtr, int, short, int> sm_set_axis;

        private static IntPtr sm_joystick;
        private KeyboardState m_old_keys;
        #endregion

        #region setup
        private OuyaController(Microsoft.Xna.Framework.Game Game) : base(Game) { }

        /// <summary>
        /// Plugs the controller in; the game must be made first, as it starts SDL.
        /// </summary>
        public static void Attach(Microsoft.Xna.Framework.Game Game)
        {
            IntPtr sdl = LoadSdl();
            sm_was_init = (delegate* unmanaged<uint, uint>)NativeLibrary.GetExport(sdl, "SDL_WasInit");
            if (sm_was_init(0) == 0)
                throw new InvalidOperationException("MonoGame's SDL is not the one found");

            sm_attach = (delegate* unmanaged<VirtualJoystickDesc*, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtualEx");
            sm_detach = (delegate* unmanaged<int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickDetachVirtual");
            sm_device_guid = (delegate* unmanaged<int, Guid>)NativeLibrary.GetExport(sdl, "SDL_JoystickGetDeviceGUID");
            sm_guid_string = (delegate* unmanaged<Guid, byte*, int, void>)NativeLibrary.GetExport(sdl, "SDL_JoystickGetGUIDString");
            sm_add_mapping = (delegate* unmanaged<byte*, int>)NativeLibrary.GetExport(sdl, "SDL_GameControllerAddMapping");
            sm_open = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
            sm_set_button = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
            sm_set_axis = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");

            // The mapping needs the device's GUID, so the device is plugged in once to read it,
            // then again once SDL knows it as a game controller.
            int index = AttachDevice();
            byte* text = stackalloc byte[33];
            sm_guid_string(sm_device_guid(index), text, 33);
            sm_detach(index);
            string guid = Marshal.PtrToStringAnsi((IntPtr)text);
            guid = guid.Substring(0, 4) + "0000" + guid.Substring(8);
            IntPtr mapping = Marshal.StringToHGlobalAnsi(string.Format(Mapping, guid));
            sm_add_mapping((byte*)mapping);
            Marshal.FreeHGlobal(mapping);

            sm_joystick = sm_open(AttachDevice());
            Game.Components.Add(new OuyaController(Game));
        }

        private static int AttachDevice()
        {
            VirtualJoystickDesc desc = new VirtualJoystickDesc();
            desc.version = 1;
            desc.type = 2;
            desc.naxes = 6;
            desc.nbuttons = 15;
            desc.button_mask = 0x7FFF;
            desc.axis_mask = 0x3F;
            desc.name = Marshal.StringToHGlobalAnsi("Ouya Stand-in");
            return sm_attach(&desc);
        }

        /// <summary>MonoGame's own copy where it ships one, else the system's.</summary>
        private static IntPtr LoadSdl()
        {
            string[] places = {
                Path.Combine(AppContext.BaseDirectory, "libSDL2-2.0.so.0"),
                Path.Combine(AppContext.BaseDirectory, "runtimes", "linux-x64", "native", "libSDL2-2.0.so.0"),
                "libSDL2-2.0.so.0" };
            IntPtr handle;
            foreach (string place in places)
            {
                if ((place.IndexOf('/') < 0 || File.Exists(place)) && NativeLibrary.TryLoad(place, out handle))
                    return handle;
            }
            throw new DllNotFoundException("libSDL2-2.0.so.0");
        }
        #endregion

        #region input
        /// <summary>Presses or releases one of SDL's controller buttons.</summary>
        public static void SetButton(int Button, bool Down)
        {
            sm_set_button(sm_joystick, Button, (byte)(Down ? 1 : 0));
        }

        /// <summary>Sets one of SDL's controller axes, -32768 to 32767.</summary>
        public static void SetAxis(int Axis, short Value)
        {
            sm_set_axis(sm_joystick, Axis, Value);
        }

        /// <summary>
        /// Follows the keyboard, only where a key changed, so what a test set stays set.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            if (keys != m_old_keys)
            {
                Key(keys, Keys.Z, ButtonA);
                Key(keys, Keys.X, ButtonB);
                Key(keys, Keys.C, ButtonX);
                Key(keys, Keys.V, ButtonY);
                Key(keys, Keys.Enter, ButtonStart);
                Key(keys, Keys.Escape, ButtonBack);
                Key(keys, Keys.Up, DPadUp);
                Key(keys, Keys.Down, DPadDown);
                Key(keys, Keys.Left, DPadLeft);
                Key(keys, Keys.Right, DPadRight);

                // The Ouya reported stick up as negative Y, where SDL has up negative and MonoGame
                // turns it round: so up is sent as SDL's down.
                SetAxis(AxisLeftX, (short)((keys.IsKeyDown(Keys.Right) ? 32767 : 0) - (keys.IsKeyDown(Keys.Left) ? 32767 : 0)));
                SetAxis(AxisLeftY, (short)((keys.IsKeyDown(Keys.Up) ? 32767 : 0) - (keys.IsKeyDown(Keys.Down) ? 32767 : 0)));
                m_old_keys = keys;
            }
        }

        private void Key(KeyboardState Keys, Keys Key, int Button)
        {
            if (Keys.IsKeyDown(Key) != m_old_keys.IsKeyDown(Key))
                SetButton(Button, Keys.IsKeyDown(Key));
        }
        #endregion
    }
}
