/*
 * Loads a level from an XML file into fixed-size pools of surfaces, triggers and scenery tiles,
 * and into a dictionary of named actors built by the overridable LoadActor. The constructor
 * creates the pools once and registers every pooled object with Lists.ObjectManager. Initialise
 * disables every pooled object, resets the free-slot counters to zero and then reads the file, so
 * each element taken from the data claims the next pooled slot in order. Triggers keep a reference
 * back to the level and call HandleEvent when they fire; in this class that starts a named actor
 * with its stored parameters. Unload removes everything from the object manager, drops the
 * background and foreground, and unloads the sprite sheets the file loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using Engine.Graphics;

namespace Engine.Objects
{
    public class Level
    {
        /// <summary>
        /// Uri the level was last initialised from. When it is null, Initialise loads nothing but
        /// still disables every pool.
        /// </summary>
        protected string m_data_source;
        protected string m_name;
        protected string m_note;

        protected int m_level_id;
        protected int m_width;
        protected int m_height;
        /// <summary>
        /// Initialise clears this flag, and otherwise only the Done property changes it; nothing in
        /// this class sets it to true.
        /// </summary>
        protected bool m_done;

        /// <summary>
        /// Pool of tile objects. A floor tile uses two consecutive entries, one for the floor and
        /// one for its fence.
        /// </summary>
        protected List<GameObject> m_scenery;
        protected BackGround m_background;
        protected BackGround m_foreground;

        /// <summary>
        /// Sheets loaded by the current file, kept so Unload can release exactly those.
        /// </summary>
        protected List<string> m_loaded_sheets;
        protected List<Surface> m_surfaces;
        /// <summary>
        /// Actors keyed by their name attribute. HandleEvent and SpawnEnemy look them up by that
        /// key and throw KeyNotFoundException when the name was never loaded.
        /// </summary>
        protected Dictionary<string, Actor> m_loaded_actors;
        protected List<Trigger> m_triggers;

        /// <summary>
        /// Index of the next unused entry in the matching pool. LoadElement takes the entry at this
        /// index and then increments it, and the Free methods reset it to zero.
        /// </summary>
        protected int m_free_surface;
	    protected int m_free_trigger;
        protected int m_free_tiles;
        protected int m_free_actors;

        /// <summary>
        /// Pool sizes passed to the constructor. The level data must not hold more elements of a
        /// kind than its pool holds, since indexing past the end of a List throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected int m_num_of_triggers;        
        protected int m_num_of_actors;
        protected int m_num_of_tiles;
        protected int m_num_of_surfaces;

        protected Sprite m_composite;       

        /// <summary>
        /// Builds all pooled objects at once and registers each with Lists.ObjectManager for the
        /// life of the level. Surfaces and triggers start disabled, and tiles are named by index,
        /// e.g. obj_game_tile_0 up to obj_game_tile_9 for ten scenery slots. A count of zero or
        /// less creates no entries of that kind.
        /// </summary>
        public Level( int NumOfSufaces,
                      int NumOfTriggers,
                      int NumOfActors,
                      int NumOfScenery )
        {
            m_num_of_surfaces = NumOfSufaces;
            m_num_of_triggers = NumOfTriggers;
            m_num_of_actors = NumOfActors;
            m_num_of_tiles = NumOfScenery;           

            m_loaded_sheets = new List<string>();
            m_surfaces = new List<Surface>();
            m_loaded_actors = new Dictionary<string, Actor>();
            m_triggers = new List<Trigger>();
            m_scenery = new List<GameObject>();

            m_data_source = null;
            m_background = null;
            m_foreground = null;

            for (int iSurface = 0; iSurface < m_num_of_surfaces; iSurface++)
            {
                Surface temp_surface = new Surface();
                m_surfaces.Add( temp_surface );
                Lists.ObjectManager.Add( temp_surface );
            }

            for (int iTrigger = 0; iTrigger < m_num_of_triggers; iTrigger++)
            {
                Trigger temp_trigger = new Trigger();
                m_triggers.Add( temp_trigger );
                Lists.ObjectManager.Add( temp_trigger );
            }

            for (int iTile = 0; iTile < m_num_of_tiles; iTile++)
            {
                GameObject temp_tile = new GameObject( "obj_game_tile_" + iTile );
                m_scenery.Add(temp_tile);
                Lists.ObjectManager.Add(temp_tile);
            }
        }

        /// <summary>
        /// Unregisters every pooled object and loaded actor from the object manager, empties all
        /// pools and the actor dictionary, then disposes the background. Afterwards the pool lists
        /// hold no entries, so any load that needs a surface, tile or trigger would index an empty
        /// list.
        /// </summary>
        public void Dispose()
        {
            for (int iSurface = 0; iSurface < m_surfaces.Count; iSurface++)
            {
                Lists.ObjectManager.Remove( m_surfaces[iSurface] );
            }
            m_surfaces.Clear();

            for (int iTrigger = 0; iTrigger < m_triggers.Count; iTrigger++)
            {
                Lists.ObjectManager.Remove( m_triggers[iTrigger] );
            }
            m_triggers.Clear();

            for (int i = 0; i < m_scenery.Count; i++)
            {
                Lists.ObjectManager.Remove(m_scenery[i] );
            }
            m_scenery.Clear();

            // ElementAt walks the dictionary's enumeration, so each index visits one actor. The
            // dictionary is not changed inside the loop, so that order stays the same throughout.
            for (int iActor = 0; iActor < m_loaded_actors.Values.Count; iActor++) 
            {
                Lists.ObjectManager.Remove(m_loaded_actors.ElementAt( iActor ).Value );
            }
            m_scenery.Clear();

            m_surfaces.Clear();
            m_loaded_actors.Clear();
            m_triggers.Clear();

            if (m_background != null)
            {
                m_background.Dispose();
            }
        }    

        /// <summary>
        /// Opens the file through TitleContainer, so LevelDataUri is a path in the title's storage.
        /// The level, assets, scenery and timeline elements must exist, because Element is called
        /// on them directly and a missing one throws NullReferenceException. Geometry, actors and
        /// the deeper elements may be absent, since LoadNode returns on null.
        /// </summary>
        protected bool LoadFromStream( string LevelDataUri )
        {
            // data source    
            XDocument xLevelData = XDocument.Load( TitleContainer.OpenStream( LevelDataUri ) );

            XElement xLevel = xLevelData.Element( "level" );
            XElement xActors = xLevel.Element( "actors" );
            XElement xGeometry = xLevel.Element( "geometry" );
            XElement xAssets = xLevel.Element("assets");
            XElement xScenery = xLevel.Element("scenery");

            LoadProperties(xLevelData);

            // The order of passes matters. Sheets under assets/sprites are loaded before tiles and
            // layers look up their sprites by name. The scenery pass creates or clears the
            // background and foreground before their layer children are added. The level element's
            // own children go through LoadElement by name, where names such as actors, geometry or
            // timeline match no case.
            LoadNode( xLevel );
            LoadNode( xAssets.Element( "sprites" ) );
            LoadNode( xGeometry );
            LoadNode( xActors );
            LoadNode( xScenery );
            LoadNode( xScenery.Element("tiles") );
            LoadNode( xScenery.Element( "background" ) );
            LoadNode( xScenery.Element( "foreground" ) );

            // Children of timeline/events go through LoadElement by name, where an event name such
            // as initialise_actor matches no case. The events a trigger fires are read from inside
            // its trigger element by the trigger case.
            XElement xTimeline = xLevelData.Element( "level" ).Element( "timeline" );
            LoadNode( xTimeline.Element( "events" ) );
            LoadNode( xTimeline.Element( "triggers" ) );
            
            // Always returns true; a malformed file shows up as an exception from the parsing
            // calls instead.
            return true;
        }

        /// <summary>
        /// The name, note and id attributes are required: a missing one throws
        /// NullReferenceException, and a non-numeric id throws FormatException. Width and height
        /// use TryParse, so a bad value leaves them at 0, which Initialise then gives the camera as
        /// its maximum location.
        /// </summary>
        protected void LoadProperties( XDocument Doc )
        {
            XElement properties = Doc.Element("level");

            m_name = properties.Attribute( "name" ).Value;
            m_note = properties.Attribute( "note" ).Value;
            m_level_id = int.Parse( properties.Attribute( "id" ).Value );
            int.TryParse( properties.Attribute( "width" ).Value, out m_width );
            int.TryParse( properties.Attribute( "height" ).Value, out m_height );
        }

        /// <summary>
        /// Node's own name decides where each child goes. Under actors, a child becomes a named
        /// actor through LoadActor. Anywhere else it goes to LoadElement under its local name.
        /// </summary>
        protected void LoadNode( XElement Node )
        {
            if (Node == null)
            {
                return;   
            }

            Actor temp_actor;
            foreach ( XElement child_node in Node.Elements() )
            {
                if (child_node.Parent.Name.LocalName == "actors")
                {   
                    string actor_name = child_node.Attribute( "name" ).Value;
                    string actor_params = child_node.Attribute( "params" ).Value;

                    // An empty params attribute falls back to the actor's name, e.g. name="a1"
                    // params="" gives the params "a1".
                    if (actor_params == "")
                    {
                        actor_params = actor_name;
                    }

                    // An actor kept from an earlier Initialise of the level gives way to the new
                    // one, so loading the level again does not add its name twice.
                    if (m_loaded_actors.ContainsKey(actor_name))
                    {
                        Lists.ObjectManager.Remove(m_loaded_actors[actor_name]);
                        m_loaded_actors.Remove(actor_name);
                    }

                    // The type and params attributes must be present. A null result leaves the
                    // name unregistered, so a later event naming this actor fails the dictionary
                    // lookup.
                    temp_actor = LoadActor(actor_name, 
                                           child_node.Attribute( "type" ).Value,
                                           actor_params);
                    if (temp_actor != null)
                    {
                        m_loaded_actors.Add(actor_name, temp_actor);
                        Lists.ObjectManager.Add(temp_actor);
                    }
                }
                else
                {
                    LoadElement( Lists.StateManager.Content, child_node.Name.LocalName, child_node );
                }
            }
        }

        /// <summary>
        /// Handles one data element by its name, and names with no case are ignored. Surface, tile
        /// and trigger elements each claim the next free pooled object and advance its counter, so
        /// the pool must be large enough for the data.
        /// </summary>
        public void LoadElement( ContentManager Content, string Name, XElement Node )
        {                                  
            switch (Name)
            {
                default:
                {
                    break;
                }

                // Sheets come from assets/sprites, which LoadFromStream reads before tiles and
                // layers so that SpriteManager.Get can find their sprites.
                case "sheet":
                {
                    string sheet_name = Node.Attribute( "sheet_name" ).Value;
                    string sheet_location = Node.Attribute( "location" ).Value;

                    Lists.SpriteManager.LoadSheet( sheet_name, sheet_location );
                    // Entries added here are later split on '|' in Unload. Each entry holds a
                    // sheet name and a location separated by '|'.
                    m_loaded_sheets.Add( sheet_name + "|" + sheet_location );

                    break;
                }

                case "surface":
                {
                    // A missing coordinate attribute throws when .Value is read, but a non-numeric
                    // one becomes 0 through TryParse.
                    int surface_x;
                    int surface_y;
                    int surface_width;
                    int surface_height;

                    int.TryParse( Node.Attribute("x").Value, out surface_x );
                    int.TryParse( Node.Attribute("y").Value, out surface_y );
                    int.TryParse( Node.Attribute("width").Value, out surface_width  );
                    int.TryParse( Node.Attribute("height").Value, out surface_height );

                    Surface temp_surface = m_surfaces[m_free_surface];
                    temp_surface.Initialise(new Vector2(surface_x, surface_y ), surface_width, surface_height );
                    
                    // More than five attributes means an edge list is present. It is read from the
                    // sixth attribute in document order, whatever its name, as side names joined
                    // by '|'.
                    if (Node.Attributes().Count() > 5)
                    {
                        string[] sides = Node.Attributes().ElementAt( 5 ).Value.Split('|');
                        // XOR with all four edges flips each edge bit; if all four were active,
                        // this clears them. The loop below then sets back only the listed sides,
                        // e.g. "top|left" leaves Top and Left active. Unknown side names add
                        // nothing.
                        temp_surface.BoundingBox.ActiveEdges ^= BoundingBox.Edges.Left ^ BoundingBox.Edges.Right ^ BoundingBox.Edges.Top ^ BoundingBox.Edges.Bottom;

                        foreach (string side in sides)
                        {
                            switch (side)
                            {
                                case "top":
                                {
                                    temp_surface.BoundingBox.ActiveEdges |= BoundingBox.Edges.Top;
                                    break;
                                }
                                case "left":
                                {
                                    temp_surface.BoundingBox.ActiveEdges |= BoundingBox.Edges.Left;
                                    break;
                                }
                                case "right":
                                {
                                    temp_surface.BoundingBox.ActiveEdges |= BoundingBox.Edges.Right;
                                    break;
                                }
                                case "bottom":
                                {
                                    temp_surface.BoundingBox.ActiveEdges |= BoundingBox.Edges.Bottom;
                                    break;
                                }
                            }
                        }                       
                    }
                    m_free_surface++;
                    
                    break;
                }

                // The optional attributes are orientation in degrees, flip text and layer. Without
                // them the tile gets 0, no flip and layer 0.
                case "tile":
                {
                    string tile_flip = "";
                    float tile_orientation = 0f;
                    int tile_depth = 0;

                    int tile_x;
                    int tile_y;
                    string tile_name;

                    XAttribute temp_attrib;

                    int.TryParse( Node.Attribute( "x" ).Value, out tile_x );
                    int.TryParse( Node.Attribute( "y" ).Value, out tile_y );
                    tile_name = Node.Attribute("name").Value;

                    temp_attrib = Node.Attribute( "orientation" );
                    if (temp_attrib != null)
                    {
                        float.TryParse( temp_attrib.Value, out tile_orientation );
                    }

                    temp_attrib = Node.Attribute( "flip" );
                    if (temp_attrib != null)
                    {
                        tile_flip = temp_attrib.Value;
                    }

                    temp_attrib = Node.Attribute( "layer" );
                    if (temp_attrib != null)
                    {
                        int.TryParse( temp_attrib.Value, out tile_depth );
                    }

                    GameObject temp_object = m_scenery[m_free_tiles];
                    temp_object.X = tile_x;
                    temp_object.Y = tile_y;
                    
                    // A missing speed attribute makes .Value throw NullReferenceException, which
                    // the catch turns into a frame delay of 7. A speed that is present but
                    // non-numeric gives 0 from TryParse.
                    try
                    {
                        int tile_speed;

                        int.TryParse(Node.Attribute("speed").Value, out tile_speed);
                        temp_object.CurrentAnimation.FrameDelay = tile_speed;
                    }
                    catch
                    {
                        temp_object.CurrentAnimation.FrameDelay = 7;
                    }
                    
                    // The sprite is looked up by name among the sheets already loaded, which is
                    // why sprites are read before scenery.
                    temp_object.CurrentAnimation.SetSprite( Lists.SpriteManager.Get(tile_name) );
                    temp_object.CurrentAnimation.OnFinish = Animation.Finish.None;
                   
                    // The pivot is half the sprite size, e.g. (32, 16) for a 64 by 32 sprite.
                    temp_object.CurrentAnimation.Pivot = new Vector2( temp_object.CurrentAnimation.Width / 2, 
                                                                      temp_object.CurrentAnimation.Height / 2);
                    temp_object.CurrentAnimation.Rotation = MathHelper.ToRadians( tile_orientation );
                    // The layer is one less than the file's value, so a tile without a layer
                    // attribute ends up on layer -1.
                    temp_object.CurrentAnimation.Layer = tile_depth-1;

                    // Flip is reset before the checks so that a reused slot does not keep an
                    // earlier flip. Both words may appear and are matched in any case, e.g.
                    // "Horizontal vertical" sets both flags.
                    temp_object.CurrentAnimation.Flip = SpriteEffects.None;

                    temp_object.CurrentAnimation.Stop();

                    if (tile_flip.ToLower().Contains( "horizontal" ))
                    {
                        temp_object.CurrentAnimation.Flip |= SpriteEffects.FlipHorizontally;
                    }
                    if (tile_flip.ToLower().Contains( "vertical" ))
                    {
                        temp_object.CurrentAnimation.Flip |= SpriteEffects.FlipVertically;
                    }

                    // Scale grows by RenderScale/100 whenever RenderScale is not 1, e.g.
                    // RenderScale 2 gives 1.02 and 0.5 gives 1.005.
                    temp_object.CurrentAnimation.Scale = 1f;
                    if (Renderer.RenderScale != 1f)
                    {
                        temp_object.CurrentAnimation.Scale += Renderer.RenderScale / 100f;
                    }
                    
                    temp_object.Enabled = true;
                    m_free_tiles++;

                    // A name over nine characters that starts with spr_Floor also fills the next
                    // slot with the matching spr_fence sprite, at the same position and on layer
                    // -10. For example, spr_Floor2 adds spr_fence2, so such tiles use two pool
                    // entries. A name of exactly spr_Floor fails the length check and adds no
                    // fence.
                    if (tile_name.Length > 9)
                    {
                        if (tile_name.Substring( 0, 9 ) == "spr_Floor")
                        {
                            temp_object = m_scenery[m_free_tiles];
                            temp_object.X = m_scenery[m_free_tiles-1].X;
                            temp_object.Y = m_scenery[m_free_tiles-1].Y;
                            temp_object.CurrentAnimation.SetSprite( 
                                Lists.SpriteManager.Get( tile_name.Replace( "spr_Floor", "spr_fence" ) ) );
                            temp_object.CurrentAnimation.Layer = -10;
                            temp_object.Enabled = true;
                            m_free_tiles++;
                        }
                    }

                    break;
                }

                // The first load creates the background and hands it to the object manager. Later
                // loads reuse the same object and only call Clear on it, so the object manager
                // keeps the same reference.
                case "background":
                {
                    if (m_background == null)
                    {
                        m_background = new BackGround(false);
                        Lists.ObjectManager.Background = m_background;                       
                    }
                    else
                    {
                        m_background.Clear();
                    }

                    break;
                }

                case "foreground":
                {
                    if (m_foreground == null)
                    {
                        m_foreground = new BackGround(true);
                        Lists.ObjectManager.Foreground = m_foreground;
                    }
                    else
                    {
                        m_foreground.Clear();
                    }

                    break;
                }

                // Layers are added only when a background exists. A layer whose parent is anything
                // other than background goes to the foreground. Every attribute up to depth is
                // required, and a missing or unparsable one throws inside the outer try, so the
                // layer is skipped without notice. tile_x and tile_y are true only for the exact
                // lowercase text true.
                case "layer":
                {
                    if (m_background != null)
                    {
                        try
                        {
                            string sprite_name;
                            float layer_location_x;
                            float layer_location_y;
                            float layer_offset_x;
                            float layer_offset_y;
                            float layer_scroll_x;
                            float layer_scroll_y;
                            bool layer_tile_x;
                            bool layer_tile_y;
                            float layer_depth;
                            BackGround temp_background;

                            sprite_name = Node.Attribute( "sprite_name" ).Value;
                            layer_location_x = float.Parse( Node.Attribute( "x" ).Value );
                            layer_location_y = float.Parse( Node.Attribute( "y" ).Value );
                            layer_offset_x = float.Parse( Node.Attribute( "offset_x" ).Value );
                            layer_offset_y = float.Parse( Node.Attribute( "offset_y" ).Value );
                            layer_scroll_x = float.Parse( Node.Attribute( "scroll_x" ).Value );
                            layer_scroll_y = float.Parse( Node.Attribute( "scroll_y" ).Value );
                            layer_tile_x = Node.Attribute("tile_x").Value == "true";
                            layer_tile_y = Node.Attribute("tile_y").Value == "true";
                            layer_depth = float.Parse( Node.Attribute( "depth" ).Value );
                            
                            temp_background = (Node.Parent.Name.LocalName == "background") ? m_background : m_foreground;

                            int nLayer = temp_background.AddLayer( Lists.SpriteManager.Get(sprite_name), 
                                                                   new Vector2(layer_location_x, layer_location_y), 
                                                                   new Vector2(layer_offset_x, layer_offset_y),
                                                                   new Vector2(layer_scroll_x, layer_scroll_y),
                                                                   layer_tile_x,
                                                                   layer_tile_y,
                                                                   layer_depth );

                            // The flip attribute is optional; when it is missing, the inner catch
                            // leaves the layer as AddLayer made it. Tokens apply in order, and any
                            // token other than vert or horz resets Flip to None. So "vert|horz"
                            // gives both flips, "vert|none" ends with none, and "none|vert" ends
                            // vertical.
                            try
                            {
                                string[] layer_flip;
                                layer_flip = Node.Attribute("flip").Value.Split('|');

                                foreach (string flip in layer_flip )
                                {
                                    switch (flip.ToLower())
                                    {
                                        case "vert":
                                        { 
                                            temp_background.Layers[nLayer].MainAnimation.Flip |= Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically;
                                            break;
                                        }
                                        case "horz":
                                        {
                                            temp_background.Layers[nLayer].MainAnimation.Flip |= Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                                            break;
                                        }
                                        default:
                                        {
                                            temp_background.Layers[nLayer].MainAnimation.Flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch
                            { }

                        }
                        catch
                        { }
                    }

                    break;
                }

                // Every attribute is required: id uses int.Parse and the rest use float.Parse, so
                // a missing or bad value throws out of the load. Every trigger loaded from data is
                // set to fire only once.
                case "trigger":
                {
                    int temp_trigger_id;
                    string temp_trigger_name;
                    float temp_trigger_x;
                    float temp_trigger_y;
                    float temp_trigger_width;
                    float temp_trigger_height;

                    temp_trigger_id = int.Parse( Node.Attribute( "id" ).Value );
                    temp_trigger_name = Node.Attribute( "name" ).Value;
                    temp_trigger_x = float.Parse( Node.Attribute( "x" ).Value );
                    temp_trigger_y = float.Parse( Node.Attribute( "y" ).Value );
                    temp_trigger_width = float.Parse( Node.Attribute( "width" ).Value );
                    temp_trigger_height = float.Parse( Node.Attribute( "height" ).Value );

                    m_triggers[m_free_trigger].Initialise(
                        this,
                        temp_trigger_id,
                        temp_trigger_name,
                        temp_trigger_x,
                        temp_trigger_y,
                        temp_trigger_width,
                        temp_trigger_height,
                        true );

                    // The trigger's children are containers. Grandchildren inside an events
                    // element become events, in file order. A condition element inside any other
                    // container sets the trigger's condition from its first two attributes by
                    // position, type then value. With several conditions the last one read wins,
                    // since AddCondition overwrites.
                    if (Node.Elements().Count() > 0)
                    {
                        foreach (XElement node in Node.Elements())
                        {
                            foreach (XElement child_node in node.Elements())
                            {
                                if (child_node.Parent.Name.LocalName == "events"
                                    && child_node.NodeType != System.Xml.XmlNodeType.Comment)
                                {
                                    // Event is a struct, so it is passed by ref for LoadEvent to
                                    // fill and is then copied into the trigger's list.
                                    Trigger.Event temp_event = new Trigger.Event();
                                    LoadEvent(temp_trigger_id, child_node, ref temp_event);
                                    m_triggers[m_free_trigger].AddEvent(temp_event);
                                }
                                else if (child_node.Name.LocalName == "condition")
                                {
                                    string type = child_node.Attributes().ElementAt(0).Value;
                                    string value = child_node.Attributes().ElementAt(1).Value;
                                    m_triggers[m_free_trigger].AddCondition(type, value);
                                }
                            }
                        }
                    }
                    m_free_trigger++;

                    break;
                }
            }
        }      

        /// <summary>
        /// The base creates no actors and returns null. Actor entries are kept only when a subclass
        /// returns an object for the given type and params.
        /// </summary>
        public virtual Actor LoadActor(string Name, string Type, string Params)
        {            
            return null;
        }    

        /// <summary>
        /// Starts an actor that is already loaded with new params. The name must be a key in
        /// m_loaded_actors, or the lookup throws KeyNotFoundException.
        /// </summary>
        protected void SpawnEnemy(string Name, string Params)
        {
            m_loaded_actors[Name].Initialise(Params);
        }

        public string Name { get { return m_name; } }
        public string Note { get { return m_note; } }
        public int Height { get { return m_height; } }
        public int Width { get { return m_width; } }
        public string DataSource {get { return m_data_source; } }

        /// <summary>
        /// Setting this does not change the object manager's Background, which LoadElement set when
        /// it created one.
        /// </summary>
        public BackGround Background { 
            get { return m_background; } 
            set
            {
                m_background = value;
            }
        }
       
        public bool Done
        {
            get { return m_done; }
            set 
            { 
                m_done = value;
            }
        }

        /// <summary>
        /// Disables every pooled object and resets all free counters before loading, so the file
        /// fills each pool from index 0 and anything it does not use stays disabled. With a null
        /// uri nothing is loaded, but the camera still gets the current Width and Height, which are
        /// then those of the previous load or 0. Lists.CameraManager.m_active must be set before
        /// this call.
        /// </summary>
        public virtual void Initialise( string LevelDataUri )
        {
            m_data_source = LevelDataUri;
            FreeSurfaces();
            FreeTriggers();
            FreeTiles();
            FreeActors();

            if (m_data_source != null)
            {
                LoadFromStream( m_data_source );
            }            

            Lists.CameraManager.m_active.m_max_location = new Vector2(Width, Height);
            m_done = false;
        }

        /// <summary>
        /// Dispose removes the pooled objects from the object manager and empties the pool lists,
        /// so the Free calls that follow find no entries. After Unload the level has no pooled
        /// surfaces, tiles or triggers left.
        /// </summary>
        public virtual void Unload()
        {
            Dispose();
            FreeSurfaces();
            FreeTriggers();
            FreeTiles();
            FreeActors();
            m_loaded_actors.Clear();

            // The background and foreground are detached from the object manager and set to null,
            // so a following load builds new ones.
            if (m_background != null)
            {
                Lists.ObjectManager.Background = null;
                m_background.Dispose();               
                m_background = null;
            }

            if (m_foreground != null)
            {
                Lists.ObjectManager.Foreground = null;
                m_foreground.Dispose();
                m_foreground = null;
            }

            // Removes the sprite stored under m_composite's name only if SpriteManager still holds
            // one by that name.
            if (m_composite != null && Lists.SpriteManager.Contains(m_composite.Name))
            {
                Lists.SpriteManager.Remove(m_composite.Name);
            }

            // Each entry is split back into name and location for UnloadSheet. The list is then
            // emptied, so a later Unload does not unload the same sheets again.
            if (m_loaded_sheets != null)
            {
                foreach(string sheet in m_loaded_sheets)
                {
                    string[] split_sheet = sheet.Split('|');
                    Lists.SpriteManager.UnloadSheet( split_sheet[0], split_sheet[1] );
                }
                m_loaded_sheets.Clear();
            }                   
        }

        public virtual void Step( GameTime gameTime )
        {            
        }

        /// <summary>
        /// Type is the element's local name. For initialise_actor the actor attribute is required,
        /// and the second attribute by position, whatever its name, becomes Params. With only one
        /// attribute, Params keeps the value the caller passed in, which is null for a new Event.
        /// Any other type gets an empty ActorName and Params.
        /// </summary>
        public virtual void LoadEvent( int ID, XElement EventData, ref Trigger.Event Event )
        {
            Event.Type = EventData.Name.LocalName;
            Event.TriggerID = ID;

            switch (Event.Type)
            {
                case "initialise_actor":
                    {                        
                        Event.ActorName = EventData.Attribute( "actor" ).Value;

                        if (EventData.Attributes().Count() >= 2)
                        {
                            Event.Params = EventData.Attributes().ElementAt( 1 ).Value;
                        }

                        break;
                    }
                default:
                    {
                        Event.ActorName = "";
                        Event.Params = "";
                        break;
                    }
            }
        }

        /// <summary>
        /// Triggers call this for each of their events. Only initialise_actor does anything here,
        /// and its actor must be loaded or the dictionary throws KeyNotFoundException. Other event
        /// types are ignored unless a subclass overrides this.
        /// </summary>
        public virtual void HandleEvent( Trigger.Event p_event )
        {
            switch (p_event.Type)
            {
                case "initialise_actor":
                    {
                        m_loaded_actors[p_event.ActorName].Initialise( p_event.Params );
                        break;
                    }
            }
        }

        public List<Surface> Surfaces
        {
            get { return m_surfaces; }
        }

        /// <summary>
        /// Replacing the dictionary also sets m_free_actors to its size. The object manager
        /// registrations of the old and new actors are left as they were.
        /// </summary>
        public Dictionary<string, Actor> Actors
        {
            get { return m_loaded_actors; }
            set 
            { 
                m_loaded_actors = value;
                m_free_actors = m_loaded_actors.Count;
            }
        }

        /// <summary>
        /// Disables entries but keeps them in the pool and still registered, and resets the
        /// next-free index to 0 so the next load reuses them from the start.
        /// </summary>
        public void FreeSurfaces()
        {
            for( int i = 0; i < m_surfaces.Count; i++ )
            {
                m_surfaces[i].Enabled = false;
            }
            m_free_surface = 0;
        }

        public void FreeTriggers()
        {
	        for( int i = 0; i < m_triggers.Count; i++ )
	        {
		        m_triggers[i].Enabled = false;
	        }
	        m_free_trigger = 0;
        }

        public void FreeTiles()
        {
            for (int i = 0; i < m_scenery.Count; i++)
            {
                m_scenery[i].Enabled = false;
            }
            m_free_tiles = 0;
        }

        /// <summary>
        /// Actors stay in the dictionary and in the object manager; only Enabled is cleared. On a
        /// reload, LoadNode replaces actors that have the same name.
        /// </summary>
        public void FreeActors()
        {
            for (int i = 0; i < m_loaded_actors.Values.Count; i++)
            {
                m_loaded_actors.ElementAt( i ).Value.Enabled = false;
            }
            m_free_actors = 0;
        }
    }
}
