using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Engine.Graphics;

namespace Engine.Input
{
    /// <summary>
    /// XNA has two messed up apis:
    /// KeyboardState/MouseState/GamePadState have poorly exposed constants for buttons
    /// Icing on the cake: none of their constants line up.
    /// </summary>
    public class InputDevice
    {
#region Subtypes
        /// <summary>
        /// Which kind of device a control comes from.
        /// </summary>
        public enum Devices
        {
            Keyboard,
            Mouse,
            GamePad
        };

        /// <summary>
        /// Mouse controls a profile can name; ScrollUp and ScrollDown are read from wheel changes
        /// rather than a button state.
        /// </summary>
        public enum MouseButtons
        {
            LeftButton,
            RightButton,
            MiddleButton,
            ScrollUp,
            ScrollDown
        };
#endregion

#region Members
        /// <summary>
        /// Gamepad slot polled by this device; fixed for the device's lifetime.
        /// </summary>
        protected PlayerIndex m_player;

        /// <summary>
        /// Mouse snapshot taken at the last Update; the Was* checks and scroll checks compare the
        /// live mouse state against it.
        /// </summary>
        protected MouseState m_old_mouse_state;

        /// <summary>
        /// Gamepad state from the current and previous Update, used for press-edge detection.
        /// </summary>
        protected GamePadState m_old_gamepad_state,
                            m_gamepad_state;

        /// <summary>
        /// Control name to gamepad button, filled from the "gamepad" child of each mapping element.
        /// </summary>
        protected Dictionary<string, Buttons> m_gamepad_button_mapping;

        /// <summary>
        /// Control name to mouse button, filled from the "mouse" child of each mapping element.
        /// </summary>
        protected Dictionary<string, MouseButtons> m_mouse_button_mapping;
#endregion

#region Properties
#endregion

#region Methods
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Index">Which player index?</param>
        public InputDevice(PlayerIndex Index)
        {
            // Both gamepad snapshots start equal, so the first WasButtonPressed cannot report a
            // press already held at construction.
            m_player = Index;
            m_gamepad_state = GamePad.GetState(m_player);
            m_old_gamepad_state = m_gamepad_state;
            m_gamepad_button_mapping = new Dictionary<string, Buttons>();
            m_mouse_button_mapping = new Dictionary<string, MouseButtons>();
        }

