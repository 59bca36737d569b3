/*
 * Binds the options screen's music and sound-effect toggles to the saved settings. Initialise
 * looks up the labels and buttons in the given GUI by name, loads the two button sprites and shows
 * each setting's current state. It must run before GetInput, which uses those buttons. GetInput,
 * called repeatedly, flips a setting when its button reports a tap, refreshes the sprite and
 * label, and saves.
 */
namespace Shmup.Game.Objects
{
    public class Options
    {
        protected Engine.Objects.GUI m_options = null;
        protected Engine.Graphics.Text m_txt_music = null;
        protected Engine.Graphics.Text m_txt_sfxs = null;
        protected Engine.Graphics.Text[] m_txt_sensitivity = new Engine.Graphics.Text[3];
        protected Engine.Objects.GUI.Button m_btn_music = null;
        protected Engine.Objects.GUI.Button m_btn_sfxs = null;

        /// <summary>
        /// Up is shown while a setting is on, down while it is off.
        /// </summary>
        protected Engine.Graphics.Sprite m_button_up;
        protected Engine.Graphics.Sprite m_button_down;

        public void Initialise(Engine.Objects.GUI Options)
        {
            m_options = Options;

            m_txt_music = m_options.GetText("txt_Music");
            m_txt_sfxs = m_options.GetText("txt_SFXs");
            m_txt_sensitivity[0] = m_options.GetText("txt_Sensitivity_1");
            m_txt_sensitivity[1] = m_options.GetText("txt_Sensitivity_2");
            m_txt_sensitivity[2] = m_options.GetText("txt_Sensitivity_3");

            m_btn_music = m_options.GetButton("btn_Music");
            m_btn_sfxs = m_options.GetButton("btn_SFXs");

            m_button_up = Engine.Lists.SpriteManager.Get("spr_options_up");
            m_button_down = Engine.Lists.SpriteManager.Get("spr_options_down");

            m_btn_music.ButtonSprite = SaveLoadHelper.MusicOn ? m_button_up : m_button_down;
            m_txt_music.SetValue(SaveLoadHelper.MusicOn ? "ON" : "OFF");

            m_btn_sfxs.ButtonSprite = SaveLoadHelper.SoundEffectsOn ? m_button_up : m_button_down;
            m_txt_sfxs.SetValue(SaveLoadHelper.SoundEffectsOn ? "ON" : "OFF");
        }

        public void GetInput()
        {
            if (m_btn_music.WasTapped == true)
            {
                SaveLoadHelper.MusicOn = !SaveLoadHelper.MusicOn;
                // Muting the player applies the change at once rather than waiting for a reload.
                Microsoft.Xna.Framework.Media.MediaPlayer.IsMuted = !SaveLoadHelper.MusicOn;
                m_btn_music.ButtonSprite = SaveLoadHelper.MusicOn ? m_button_up : m_button_down;
                m_txt_music.SetValue(SaveLoadHelper.MusicOn ? "ON" : "OFF");
                // Clearing the flag makes one tap toggle once, not on every later call.
                m_btn_music.WasTapped = false;

                SaveLoadHelper.SaveGenericData();
            }
            if (m_btn_sfxs.WasTapped == true)
            {
                // Here the sound manager's flag is flipped first and the saved value copied from
                // it, the reverse of the music order.
                Engine.Lists.SoundManager.PlaySounds = !Engine.Lists.SoundManager.PlaySounds;
                SaveLoadHelper.SoundEffectsOn = Engine.Lists.SoundManager.PlaySounds;
                m_btn_sfxs.ButtonSprite = SaveLoadHelper.SoundEffectsOn ? m_button_up : m_button_down;
                m_txt_sfxs.SetValue(SaveLoadHelper.SoundEffectsOn ? "ON" : "OFF");
                m_btn_sfxs.WasTapped = false;

                SaveLoadHelper.SaveGenericData();
            }
        }
    }
}
