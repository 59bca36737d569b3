/*
 * Returns a short message in capitals for a source name such as an enemy type. GetInsult maps the
 * name to one of the per-source pickers and sometimes throws the name away so the general pool is
 * used instead. Names it does not know also go to the general pool. Each picker draws n from
 * RandomNumber.GetInt with an upper bound equal to its number of case labels, then returns that
 * case's line in mixed case.
 */
using System;
using System.Linq;
using Engine.Utilities;

namespace Shmup.Game
{
    static class Insults
    {
        /// <summary>
        /// Source is compared exactly and case-sensitively with the case labels below. "zombie" in
        /// lower case, for example, gets a general line.
        /// </summary>
        public static string GetInsult(string Source)
        {
            // Every branch of the switch, default included, assigns this exactly once.
            string _insult = null;

            // A draw of 0 clears Source, which sends it to the default branch. Known sources
            // therefore sometimes get a general line instead of their own.
            if (RandomNumber.GetInt(0, 4) == 0)
            {
                Source = "";
            }

            switch(Source)
            {
                case "Zombie":
                    _insult = GetZombieInsult();
                    break;
                case "Skull":
                    _insult = GetSkullInsult();
                    break;
                case "Surface":
                    _insult = GetSurfaceInsult();
                    break;
                case "Snake":
                    _insult = GetSnakeInsult();
                    break;
                case "Flames":
                    _insult = GetFlamesInsult();
                    break;
                case "Bat":
                // Bat and BatBlast share one pool, as do the Turret, Drone and Crab pairs below,
                // so an enemy and its projectile draw from the same lines.
                case "BatBlast":
                    _insult = GetBatInsult();
                    break;
                case "Turret":
                case "TurretBlast":
                    _insult = GetTurretInsult();
                    break;
                case "Drone":
                case "DroneBlast":
                    _insult = GetDroneInsult();
                    break;
                case "Crab":
                case "CrabBomb":
                    _insult = GetCrabInsult();
                    break;
                case "Squid":
                    _insult = GetSquidInsult();
                    break;
                case "Saw":
                    _insult = GetSawInsult();
                    break;
                case "Android":
                    _insult = GetAndroidInsult();
                    break;
                case "Crusher":
                    _insult = GetCrusherInsult();
                    break;
                case "Bike":
                    _insult = GetBikeInsult();
                    break;
                case "Gunner":
                    _insult = GetGunnerInsult();
                    break;
                case "Chopper":
                    _insult = GetChopperInsult();
                    break;
                case "Imro":
                    _insult = GetImroInsult();
                    break;
                case "Mine":
                    _insult = GetMineInsult();
                    break;
                case "Mortarmer":
                    _insult = GetMortarmerInsult();
                    break;
                case "Punk":
                    _insult = GetPunkInsult();
                    break;
                case "SoulGrinder":
                    _insult = GetSoulGrinderInsult();
                    break;
                // Empty, null and unrecognised sources all end up here.
                default:
                    _insult = GetGeneralInsult();
                    break;
            }

            // The pickers return mixed-case text, and uppercasing here gives every caller
            // capitals. For example, "You're dinner now" comes back as "YOU'RE DINNER NOW".
            return _insult.ToUpper();
        }

        static string GetZombieInsult()
        {
            // Six case labels, 0 to 5, each with its own line. Case 5 also works as a tip that
            // zombies cannot be hurt while digging out.
            int n = RandomNumber.GetInt(0, 6);
            string _insult = null;

            switch(n)
            {
                case 0:
                    _insult = "You're dinner now";
                    break;
                case 1:
                    _insult = "Who knew that little zombie had it in him?";
                    break;
                case 2:
                    _insult = "It's okay. That zombie has a family to feed anyway";
                    break;
                case 3:
                    _insult = "Zombies ate your neighbours... and your face";
                    break;
                case 4:
                    _insult = "Hope your life insurance covers Zombie attacks!";
                    break;
                case 5:
                    _insult = "Zombies are invulnerable while digging out.";
                    break;
            }

            return _insult;
        }

        static string GetSkullInsult()
        {
            // Four case labels, 0 to 3. Case 3 tells the player that skulls from the left come
            // around again; the other cases are jokes.
            int n = RandomNumber.GetInt(0, 4);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Don't lose your hea- Oh wait";
                    break;
                case 1:
                    _insult = "In Soviet Russia, head shoots YOU... I'm sorry";
                    break;
                case 2:
                    _insult = "PROTIP: Skulls never lose at Chicken";
                    break;
                case 3:
                    _insult = "Skulls coming from the left will come around again";
                    break;
            }