        /// <summary>
        /// Apply a control profile from XML.
        /// </summary>
        /// <param name="Profile">An XML doc containing the mappings.</param>
        public void ApplyControlMappings(XDocument Profile)
        {
            // A null profile keeps the current mappings.
            if (Profile == null) return;
            // Both maps are reset, so controls of an earlier profile do not stay mapped.
            m_gamepad_button_mapping.Clear();
            m_mouse_button_mapping.Clear();

            // The root must be "control_mappings" with a "show_mouse" attribute, or this line
            // throws. Any value other than "true" leaves mouse visibility unchanged.
            if (Profile.Element("control_mappings").Attribute("show_mouse").Value == "true")
            {
                Core.GameRef.IsMouseVisible = true;
            }

            // Elements() yields only elements, so comments never reach this loop.
            foreach (XElement obj in Profile.Element("control_mappings").Elements())
            {
                if (obj.NodeType == System.Xml.XmlNodeType.Comment)
                    continue;

                // Every mapping element needs a "name" attribute; the same name can map to both a
                // gamepad button and a mouse button.
                string map_name = obj.Attribute("name").Value;

                XElement gp = obj.Element("gamepad");
                if (gp != null)
                {
                    // Both "type" and "value" are required on a gamepad element.
                    string type = gp.Attribute("type").Value;
                    string value = gp.Attribute("value").Value;

                    //check for gamepad buttons
                    if (type == "Buttons")
                    {
                        try
                        {
                            // Parsing ignores case, so "a" and "A" both map to Buttons.A.
                            Buttons but = (Buttons)Enum.Parse(typeof(Buttons), value, true);
                            m_gamepad_button_mapping[map_name] = but;
                        }
                        catch
                        {
                            // An unknown button name stops the whole load, and mappings read
                            // before it stay applied.
                            throw new Exception("Button not found");
                        }
                    }
                    else
                    {
                        // A gamepad element of any other type also skips this entry's mouse
                        // mapping.
                        continue;
                    }
                }

                XElement ms = obj.Element("mouse");
                if (ms != null)
                {
                    // Both "type" and "value" are required on a mouse element.
                    string type = ms.Attribute("type").Value;
                    string value = ms.Attribute("value").Value;

                    //check for mouse buttons
                    if (type == "MouseButtons")
                    {
                        try
                        {
                            // Parsing ignores case. Unknown names throw below, as for gamepad
                            // buttons.
                            MouseButtons but = (MouseButtons)Enum.Parse(typeof(MouseButtons), value, true);
                            m_mouse_button_mapping[map_name] = but;
                        }
                        catch
                        {
                            throw new Exception("Button not found");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update input state.
        /// </summary>
        public void Update()
        {
            // Shift the gamepad snapshots: the previous current becomes old before the new poll.
            m_old_gamepad_state = m_gamepad_state;
            m_gamepad_state = GamePad.GetState(m_player);
            // The mouse snapshot is taken at Update time, so press and scroll edges are measured
            // from this call to the moment of the query.
            m_old_mouse_state = Mouse.GetState();
        }

        /// <summary>
        /// Is a control issued.
        /// </summary>
        /// <param name="Control">The control to check.</param>
        /// <returns>True or false.</returns>
        public bool IsControlIssued(string Control)
        {
            // A null control throws here.
            string con_name = Control.ToString();

            //at this point, not valid or found in control mappings, so fail
            bool found = false;

            // The gamepad is checked first; the mouse is only consulted if no gamepad control
            // matched.
            if(!found)
            if(m_gamepad_button_mapping.ContainsKey(con_name))
            {
                Buttons b = m_gamepad_button_mapping[con_name];
                found = m_gamepad_state.IsButtonDown(b);

                //talk about sloppiness...
                if (!found)
                {
                    // A mapped stick direction also counts when the stick is past 0.2 on that
                    // axis. Up is negative Y and down is positive Y, so Y = -0.5 reads as Up.
                    if (b == Buttons.LeftThumbstickUp)
                        found = m_gamepad_state.ThumbSticks.Left.Y < -0.2f;
                    else if (b == Buttons.LeftThumbstickDown)
                        found = m_gamepad_state.ThumbSticks.Left.Y > 0.2f;
                    else if (b == Buttons.LeftThumbstickRight)
                        found = m_gamepad_state.ThumbSticks.Left.X > 0.2f;
                    else if (b == Buttons.LeftThumbstickLeft)
                        found = m_gamepad_state.ThumbSticks.Left.X < -0.2f;
                }
            }

            // Mouse controls are checked only when no gamepad control reported a press.
            if(!found)
            if (m_mouse_button_mapping.ContainsKey(con_name))
            {
                if (m_mouse_button_mapping[con_name] == MouseButtons.LeftButton)
                {
                    MouseState ms = Mouse.GetState();
                    found = ms.LeftButton == ButtonState.Pressed;
                }
                else if (m_mouse_button_mapping[con_name] == MouseButtons.RightButton)
                {
                    MouseState ms = Mouse.GetState();
                    found = ms.RightButton == ButtonState.Pressed;
                }
                else if (m_mouse_button_mapping[con_name] == MouseButtons.MiddleButton)
                {
                    MouseState ms = Mouse.GetState();
                    found = ms.MiddleButton == ButtonState.Pressed;
                }
                else if(m_mouse_button_mapping[con_name] == MouseButtons.ScrollDown)
                {
                    // The wheel is compared with the last Update. The value rises as the wheel turns
                    // forward, so a decrease counts as ScrollDown and an increase as ScrollUp.
                    MouseState ms = Mouse.GetState();
                    found = ms.ScrollWheelValue < m_old_mouse_state.ScrollWheelValue;
                }
                else if (m_mouse_button_mapping[con_name] == MouseButtons.ScrollUp)
                {
                    MouseState ms = Mouse.GetState();
                    found = ms.ScrollWheelValue > m_old_mouse_state.ScrollWheelValue;
                }
            }

            // Names missing from both maps return false.
            return found;
        }

        /// <summary>
        /// Was a control pressed this update.
        /// </summary>
        /// <param name="Control">The control to check.</param>
        /// <returns>True or false.</returns>
        public bool WasControlIssued(string Control)
        {
            // A null control throws here.
            string con_name = Control.ToString();

            //at this point, not valid or found in control mappings, so fail
            bool found = false;

            // A gamepad button counts on the update it went down, as WasButtonPressed reports it;
            // the mouse is only consulted if it did not.
            if (m_gamepad_button_mapping.ContainsKey(con_name))
                found = WasButtonPressed(m_gamepad_button_mapping[con_name]);

            if (!found && m_mouse_button_mapping.ContainsKey(con_name))
            {
                if (m_mouse_button_mapping[con_name] == MouseButtons.LeftButton)
                {
                    MouseState ms = Mouse.GetState();
                    // True only when the button was released at the last Update and is pressed
                    // now.
                    found = ms.LeftButton == ButtonState.Pressed && 
                            m_old_mouse_state.LeftButton == ButtonState.Released;
                }
                else if (m_mouse_button_mapping[con_name] == MouseButtons.RightButton)
                {
                    MouseState ms = Mouse.GetState();
                    found = ms.RightButton == ButtonState.Pressed &&
                            m_old_mouse_state.RightButton == ButtonState.Released;
                }
                else if (m_mouse_button_mapping[con_name] == MouseButtons.MiddleButton)
                {
                    MouseState ms = Mouse.GetState();
                    found = ms.MiddleButton == ButtonState.Pressed &&
                            m_old_mouse_state.MiddleButton == ButtonState.Released;
                }
                else if (m_mouse_button_mapping[con_name] == MouseButtons.ScrollDown)
                {
                    MouseState ms = Mouse.GetState();
                    // Scroll has no press edge, so this is the same wheel comparison that
                    // IsControlIssued uses.
                    found = ms.ScrollWheelValue < m_old_mouse_state.ScrollWheelValue;
                }
                else if (m_mouse_button_mapping[con_name] == MouseButtons.ScrollUp)
                {
                    MouseState ms = Mouse.GetState();
                    found = ms.ScrollWheelValue > m_old_mouse_state.ScrollWheelValue;
                }
            }
            

            return found;
        }

        /// <summary>
        /// Returns true if the specified button is down.
        /// </summary>
        /// <param name="Button">The button to check.</param>
        /// <returns></returns>
        public bool IsButtonDown(Buttons Button)
        {
            return m_gamepad_state.IsButtonDown(Button);
        }

        /// <summary>
        /// Was this button pressed this update.
        /// </summary>
        /// <param name="Button">The button to check.</param>
        /// <returns></returns>
        public bool WasButtonPressed(Buttons Button)
        {
            // Edge check between the two latest Updates, so a held button reports true only once.
            if (m_gamepad_state.IsButtonDown(Button) &&
                !m_old_gamepad_state.IsButtonDown(Button))
                return true;
            return false;
        }

        /// <summary>
        /// Get the sticks input.
        /// </summary>
        /// <returns></returns>
        public GamePadThumbSticks GetSticks()
        {
            return m_gamepad_state.ThumbSticks;
        }

        //MOUSE

        /// <summary>
        /// Obtains the mouse position.
        /// </summary>
        /// <returns></returns>
        public Point GetMousePosition()
        {
            // Returns the position in buffer units. Example: at scale 2, a screen X of 640 becomes
            // 320.
            Point position;
            MouseState ms = Mouse.GetState();
            position = new Point(ms.X, ms.Y);
            position.X = (int)(position.X / Renderer.Scale);
            position.Y = (int)(position.Y / Renderer.Scale);
            return position;
        }

        /// <summary>
        /// Set the mouse position.
        /// </summary>
        /// <param name="X">New X.</param>
        /// <param name="Y">New Y.</param>
        public void SetMousePosition(int X, int Y)
        {
        }

        /// <summary>
        /// Reads the live mouse state, not the Update snapshot.
        /// </summary>
        public bool IsLeftMouseButtonDown()
        {
            MouseState ms = Mouse.GetState();
            return ms.LeftButton == ButtonState.Pressed;
        }

        /// <summary>
        /// Counts as a press only if the button was not pressed at the last Update.
        /// </summary>
        public bool WasLeftMouseButtonPressed()
        {
            MouseState ms = Mouse.GetState();
            return ms.LeftButton == ButtonState.Pressed &&
                   m_old_mouse_state.LeftButton != ButtonState.Pressed;
        }

        public bool IsRightMouseButtonDown()
        {
            MouseState ms = Mouse.GetState();
            return ms.RightButton == ButtonState.Pressed;
        }

        public bool WasRightMouseButtonPressed()
        {
            MouseState ms = Mouse.GetState();
            return ms.RightButton == ButtonState.Pressed &&
                   m_old_mouse_state.RightButton != ButtonState.Pressed;
        }

        /// <summary>
        /// Check for a touch on the screen.
        /// </summary>
        /// <param name="Left">Left rectangle bound.</param>
        /// <param name="Top">Top rectangle bound.</param>
        /// <param name="Right">Right rectangle bound.</param>
        /// <param name="Bottom">Bottom rectangle bound.</param>
        /// <param name="Location">The point where the touch happened.</param>
        /// <returns>1: Pressed inside the bounds. -1: Nothing.</returns>
        public int CheckForTouch(float Left, float Top, float Right, float Bottom,
                                 out Point Location)
        {
            // The out parameter must be assigned on every path.
            Location = Point.Zero;

            Vector2 ofs = Renderer.Offset;

            Location = GetMousePosition();
            // GetMousePosition already divides by scale, so only the offset is taken off here.
            // Example: at scale 2 with offset X 10, raw X 800 gives 800/2 - 10 = 390.
            Location.X = (int)(Location.X - ofs.X);
            Location.Y = (int)(Location.Y - ofs.Y);

            if (IsLeftMouseButtonDown())
            {
                // The bounds are exclusive, so a touch exactly on an edge does not count.
                if(Location.X > Left && Location.Y > Top && Location.X < Right && Location.Y < Bottom)
                    return 1;
            }
                
            // -1 covers both no press and a press outside the bounds.
            return -1;
        }

        /// <summary>
        /// Checks for a tap on the specified rectangle.
        /// </summary>
        /// <param name="Region">The rectangle to check.</param>
        /// <returns></returns>
        public bool CheckForTap(Rectangle Region)
        {
            // Region is tested in buffer units, the same space GetMousePosition returns.
            return Region.Contains(GetMousePosition()) && WasLeftMouseButtonPressed();
        }

        /// <summary>
        /// Checks if there are any touches.
        /// </summary>
        /// <returns></returns>
        public bool HasTouches
        {
            // On touch devices the left mouse button stands in for a touch.
            get { return IsLeftMouseButtonDown(); }
        }
#endregion
    }
}
