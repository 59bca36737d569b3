/*
 * Loads a world definition from the XML content file for a world number, registers its sprite
 * sheets, songs, sound effects and actors with the engine's global managers, and records up to
 * nine level file paths. It then runs one reused SGLevel: GetInput and Step pass through to it
 * each frame, and Step reads the level's completion action. That action loads the next level file
 * or replays the current one; after the last level, Step unlocks the next world, saves and
 * switches to the menus. Everything registered is tracked in lists so that Unload can remove it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Engine;
using Engine.Input;
using Engine.Objects;
using Shmup.Game.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace Shmup.Game
{
    public class World
    {
        /// <summary>
        /// Content path of the world file, set by Initialise.
        /// </summary>
        protected string m_data_source;

        protected string m_name;
        protected short m_id;

        protected string m_return_message;

        /// <summary>
        /// Names of everything this world registered, kept so Unload removes exactly those; sheets
        /// are stored as 'name|location'.
        /// </summary>
        protected List<string> m_loaded_sheets;
        protected List<string> m_loaded_sfx;
        protected List<string> m_loaded_songs;
        protected Dictionary<string, Actor> m_loaded_actors;

        /// <summary>
        /// Level file paths by index in nine slots, filled from the level elements in the world
        /// file.
        /// </summary>
        protected string[] m_levels_data;

        /// <summary>
        /// The single level object reused for every level; calling Initialise on it swaps in a new
        /// level file.
        /// </summary>
        protected SGLevel m_active_level;
        protected int m_active_level_index;

        // Music
        protected string m_song;

        public World()
        {
            // construct sets up the data source and the nine level-path slots before the lists are
            // created.
            if (construct() == false) { return; }

            m_loaded_sheets = new List<string>();
            m_loaded_sfx = new List<string>();
            m_loaded_actors = new Dictionary<string, Actor>();
            m_loaded_songs = new List<string>();

            m_active_level = new SGLevel(15, 20, 10, 350);
            m_active_level_index = 0;

        }

        protected bool LoadFromStream(string WorldDataUri)
        {
            // The file is read from the app's content files through TitleContainer.
            XDocument doc = XDocument.Load(TitleContainer.OpenStream(WorldDataUri));

            m_song = null;

            // Nodes are processed in this order: songs, effects, sprites, actors, then levels. The
            // chained Element calls need world, assets and audio to exist, while a missing final
            // element is tolerated because LoadNode returns on null.
            LoadProperties(doc);

            // The world element is passed too, but its direct children are handled only if named
            // sheet, level, song or sfx, since LoadElement ignores other names.
            LoadNode(doc.Element("world"));
            LoadNode(doc.Element("world").Element("assets").Element("audio").Element("songs"));
            LoadNode(doc.Element("world").Element("assets").Element("audio").Element("effects"));
            LoadNode(doc.Element("world").Element("assets").Element("sprites"));
            LoadNode(doc.Element("world").Element("actors"));
            LoadNode(doc.Element("world").Element("levels"));

            return true;
        }

        public void GetInput(InputDevice Device)
        {
           
            m_active_level.GetInput(Device);
            
        }

        protected void LoadProperties(XDocument Doc)
        {
            XElement world = Doc.Element("world");

            // The name, song and id attributes are required: a missing one yields a null
            // Attribute, and reading Value then throws. The id must parse as a short.
            m_name = world.Attribute("name").Value;
            m_song = world.Attribute("song").Value;
            m_id = short.Parse(world.Attribute("id").Value);
        }

        protected void LoadNode(XElement Node)
        {
            if (Node == null) { return; }

            foreach (XElement element in Node.Elements())
            {
                // Every child of the actors element is treated as an actor definition, and its
                // name, params and type attributes are all read.
                if (element.Parent.Name.LocalName == "actors")
                {
                    string name = element.Attribute("name").Value;
                    string option_parms = element.Attribute("params").Value;

                    // An empty params attribute falls back to the actor's name.
                    if (option_parms == "")
                    {
                        option_parms = name;
                    }

                    Actor actor = LoadActor(name, element.Attribute("type").Value, option_parms);

                    if (actor != null)
                    {
                        // Each actor goes into this world's dictionary, keyed by name so that a
                        // duplicate name throws in Add, and into the global object manager; Unload
                        // reverses both.
                        m_loaded_actors.Add(name, actor);
                        Engine.Lists.ObjectManager.Add(actor);
                    }
                }
                else
                {
                    LoadElement(element.Name.LocalName, element, element.ToString());
                }

            }
        }

        public void LoadElement(string Name, XElement Node, string Content)
        {
            switch (Name)
            {
                case "sheet":
                    {
                        string sheet_name = Node.Attribute("sheet_name").Value;
                        string location = Node.Attribute("location").Value;

                        Engine.Lists.SpriteManager.LoadSheet(sheet_name, location);
                        // The pair is stored with a separator so that Unload can split it back for
                        // UnloadSheet.
                        m_loaded_sheets.Add(sheet_name + "|" + location);

                        break;
                    }
                case "level":
                    {
                        int index = int.Parse(Node.Attribute("index").Value);
                        string file = Node.Attribute("file").Value;

                        // The index must be 0 to 8 to fit the nine-slot array; a later level
                        // element with the same index replaces the earlier path.
                        m_levels_data[index] = file;

                        break;
                    }
                case "song":
                    {
                        string song_name = Node.Attribute("song_name").Value;
                        string location = Node.Attribute("location").Value;

                        Engine.Lists.MusicManager.New(location, song_name);
                        m_loaded_songs.Add(song_name);

                        break;
                    }
                case "sfx":
                    {
                        string sfx_name = Node.Attribute("sfx_name").Value;
                        string location = Node.Attribute("location").Value;

                        Engine.Lists.SoundManager.New(location, sfx_name);
                        m_loaded_sfx.Add(sfx_name);

                        break;
                    }
            }
        }

        public void Step(GameTime gameTime)
        {
            // The level is stepped first, so its completion action reflects this frame.
            m_active_level.Step(gameTime);
            switch (m_active_level.CompleteAction)
            {
                case SGLevel.LevelCompletionAction.Next:

                    // On Next, index 8 wraps to 0 before the increment, so a level at index 8
                    // leads to index 1. Indices 1 to 7 load the next level file, and reaching 8
                    // ends the world; for example, finishing level 7 moves to 8 and takes the end
                    // branch.
                    if (m_active_level_index == 8)
                    {
                        m_active_level_index = 0;
                    }

                    m_active_level_index++;

                    if (m_active_level_index < 8)
                    {
                        m_active_level.Initialise(m_levels_data[m_active_level_index]);
                    }
                    else
                    {
                        // The next world is unlocked only if its first level is still locked.
                        if (!SaveLoadHelper.IsLevelUnlocked(m_id + 1, 0))
                        {
                            SaveLoadHelper.UnlockNextWorld(m_id);
                        }

                        m_return_message = "Boss Alert";

                        // Progress is saved before the menus state is loaded with
                        // 'LevelSelect,Boss Alert' as its data.
                        Shmup.Game.SaveLoadHelper.SaveGameData();

                        string return_data = "LevelSelect";
                        if (m_return_message != "")
                        {
                            return_data += "," + m_return_message;
                        }
                        Engine.Lists.StateManager.LoadNew(new Shmup.Game.States.Menus("Menus"), return_data);

                        // Setting Wait means later calls to Step do not repeat the unlock, save
                        // and state load.
                        m_active_level.CompleteAction = SGLevel.LevelCompletionAction.Wait;
                    }

                    break;
                case SGLevel.LevelCompletionAction.Replay:
                    // Replay reloads the same level file from scratch.
                    m_active_level.Initialise(m_active_level.DataSource);
                    break;
            }
        }

        public virtual Actor LoadActor(string Name, string Type, string Params)
        {
            // Actor construction is delegated to the active level, so the level object must exist
            // before the world file is loaded, which the constructor ensures.
            return m_active_level.LoadActor(Name, Type, Params);
        }

        public short ID { get { return m_id; } }
        public string Name { get { return m_name; } }
        public string DataSource { get { return m_data_source; } }

        public string ReturnMessage { get { return m_return_message; } set { m_return_message = value; } }
        private bool construct()
        {
            try
            {
                m_data_source = null;

                // Nine slots for level paths, matching the indices LoadElement accepts.
                m_levels_data = new string[9];

                return true;
            }
            catch
            {
                return false;
            }
        }

        public virtual void Initialise(int World, int LevelIndex)
        {
            // For example, world 2 reads Content/Levels/2/world.lvl.
            m_data_source = "Content/Levels/" + World + "/world.lvl";

            if (m_data_source != null)
            {
                LoadFromStream(m_data_source);
            }
            // The Player camera is created here and removed in Unload.
            Engine.Lists.CameraManager.New("Player", -5500, 0);

            m_active_level_index = LevelIndex;
            // The level is initialised before Actors and WorldID are assigned. Actors is assigned
            // by reference, so the level and the world share one dictionary.
            m_active_level.Initialise(m_levels_data[m_active_level_index]);
            m_active_level.Actors = m_loaded_actors;
            m_active_level.WorldID = m_id;

            m_return_message = null;

            // Start World Music
            MediaPlayer.Play(Engine.Lists.MusicManager.Get(m_song));

            // Camera bounds come from the level's size, so they are set after the level is
            // initialised.
            Engine.Lists.CameraManager.m_active.m_max_location.X = m_active_level.Width;
            Engine.Lists.CameraManager.m_active.m_max_location.Y = m_active_level.Height;
        }

        public virtual void Unload()
        {
            // Each tracked list is null-checked, and each sheet entry is split back into name and
            // location.
            if (m_loaded_sheets != null)
            {
                foreach (string sheet in m_loaded_sheets)
                {
                    string[] split_sheet = sheet.Split('|');
                    Engine.Lists.SpriteManager.UnloadSheet(split_sheet[0], split_sheet[1]);
                }
                m_loaded_sheets.Clear();
            }

            // Unload SFX
            if (m_loaded_sfx != null)
            {
                foreach (string sfx in m_loaded_sfx)
                {
                    Engine.Lists.SoundManager.Remove(sfx);
                }
                m_loaded_sfx.Clear();
            }

            // Remove All Level Actors
            for (int i = 0; i < m_loaded_actors.Values.Count; i++)
            {
                // Each loaded actor is removed from the global object manager before the shared
                // dictionary is cleared.
                Actor actor = m_loaded_actors.ElementAt(i).Value;
                Engine.Lists.ObjectManager.Remove(actor);
            }
            m_loaded_actors.Clear();

            // Stop Playing Music and Remove
            if (m_song != null)
            {
                // Playback is stopped only if a song was named.
                MediaPlayer.Stop();
            }

            if (m_loaded_songs != null)
            {
                foreach (string song in m_loaded_songs)
                {
                    Engine.Lists.MusicManager.Remove(song);
                }

                m_loaded_songs.Clear();
            }

            m_song = null;

            // Unload Level Specifics
            m_active_level.Unload();
            // The camera created in Initialise is removed after the level's own content is
            // unloaded.
            Engine.Lists.CameraManager.Remove("Player");

        }

        public Dictionary<string, Actor> Actors { get { return m_loaded_actors; } set { m_loaded_actors = value; } }

        public void RestartLevel()
        {
            // Does the same as the Replay action and reloads the current level file.
            m_active_level.Initialise(m_active_level.DataSource);
        }

    }
}
