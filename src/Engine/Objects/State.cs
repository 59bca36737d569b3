using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Engine.Objects
{
    /// <summary>
    /// This is a definition of the State class
    /// </summary>
    public class State
    {
        //----- Class Attributes
        protected int           m_id;
        protected string        m_name;
        protected bool          m_running;

        protected static int    sm_id_count = 0;

        protected ContentManager m_state_content;
        
        /// <summary>
        /// Accessor for the Content Manger for the state
        /// </summary>
        public ContentManager Content
        {
            get { return m_state_content; }
        }

        //---- Class Constructors and Deconstructor
        public State(string Name)
        {
            m_name = Name;
            // Ids come from a counter shared by all states and are never reused: the first State
            // built gets 0, the next 1, and so on.
            m_id = sm_id_count++;
            m_running = true;

            /** Main Content Manager for the state **/
            m_state_content = new ContentManager(Core.GameRef.Content.ServiceProvider);
            // Each state has its own manager on the game's services, so Unload frees only what
            // this state loaded; asset names are relative to "Content".
            m_state_content.RootDirectory = "Content";
        }

        ~State()
        {
        }
        
        // Accessors
        public int ID
        {
            get { return m_id; }
        }

        public string Name
        {
            get { return m_name; }
        }

        // Virtual Methods needed by all GameController Objects
        public virtual int Load()
        {
            return -1;
        }

        public virtual int Init(string Params)
        {
            return -1;
        }

        public virtual void GetInput()
        {
        }

        public virtual void Step(GameTime gameTime)
        {
        }

        /// <summary>
        /// Assets obtained from Content must not be used after this call.
        /// </summary>
        public virtual void Dispose()
        {
            // Dump the Content...
            m_state_content.Unload();

            // And then collect the Garbage...
            System.GC.Collect();
        }
    }
}
