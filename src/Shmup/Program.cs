using System.Globalization;
using System.Threading;

namespace Shmup
{
    /// <summary>
    /// The desktop start: does what the Ouya's Activity1.OnCreate does, with the controller
    /// stand-in attached first.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Atlas numbers use a full stop as the decimal separator, whatever the machine's locale.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            using (var game = new Shmup.Game.Game1())
            {
                OuyaController.Attach(game);
                game.Run();
            }
        }
    }
}
