/*
 * Declares input reading from an InputDevice plus an Enabled switch.
 */
using Microsoft.Xna.Framework;

namespace Engine.Input
{
    public interface IControllable
    {
        void GetInput(InputDevice Controller);

        bool Enabled { get; set; }
    }
}
