/*
 * Runs the in-level tutorial as a four-stage sequence that Step drives once per frame: an intro
 * graphic shrinks in, a movement stage asks for six coins, a boost stage asks for three, and an
 * end stage raises Done. Initialise must run first; it looks up the tutorial GUI elements and six
 * coin objects by name and enters the first stage. SetTutorialStep resets the per-stage counters,
 * shows that stage's icons and modal, and places its coins relative to the camera. Step then
 * animates the hint, modal and icon strobe and checks each stage's goal. GetInput turns button
 * taps into closing the modal or skipping to the end.
 */
using Engine;
using Engine.Graphics;
using Engine.Objects;
using Microsoft.Xna.Framework;
namespace Shmup.Game.Objects
{
    public class Tutorial
    {
        /// <summary>
        /// Tutorial GUI screen fetched in Initialise; every element field below is looked up from
        /// it by name, so Initialise must run before Step, GetInput or Enabled are used.
        /// </summary>
        protected Engine.Objects.GUI m_level_tutorial_ref;

        /// <summary>
        /// Dimmed backdrop shown only with the modal; ShowModal and HideModal toggle it.
        /// </summary>
        protected Engine.Objects.GameObject m_tutorial_background;
        /// <summary>
        /// Intro graphic for the Note1 stage; it starts at scale 4 and Step shrinks it toward 1.
        /// </summary>
        protected Engine.Objects.GameObject m_tutorial_text;

        /// <summary>
        /// Icons for the Move and Boost stages; while the modal is open, the one for the current
        /// stage strobes between white and grey.
        /// </summary>
        protected Engine.Objects.GameObject m_tutorial_slider;
        protected Engine.Objects.GameObject m_tutorial_booster;

        /// <summary>
        /// Prompt shown during play; Step eases its scale toward 0.6 and blinks it there, and it
        /// pops to 0.8 whenever the collected count changes.
        /// </summary>
        protected Engine.Graphics.Text m_tutorial_hint;

        /// <summary>
        /// Modal pieces grow from scale 0 while m_showing_modal is set and shrink back when it is
        /// cleared; the okay button is enabled only once the background reaches full size.
        /// </summary>
        protected Engine.Objects.GameObject m_modal_bkg;
        protected Engine.Graphics.Text m_modal_title;
        protected Engine.Graphics.Text m_modal_text;
        protected Engine.Objects.GUI.Button m_modal_okay;

        protected Engine.Objects.GUI.Button m_tutorial_skip;

        /// <summary>
        /// Current stage; only SetTutorialStep writes it.
        /// </summary>
        protected TutorialStep m_tutorial_step;

        /// <summary>
        /// Frame counter for stage delays: in Note1 it counts frames after the intro has shrunk,
        /// and in Move and Boost it counts frames since the coin goal was met.
        /// </summary>
        protected float m_tutorial_step_wait;
        /// <summary>
        /// Set when the current stage's goal is reached; it makes the hint shrink away and starts
        /// the delay before the next stage. SetTutorialStep clears it.
        /// </summary>
        protected bool m_tutorial_goal_met;
        protected bool m_showing_modal;

        /// <summary>
        /// Frames since the hint last blinked; it keeps counting while the hint is not resting at
        /// 0.6, so a blink can follow at once when the hint settles.
        /// </summary>
        protected int m_flash_wait;

        /// <summary>
        /// Strobe targets for the active icon's tint; m_bg_colour_toggle says which one it is
        /// fading toward, with true meaning the dark one.
        /// </summary>
        protected static Color m_bright_bg = Color.White;
        protected static Color m_dark_bg = new Color(100, 100, 100);
        protected bool m_bg_colour_toggle = true;

        /// <summary>
        /// The six tutorial coins, reused across stages: all six are in play in Move and the first
        /// three in Boost.
        /// </summary>
        protected Shmup.Game.Actors.Coin[] m_coins;
        /// <summary>
        /// Collected count from the last frame, compared each frame to detect a new pickup; reset
        /// to 0 on each stage change.
        /// </summary>
        protected int m_coins_collected;

        protected Shmup.Game.Actors.Player m_player_ref;

        protected bool m_enabled;
        /// <summary>
        /// Raised by the End stage in Step and exposed through Done.
        /// </summary>
        protected bool m_done;

