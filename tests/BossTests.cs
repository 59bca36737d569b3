/*
 * Drives a full boss fight through the real menus with the virtual controller and then checks that
 * the win was saved and shown. Target picks which boss part to aim at each frame, and the loop
 * keeps the player level with it while fire is held. The player's invulnerability is a static game
 * setting and the controller inputs stay set until released, so the finally block clears both
 * before any assertion can fail.
 */
using System.Reflection;
using Engine.Lists;
using Shmup.Game;
using Shmup.Game.Actors;
using Shmup.Game.Actors.Enemies;
using Shmup.Game.States;
using Xunit;

namespace Shmup.Tests
{
    [Collection("Game")]
    public class BossTests
    {
        /// <summary>The lowest enabled part of the boss that bullets can hurt, or null.</summary>
        private static Engine.Objects.Actor Target()
        {
            Engine.Objects.Actor best = null;
            foreach (Engine.Objects.GameObject obj in ObjectManager.Objects)
            {
                Engine.Objects.Actor part = obj as Engine.Objects.Actor;
                // Each match overwrites best, so the part returned is the last match in
                // ObjectManager.Objects order.
                if ((part is SGHand || part is SGHead) && part.Enabled && part.HitBox.Enabled)
                    best = part;
            }
            return best;
        }

        [Fact]
        public void BeatingTheBossSavesTheMedalAndAWorldSaved()
        {
            SaveGameData save = GameDriver.MakeSave(8, 8, 8, 1);
            // World 3 is selected so the level select opens on the boss world.
            save.m_current_world = 3;
            GameDriver.WriteSave("Console", save);
            GameDriver.ToTitle();
            // This is read before the fight, so the check at the end expects exactly one more
            // saved world.
            int saved = SaveLoadHelper.Stats.WorldsSaved;
            GameDriver.ToLevelSelect();

            // World 3 on the level select has the boss button in place of the eight levels.
            Engine.Objects.GUI select = GameDriver.ShownGuiWith("txt_World_Name");
            Assert.Equal("FINAL BATTLE", select.GetText("txt_World_Name").GetValue());
            // A disabled btn_0 shows that world 3 uses the boss layout instead of the level
            // buttons.
            Assert.False(select.GetButton("btn_0").Enabled);
            GameDriver.Choose("btn_Boss");
            GameDriver.Until(() => ObjectManager.GetObject("obj_SoulGrinder") != null && ObjectManager.GetObject("obj_SoulGrinder").Enabled, 900, "the boss");
            SoulGrinder boss = (SoulGrinder)ObjectManager.GetObject("obj_SoulGrinder");
            Player player = (Player)ObjectManager.GetObject("obj_Player");

            // The game's own setting keeps the player alive; it flies at the left, level with the
            // part it shoots at, until the boss goes down.
            FieldInfo invulnerable = typeof(VariableSettings).GetField("m_player_invulnerable", BindingFlags.Static | BindingFlags.NonPublic);
            // The field is static, so SetValue takes a null target.
            invulnerable.SetValue(null, true);
            OuyaController.SetButton(OuyaController.ButtonA, true);
            OuyaController.SetButton(OuyaController.DPadLeft, true);
            // Left is held on both the d-pad and the stick, which keeps the player at the left
            // edge.
            OuyaController.SetAxis(OuyaController.AxisLeftX, -32767);
            try
            {
                // The loop ends when the state becomes Menus after the boss dies, or after 20000
                // frames.
                for (int frame = 0; frame < 20000 && !(StateManager.Active is Menus); frame++)
                {
                    GameDriver.LineUp(player, Target(), 300);
                    // Nine frames in ten skip their draw, which speeds up the run.
                    if (frame % 10 != 0)
                        GameDriver.Game.SuppressDraw();
                    GameDriver.Frame();
                }
            }
            finally
            {
                invulnerable.SetValue(null, false);
                OuyaController.SetButton(OuyaController.ButtonA, false);
                OuyaController.SetButton(OuyaController.DPadLeft, false);
                // Up and down are released as well, so no input set during the fight carries into
                // later tests.
                OuyaController.SetButton(OuyaController.DPadUp, false);
                OuyaController.SetButton(OuyaController.DPadDown, false);
                OuyaController.SetAxis(OuyaController.AxisLeftX, 0);
                OuyaController.SetAxis(OuyaController.AxisLeftY, 0);
            }
            Assert.Equal(SoulGrinder.SGMode.Dying, boss.Mode);

            // Complete() saves and goes back to the level select, which shows the boss's medal.
            GameDriver.Until(() => GameDriver.ShownGuiWith("txt_World_Name") != null, 600, "the level select");
            Assert.True(GameDriver.ReadSave<SaveGameData>("Console.sav").worlds[3].levels[0].medal);
            Assert.Equal(saved + 1, GameDriver.ReadSave<GenericSaveData>("generic.sav").stats.WorldsSaved);
            Assert.Equal("FINAL BATTLE", GameDriver.ShownGuiWith("txt_World_Name").GetText("txt_World_Name").GetValue());
            Assert.Equal("spr_Small_Medal", GameDriver.ShownGuiWith("txt_World_Name").GetElement("ico_Boss_Status").CurrentAnimation.Sprite.Name);
        }
    }
}
