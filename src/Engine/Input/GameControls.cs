using Microsoft.Xna.Framework;
using Engine.Utilities;

namespace Engine.Input
{
    /// <summary>
    /// Marks a class as a definer of an entry in the StateManager.
    /// </summary>
    public abstract class GameControls
    {
        #region setup

        protected GameControls() : base()
        {   
        }
        #endregion

        /// <summary>
        /// Defines each valid functional entry in the game.
        /// </summary>
        public enum Controls
        {
            /// <summary>
            /// Games are meant to declare their own controls; this placeholder is the only entry
            /// here.
            /// </summary>
            NOT_IMPLEMENTED = 0
        };
    }
}