        /// <summary>
        /// Only stores the player and sizes the coin array; Initialise fills in the coins
        /// themselves.
        /// </summary>
        public Tutorial(Shmup.Game.Actors.Player PlayerRef)
        {
            m_player_ref = PlayerRef;

            m_coins = new Shmup.Game.Actors.Coin[6];

        }

        public void Initialise()
        {
            // Every lookup is by name, so these names must match those in the GUI definition and
            // in the object manager.
            m_level_tutorial_ref = Engine.Lists.GuiManager.Get("gui_LevelTutorial");

            m_tutorial_slider = m_level_tutorial_ref.GetElement("ico_Slider");
            m_tutorial_booster = m_level_tutorial_ref.GetElement("ico_Booster");
            m_tutorial_hint = m_level_tutorial_ref.GetText("txt_Hint");

            m_tutorial_background = m_level_tutorial_ref.GetElement("ico_Background");
            m_tutorial_text = m_level_tutorial_ref.GetElement("ico_Tutorial");

            m_modal_bkg = m_level_tutorial_ref.GetElement("ico_Modal_Bkg");
            m_modal_title = m_level_tutorial_ref.GetText("txt_Modal_Title");
            m_modal_text = m_level_tutorial_ref.GetText("txt_Modal_Text");
            m_modal_okay = m_level_tutorial_ref.GetButton("btn_Alert_Okay");

            m_tutorial_skip = m_level_tutorial_ref.GetButton("btn_Skip");

            m_tutorial_text.CurrentAnimation.SetSprite(Engine.Lists.SpriteManager.Get("tutorial_text"));

            // The cast assumes each named object is a Coin; an object of another type would throw
            // InvalidCastException.
            m_coins[0] = (Shmup.Game.Actors.Coin)Engine.Lists.ObjectManager.GetObject("obj_coin_5");
            m_coins[1] = (Shmup.Game.Actors.Coin)Engine.Lists.ObjectManager.GetObject("obj_coin_6");
            m_coins[2] = (Shmup.Game.Actors.Coin)Engine.Lists.ObjectManager.GetObject("obj_coin_7");
            m_coins[3] = (Shmup.Game.Actors.Coin)Engine.Lists.ObjectManager.GetObject("obj_coin_8");
            m_coins[4] = (Shmup.Game.Actors.Coin)Engine.Lists.ObjectManager.GetObject("obj_coin_9");
            m_coins[5] = (Shmup.Game.Actors.Coin)Engine.Lists.ObjectManager.GetObject("obj_coin_10");

            m_done = false;

            // HideModal clears the flag and disables the modal pieces, and the zero scales make
            // Step's pop-in start from nothing when the first modal opens.
            HideModal();

            m_modal_bkg.CurrentAnimation.Scale = 0.0f;
            m_modal_title.CurrentAnimation.Scale = 0.0f;
            m_modal_text.CurrentAnimation.Scale = 0.0f;

            m_level_tutorial_ref.Enabled = true;

            // Starts the intro; the Move stage and its coins follow once Step sees the intro
            // settle.
            SetTutorialStep(TutorialStep.Note1);
        }
        public void GetInput(Engine.Input.InputDevice Device)
        {
            // Each tap flag is cleared after it is acted on, so a single tap is handled only once.
            if (m_modal_okay.WasTapped)
            {
                HideModal();
                m_modal_okay.WasTapped = false;
            }
            // Skipping hides any open modal and jumps to End; Step then raises Done on its next
            // call.
            if (m_tutorial_skip.WasTapped)
            {
                m_tutorial_skip.WasTapped = false;
                HideModal();
                SetTutorialStep(TutorialStep.End);
                m_tutorial_step_wait = 200;
            }
        }

