using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Engine.Physics;
using Engine.Objects;

namespace Engine.Lists
{
    /// <summary>
    /// Manages objects and contains the main update loop for scene objects. Features a dual-add and
    /// remove buffer to allow smooth add/removes during update.
    /// </summary>
    public class ObjectManager
    {
#region Members
        // container for game objects
        protected static List<GameObject> m_objects = new List<GameObject>();

        // container for objects to add
        protected static List<GameObject> m_to_add = new List<GameObject>();

        // and to remove
        protected static List<GameObject> m_to_remove = new List<GameObject>();

        // container for only actors
        protected static List<Actor> m_actors = new List<Actor>();

        // dirty flag for sorting objects
        private static bool m_need_sort = false;
        
        // background and foreground layers
        protected static BackGround m_foreground = null;
        /// <summary>
        /// Optional layers stepped before the scene objects each frame.
        /// </summary>
        protected static BackGround m_background = null;
#endregion

#region Methods
        /// <summary>
        /// Add an object to the container.
        /// </summary>
        /// <param name="Obj">GameObject to add.</param>
        /// <returns>1 on success and -1 on failure.</returns> 
        public static int Add(GameObject Obj)
        {
            // Adds are buffered in m_to_add and only join m_objects on the next Update.
            int i = 0;

            //check for existence by id
            for (i = 0; i < m_objects.Count; i++)
            {
                // Only m_objects is checked, so an object still waiting in m_to_add can be queued
                // twice.
                if (Obj.ID == m_objects[i].ID)
                {
                    return -1;
                }

                GameObject stored_obj = m_objects[i];

                //we are not allowing duplicate named objects.
                if (Obj.Name == stored_obj.Name && !m_to_remove.Contains(stored_obj))
                {
                    return -1;
                }
            }

            //add any attached children
            for (i = 0; i < Obj.Children.Count; i++)
            {
                // Children are queued before their parent, and a child failing the checks does not
                // stop the parent.
                Add(Obj.Children[i]);
            }

            //add it
            m_to_add.Add(Obj);
            return 1;
        }

        /// <summary>
        /// Remove an object from the container.
        /// </summary>
        /// <param name="Obj">The object to remove.</param>
        /// <returns>1 on success and -1 if the object is null.</returns>
        public static int Remove(GameObject Obj)
        {
            // A null object returns -1.
            if (Obj != null)
            {
                //delete children
                for (int i = 0; i < Obj.Children.Count; i++)
                {
                    GameObject child = Obj.Children[i];
                    // Children are removed recursively and disposed as each one is handled.
                    Remove(child);

                    child.Dispose();
                }

                //attachments automatically die with the master
                Obj.Dispose();

                //remove
                m_to_add.Remove(Obj);
                m_to_remove.Add(Obj);

                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Gets an object by index.
        /// </summary>
        /// <param name="Index">The index to get.</param>
        /// <returns>A GameObject or null if no match.</returns>
        public static GameObject GetObject(int Index)
        {
            if (Index >= 0 && Index < m_objects.Count)
            {
                return m_objects[Index];
            }

            return null;
        }

        /// <summary>
        /// Get an object by name.
        /// </summary>
        /// <param name="Name">Name of object to get.</param>
        /// <returns>A GameObject or null if no match.</returns>
        public static GameObject GetObject(string Name)
        {
            for (int i = 0; i < m_objects.Count; i++)
            {
                // Live objects are searched before pending adds, so a live object wins over a
                // queued one with the same name.
                GameObject obj = m_objects[i];
                if (obj.Name == Name)
                {
                    return obj;
                }
            }

            for (int i = 0; i < m_to_add.Count; i++)
            {
                GameObject obj = m_to_add[i];
                if (obj.Name == Name)
                {
                    return obj;
                }
            }

            return null;
        }
#endregion

#region Properties
        /// <summary>
        /// Get the objects list.
        /// </summary>
        public static List<GameObject> Objects
        {
            // Returns the live list itself; changing it during Update bypasses the buffers.
            get { return m_objects; }
        }

        public static BackGround Background
        {
            get { return m_background; }
            set { m_background = value; }
        }

        public static BackGround Foreground
        {
            get { return m_foreground; }
            set { m_foreground = value; }
        }

        /// <summary>
        /// Check if the object container needs sorting.
        /// </summary>
        public static bool NeedSort
        {
            // Set it to true to re-sort by layer at the start of the next Update.
            get { return m_need_sort; }
            set { m_need_sort = value; }
        }
#endregion

#region Update
        /// <summary>
        /// Update all objects in the container.
        /// </summary>
        /// <param name="gameTime">The elapsed time since last update.</param>
        public static void Update(GameTime gameTime)
        {
            //handle removals
            for (int i = 0; i < m_to_remove.Count; i++)
            {
                GameObject obj = m_to_remove[i];
                m_objects.Remove(obj);

                //remove from actors list
                if(obj.BasicType != GameObject.BasicTypes.Object)
                    m_actors.Remove((Actor)obj);
            }
            m_to_remove.Clear();

            //handle additions
            for (int i = 0; i < m_to_add.Count; i++)
            {
                GameObject obj = m_to_add[i];
                m_objects.Add(obj);

                //add to actors list
                if (obj.BasicType != GameObject.BasicTypes.Object)
                    m_actors.Add((Actor)obj);
            }
            m_to_add.Clear();

            //optionally sort objects
            if (m_need_sort)
            {
                // List.Sort is not stable, so objects on the same layer can change order.
                m_objects.Sort(CompareObjectLayer);
                m_need_sort = false;
            }

            //update bkgr
            if(Background != null)
                Background.Step(gameTime);

            //update fgr
            if(Foreground != null)
                Foreground.Step(gameTime);

            //call step on all game objects
            for (int i = 0; i < m_objects.Count; i++)
            {
                GameObject obj = m_objects[i];
                if (obj.Enabled)
                {
                    obj.Step(gameTime);
                }
            }

            //update collisions
            for (int i = 0; i < m_actors.Count; i++)
            {
                Actor act = m_actors[i];
                if (act.Enabled && act.m_get_collisions)
                {
                    // Every actor is tested against the whole actor list, itself included.
                    GetCollisions(act);
                }
            }

            for (int i = 0; i < m_actors.Count; i++)
            {
                Actor act = m_actors[i];
                if (act.Enabled)
                {
                    act.DoCollisions();
                }
            }
        }
        /// <summary>
        /// Orders by current animation layer, lowest first.
        /// </summary>
        private static int CompareObjectLayer(GameObject Obj1, GameObject Obj2)
        {
            if (Obj1.CurrentAnimation.Layer == Obj2.CurrentAnimation.Layer)
            {
                return 0;
            }
            else if (Obj1.CurrentAnimation.Layer < Obj2.CurrentAnimation.Layer)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
#endregion

#region Cleanup
        /// <summary>
        /// Dispose of the container's objects.
        /// </summary>
        public static void Dispose()
        {
            if(m_background != null)
                m_background = null;

            if(m_foreground != null)
                m_foreground = null;

            // The lists stay, emptied with their pending adds and removes, so the next scene can
            // add objects at once.
            m_objects.Clear();
            m_to_add.Clear();
            m_to_remove.Clear();
            m_actors.Clear();
        }
#endregion

        /// <summary>
        /// For collision detection.
        /// </summary>
        public static void GetCollisions(Actor ActorCheck)
        {
            //call GetCollisions for each object in m_actors against ActorCheck       
            for (int i = 0; i < m_actors.Count; i++)
            {
                Physics.Physics.GetActorCollisions(ActorCheck, m_actors[i]);
            }
        }
    }
}
