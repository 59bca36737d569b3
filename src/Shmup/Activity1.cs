/*
 * Starts the game on Android. On creation it fixes the thread culture, calls the base setup and
 * registers itself as the framework's activity, then builds the game, shows its window as the
 * content and runs it.
 */
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Microsoft.Xna.Framework;
using System.Globalization;

using Engine;
using Shmup.Classes;
using Shmup.Classes.Mob;
using Shmup.Classes.Pickup;
using Shmup.Classes.Player;
using Shmup.Classes.Player.Weapon;
using Shmup.Classes.Boss;
using Shmup.Classes.Boss.Attack;
using Shmup.Game;
using Shmup.Classes.Game.Level;
using Shmup.Classes.Input;

namespace Shmup
{
    /// <summary>
    /// Declaring orientation and keyboard changes means Android hands those to the running activity
    /// instead of recreating it.
    /// </summary>
    [Activity(Label = "Soul Grinder", MainLauncher = true,
        Icon = "@drawable/icon", Theme = "@style/Theme.Splash",
        AlwaysRetainTaskState = true, LaunchMode = LaunchMode.SingleInstance,
        ScreenOrientation = ScreenOrientation.SensorLandscape,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard
        | ConfigChanges.KeyboardHidden)]
    [IntentFilter(new[] { "android.intent.action.MAIN" }, Categories = new[]
    { "android.intent.category.LAUNCHER", "tv.ouya.intent.category.GAME" })]
    public class Activity1 : Microsoft.Xna.Framework.AndroidGameActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Set before the game is created so culture-sensitive parsing, such as the
            // double.Parse and int.Parse of sprite XML attributes, reads numbers the same way on
            // every device locale.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            base.OnCreate(bundle);
            Microsoft.Xna.Framework.Game.Activity = this;
            var g = new Shmup.Game.Game1();
            SetContentView(g.Window);
            g.Run();
        }
    }
}