            return _insult;
        }

        static string GetSnakeInsult()
        {
            // Four case labels, 0 to 3, one line each. n = 3 returns the line that repeats the
            // word snake.
            int n = RandomNumber.GetInt(0, 4);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "You were barely an appetiser";
                    break;
                case 1:
                    _insult = "Giant chomping jaws of death are a bad thing";
                    break;
                case 2:
                    _insult = "You gave him indegestion for a week";
                    break;
                case 3:
                    _insult = "SNAKE? SNAKE?! SNAAAAAAAAKE!";
                    break;
            }

            return _insult;
        }

        static string GetSurfaceInsult()
        {
            // Five case labels, 0 to 4, one line each, all about flying into walls. n = 2 returns
            // "Who put that wall there?!".
            int n = RandomNumber.GetInt(0, 5);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Stop polishing the wall with your face!";
                    break;
                case 1:
                    _insult = "Were you going to chew your way through that wall?";
                    break;
                case 2:
                    _insult = "Who put that wall there?!";
                    break;
                case 3:
                    _insult = "By the way, don't fly into walls";
                    break;
                case 4:
                    _insult = "Smooth flying, Fox!";
                    break;
            }

            return _insult;
        }

        static string GetFlamesInsult()
        {
            // Four case labels, 0 to 3. Case 0 holds the practical advice of using the boost to
            // avoid the flames.
            int n = RandomNumber.GetInt(0, 4);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Use the boost to avoid the flames";
                    break;
                case 1:
                    _insult = "Not the best way to get a tan!";
                    break;
                case 2:
                    _insult = "You look a bit hot under the collar... and everywhere";
                    break;
                case 3:
                    _insult = "So spice!";
                    break;
            }

            return _insult;
        }

        static string GetBatInsult()
        {
            // Only two case labels, 0 and 1. Both Bat and BatBlast sources end up here.
            int n = RandomNumber.GetInt(0, 2);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Batter luck next time";
                    break;
                case 1:
                    _insult = "Bat to the bone";
                    break;
            }

            return _insult;
        }

        static string GetCrabInsult()
        {
            // Two case labels. Case 0 tells the player to shoot the crab before it explodes, and
            // CrabBomb shares this pool.
            int n = RandomNumber.GetInt(0, 2);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Shoot the crab before it explodes";
                    break;
                case 1:
                    _insult = "Ahh giant enemy crab!";
                    break;
            }

            return _insult;
        }

        static string GetTurretInsult()
        {
            // Four case labels, 0 to 3. Case 0 is a timing tip and the rest are jokes; TurretBlast
            // also draws from this pool.
            int n = RandomNumber.GetInt(0, 4);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Choose your timing to avoid the turrets";
                    break;
                case 1:
                    _insult = "Frickin' Laser Beams!";
                    break;
                case 2:
                    _insult = "Why do jerks always weaponize electricity?!";
                    break;
                case 3:
                    _insult = "Well at least you're fully charged...";
                    break;
            }

            return _insult;
        }

        static string GetSquidInsult()
        {
            // Four case labels, 0 to 3, one line each, and no case doubles as a tip.
            int n = RandomNumber.GetInt(0, 4);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Talk about a screw attack...";
                    break;
                case 1:
                    _insult = "OUCH! I'll never be mean to a screw again";
                    break;
                case 2:
                    _insult = "You know the drill. It's the thing in your face";
                    break;
                case 3:
                    _insult = "FALCON PAUNCH!";
                    break;
            }

            return _insult;
        }

        static string GetDroneInsult()
        {
            // Three case labels, 0 to 2. Case 0 suggests not meeting the wasps head on, and
            // DroneBlast shares the pool.
            int n = RandomNumber.GetInt(0, 3);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "You don't always need to tackle the wasps head on.";
                    break;
                case 1:
                    _insult = "No! Not the bees! They're in my eyes! AAGH!";
                    break;
                case 2:
                    _insult = "You're gonna need a bigger fly swatter";
                    break;
            }

            return _insult;
        }

        static string GetSawInsult()
        {
            // Three case labels, 0 to 2, one line each. Case 0 compares saws to walls.
            int n = RandomNumber.GetInt(0, 3);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Saws are just like walls, except they hate you";
                    break;
                case 1:
                    _insult = "What is it with video games and saws anyway?";
                    break;
                case 2:
                    _insult = "It could be worse, you could be chained to a toilet";
                    break;
            }

            return _insult;
        }

        static string GetAndroidInsult()
        {
            // Three case labels, 0 to 2. Case 0 is the tip to keep shooting it in the face.
            int n = RandomNumber.GetInt(0, 3);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Keep shooting him in the face if you want to live";
                    break;
                case 1:
                    _insult = "Terminated!";
                    break;
                case 2:
                    _insult = "He'll be back...";
                    break;
            }

            return _insult;
        }

        static string GetCrusherInsult()
        {
            // Two case labels, 0 and 1, one line each.
            int n = RandomNumber.GetInt(0, 2);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "I hope you brought syrup, pancake";
                    break;
                case 1:
                    _insult = "Ick... probably shouldn't have gone back for your hat";
                    break;
            }

            return _insult;
        }

        static string GetBikeInsult()
        {
            // Cases 0 and 1 share the first line. Of the three labelled values, two give the tip
            // that bikes cannot be damaged, so it is the likelier pick.
            int n = RandomNumber.GetInt(0, 3);
            string _insult = null;

            switch (n)
            {
                case 0:
                case 1:
                    _insult = "Bikes are impervious to damage";
                    break;
                case 2:
                    _insult = "Quick, get his license plate!";
                    break;
            }

            return _insult;
        }

        static string GetGunnerInsult()
        {
            // Two case labels, 0 and 1, one line each.
            int n = RandomNumber.GetInt(0, 2);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "PEW PEW PEW";
                    break;
                case 1:
                    _insult = "Yeah you better run!";
                    break;
            }

            return _insult;
        }

        static string GetChopperInsult()
        {
            // Two case labels, 0 and 1, one line each.
            int n = RandomNumber.GetInt(0, 2);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "GET AWAY FROM THA CHOPPAH!";
                    break;
                case 1:
                    _insult = "Where the heck did they get a chopper?!";
                    break;
            }

            return _insult;
        }

        static string GetImroInsult()
        {
            // Two case labels, 0 and 1, one line each.
            int n = RandomNumber.GetInt(0, 2);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "This town ain't big enough for the both of us...";
                    break;
                case 1:
                    _insult = "How's that taste of your own medicine, huh?";
                    break;
            }

            return _insult;
        }

        static string GetMineInsult()
        {
            // An upper bound of 1 and a single case 0: this pool has just one line.
            int n = RandomNumber.GetInt(0, 1);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "MINE EYES!!";
                    break;
            }

            return _insult;
        }

        static string GetMortarmerInsult()
        {
            // Like the mine pool, this has only case 0 and so only one line.
            int n = RandomNumber.GetInt(0, 1);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "It's a mortar of life and death.";
                    break;
            }

            return _insult;
        }

        static string GetPunkInsult()
        {
            // Two case labels, 0 and 1, one line each.
            int n = RandomNumber.GetInt(0, 2);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Entirely justified in feeling lucky then...";
                    break;
                case 1:
                    _insult = "He probably fell to his death so... moral victory?";
                    break;
            }

            return _insult;
        }

        static string GetSoulGrinderInsult()
        {
            // Five case labels, 0 to 4, one line each. Together with the surface pool it is the
            // largest per-source pool after the zombie one.
            int n = RandomNumber.GetInt(0, 5);
            string _insult = null;

            switch (n)
            {
                case 0:
                    _insult = "Now the world is doomed! Good job!";
                    break;
                case 1:
                    _insult = "He doesn't need arms to whip your butt!?";
                    break;
                case 2:
                    _insult = "His breath is the least of your worries.";
                    break;
                case 3:
                    _insult = "Maybe he's just has a thorn in his foot?";
                    break;
                case 4:
                    _insult = "Don't suppose you have a giant nail file there?";
                    break;
            }

            return _insult;
        }

        static string GetGeneralInsult()
        {
            // Eight case labels, 0 to 7. Cases 0, 1 and 2 share the shop hint, so it covers three
            // of the eight values and comes up more often than any other general line.
            int n = RandomNumber.GetInt(0, 8);
            string _insult = null;

            switch (n)
            {
                case 0:
                case 1:
                case 2:
                    _insult = "Having trouble? Try buying powerups from the shop.";
                    break;
                case 3:
                    _insult = "Heroes never give into the night!";
                    break;
                case 4:
                    _insult = "Rip it up and start again";
                    break;
                case 5:
                    _insult = "Beleive in your own justice!";
                    break;
                case 6:
                    _insult = "GO! GO! GO! GO!";
                    break;
                case 7:
                    _insult = "Time for the Konami code?";
                    break;
            }

            return _insult;
        }
    }
}
