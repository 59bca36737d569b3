/*
 * Plays all sixteen levels of worlds one and two with the player invulnerable and passing through
 * walls, while fire is held. It records the type name of every enabled enemy each frame. After
 * each level end, it moves to the next level, and to world two through the level select. At the
 * end it checks that each listed enemy type appeared and that the save holds four worlds.
 */
using System.Collections.Generic;
using System.Reflection;
using Engine.Lists;
using Engine.Objects;
using Shmup.Game;
using Shmup.Game.Actors.Enemies;
using Xunit;

namespace Shmup.Tests
{
    [Collection("Game")]
    public class WorldTests
    {
        [Fact]
        public void EveryLevelOfWorldsOneAndTwoBringsOnItsEnemiesAndEnds()
        {
            SaveGameData save = GameDriver.MakeSave(8, 8, 8);
            // With the current world set to 1, the level select opens on ROBOT FACTORY, as the
            // assert checks.
            save.m_current_world = 1;
            GameDriver.WriteSave("Console", save);
            GameDriver.ToTitle();
            GameDriver.ToLevelSelect();
            Assert.Equal("ROBOT FACTORY", GameDriver.ShownGuiWith("txt_World_Name").GetText("txt_World_Name").GetValue());
            GameDriver.Choose("btn_0");

            HashSet<string> seen = new HashSet<string>();
            // The setting is a private static field, so it is set through reflection; the finally
            // block sets it back so other tests in the collection are not affected.
            FieldInfo invulnerable = typeof(VariableSettings).GetField("m_player_invulnerable", BindingFlags.Static | BindingFlags.NonPublic);
            invulnerable.SetValue(null, true);
            try
            {
                for (int level = 0; level < 16; level++)
                {
                    // The level index becomes the shown name: 0 gives "2-1", 7 gives "2-8", 8
                    // gives "3-1" and 15 gives "3-8".
                    string name = (2 + level / 8) + "-" + (1 + level % 8);
                    GameDriver.Until(() => GuiManager.Get("gui_LevelIntro") != null && GuiManager.Get("gui_LevelIntro").GetText("txt_Level_Name").GetValue() == "LEVEL " + name, 600, "level " + name);

                    // Flying on, shooting, the level runs to its end; what it brings on is noted. As
                    // with the invulnerable setting, walls do not stop this player.
                    ((Shmup.Game.Actors.Player)ObjectManager.GetObject("obj_Player")).MoveThroughSurfaces = true;
                    OuyaController.SetButton(OuyaController.ButtonA, true);
                    // Each level gets at most 6000 frames; if the end screen has not shown by
                    // then, the assert below fails with the player's death source and location.
                    for (int frame = 0; frame < 6000 && !GuiManager.Get("gui_LevelEnd").Enabled; frame++)
                    {
                        foreach (GameObject obj in ObjectManager.Objects)
                        {
                            if (obj is Enemy && obj.Enabled)
                                seen.Add(obj.GetType().Name);
                        }
                        // Only every tenth frame (0, 10, 20 and so on) is drawn; the rest are
                        // updated without drawing.
                        if (frame % 10 != 0)
                            GameDriver.Game.SuppressDraw();
                        GameDriver.Frame();
                    }
                    OuyaController.SetButton(OuyaController.ButtonA, false);
                    Shmup.Game.Actors.Player player = (Shmup.Game.Actors.Player)ObjectManager.GetObject("obj_Player");
                    Assert.True(GuiManager.Get("gui_LevelEnd").Enabled, "level " + name + " ends; the player died of " + player.DeathSource + " at " + player.Location);
                    GameDriver.Frames(4);
                    // The press on the end screen comes before choosing the next-level button.
                    GameDriver.Press(OuyaController.ButtonA);
                    GameDriver.Choose("btn_Button_Next_Level");

                    // Next after a world's last level goes back to the level select, which opens
                    // on the next world.
                    if (level == 7)
                    {
                        // Level index 7 is the last of the first world, so the next level starts
                        // from the level select on THE CITY.
                        GameDriver.Until(() => GameDriver.ShownGuiWith("txt_World_Name") != null, 600, "the level select");
                        GameDriver.Until(() => GameDriver.ShownGuiWith("txt_World_Name").GetText("txt_World_Name").GetValue() == "THE CITY", 300, "world 2");
                        GameDriver.Frames(60);
                        GameDriver.Choose("btn_0");
                    }
                }
                GameDriver.Until(() => GameDriver.ShownGuiWith("txt_World_Name") != null, 600, "the level select");
            }
            finally
            {
                // This runs even when an assert fails, so the fire button is released and
                // invulnerability is cleared for the tests that follow.
                OuyaController.SetButton(OuyaController.ButtonA, false);
                invulnerable.SetValue(null, false);
            }

            // Every name here must have been seen as an enabled Enemy at least once across the
            // sixteen levels.
            string[] types = { "Drone", "Squid", "Turret", "Crab", "Saw", "Crusher", "Android", "Mortimer", "Brick",
                "TNT", "Hanger", "Punk", "Imro", "Mine", "Gunner", "Chopper", "Bike" };
            foreach (string type in types)
                Assert.Contains(type, seen);

            // After the last level of world 2 the boss's world opens.
            SaveGameData after = GameDriver.ReadSave<SaveGameData>("Console.sav");
            Assert.Equal(4, after.worlds.Count);
        }
    }
}