        public void Step()
        {
            // While the modal is open, or during Boost, each coin is moved by the camera's frame
            // delta so it keeps its screen position instead of scrolling past.
            if (m_showing_modal || m_tutorial_step == TutorialStep.Boost)
            {
                for (int i = 0; i < m_coins.Length; i++)
                {
                    m_coins[i].X += Engine.Lists.CameraManager.ActiveDelta.X;
                }
            }
            else
            {
                // Otherwise, a coin that has scrolled more than 160 units past the left edge
                // without being collected is moved 3000 ahead of the camera, so a missed coin
                // comes round again.
                for (int i = 0; i < m_coins.Length; i++)
                {
                    if ((m_coins[i].ScreenPos.X < -160f) && (!m_coins[i].Collected))
                    {
                        m_coins[i].X = Engine.Lists.CameraManager.m_active.m_location.X + 3000;
                    }
                }
            }
            // Check Post-Goal Hint Countdown
            if (m_tutorial_goal_met)
            {
                // Once the goal is met, the hint shrinks by 0.21 a frame and is then disabled:
                // from 0.6 it goes to 0.39, 0.18 and -0.03, and on the next frame it is clamped to
                // 0 and hidden.
                m_tutorial_hint.Enabled = true;

                if (m_tutorial_hint.CurrentAnimation.Scale > 0)
                {
                    m_tutorial_hint.CurrentAnimation.Scale -= 0.21f;
                }
                else
                {
                    m_tutorial_hint.CurrentAnimation.Scale = 0;
                    m_tutorial_hint.Enabled = false;
                }
            }
            else
            {
                // Check Hint Flashing
                if (m_tutorial_step != TutorialStep.Note1)
                {
                    // The blink happens only in Move or Boost, and only while the scale rests at
                    // exactly 0.6, which the clamps below produce; once five frames have passed,
                    // Enabled flips.
                    if (++m_flash_wait >= 5)
                    {
                        if (m_tutorial_step == TutorialStep.Move || m_tutorial_step == TutorialStep.Boost)
                        {
                            if (m_tutorial_hint.CurrentAnimation.Scale == 0.6f)
                            {
                                m_tutorial_hint.Enabled = !m_tutorial_hint.Enabled;
                                m_flash_wait = 0;
                            }
                        }
                    }

                    // Above 0.6 (the 0.8 pop after a pickup), the hint is forced visible and eased
                    // down by 0.04 a frame with a clamp at 0.6, so from 0.8 it settles in about
                    // five frames.
                    if (m_tutorial_hint.CurrentAnimation.Scale > 0.6f)
                    {
                        m_tutorial_hint.Enabled = true;
                        m_tutorial_hint.CurrentAnimation.Scale -= 0.04f;

                        if (m_tutorial_hint.CurrentAnimation.Scale < 0.6f)
                        {
                            m_tutorial_hint.CurrentAnimation.Scale = 0.6f;
                        }
                    }
                    else if (m_tutorial_hint.CurrentAnimation.Scale < 0.6f)
                    {
                        // After a stage change the hint grows from 0 by 0.05 a frame; this branch
                        // has no clamp, so any overshoot is brought back by the branch above.
                        m_tutorial_hint.CurrentAnimation.Scale += 0.05f;
                    }
                    else
                    {
                        m_tutorial_hint.CurrentAnimation.Scale = 0.6f;
                    }
                }
            }

            // Check Tutorial Modal
            float scaling = 0.15f;
            // The modal background and title grow 0.15 a frame and the text half as fast. From 0,
            // the background passes 1.0 on the seventh frame (1.05); all three then snap to their
            // final sizes, with the text at 0.55, and the okay button becomes tappable.
            if (m_showing_modal)
            {
                m_modal_bkg.CurrentAnimation.Scale += scaling;
                m_modal_title.CurrentAnimation.Scale += scaling;
                m_modal_text.CurrentAnimation.Scale += (scaling / 2);

                if (m_modal_bkg.CurrentAnimation.Scale > 1.0f)
                {
                    m_modal_bkg.CurrentAnimation.Scale = 1.0f;
                    m_modal_title.CurrentAnimation.Scale = 1.0f;
                    m_modal_text.CurrentAnimation.Scale = 0.55f;

                    m_modal_okay.Enabled = true;
                }

                // Handle Tutorial Background Colour Strobing
                if (m_bg_colour_toggle)
                {
                    // Move strobes the slider and any other stage strobes the booster. Each frame
                    // the tint moves 10% toward grey (100) until red is within 10 of it, then 10%
                    // toward white until red is within 10 of 255; the first step from white gives
                    // about 239.
                    if (m_tutorial_step == TutorialStep.Move)
                    {
                        m_tutorial_slider.CurrentAnimation.SetColour(Color.Lerp(m_tutorial_slider.CurrentAnimation.Tint, m_dark_bg, 0.1f));

                        if (m_tutorial_slider.CurrentAnimation.Tint.R <= m_dark_bg.R + 10)
                        {
                            m_bg_colour_toggle = false;
                        }
                    }
                    else
                    {
                        m_tutorial_booster.CurrentAnimation.SetColour(Color.Lerp(m_tutorial_booster.CurrentAnimation.Tint, m_dark_bg, 0.1f));

                        if (m_tutorial_booster.CurrentAnimation.Tint.R <= m_dark_bg.R + 10)
                        {
                            m_bg_colour_toggle = false;
                        }
                    }
                }
                else
                {
                    if (m_tutorial_step == TutorialStep.Move)
                    {
                        m_tutorial_slider.CurrentAnimation.SetColour(Color.Lerp(m_tutorial_slider.CurrentAnimation.Tint, m_bright_bg, 0.1f));

                        if (m_tutorial_slider.CurrentAnimation.Tint.R >= m_bright_bg.R - 10)
                        {
                            m_bg_colour_toggle = true;
                        }
                    }
                    else
                    {
                        m_tutorial_booster.CurrentAnimation.SetColour(Color.Lerp(m_tutorial_booster.CurrentAnimation.Tint, m_bright_bg, 0.1f));

                        if (m_tutorial_booster.CurrentAnimation.Tint.R >= m_bright_bg.R - 10)
                        {
                            m_bg_colour_toggle = true;
                        }
                    }
                }
            }
            else
            {
                // With no modal open, both icons are reset to white. The modal pieces shrink 0.15
                // a frame until the background drops below 0, and then all three are clamped to 0.
                m_tutorial_slider.CurrentAnimation.SetColour(Color.White);
                m_tutorial_booster.CurrentAnimation.SetColour(Color.White);

                m_modal_bkg.CurrentAnimation.Scale -= scaling;
                m_modal_title.CurrentAnimation.Scale -= scaling;
                m_modal_text.CurrentAnimation.Scale -= scaling;

                if (m_modal_bkg.CurrentAnimation.Scale < 0)
                {
                    m_modal_bkg.CurrentAnimation.Scale = 0;
                    m_modal_title.CurrentAnimation.Scale = 0;
                    m_modal_text.CurrentAnimation.Scale = 0;
                }
            }

            switch (m_tutorial_step)
            {
                case TutorialStep.Note1:

                    // In Note1 the intro graphic eases from 4 toward 1 with SmoothStep at 0.3,
                    // which covers 0.216 of the gap each frame (4 becomes about 3.35). Once it is
                    // below 1.12, the stage counts 51 more frames, then marks the goal and moves
                    // to Move.
                    if (m_tutorial_text.CurrentAnimation.Scale > 1.12f)
                    {
                        m_tutorial_text.CurrentAnimation.Scale = MathHelper.SmoothStep(m_tutorial_text.CurrentAnimation.Scale, 1, 0.3f);
                    }
                    else
                    {
                        if (m_tutorial_text.CurrentAnimation.Scale < 1.12f)
                        {
                            if (++m_tutorial_step_wait > 50)
                            {
                                m_tutorial_goal_met = true;
                            }
                        }
                    }

                    if (m_tutorial_goal_met)
                    {
                        // SetTutorialStep clears the goal flag again, so the hint-shrink block
                        // never sees a met goal from Note1.
                        SetTutorialStep(TutorialStep.Move);
                    }

                    break;
                case TutorialStep.Move:

                    // Onto Next!
                    if (ScoreKeeper.Coins >= 6)
                    {
                        // The goal is checked against ScoreKeeper.Coins, not the local count; the
                        // guard makes the delay counter reset only on the first frame the goal is
                        // met.
                        if (!m_tutorial_goal_met)
                        {
                            m_tutorial_goal_met = true;
                            m_tutorial_step_wait = 0;
                        }
                    }
                    if (m_tutorial_goal_met)
                    {
                        // The post-increment compares the old value, so the switch to Boost comes
                        // on the 152nd frame, counting the frame where the goal was met.
                        if (m_tutorial_step_wait++ > 150)
                        {
                            SetTutorialStep(TutorialStep.Boost);
                        }
                    }

                    // Check To See If Player Has Picked Up A Coin
                    int count = 0;
                    // Counts collected coins among all six; on a change the hint shows how many
                    // remain (two collected gives COLLECT 4 COINS TO CONTINUE) and pops to 0.8.
                    for (int i = 0; i < 6; i++)
                    {
                        if (m_coins[i].Collected) count++;
                    }

                    if (count != m_coins_collected)
                    {
                        m_tutorial_hint.SetValue("COLLECT " + ((6 - count).ToString()) + " COINS TO CONTINUE");
                        m_tutorial_hint.CurrentAnimation.Scale = 0.8f;
                    }
                    m_coins_collected = count;

                    break;
                case TutorialStep.Boost:

                    // The threshold of 9 equals the 6 coins required in Move plus the 3 placed for
                    // this stage, since ScoreKeeper.Coins is not reset here.
                    if (ScoreKeeper.Coins >= 9)
                    {
                        if (!m_tutorial_goal_met)
                        {
                            m_tutorial_goal_met = true;
                            m_tutorial_step_wait = 0;
                        }
                    }
                    if (m_tutorial_goal_met)
                    {
                        // Same post-increment delay as in Move, so the tutorial ends on the 102nd
                        // frame after the goal.
                        if (m_tutorial_step_wait++ > 100)
                        {
                            SetTutorialStep(TutorialStep.End);
                        }
                    }

                    // Check To See If Player Has Picked Up A Coin
                    int boost_count = 0;
                    // Only the first three coins are in play in Boost, so only those are counted.
                    for (int i = 0; i < 3; i++)
                    {
                        if (m_coins[i].Collected) boost_count++;
                    }

                    if (boost_count != m_coins_collected)
                    {
                        m_tutorial_hint.SetValue("COLLECT " + ((3 - boost_count).ToString()) + " COINS TO CONTINUE");
                        m_tutorial_hint.CurrentAnimation.Scale = 0.8f;
                    }
                    m_coins_collected = boost_count;

                    break;
                case TutorialStep.End:

                    // End holds the tutorial finished, and Done reports true from here on.
                    m_tutorial_step_wait = 0;
                    m_done = true;

                    break;
            }
        }

