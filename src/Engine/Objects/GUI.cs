/*
 * Builds a menu screen from an XML layout in the title's content files and updates and draws it.
 * It holds icons, buttons and text objects plus an optional background. The constructor creates
 * empty lists and fills them through LoadFromStream and LoadElement. It then indexes every loaded
 * element by name and sorts a combined list by animation layer for drawing. GetInput moves a
 * selection index over the buttons' nav indices and presses, releases or marks buttons as tapped;
 * Step and Draw advance and paint everything, and Enabled gates those two but not GetInput. The
 * nested Button class switches between normal, selected and pressed looks through Enter, Leave,
 * Press and Release.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using Engine.Input;
using Engine.Graphics;

namespace Engine.Objects
{
    /// <summary>
    /// Keeps one list per element kind so GetButton and GetText search only their own kind, while
    /// m_all holds all three kinds together for layered drawing.
    /// </summary>
    public class GUI
    {
        /// <summary>
        /// Taken from the root element's required name attribute and exposed through Name.
        /// </summary>
        protected string                m_name;
        protected List<GameObject>      m_icons;
        protected List<Button>          m_buttons;
        protected List<Text>            m_text;
        /// <summary>
        /// Icons, buttons and text loaded at construction, sorted by ascending animation layer so
        /// Draw paints lower layers first; text added later through AddText never enters this list.
        /// </summary>
        protected List<GameObject>      m_all;
        /// <summary>
        /// Name-to-object index filled once in the constructor; names must be unique across icons,
        /// buttons and text together, because Dictionary.Add throws on a repeated key.
        /// </summary>
        protected Dictionary<string, GameObject> m_elements;
        protected byte                  m_transparency;
        protected bool                  m_enabled;
        protected BackGround            m_background;

        /// <summary>
        /// Set when the GUI is enabled and cleared by GetInput once A is seen up; while it is set,
        /// GetInput skips both navigation and button handling.
        /// </summary>
        private bool                    m_buttons_lock;
        /// <summary>
        /// Highest nav_index found on any button; -1 means no button takes part in navigation,
        /// which turns off d-pad and stick handling in GetInput.
        /// </summary>
        private int                     m_max_nav_id;
        /// <summary>
        /// Highest nav_row found; it starts at 1 and only grows, so the division that derives the
        /// row stride in GetInput never divides by zero.
        /// </summary>
        private int                     m_max_nav_row;
        /// <summary>
        /// Nav index of the highlighted button; GetInput keeps it within 0 to m_max_nav_id.
        /// </summary>
        private int                     m_selected_button;

        /// <summary>
        /// Content path passed to the constructor; null means no layout is read and the GUI stays
        /// empty.
        /// </summary>
        protected string                m_data_source;

        // output
        protected SoundEffect           m_sfx_press;

        // controls
        private float                   m_input_wait;
        /// <summary>
        /// Direction change applied on the previous GetInput call, 0 when none was held; a 0 here
        /// makes the next move wait three times longer before repeating.
        /// </summary>
        private int                     m_last_input;
        /// <summary>
        /// Delay, counted in GetInput calls, between repeated moves while a direction is held; the
        /// first move after a neutral call waits three times this, 30 calls.
        /// </summary>
        private static float            sm_input_wait   = 10f;

        /// <summary>
        /// A null GuiDataUri skips loading but still finishes setup with empty lists; exceptions
        /// from loading, such as a missing content file, propagate to the caller.
        /// </summary>
        public GUI( string GuiDataUri )
        {
            // construct creates the lists that every later step writes to; when it fails the
            // constructor stops here.
            if( !construct() ) return;

            // Navigation starts with no nav ids and a single row; LoadElement raises both while
            // reading buttons, so these must be set before loading.
            m_max_nav_id = -1;
            m_max_nav_row = 1;
            m_selected_button = 0;

            m_data_source = GuiDataUri;
            if( m_data_source != null )
                LoadFromStream( m_data_source );

            // set element names for easy lookup
            for( int i = 0; i < m_icons.Count; ++i )
            {
                GameObject obj = m_icons[ i ];
                // A repeated name, including one shared by an icon and a button, makes Add throw
                // ArgumentException out of the constructor.
                m_elements.Add( obj.Name, obj );
                m_all.Add( obj );
            }
            for( int i = 0; i < m_buttons.Count; ++i )
            {
                Button obj = m_buttons[ i ];
                m_elements.Add( obj.Name, obj );
                m_all.Add( obj );
            }
            for( int i = 0; i < m_text.Count; ++i )
            {
                Text obj = m_text[ i ];
                m_elements.Add( obj.Name, obj );
                m_all.Add( obj );
            }

            // List.Sort is not stable, so elements sharing a layer can end up in any order
            // relative to each other; with default layers, icons (10) draw under buttons (20),
            // which draw under text (30).
            m_all.Sort( CompareObjectLayer );

            // Looked up once and reused for every press sound.
            m_sfx_press = Lists.SoundManager.Get( "sfx_Button_Press" );

            // Input is open straight after construction, unlike re-enabling through Enabled, which
            // locks it until A is released.
            m_buttons_lock = false;
            m_enabled = true;
        }
        /// <summary>
        /// Only clears the name index; it runs on the finalizer thread when the object is
        /// collected.
        /// </summary>
        ~GUI()
        {
            m_elements.Clear();
        }

        /// <summary>
        /// Allocates the empty lists and name index before any loading, and returns false instead
        /// of throwing if allocation fails.
        /// </summary>
        private bool construct()
        {
            try
            {
                m_data_source       = null;
                
                m_icons             = new List<GameObject>();
                m_buttons           = new List<Button>();
                m_text              = new List<Text>();
                
                m_elements          = new Dictionary<string, GameObject>();
                m_all               = new List<GameObject>();
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Handles navigation and button presses for one update. Navigation runs only when some
        /// button has a nav index. Button handling visits enabled buttons in list order and stops
        /// at the first one pressed, so later buttons are not entered, left or released on that
        /// call.
        /// </summary>
        public void GetInput( InputDevice Device )
        {
            // A being up unlocks input, and while locked every call returns here, so an A press
            // still held when the GUI is enabled cannot press a button until it is let go.
            bool pressed = Device.IsButtonDown( Buttons.A );
            if( !pressed )
                m_buttons_lock = false;
            if( m_buttons_lock )
                return;

            // Counts down once per call whether or not a direction is held; a move happens only
            // once it has reached zero.
            m_input_wait--;
            if( m_max_nav_id > -1 )
            {
                // The row stride is how far up or down moves the selection; the division is
                // integer division. For example, max nav id 5 over 2 rows gives 6 / 2 = 3, which
                // is odd and not 1, so it becomes 4; max id 7 over 2 rows gives 4 and stays 4.
                int row_stride = (int)Math.Ceiling( (float)( ( m_max_nav_id + 1 ) / m_max_nav_row ) );
                if( row_stride != 1 && (row_stride % 2) != 0 )
                    row_stride++;

                GamePadThumbSticks sticks = Device.GetSticks();
                int change = 0;
                // Only one direction counts per call, checked in the order left, right, up, down;
                // the stick counts once it passes 0.3 on either axis.
                if( Device.IsButtonDown( Buttons.DPadLeft )                     || sticks.Left.X < -0.3f )  change = -1;
                else if( Device.IsButtonDown( Buttons.DPadRight )               || sticks.Left.X > 0.3f )   change = 1;
                else if( Device.IsButtonDown( Buttons.DPadUp )                  || sticks.Left.Y < -0.3f )  change = -row_stride;
                else if( Device.IsButtonDown( Buttons.DPadDown )                || sticks.Left.Y > 0.3f )   change = row_stride;

                // Letting go of all directions clears the wait so the next push moves at once.
                if( change == 0 )
                    m_input_wait = 0f;
                if( m_input_wait <= 0f && change != 0 )
                {
                    m_selected_button += change;
                    // Sideways moves wrap around. With max id 5, left from 0 gives -1, which
                    // becomes 6 - 1 = 5; right from 5 gives 6, which becomes 0.
                    if( Math.Abs( change ) == 1 )
                    {
                        if( m_selected_button < 0 )
                            m_selected_button = ( m_max_nav_id + 1 ) + m_selected_button;
                        else if( m_selected_button > m_max_nav_id )
                            m_selected_button -= ( m_max_nav_id + 1 );
                    }
                    else if( m_selected_button < 0 || m_selected_button > m_max_nav_id )
                    {
                        // A vertical move past either end is undone and tried in the opposite
                        // direction, then undone again if that also leaves the range. With max id
                        // 5 and stride 4, down from 4 gives 8, so the selection goes to 0 instead;
                        // down from 3 gives 7, reversing gives -1, so it stays at 3.
                        m_selected_button -= change;
                        change *= -1;
                        m_selected_button += change;

                        if( m_selected_button < 0 || m_selected_button > m_max_nav_id )
                            m_selected_button -= change;
                    }

                    // A move after a neutral call waits 30 calls before repeating; held moves
                    // after that repeat every 10 calls.
                    if( m_last_input == 0 )
                        m_input_wait = GUI.sm_input_wait * 3;
                    else
                        m_input_wait = GUI.sm_input_wait;
                }

                // Stores the change actually applied, including a reversed one, or 0 when no
                // direction was held.
                m_last_input = change;
            }

            foreach( Button button in m_buttons )
            {
                if( button.Enabled )
                {
                    if( button.IsActive )
                    {
                        // Enter or Leave runs on every call for each active button, reapplying the
                        // selected or normal look each time.
                        if( m_selected_button == button.NavIndex )      button.Enter();
                        else                                            button.Leave();

                        // A button counts as pressed either through its own mapped gamepad button
                        // or through A while it is selected. Buttons.None means no mapping.
                        if( ( button.MappedButton != Buttons.None && Device.IsButtonDown( button.MappedButton ) ) ||
                            ( m_selected_button == button.NavIndex && Device.IsButtonDown( Buttons.A ) ) )
                            pressed = true;
                        else
                            pressed = false;

                        // The press sound plays only on the call where the press starts, while
                        // IsPressed is still false, and only if the button's Sound is on.
                        if( pressed )
                        {
                            if( !button.IsPressed && button.Sound )
                                Engine.Lists.SoundManager.Play( m_sfx_press );

                            button.Press();
                            // Returning here ends handling for this call, so the remaining buttons
                            // keep their state from the previous call.
                            return;
                        }
                        else
                        {
                            // WasTapped is true only on the call right after a press ends: Release
                            // clears IsPressed, so the following call sets WasTapped false again.
                            if( button.IsPressed )
                                button.WasTapped = true;
                            else
                                button.WasTapped = false;

                            button.Release();
                        }
                    }
                    else if( button.IsPressed || button.WasTapped )
                    {
                        // An inactive button that was pressed or just tapped is reset, so it does
                        // not keep its pressed look or report a tap.
                        button.WasTapped = false;
                        button.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Advances the background and then icons, buttons and text, grouped by kind rather than by
        /// layer, and does nothing while disabled; text added through AddText is stepped here too.
        /// </summary>
        public void Step( GameTime gameTime )
        {
            if( !m_enabled )
                return;

            if( m_background != null && m_background.Enabled )
                m_background.Step( gameTime );

            for( int i = 0; i < m_icons.Count; i++ )
            {
                GameObject obj = m_icons[ i ];
                obj.Step( gameTime );
            }
            for( int i = 0; i < m_buttons.Count; i++ )
            {
                GameObject obj = m_buttons[ i ];
                obj.Step( gameTime );
            }
            for( int i = 0; i < m_text.Count; i++ )
            {
                Text obj = m_text[ i ];
                obj.Step( gameTime );
            }
        }

        /// <summary>
        /// Reads the XML layout from the content files. A missing root "gui" element or its "name"
        /// attribute throws out of here and out of the constructor.
        /// </summary>
        protected bool LoadFromStream( string GuiDataUri )
        {
            // Child elements are read from three places in this order: directly under the root,
            // under its first elements child, then under its first background child. The root pass
            // meets the background element itself and creates m_background, so the layer entries
            // read in the last pass have a background to go into.
            XDocument   doc     = XDocument.Load( TitleContainer.OpenStream( GuiDataUri ) );

            LoadProperties( doc );
            LoadNode( doc.Element( "gui" ) );
            LoadNode( doc.Element( "gui" ).Element( "elements" ) );
            LoadNode( doc.Element( "gui" ).Element( "background" ) );

            // Every path that does not throw returns true; failures surface as exceptions instead.
            return true;
        }
        protected void LoadProperties( XDocument Doc )
        {
            XElement    gui         = Doc.Element( "gui" );
                        m_name      = gui.Attribute( "name" ).Value;
        }

        protected void LoadNode( XElement Node )
        {
            // A null node, as when the elements or background child is absent, reads nothing.
            if( Node == null ) return;

            foreach( XElement xe in Node.Elements() )
                LoadElement( xe.Name.LocalName, xe );
        }
        /// <summary>
        /// Builds one element from a tag name and its node. Each case is wrapped in a catch-all, so
        /// a required attribute that is missing or cannot be parsed drops only that element.
        /// Optional attributes have their own catch blocks and keep defaults when missing or
        /// invalid. Unknown tags are ignored.
        /// </summary>
        public void LoadElement( string Name, XElement Node )
        {
            switch( Name )
            {
                case "icon":
                    try
                    {
                        // name is required; without it the icon is discarded.
                        String  icon_Name           = Node.Attribute( "name" ).Value;
                        GameObject    icon              = new GameObject( icon_Name );
                        
                        // Absolute stays unless a valid position attribute overrides it below;
                        // enum names match case-insensitively.
                        icon.Positioning            = GameObject.ObjectPositioning.Absolute;

                        try     { float  icon_X         = float.Parse( Node.Attribute( "x" ).Value ); icon.X = icon_X; }
                        catch { }
                        try     { float  icon_Y         = float.Parse( Node.Attribute( "y" ).Value ); icon.Y = icon_Y; }
                        catch { }
                        try     { float  icon_Scale     = float.Parse( Node.Attribute( "scale" ).Value ); icon.CurrentAnimation.Scale = icon_Scale; }
                        catch { }
                        try     { String icon_Pos   = Node.Attribute( "position" ).Value; icon.Positioning = (GameObject.ObjectPositioning) System.Enum.Parse( typeof( GameObject.ObjectPositioning ), icon_Pos, true ); }
                        catch { }
                        try     { String icon_AnimPos = Node.Attribute( "animationposition" ).Value; icon.CurrentAnimation.Positioning = (Animation.AnimationPositioning) System.Enum.Parse( typeof( Animation.AnimationPositioning ), icon_AnimPos, true ); }
                        catch { }
                        try
                        {
                            // Any animation_state value stops the animation; the value itself is
                            // not compared with anything.
                            String animationState = Node.Attribute( "animation_state" ).Value;
                            icon.CurrentAnimation.Stop();
                        }
                        catch { }

                        // Orientation is given in degrees; an unparsable value leaves 0, giving no
                        // rotation, and an absent attribute leaves the rotation untouched.
                        float orientation = 0;
                        var orientationAttribute = Node.Attribute( "orientation" );
                        if( orientationAttribute != null )
                        {
                            float.TryParse( orientationAttribute.Value, out orientation );
                            icon.CurrentAnimation.Rotation = MathHelper.ToRadians( orientation );
                        }

                        // Speed, layer and alpha are read inside this block, so an icon without an
                        // animation attribute gets none of them, not even the default layer of 10.
                        try
                        {
                            String icon_Animation   = Node.Attribute( "animation" ).Value;
                                   icon.CurrentAnimation.SetSprite( Lists.SpriteManager.Get( icon_Animation ) );
                                   icon.CurrentAnimation.OnFinish = Animation.Finish.Repeat;

                            try     { int icon_AnimationSpeed = int.Parse( Node.Attribute( "animation_speed" ).Value ); icon.CurrentAnimation.FrameDelay = icon_AnimationSpeed; }
                            catch { }
                            try     { int icon_Layer = int.Parse( Node.Attribute( "layer" ).Value ); icon.CurrentAnimation.Layer = icon_Layer; }
                            catch   { icon.CurrentAnimation.Layer = 10; }
                            // alpha must fit a byte, 0 to 255; larger values fail to parse and are
                            // skipped.
                            try     { byte icon_alpha = byte.Parse( Node.Attribute( "alpha" ).Value ); icon.CurrentAnimation.SetAlpha( icon_alpha ); }
                            catch { }
                        }
                        catch { }

                        try
                        {
                            // flip is split on '|' and each token is matched case-insensitively.
                            // vert and horz add flags, while any other token resets to none, so
                            // 'vert|x' ends unflipped and 'x|vert' ends flipped vertically.
                            String[] flip = Node.Attribute( "flip" ).Value.Split( '|' );
                            foreach( string str in flip )
                                switch( str.ToLower() )
                                {
                                    case "vert":    icon.CurrentAnimation.Flip |= SpriteEffects.FlipVertically;                 break;
                                    case "horz":    icon.CurrentAnimation.Flip |= SpriteEffects.FlipHorizontally;               break;
                                    default:        icon.CurrentAnimation.Flip  = SpriteEffects.None;                           break;
                                }
                        }
                        catch { } //no flip attribute

                                    m_icons.Add( icon );
                    }
                    catch { }
                    break;
                case "button":
                    try
                    {
                        // name, x, y, width, height and animation are required; if any one is
                        // missing or cannot be parsed, the button is discarded.
                        String  btn_Name            = Node.Attribute( "name" ).Value;
                        float   btn_X               = float.Parse( Node.Attribute( "x" ).Value );
                        float   btn_Y               = float.Parse( Node.Attribute( "y" ).Value );
                        float   btn_Width           = float.Parse( Node.Attribute( "width" ).Value );
                        float   btn_Height          = float.Parse( Node.Attribute( "height" ).Value );

                        float btn_scale = 1.0f;
                        Sprite btn_Sprite = Lists.SpriteManager.Get( Node.Attribute( "animation" ).Value );
                        string btn_Anim = "stop";

                        try { btn_scale = float.Parse( Node.Attribute( "scale" ).Value ); }
                        catch { }

                        try { btn_Anim = Node.Attribute( "animation_state" ).Value; }
                        catch { }

                        // Without a valid nav_index the button keeps -1 and does not widen the
                        // navigation range.
                        int nav_index = -1;
                        try
                        {
                            nav_index = int.Parse( Node.Attribute( "nav_index" ).Value );

                            CheckMaxNavID( nav_index );
                        }
                        catch { }

                        int nav_row = 1;
                        try
                        {
                            nav_row = int.Parse( Node.Attribute( "nav_row" ).Value );
                            // nav_row raises the GUI-wide row count that GetInput uses to derive
                            // the vertical stride.
                            CheckMaxNavRow( nav_row );
                        }
                        catch { }

                        // pressed state
                        XElement    btn_PressedState    = Node.Element( "pressed" );
                        // When the pressed or selected child is absent, the attribute reads below
                        // throw and are caught, leaving the defaults.
                        XElement    btn_SelectedState   = Node.Element( "selected" );

                        float   btn_ScaleP              = 1.0f;
                        float   btn_ScaleS              = 1.0f;
                        Sprite  btn_SpriteP             = null;
                        Sprite  btn_SpriteS             = null;

                        String  btn_AnimP               = "stop";
                        // Empty, unlike the pressed default of 'stop', so Release falls back to
                        // the normal look unless a selected sprite is given.
                        String  btn_AnimS               = string.Empty;

                        // -1 means Press leaves the position unchanged, so a pressed position of
                        // exactly -1 cannot be set.
                        float   btn_XP                  = -1;
                        float   btn_YP                  = -1;

                        try     { btn_XP        = float.Parse( btn_PressedState.Attribute( "x" ).Value ); }
                        catch { }
                        try     { btn_YP        = float.Parse( btn_PressedState.Attribute( "y" ).Value ); }
                        catch { }
                        try     { btn_ScaleP    = float.Parse( btn_PressedState.Attribute( "scale" ).Value ); }
                        catch { }
                        try     { btn_SpriteP   = Lists.SpriteManager.Get( btn_PressedState.Attribute( "animation" ).Value ); }
                        catch { }
                        try     { btn_AnimP     = btn_PressedState.Attribute( "animation_state" ).Value; }
                        catch { }
                        try     { btn_SpriteS   = Lists.SpriteManager.Get( btn_SelectedState.Attribute( "animation" ).Value ); }
                        catch { }
                        try     { btn_ScaleS    = float.Parse( btn_SelectedState.Attribute( "scale" ).Value ); }
                        catch { }
                        try     { btn_AnimS     = btn_SelectedState.Attribute( "animation_state" ).Value; }
                        catch { }

                        // The ID is the button's index in m_buttons, since it is the count before
                        // adding; discarded buttons use up no ID.
                        Button  btn     = new Button( m_buttons.Count,
                                                      btn_Name,
                                                      btn_X,            btn_Y,
                                                      btn_Width,        btn_Height,
                                                      btn_scale,    
                                                      btn_Sprite,       btn_Anim,
                                                      btn_XP,           btn_YP,
                                                      btn_ScaleP,
                                                      btn_SpriteP,      btn_AnimP,
                                                      btn_SpriteS,      btn_ScaleS,       btn_AnimS,
                                                      nav_index,        nav_row );

                        btn.Positioning = GameObject.ObjectPositioning.Absolute;

                        try     { String btn_Pos   = Node.Attribute( "position" ).Value; btn.Positioning = (GameObject.ObjectPositioning) System.Enum.Parse( typeof( GameObject.ObjectPositioning ), btn_Pos, true ); }
                        catch { }
                        try     { String btn_AnimPos = Node.Attribute( "animationposition" ).Value; btn.CurrentAnimation.Positioning = (Animation.AnimationPositioning) System.Enum.Parse( typeof( Animation.AnimationPositioning ), btn_AnimPos, true ); }
                        catch { }
                        // gamepad_button names an XNA Buttons value, matched case-insensitively;
                        // that gamepad button then presses this button whether or not it is
                        // selected.
                        try     { String btn_GamepadBtn  = Node.Attribute( "gamepad_button" ).Value; btn.MappedButton = (Buttons) System.Enum.Parse( typeof( Buttons ), btn_GamepadBtn, true ); }
                        catch { }
                        try
                        {
                            XAttribute sound        = Node.Attribute( "sound" );
                            // Only the exact text 'true' turns sound on and any other value turns
                            // it off; without the attribute, sound stays on as set by the Button
                            // constructor.
                            if( sound != null )     btn.Sound = sound.Value == "true";
                        }
                        catch { }
                        try     { int btn_Layer = int.Parse( Node.Attribute( "layer" ).Value ); btn.CurrentAnimation.Layer = btn_Layer; }
                        catch   { btn.CurrentAnimation.Layer = 20; }
                        try
                        {
                            String[] flip = Node.Attribute( "flip" ).Value.Split( '|' );
                            foreach( string str in flip )
                                switch( str.ToLower() )
                                {
                                    case "vert":    btn.CurrentAnimation.Flip |= SpriteEffects.FlipVertically;                  break;
                                    case "horz":    btn.CurrentAnimation.Flip |= SpriteEffects.FlipHorizontally;                break;
                                    default:        btn.CurrentAnimation.Flip  = SpriteEffects.None;                            break;
                                }
                        }
                        catch { } // no flip attribute

                        try     { byte btn_alpha = byte.Parse( Node.Attribute( "alpha" ).Value ); btn.CurrentAnimation.SetAlpha( btn_alpha ); }
                        catch { }

                            m_buttons.Add( btn );
                    }
                    catch { }
                    break;
                case "text":
                    try
                    {
                        // A missing name or font attribute discards the text.
                        String  text_Name           = Node.Attribute( "name" ).Value;
                        string  text_value          = "";
                        
                        SpriteFont   text_font      = Lists.FontManager.Get( Node.Attribute( "font" ).Value );
                        // A literal backslash followed by n in the attribute becomes a line break.
                        try     { text_value        = Node.Attribute( "text" ).Value.Replace( @"\n", "\n" ); }
                        catch { }

                        Text text_obj               = new Text( text_font, text_Name, 0 );
                        
                        text_obj.Positioning        = GameObject.ObjectPositioning.Absolute;
                        text_obj.SetValue( text_value );

                        try
                        {
                            String text_Color   = Node.Attribute( "color" ).Value;
                            // Only 'White' and 'Black', matched exactly, change the colour; other
                            // names keep the Text default.
                            switch( text_Color )
                            {
                                case "White":       text_obj.SetColour( 255, 255, 255); break;
                                case "Black":       text_obj.SetColour( 0, 0, 0 );      break;
                                default:                                                break;
                            }
                            // alpha is read only inside the color block, so it is ignored on text
                            // without a color attribute.
                            try          { byte text_alpha = byte.Parse( Node.Attribute( "alpha" ).Value ); text_obj.CurrentAnimation.SetAlpha( text_alpha ); }
                            catch { }
                        }
                        catch { }

                        try     { String text_Pos   = Node.Attribute( "position" ).Value; text_obj.Positioning = (GameObject.ObjectPositioning) System.Enum.Parse( typeof( GameObject.ObjectPositioning ), text_Pos, true ); }
                        catch   { text_obj.Positioning = GameObject.ObjectPositioning.Absolute; }
                        try     { String text_AnimPos = Node.Attribute( "animationposition" ).Value; text_obj.CurrentAnimation.Positioning = (Animation.AnimationPositioning) System.Enum.Parse( typeof( Animation.AnimationPositioning ), text_AnimPos, true ); }
                        catch { }
                        try     { float text_X      = float.Parse( Node.Attribute( "x" ).Value ); text_obj.X = text_X; }
                        catch { }
                        try     { float text_Y      = float.Parse( Node.Attribute( "y" ).Value ); text_obj.Y = text_Y; }
                        catch { }
                        try     { float text_scale  = float.Parse( Node.Attribute( "scale" ).Value ); text_obj.CurrentAnimation.Scale = text_scale; }
                        catch { }

                        try     { int text_layer = int.Parse( Node.Attribute( "layer" ).Value ); text_obj.CurrentAnimation.Layer = text_layer; }
                        catch   { text_obj.CurrentAnimation.Layer = 30; }

                        m_text.Add( text_obj );
                    }
                    catch { }
                    break;
                case "background":

                    // Only the first background element creates a background; later ones are
                    // ignored.
                    if( m_background != null ) break;
                                    m_background = new BackGround( false );
                    break;
                case "layer":

                    // A layer read before any background exists is skipped.
                    if( m_background == null ) break;

                    try
                    {
                        // All ten attributes are required; tile_x and tile_y count as on only for
                        // the exact text 'true'.
                        String  bkgrd_Sprite    = Node.Attribute( "sprite_name" ).Value;
                        float   bkgrd_X         = float.Parse( Node.Attribute( "x" ).Value );
                        float   bkgrd_Y         = float.Parse( Node.Attribute( "y" ).Value );
                        float   bkgrd_Ox        = float.Parse( Node.Attribute( "offset_x" ).Value );
                        float   bkgrd_Oy        = float.Parse( Node.Attribute( "offset_y" ).Value );
                        float   bkgrd_Sx        = float.Parse( Node.Attribute( "scroll_x" ).Value );
                        float   bkgrd_Sy        = float.Parse( Node.Attribute( "scroll_y" ).Value );
                        bool    bkgrd_TileX     = Node.Attribute( "tile_x" ).Value == "true";
                        bool    bkgrd_TileY     = Node.Attribute( "tile_y" ).Value == "true";
                        float   bkgrd_Depth     = float.Parse( Node.Attribute( "depth" ).Value );

                        int     layerIndex      = m_background.AddLayer( Lists.SpriteManager.Get( bkgrd_Sprite ), new Vector2( bkgrd_X, bkgrd_Y ), new Vector2( bkgrd_Ox, bkgrd_Oy ), new Vector2( bkgrd_Sx, bkgrd_Sy ), bkgrd_TileX, bkgrd_TileY, bkgrd_Depth );
                        try
                        {
                            String[] flip       = Node.Attribute( "flip" ).Value.Split( '|' );
                            // Flip is applied to the layer at the index AddLayer returned.
                            BackGround.Layer bk = m_background.Layers[ layerIndex ];
                            for( int i = 0; i < flip.Length; ++i )
                                switch( flip[ i ].ToLower() )
                                {
                                    case "vert":    bk.MainAnimation.Flip |= SpriteEffects.FlipVertically;  break;
                                    case "horz":    bk.MainAnimation.Flip |= SpriteEffects.FlipHorizontally;    break;
                                    default:        bk.MainAnimation.Flip  = SpriteEffects.None;            break;
                                }
                        }
                        catch { } // no flip attribute

                        try
                        {
                            String  bkgrd_Animation = Node.Attribute( "animation" ).Value;
                            // The animation modifier goes to the last layer in the list.
                            BackGround.Layer bkgrd  = m_background.Layers[ m_background.Layers.Count - 1 ];

                            switch( bkgrd_Animation.ToLower() )
                            {
                                // 'reverse', matched case-insensitively, sets the reverse
                                // modifier; any other value clears it.
                                case "reverse":     bkgrd.MainAnimation.ActiveModifier = Animation.Modifier.Reverse;     break;
                                default:            bkgrd.MainAnimation.ActiveModifier = Animation.Modifier.None;        break;
                            }
                        }
                        catch { }
                    }
                    catch { }
                    break;
                default:
                    break;
            }
        }

        public string Name
        {
            get { return m_name; }
        }
        /// <summary>
        /// Linear search that returns the first button with that name, or null.
        /// </summary>
        public Button GetButton( string Name )
        {
            for( int i = 0; i < m_buttons.Count; i++ )
                if( m_buttons[i].Name == Name )
                    return m_buttons[i];

            return null;
        }
        public Text GetText( string Name )
        {
            for( int i = 0; i < m_text.Count; i++ )
                if( m_text[i].Name == Name )
                    return m_text[i];

            return null;
        }
        /// <summary>
        /// Adds to m_text only, so the text is stepped and found by GetText and GetAllText, but
        /// Draw does not draw it and GetElement does not find it.
        /// </summary>
        public void AddText( Text Txt )
        {
            m_text.Add( Txt );
        }
        public Text[] GetAllText()
        {
            // ToArray returns a new array, so changing the array leaves the GUI's list alone; the
            // Text objects in it are shared.
            return m_text.ToArray();
        }
        /// <summary>
        /// Unlike GetButton and GetText, an unknown name throws KeyNotFoundException instead of
        /// returning null.
        /// </summary>
        public GameObject GetElement( string Name )
        {
            return m_elements[ Name ];
        }
        public GameObject[] GetAllIcons()
        {
            return m_icons.ToArray();
        }
        /// <summary>
        /// Draws the background first, then every element in m_all in ascending layer order; draws
        /// nothing while disabled.
        /// </summary>
        public void Draw( SpriteBatch Sprites, GameTime gameTime )
        {
            if( !m_enabled )
                return;

            if( m_background != null && m_background.Enabled )
                m_background.Draw( Sprites, gameTime );

            for( int i = 0; i < m_all.Count; ++i )
                m_all[ i ].Draw( Sprites, gameTime );
        }
        public bool Enabled
        {
            get { return m_enabled; }
            // Turning the GUI on locks button input until A is released, even if it was already
            // on; turning it off leaves the lock as it was.
            set
            {
                m_enabled = value;
                if( m_enabled )
                    m_buttons_lock = true;
            }
        }
        public BackGround GuiBackGround
        {
            get { return m_background; }
        }

        /// <summary>
        /// Orders elements by ascending animation layer for the sort in the constructor.
        /// </summary>
        private int CompareObjectLayer( GameObject Obj1, GameObject Obj2 )
        {
            if( Obj1.CurrentAnimation.Layer == Obj2.CurrentAnimation.Layer ) return 0;
            if( Obj1.CurrentAnimation.Layer < Obj2.CurrentAnimation.Layer ) return -1;
            return 1;
        }
        /// <summary>
        /// Only ever raises the maximum; LoadElement calls it for each button that has a nav_index.
        /// </summary>
        public void CheckMaxNavID( int NavId )
        {
            if( NavId > m_max_nav_id )
                m_max_nav_id = NavId;
        }
        public void CheckMaxNavRow( int NavRow )
        {
            if( NavRow > m_max_nav_row )
                m_max_nav_row = NavRow;
        }
        public int NavID
        {
            get { return m_selected_button; }
            // The guard checks the current selection, not the new value: once nav ids exist and
            // the selection is in range, value is stored as given.
            set
            {
                if( m_max_nav_id > -1 &&
                    m_selected_button > -1 && m_selected_button <= m_max_nav_id )
                        m_selected_button = value;
            }
        }
        public int MaxNavID
        {
            get { return m_max_nav_id; }
            // Lowering the maximum pulls the selection down with it: with selection 5, setting 3
            // leaves 3, and setting -1 leaves -1.
            set
            {
                m_max_nav_id = value;
                if( m_selected_button > m_max_nav_id )
                    m_selected_button = m_max_nav_id;
            }
        }
        
        /// <summary>
        /// A GameObject with three looks, normal, selected and pressed, each with its own sprite,
        /// scale and animation state, plus a hit rectangle and a navigation slot; the owning GUI
        /// switches looks through Enter, Leave, Press and Release.
        /// </summary>
        public class Button : Engine.Objects.GameObject
        {
            public float            m_button_x;
            public float            m_button_y;
            public float            m_button_width;
            public float            m_button_height;
            public float            m_button_scale;
            public Sprite           m_button_sprite;
            public string           m_button_anim_state;

            /// <summary>
            /// Pressed look; an x or y of -1 leaves that coordinate unchanged.
            /// </summary>
            public float            m_pressed_x;
            public float            m_pressed_y;
            public float            m_pressed_scale;
            public Sprite           m_pressed_sprite;
            public Sprite           m_selected_sprite;
            public float            m_selected_scale;
            public string           m_pressed_anim_state;
            public string           m_selected_anim_state;

            /// <summary>
            /// m_is_pressed is set by Press and cleared by Release; m_was_tapped is set and cleared
            /// by GUI.GetInput.
            /// </summary>
            private bool            m_is_pressed;
            private bool            m_was_tapped;
            private bool            m_play_sound;
            private bool            m_active;
            private bool            m_selected;

            /// <summary>
            /// Gamepad button that presses this button directly; Buttons.None means no mapping.
            /// </summary>
            private Buttons         m_mapped_button;

            private int             m_nav_index;
            private int             m_nav_row;

            private Rectangle       m_rect;

            public Button( int ID, string Name, float ButtonX, float ButtonY, float ButtonWidth, float ButtonHeight, float ButtonScale, Sprite ButtonSprite, string ButtonAnimationState,
                           float PressedX, float PressedY, float PressedScale, Sprite PressedSprite, string PressedAnimationState, Sprite SelectedSprite, float SelectedScale, string SelectedAnimationState,
                           int NavIndex, int NavRow ) : base( Name )
            {
                // m_id is inherited from GameObject; the GUI passes the button's list index.
                m_id                    = ID;

                m_nav_index             = NavIndex;
                m_nav_row               = NavRow;

                m_button_x              = ButtonX;
                m_button_y              = ButtonY;
                m_button_scale          = ButtonScale;
                m_button_sprite         = ButtonSprite;
                m_button_anim_state     = ButtonAnimationState;
                m_button_width          = ButtonWidth;
                m_button_height         = ButtonHeight;

                m_pressed_x             = PressedX;
                m_pressed_y             = PressedY;
                m_pressed_scale         = PressedScale;
                m_pressed_sprite        = PressedSprite;
                m_pressed_anim_state    = PressedAnimationState;

                m_selected_anim_state   = SelectedAnimationState;
                m_selected_sprite       = SelectedSprite;
                m_selected_scale        = SelectedScale;

                m_was_tapped            = false;
                // Sound starts on; the layout's sound attribute can turn it off.
                m_play_sound            = true;
                m_selected              = false;

                X                       = m_button_x;
                Y                       = m_button_y;

                m_active                = true;

                // Release applies the normal look, so the button starts unpressed and unselected.
                Release();
            }
            public Rectangle            Rect
            {
                // Hit area in game coordinates, with width and height truncated to whole pixels.
                // With Center positioning it is centred on the position: position (100, 50) and
                // size 40 by 20 give x 80 and y 40. Otherwise the position is its top-left corner.
                // Each read also stores the result in m_rect.
                get {
                        if( CurrentAnimation.Positioning == Animation.AnimationPositioning.Center )
                            return m_rect = new Rectangle( (int) m_game_pos.X - (int)( m_button_width / 2 ),
                                                           (int) m_game_pos.Y - (int)( m_button_height / 2 ),
                                                           (int) m_button_width,
                                                           (int) m_button_height );
                           else
                               return m_rect = new Rectangle( (int) m_game_pos.X,
                                                              (int) m_game_pos.Y,
                                                              (int) m_button_width,
                                                              (int) m_button_height );
                    }
            }
            public Buttons              MappedButton
            {
                get { return m_mapped_button; }
                set { m_mapped_button = value; }
            }


            /// <summary>
            /// Applies the pressed look and marks the button pressed. Position and sprite change
            /// only when given. The animation state is applied only when it is 'stop' or 'play';
            /// any other value leaves the animation as it was.
            /// </summary>
            public void                 Press()
            {
                CurrentAnimation.Scale = m_pressed_scale;
                if( m_pressed_x != -1 ) X = m_pressed_x;
                if( m_pressed_y != -1 ) Y = m_pressed_y;
                if( m_pressed_sprite != null )
                    CurrentAnimation.SetSprite( m_pressed_sprite );

                //This needs to be set after above: for some reason SetSprite really sets the scale
                CurrentAnimation.Scale = m_pressed_scale;

                switch( m_pressed_anim_state )
                {
                    case "stop":    CurrentAnimation.Stop();            break;
                    case "play":    CurrentAnimation.Play();            break;
                    default:                                            break;
                }

                m_is_pressed = true;
            }
            /// <summary>
            /// Shows the selected look when the button is selected and has a selected sprite or
            /// animation state, otherwise the normal sprite; it then applies that look's animation
            /// state and clears the pressed flag.
            /// </summary>
            public void                 Release()
            {
                if( !m_selected )
                    CurrentAnimation.Scale = m_button_scale;
                else
                    CurrentAnimation.Scale = m_selected_scale;

                string anim_state = m_button_anim_state;

                if( ( m_selected_sprite != null || !string.IsNullOrEmpty( m_selected_anim_state ) ) && m_selected )
                {
                    // When only a selected animation state was given, the selected sprite passed
                    // here is null.
                    CurrentAnimation.SetSprite( m_selected_sprite );
                    anim_state = m_selected_anim_state;
                }
                else if( m_button_sprite != null )
                    CurrentAnimation.SetSprite( m_button_sprite );

                switch( anim_state )
                {
                    case "stop":    CurrentAnimation.Stop();            break;
                    case "play":    CurrentAnimation.Play();            break;
                    default:                                            break;
                }
                    
                m_is_pressed = false;
            }

            public bool                 IsSelected
            {
                get { return m_selected; }
            }
            public bool                 IsPressed
            {
                get { return m_is_pressed; }
                set { m_is_pressed = value; }
            }
            public bool                 WasTapped
            {
                get { return m_was_tapped; }
                set { m_was_tapped = value; }
            }

            public Sprite               ButtonSprite
            {
                get { return m_button_sprite; }
                set { m_button_sprite = value; }
            }
            public Sprite               PressedSprite
            {
                get { return m_pressed_sprite; }
                set { m_pressed_sprite = value; }
            }
            public bool                 IsActive
            {
                get { return m_active; }
                set { m_active = value; }
            }
            public bool                 Sound
            {
                get { return m_play_sound; }
                set { m_play_sound = value; }
            }

            /// <summary>
            /// Position in the GUI's navigation order; -1 when the layout gave none.
            /// </summary>
            public int                  NavIndex
            {
                get { return m_nav_index; }
            }
            public int                  NavRow
            {
                get { return m_nav_row; }
            }

            /// <summary>
            /// Switches to the selected scale and sprite, passing the selected sprite even when it
            /// is null, then applies the selected animation state; GetInput calls this on every
            /// update while the button is the selection.
            /// </summary>
            public void                 Enter()
            {
                CurrentAnimation.Scale = m_selected_scale;
                CurrentAnimation.SetSprite( m_selected_sprite );
                
                m_selected = true;

                switch( m_selected_anim_state )
                {
                    case "stop":    CurrentAnimation.Stop();    break;
                    case "play":    CurrentAnimation.Play();    break;
                    default:                                    break;
                }
            }
            /// <summary>
            /// Restores the normal scale and sprite, then applies the opposite of the selected
            /// animation state: a selected state of 'stop' plays here and 'play' stops here.
            /// </summary>
            public void                 Leave()
            {
                CurrentAnimation.Scale = m_button_scale;
                CurrentAnimation.SetSprite( m_button_sprite );
                
                m_selected = false;

                switch( m_selected_anim_state )
                {
                    case "stop":    CurrentAnimation.Play();    break;
                    case "play":    CurrentAnimation.Stop();    break;
                    default:                                    break;
                }
            }
        }
    }
}