        protected void SetTutorialStep(TutorialStep Step)
        {
            // Every stage change resets the goal flag and the delay and blink counters, so the new
            // stage starts fresh.
            m_tutorial_goal_met = false;
            m_tutorial_step_wait = 0;
            m_flash_wait = 0;
            switch (Step)
            {
                case TutorialStep.Move:
                    m_tutorial_booster.Enabled = false;
                    m_tutorial_slider.Enabled = true;
                    m_tutorial_hint.Enabled = true;
                    m_tutorial_text.Enabled = false;

                    // The hint starts at scale 0 so that Step grows it in.
                    m_tutorial_hint.SetValue("COLLECT 6 COINS TO CONTINUE");
                    m_tutorial_hint.CurrentAnimation.Scale = 0f;
                    m_tutorial_hint.Y = 320f;
                    m_tutorial_hint.Y = 280f;

                    // Opening the modal holds the coins in place on screen and starts the icon
                    // strobe until the okay button is tapped.
                    ShowModal("SLIDE TO MOVE", "CALEB WILL AUTOMATICALLY\n     SHOOT WHEN THE LEFT\nSIDE OF THE SCREEN IS HELD.");
                    m_tutorial_step = Step;
                    m_coins_collected = 0;
                    // Each coin is placed by an 'x, y' string built from the camera's X. They come
                    // in pairs 260 apart at 1000, 2000 and 3000 ahead, at heights 0, 200 and 400;
                    // with the camera at 500, the first coin gets '1500, 0'.
                    m_coins[0].Initialise((Engine.Lists.CameraManager.m_active.m_location.X + 1000).ToString() + ", 0");
                    m_coins[1].Initialise((Engine.Lists.CameraManager.m_active.m_location.X + 1260).ToString() + ", 0");
                    m_coins[2].Initialise((Engine.Lists.CameraManager.m_active.m_location.X + 2000).ToString() + ", 200");
                    m_coins[3].Initialise((Engine.Lists.CameraManager.m_active.m_location.X + 2260).ToString() + ", 200");
                    m_coins[4].Initialise((Engine.Lists.CameraManager.m_active.m_location.X + 3000).ToString() + ", 400");
                    m_coins[5].Initialise((Engine.Lists.CameraManager.m_active.m_location.X + 3260).ToString() + ", 400");
                    break;
                case TutorialStep.Boost:
                    m_tutorial_booster.Enabled = true;
                    m_tutorial_slider.Enabled = true;
                    m_tutorial_hint.Enabled = true;
                    m_tutorial_text.Enabled = false;

                    m_tutorial_hint.SetValue("COLLECT 3 COINS");
                    m_tutorial_hint.CurrentAnimation.Scale = 0f;
                    m_tutorial_hint.Y = 320f;
                    m_tutorial_hint.Y = 280f;

                    ShowModal("HOLD TO BOOST", "CALEB WILL MOVE FORWARD\n         UNTIL THE BOOST\n      BUTTON IS RELEASED.");
                    m_tutorial_step = Step;
                    m_coins_collected = 0;
                    // Boosting is enabled from this stage on, after Note1 turned it off.
                    m_player_ref.CanBoost = true;
                    // The three boost coins form a vertical column 760 ahead of the camera, and
                    // the other three are disabled.
                    m_coins[0].Initialise((Engine.Lists.CameraManager.m_active.m_location.X + 760).ToString() + ", 80");
                    m_coins[1].Initialise((Engine.Lists.CameraManager.m_active.m_location.X + 760).ToString() + ", 240");
                    m_coins[2].Initialise((Engine.Lists.CameraManager.m_active.m_location.X + 760).ToString() + ", 400");
                    m_coins[3].Enabled = false;
                    m_coins[4].Enabled = false;
                    m_coins[5].Enabled = false;

                    break;
                case TutorialStep.End:
                    m_tutorial_booster.Enabled = false;
                    m_tutorial_slider.Enabled = false;
                    m_tutorial_hint.Enabled = false;
                    // End restores boosting so play continues normally, including after a skip
                    // from an earlier stage.
                    m_player_ref.CanBoost = true;
                    m_tutorial_step = Step;
                    break;
                case TutorialStep.Note1:
                    m_tutorial_booster.Enabled = false;
                    m_tutorial_slider.Enabled = false;
                    m_tutorial_hint.Enabled = false;
                    m_tutorial_text.Enabled = true;
                    // The intro graphic starts at scale 4 for Step to shrink; no modal is shown in
                    // this stage.
                    m_tutorial_text.CurrentAnimation.Scale = 4f;
                    m_tutorial_hint.Y = 320f;
                    m_player_ref.CanBoost = false;
                    m_tutorial_step = Step;
                    break;
            }
        }

        /// <summary>
        /// Setting this also shows or hides the whole tutorial GUI.
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                m_enabled = value;
                m_level_tutorial_ref.Enabled = value;
            }
        }

        public bool Done { get { return m_done; } }
        public bool ShowingModal { get { return m_showing_modal; } }

        /// <summary>
        /// Only enables the modal and sets its strings; Step grows it in and enables the okay
        /// button when it reaches full size.
        /// </summary>
        public void ShowModal(string Title, string Text)
        {
            m_showing_modal = true;

            m_tutorial_background.Enabled = true;
            m_modal_bkg.Enabled = true;
            m_modal_text.Enabled = true;
            m_modal_title.Enabled = true;

            m_modal_text.SetValue(Text);
            m_modal_title.SetValue(Title);
        }

        /// <summary>
        /// Because the okay button is disabled here, it stays untappable until the next modal has
        /// fully popped in.
        /// </summary>
        public void HideModal()
        {
            m_showing_modal = false;

            m_tutorial_background.Enabled = false;
            m_modal_bkg.Enabled = false;
            m_modal_okay.Enabled = false;
            m_modal_text.Enabled = false;
            m_modal_title.Enabled = false;
        }

        /// <summary>
        /// Stages in the order they run; SetTutorialStep handles each one.
        /// </summary>
        protected enum TutorialStep
        {
            Note1,
            Move,
            Boost,
            End
        }
    }
}
