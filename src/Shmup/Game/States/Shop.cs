/*
 * Runs the shop screen, where masks are bought or equipped with coins and one active powerup is
 * bought with souls. Load finds the screen's widgets by name in a GUI layout and builds the item
 * tables. Init opens the screen, and GetInput handles one tap per call. Step animates the music
 * fade, the shutters that close and reopen when the tab or page changes, and the side frames
 * sliding in. The methods share the current tab, the mask page, the item shown in the modal and a
 * saved navigation index. Load must run before Init, because everything else uses the widget
 * references that Load fills in.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Engine.Objects;
using Engine.Lists;
using Engine.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Media;


namespace Shmup.Game.States
{
    /// <summary>
    /// A screen state whose widgets are shown or hidden by toggling Enabled, IsActive and Visible,
    /// not by creating and destroying them.
    /// </summary>
    class Shop : State
    {
        /// <summary>
        /// The active tab. It decides which slots are laid out and which currency and item table
        /// the modal and the purchase code use.
        /// </summary>
        public enum States
        {
            Masks,
            Powerups
        }

        /// <summary>
        /// Chooses the alert's text, icons and buttons. SwapPowerups also tells the Okay handler to
        /// carry out a powerup swap.
        /// </summary>
        public enum AlertType
        {
            NotEnoughCoins,
            SwapPowerups
        }

        /// <summary>
        /// Read by nearly every method. It should only be changed through SetState, which also
        /// starts the shutter transition.
        /// </summary>
        protected States m_current_state;
        protected AlertType m_alert_type;

        protected GUI m_shop_masks;
        protected GUI.Button m_btn_back;
        protected GUI.Button m_btn_menu;
        protected GUI.Button m_btn_next;
        protected GUI.Button m_btn_shop;

        /// <summary>
        /// Eight mask slots. Index i matches across all five arrays, and a slot shows mask
        /// m_mask_page * 8 + i.
        /// </summary>
        protected GUI.Button[] m_mask_buttons;
        protected GameObject[] m_buy_frames;
        protected GameObject[] m_mask_icons;
        protected GameObject[] m_mask_coins;
        protected Text[] m_mask_prices;

        /// <summary>
        /// Three powerup slots. Slot i shows m_powerup_data[i] and matches
        /// SaveLoadHelper.ActivePowerup value i + 1.
        /// </summary>
        protected GameObject[] m_powerup_frames;
        protected GUI.Button[] m_powerup_buttons;
        protected GameObject[] m_powerup_icons;
        protected GameObject[] m_powerup_souls;
        protected Text[] m_powerup_prices;
        protected Text[] m_powerup_names;

        /// <summary>
        /// Detail modal widgets shared by both tabs. ShowItemModal fills them in and HideMaskModal
        /// hides them.
        /// </summary>
        protected GameObject m_mask_modal;
        protected GUI.Button m_btn_back_2;
        protected GUI.Button m_btn_action;
        protected GameObject m_modal_coins;
        protected GameObject m_player_body;
        protected GameObject m_player_arms;
        protected GameObject m_player_head;
        protected GameObject m_player_shield;
        protected Text m_mask_name;
        protected Text m_mask_note_1;
        protected Text m_mask_note_2;
        protected Text m_mask_note_3;
        protected Text m_txt_modal_coins;

        protected Text m_txt_current_coins;
        protected Text m_txt_current_souls;

        /// <summary>
        /// Alert widgets drawn over the modal. The second and third icons are used only by the swap
        /// message.
        /// </summary>
        protected GameObject m_shop_alert;
        protected GUI.Button m_btn_alert_back;
        protected GUI.Button m_btn_alert_okay;
        protected Text m_txt_alert_msg;
        protected GameObject m_shop_alert_icon;
        protected GameObject m_shop_alert_icon_2;
        protected GameObject m_shop_alert_icon_3;

        protected GameObject m_shop_title;
        protected GameObject m_shop_top_shutter;
        protected GameObject m_shop_bottom_shutter;
        protected GameObject m_shop_left_frame;
        protected GameObject m_shop_right_frame;

        protected Text m_shop_coins_text;
        protected Text m_shop_souls_text;
        protected GameObject m_shop_coins;
        protected GameObject m_shop_souls;

        protected Sprite m_powerup_button;
        protected Sprite m_powerup_equipped_button;
        protected Sprite m_mask_button;
        protected Sprite m_mask_equipped_button;
        protected Sprite m_mask_buy_button;

        /// <summary>
        /// Shutter phase: 0 idle, 1 closing, 2 holding shut, 3 opening. Phases only advance while
        /// m_screen_transition is 0.
        /// </summary>
        protected int m_shop_transition;
        /// <summary>
        /// Counts frames spent in phase 2, up to sm_shop_transition_wait.
        /// </summary>
        protected int m_current_transition_wait;
        /// <summary>
        /// Side frame slide: 0 idle, 1 sliding out, 2 sliding in. Init sets 2.
        /// </summary>
        protected int m_screen_transition;

        /// <summary>
        /// Indexed by mask id, so the array index and the id are the same number. 40 entries at 8
        /// per page give pages 0 to 4.
        /// </summary>
        protected ItemData[] m_masks_data;
        protected ItemData[] m_powerup_data;

        /// <summary>
        /// The item open in the modal. On the Masks tab this is the mask index (equal to its id);
        /// on the Powerups tab it is the slot number 0 to 2.
        /// </summary>
        protected int m_modal_mask_index;
        /// <summary>
        /// The GUI NavID saved when a modal or alert opens. The matching hide method restores it.
        /// </summary>
        protected int m_prev_selected_index;
        /// <summary>
        /// The mask page currently shown. The Back and Next buttons change it before SetMaskPage
        /// clamps it.
        /// </summary>
        protected int m_mask_page;

        protected Song m_shop_music;
        protected SoundEffect m_shop_buy;
        protected SoundEffect m_shop_nofunds;

        /// <summary>
        /// The Params string passed to Init, kept for the rest of the screen's life.
        /// </summary>
        protected String m_source;
        
        //SHOP CONSTS
        protected static int sm_shop_transition_speed = 25;
        /// <summary>
        /// The number of frames the shutters stay shut in phase 2.
        /// </summary>
        protected static int sm_shop_transition_wait = 5;
        /// <summary>
        /// The number of pixels per frame the side frames move.
        /// </summary>
        protected static int sm_screen_transition_speed = 20;


        /// <summary>
        /// The lengths set here drive every slot loop below. Eight mask slots and three powerup
        /// slots must match the numbered elements in the GUI file.
        /// </summary>
        public Shop(string Name) : base(Name)
        {
            m_mask_buttons = new GUI.Button[8];
            m_buy_frames = new GameObject[8];
            m_mask_icons = new GameObject[8];
            m_mask_coins = new GameObject[8];
            m_mask_prices = new Text[8];

            m_powerup_buttons = new GUI.Button[3];
            m_powerup_frames = new GameObject[3];
            m_powerup_icons = new GameObject[3];
            m_powerup_souls = new GameObject[3];
            m_powerup_prices = new Text[8];
            m_powerup_names = new Text[8];

            m_masks_data = new ItemData[40];
            m_powerup_data = new ItemData[3];
        }

        /// <summary>
        /// One shop entry. Masks use ID as their index into m_masks_data; powerups use IDs 1 to 3,
        /// the same values stored in ActivePowerup.
        /// </summary>
        protected class ItemData
        {
            public int ID;
            public string Name;
            public string NoteLine1;
            public string NoteLine2;
            public string NoteLine3;
            public int Price;
        }

        /// <summary>
        /// Loads the item data, music, sprite sheets, GUI and sounds, then caches every widget
        /// reference that later methods use without a null check. It returns 1.
        /// </summary>
        public override int Load()
        {
            Renderer.BufferColor = Color.Black;
            LoadMaskData();
            LoadPowerupData();
            m_shop_music = m_state_content.Load<Song>("Audio/Music/Shop");
            SpriteManager.LoadSheet("Shop", "Menus/Shop");
            SpriteManager.LoadSheet("Player", "Player");

            // The layout is registered with GuiManager here and removed again in Dispose.
            m_shop_masks = new GUI("Content/GUIs/Shop/ShopMasks.gui");
            GuiManager.Add(m_shop_masks);

            SoundManager.New("Audio/Sounds/Shop/Buy", "sfx_Shop_Buy");
            SoundManager.New("Audio/Sounds/Shop/NoFunds", "sfx_Shop_NoFunds");

            m_shop_buy = SoundManager.Get("sfx_Shop_Buy");
            m_shop_nofunds = SoundManager.Get("sfx_Shop_NoFunds");

            //BUTTON INIT
            m_btn_back = m_shop_masks.GetButton("btn_Back");
            m_btn_next = m_shop_masks.GetButton("btn_Next");
            m_btn_menu = m_shop_masks.GetButton("btn_Menu");
            m_btn_shop = m_shop_masks.GetButton("btn_Shop");

            //MASK INIT
            for (int i = 0; i < m_mask_buttons.Length; i++)
            {
                // Element names carry the slot number, so slot 3 uses "btn_3", "ico_Mask_Slot_3",
                // "txt_Price_3" and so on.
                m_mask_buttons[i] = m_shop_masks.GetButton("btn_" + i.ToString());
                m_buy_frames[i] = m_shop_masks.GetElement("ico_points_frame_" + i.ToString());
                m_mask_icons[i] = m_shop_masks.GetElement("ico_Mask_Slot_" + i.ToString());
                m_mask_coins[i] = m_shop_masks.GetElement("ico_Coin_" + i.ToString());
                m_mask_prices[i] = m_shop_masks.GetText("txt_Price_" + i.ToString());
            }

            //POWERUP INIT
            for (int i = 0; i < m_powerup_buttons.Length; i++)
            {
                // Powerup widgets use the same numbering, 0 to 2.
                m_powerup_buttons[i] = m_shop_masks.GetButton("btn_powerup_" + i.ToString());
                m_powerup_icons[i] = m_shop_masks.GetElement("ico_powerup_" + i.ToString());
                m_powerup_frames[i] = m_shop_masks.GetElement("ico_powerup_frame_" + i.ToString());
                m_powerup_souls[i] = m_shop_masks.GetElement("ico_Soul_" + i.ToString());
                m_powerup_prices[i] = m_shop_masks.GetText("txt_Powerup_Price_" + i.ToString());
                m_powerup_names[i] = m_shop_masks.GetText("txt_Powerup_Name_" + i.ToString());
            }

            //MODAL INIT
            m_mask_modal = m_shop_masks.GetElement("ico_Mask_Modal");
            m_btn_back_2 = m_shop_masks.GetButton("btn_Masks_Back");
            m_btn_action = m_shop_masks.GetButton("btn_Action");

            //ALERT INIT
            m_shop_alert = m_shop_masks.GetElement("ico_Shop_Alert");
            m_btn_alert_back = m_shop_masks.GetButton("btn_Alert_Back");
            m_btn_alert_okay = m_shop_masks.GetButton("btn_Alert_Okay");
            m_txt_alert_msg = m_shop_masks.GetText("txt_Alert_Msg");
            m_shop_alert_icon = m_shop_masks.GetElement("ico_Shop_Alert_Icon");
            m_shop_alert_icon_2 = m_shop_masks.GetElement("ico_Shop_Alert_Icon_2");
            m_shop_alert_icon_3 = m_shop_masks.GetElement("ico_Shop_Alert_Icon_3");

            //MISC
            m_player_head = m_shop_masks.GetElement("ico_Player_Head");
            m_player_arms = m_shop_masks.GetElement("ico_Player_Arms");
            m_player_body = m_shop_masks.GetElement("ico_Player_Body");
            m_player_shield = m_shop_masks.GetElement("ico_Player_Shield");
            m_modal_coins = m_shop_masks.GetElement("ico_Modal_Coins");
            m_mask_name = m_shop_masks.GetText("txt_Mask_Name");
            m_mask_note_1 = m_shop_masks.GetText("txt_Mask_Note_1");
            m_mask_note_2 = m_shop_masks.GetText("txt_Mask_Note_2");
            m_mask_note_3 = m_shop_masks.GetText("txt_Mask_Note_3");
            m_txt_modal_coins = m_shop_masks.GetText("txt_Modal_Coins");

            m_txt_current_coins = m_shop_masks.GetText("txt_Coins");
            m_txt_current_souls = m_shop_masks.GetText("txt_Souls");
            m_shop_coins = m_shop_masks.GetElement("ico_Coin");
            m_shop_souls = m_shop_masks.GetElement("ico_Soul");

            m_shop_coins_text = m_shop_masks.GetText("txt_Coins");
            m_shop_souls_text = m_shop_masks.GetText("txt_Souls");

            //SHOP MISC INIT
            m_shop_title = m_shop_masks.GetElement("ico_Shop_Name");
            m_shop_top_shutter = m_shop_masks.GetElement("ico_Shutter_Top");
            m_shop_bottom_shutter = m_shop_masks.GetElement("ico_Shutter_Bottom");
            m_shop_left_frame = m_shop_masks.GetElement("ico_Frame_Left");
            m_shop_right_frame = m_shop_masks.GetElement("ico_Frame_Right");
            // The title animation is stopped so SetState can pick its frame directly: frame 0 for
            // the Masks heading, 1 for Powerups.
            m_shop_title.CurrentAnimation.Stop();

            // The slot button sprites are cached once, so SetMaskPage and SetPowerups can switch
            // between the buy, owned and equipped looks.
            m_powerup_button = SpriteManager.Get("spr_buy_powerup");
            m_powerup_equipped_button = SpriteManager.Get("spr_powerup_equippped");
            m_mask_button = SpriteManager.Get("spr_mask_owned");
            m_mask_equipped_button = SpriteManager.Get("spr_mask_equipped");
            m_mask_buy_button = SpriteManager.Get("spr_mask_buy");

            return 1;
        }
        
        /// <summary>
        /// Called on each entry after Load. It closes any overlay, opens the Powerups tab, shows
        /// the balances, and places the side frames off screen to slide in.
        /// </summary>
        public override int Init(string Params)
        {
            m_source = Params;
            // HideAlert and HideMaskModal restore NavID from m_prev_selected_index, which is 0 on
            // first entry because ints default to 0.
            HideAlert();
            HideMaskModal();
            // SetState queues shutter phase 1, but Step holds it until the side frame slide ends.
            SetState(States.Powerups);

            UpdateCurrency();
            // Value 2 makes Step slide the frames in from the off-screen X values set below.
            m_screen_transition = 2;
            m_current_transition_wait = 0;
            if (m_shop_left_frame != null)
            {
                m_shop_left_frame.X = -391f;
                m_shop_right_frame.X = 960f;
            }
            // The music starts silent and Step raises the volume each frame.
            MediaPlayer.Volume = 0;
            MediaPlayer.Play(m_shop_music);

            return 1;
        }

        /// <summary>
        /// Writes both balances in a six-digit group pattern, so 1234 coins shows as "001,234" (the
        /// separator follows the current culture).
        /// </summary>
        protected void UpdateCurrency()
        {
            m_txt_current_coins.SetValue(SaveLoadHelper.CurrentCoins.ToString("000,000"));
            m_txt_current_souls.SetValue(SaveLoadHelper.CurrentSouls.ToString("000,000"));
        }

        /// <summary>
        /// Handles at most one tap per call. The else-if order sets priority: navigation and modal
        /// buttons, then the alert buttons, then the slots of the current tab.
        /// </summary>
        public override void GetInput()
        {
            if (m_btn_menu.WasTapped)
            {
                StateManager.LoadNew(new Menus("Menus"), "LevelSelect");
                return;
            }
            else if(m_btn_menu.WasTapped)
            {
                StateManager.LoadNew(new Menus("Menus"), m_source);
                return;
            }

            else if (m_btn_back_2.WasTapped)
            {
                HideMaskModal();
                return;
            }

            else if (m_btn_action.WasTapped)
            {
                // Buys or equips the item open in the modal. The tab decides which table is read
                // and which balance is checked and charged.
                ItemData nextItem = null;
                bool ownItem = false;
                int currentCurr = 0;

                if (m_current_state == States.Masks)
                {
                    nextItem = m_masks_data[m_modal_mask_index];
                    // Ownership is read before EquipMask marks the mask as bought, so a first
                    // purchase still reaches the coin charge below.
                    ownItem = SaveLoadHelper.IsMaskBought(m_modal_mask_index);
                    currentCurr = SaveLoadHelper.CurrentCoins;
                }
                else
                {
                    // Powerups are never treated as owned, so every powerup purchase must pass the
                    // soul check.
                    nextItem = m_powerup_data[m_modal_mask_index];
                    currentCurr = SaveLoadHelper.CurrentSouls;
                }

                // An owned mask is equipped for free whatever the balance. Otherwise the balance
                // must cover the price, so 30 souls is enough for the 30-soul shield.
                if (currentCurr >= nextItem.Price || ownItem == true)
                {
                    if (m_current_state == States.Masks)
                    {
                        EquipMask(m_modal_mask_index);
                        // Redraws the page so the slot buttons show the new owned and equipped
                        // state.
                        SetMaskPage(m_mask_page);
                    }
                    else
                    {
                        // Only one powerup can be active. If one already is, the charge and the
                        // save wait for the player to confirm in the swap alert.
                        if (SaveLoadHelper.ActivePowerup != 0)
                        {
                            m_btn_action.IsPressed = false;
                            ShowAlert(AlertType.SwapPowerups);
                            return;
                        }
                        else
                        {
                            // The stored value is the slot number plus 1, so 0 means no powerup is
                            // active.
                            SaveLoadHelper.ActivePowerup = m_modal_mask_index + 1;
                            SetPowerups();                            
                        }
                    }

                    // Charges the price and plays the buy sound only for new purchases; equipping
                    // a mask already owned costs nothing.
                    if (ownItem == false)
                    {
                        if (m_current_state == States.Masks)
                        {
                            SaveLoadHelper.CurrentCoins -= nextItem.Price;
                        }
                        else
                        {
                            SaveLoadHelper.CurrentSouls -= nextItem.Price;
                        }
                            
                        SoundManager.Play(m_shop_buy);
                        UpdateCurrency();
                    }

                    HideMaskModal();
                    // The purchase or equip is saved at once.
                    SaveLoadHelper.SaveGenericData();
                    m_btn_action.WasTapped = false;
                }
                else
                {
                    // The modal stays open under the alert, so the player returns to it after
                    // dismissing.
                    SoundManager.Play(m_shop_nofunds);
                    ShowAlert(AlertType.NotEnoughCoins);
                }
            }

            else if (m_btn_shop.WasTapped)
            {
                // Switches to the other tab. The new slots are laid out by Step once the shutters
                // are shut.
                if (m_current_state == States.Masks)
                {
                    SetState(States.Powerups);
                }
                else
                {
                    SetState(States.Masks);
                }
            }

            else if (m_btn_back.WasTapped)
            {
                // The page may drop below 0 here. SetMaskPage clamps it when Step redraws behind
                // the closed shutters.
                m_mask_page--;
                m_btn_back.WasTapped = false;
                m_shop_transition = 1;
            }

            else if (m_btn_next.WasTapped)
            {
                // The page may go past the last page here. SetMaskPage clamps it to the last page.
                m_mask_page++;
                m_btn_next.WasTapped = false;
                m_shop_transition = 1;
            }

            else if (m_btn_alert_okay.WasTapped)
            {
                m_btn_alert_okay.WasTapped = false;
                // A confirmed swap replaces the active powerup with the one in the modal, charges
                // its price and counts the old one as lost. Other alert types only close.
                if (m_alert_type == AlertType.SwapPowerups)
                {
                    SaveLoadHelper.Stats.PowerupsLost++;
                    SaveLoadHelper.ActivePowerup = m_modal_mask_index + 1;
                    SaveLoadHelper.CurrentSouls -= m_powerup_data[m_modal_mask_index].Price;
                    UpdateCurrency();
                    SetPowerups();
                    // Saved at once, as a normal purchase is.
                    SaveLoadHelper.SaveGenericData();
                }
                HideAlert();
                // Both overlays close, which also re-enables the tab and navigation buttons.
                HideMaskModal();
            }

            else if (m_btn_alert_back.WasTapped)
            {
                m_btn_alert_back.WasTapped = false;
                HideAlert();
            }            

            else if (m_current_state == States.Masks)
            {
                for (int i = 0; i < m_mask_buttons.Length; i++)
                {
                    if (m_mask_buttons[i].WasTapped)
                    {
                        // Turns the slot into a table index: slot 3 on page 2 gives 2 * 8 + 3 =
                        // 19.
                        int maskIndex = m_mask_page * m_mask_icons.Length + i;
                        ShowItemModal(m_masks_data[maskIndex]);
                        m_modal_mask_index = maskIndex;
                        return;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_powerup_buttons.Length; i++)
                {
                    if (m_powerup_buttons[i].WasTapped)
                    {
                        // The slot number is stored before the modal opens, and the purchase code
                        // reads it from there.
                        m_modal_mask_index = i;
                        ShowItemModal(m_powerup_data[i]);
                        return;
                    }
                }
            }            
        }

        /// <summary>
        /// Undoes Load: removes the GUI, unloads both sprite sheets and both sounds, then lets the
        /// base class clean up.
        /// </summary>
        public override void Dispose()
        {
            GuiManager.Remove(m_shop_masks.Name);
            m_shop_masks = null;
            SpriteManager.UnloadSheet("Shop", "Menus/Shop");
            SpriteManager.UnloadSheet("Player", "Player");

            SoundManager.Remove("sfx_Shop_Buy");
            SoundManager.Remove("sfx_Shop_NoFunds");
            base.Dispose();
        }

        /// <summary>
        /// Opens the detail modal for Item and makes every slot button inactive, so only the modal
        /// can be used until it closes.
        /// </summary>
        private void ShowItemModal(ItemData Item)
        {
            for (int i = 0; i < m_mask_buttons.Length; i++)
            {
                m_mask_buttons[i].IsActive = false;
            }
            for (int i = 0; i < m_powerup_buttons.Length; i++)
            {
                m_powerup_buttons[i].IsActive = false;
            }

            m_mask_modal.Enabled = true;
            m_btn_back_2.Enabled = true;
            m_btn_action.Enabled = true;

            // Saves the grid's NavID and moves navigation to the modal's first control.
            // HideMaskModal restores it.
            m_prev_selected_index = m_shop_masks.NavID;
            m_shop_masks.NavID = 0;

            m_btn_back.Enabled = false;
            m_btn_next.Enabled = false;
            m_btn_menu.Enabled = false;
            m_btn_shop.Enabled = false;
            m_player_head.Enabled = true;
            m_player_arms.Enabled = true;
            m_player_body.Enabled = true;
            m_player_shield.Enabled = false;
            m_modal_coins.Enabled = true;
            m_mask_name.Enabled = true;
            m_mask_note_1.Enabled = true;
            m_mask_note_2.Enabled = true;
            m_mask_note_3.Enabled = true;
            m_txt_modal_coins.Enabled = true;

            m_mask_name.SetValue(Item.Name);
            m_mask_note_1.SetValue(Item.NoteLine1);
            m_mask_note_2.SetValue(Item.NoteLine2);
            m_mask_note_3.SetValue(Item.NoteLine3);
            // Shows the price as three digits, so 15 shows as "015".
            m_txt_modal_coins.SetValue(Item.Price, "{0:000}");
            
            // Mask preview: the selected mask is drawn on a body dressed for the currently active
            // powerup, with 1 double shot arms, 2 shield and 3 magnet body.
            if (m_current_state == States.Masks)
            {
                if (SaveLoadHelper.ActivePowerup == 1)
                {
                    m_player_arms.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Arms_2"));
                    m_player_body.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player"));
                    m_player_shield.Enabled = false;
                }
                else if (SaveLoadHelper.ActivePowerup == 2)
                {
                    m_player_arms.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Arms"));
                    m_player_body.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player"));
                    m_player_shield.Enabled = true;
                }
                else if (SaveLoadHelper.ActivePowerup == 3)
                {
                    m_player_arms.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Arms"));
                    m_player_body.CurrentAnimation.SetSprite(SpriteManager.Get("spr_player_magnet"));
                    m_player_shield.Enabled = false;
                }
                else
                {
                    m_player_arms.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Arms"));
                    m_player_body.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player"));
                    m_player_shield.Enabled = false;
                }

                m_modal_coins.CurrentAnimation.SetSprite(SpriteManager.Get("spr_weecoin"));
                m_modal_coins.X = 582;
                m_modal_coins.Y = 110;
                m_player_head.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Mask_" + Item.ID.ToString()));

                // Works because a mask's ID and its index in m_masks_data are the same. The action
                // button shows Equip for owned masks and Buy otherwise.
                if (SaveLoadHelper.IsMaskBought(Item.ID))
                {
                    m_btn_action.ButtonSprite = SpriteManager.Get("spr_Button_Equip");
                    m_btn_action.m_selected_sprite = SpriteManager.Get("spr_Button_Selected_Equip");
                    m_btn_action.PressedSprite = m_btn_action.ButtonSprite;
                }
                else
                {
                    m_btn_action.ButtonSprite = SpriteManager.Get("spr_Button_Buy");
                    m_btn_action.m_selected_sprite = SpriteManager.Get("spr_Button_Selected_Buy");
                    m_btn_action.PressedSprite = m_btn_action.ButtonSprite;
                }
            }
            else
            {
                // The active powerup can't be bought again, because its action button stays
                // hidden.
                if (SaveLoadHelper.ActivePowerup == Item.ID)
                {
                    m_btn_action.Enabled = false;
                }
                m_modal_coins.CurrentAnimation.SetSprite(SpriteManager.Get("spr_weesoul"));
                m_modal_coins.X = 580;
                m_modal_coins.Y = 108;
                // Powerup preview: the equipped mask is drawn with the body for the powerup being
                // viewed, using the same ID-to-sprite mapping as the mask branch.
                m_player_head.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Mask_" + SaveLoadHelper.ActiveMaskID));
                m_btn_action.ButtonSprite = SpriteManager.Get("spr_Button_Buy");
                m_btn_action.m_selected_sprite = SpriteManager.Get("spr_Button_Selected_Buy");
                m_btn_action.PressedSprite = m_btn_action.ButtonSprite;
                if (Item.ID == 1)
                {
                    m_player_arms.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Arms_2"));
                    m_player_body.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player"));
                    m_player_shield.Enabled = false;
                }
                else if (Item.ID == 2)
                {
                    m_player_arms.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Arms"));
                    m_player_body.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player"));
                    m_player_shield.Enabled = true;
                }
                else if (Item.ID == 3)
                {
                    m_player_arms.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Arms"));
                    m_player_body.CurrentAnimation.SetSprite(SpriteManager.Get("spr_player_magnet"));
                    m_player_shield.Enabled = false;
                }

            }
        }

        /// <summary>
        /// Shows an alert over the modal and deactivates the modal's two buttons until HideAlert.
        /// NavID is saved and reset just as ShowItemModal does.
        /// </summary>
        private void ShowAlert(AlertType Type)
        {
            m_shop_alert.Enabled = true;
            m_btn_alert_okay.Enabled = true;
            m_txt_alert_msg.Enabled = true;
            m_btn_back_2.IsActive = false;
            m_btn_action.IsActive = false;
            
            m_alert_type = Type;
            m_prev_selected_index = m_shop_masks.NavID;
            m_shop_masks.NavID = 0;
            
            if (Type == AlertType.NotEnoughCoins)
            {
                m_txt_alert_msg.SetValue("NOT ENOUGH        ");
                m_btn_alert_okay.X = 403;
                // With no Back button, the single Okay button is moved to a different X than in
                // the two-button swap layout.
                m_btn_alert_back.Enabled = false;
                m_shop_alert_icon.Enabled = true;
                m_shop_alert_icon_2.Enabled = false;
                m_shop_alert_icon_3.Enabled = false;
                if (m_current_state == States.Masks)
                {
                    // The icon shows which currency is short: a coin on the Masks tab, a soul on
                    // Powerups.
                    m_shop_alert_icon.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Coin_Award"));
                }
                else
                {
                    m_shop_alert_icon.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Soul"));
                }
            }
            else
            {
                m_shop_alert_icon.Enabled = false;
                m_shop_alert_icon_2.Enabled = true;
                m_shop_alert_icon_3.Enabled = true;
                m_txt_alert_msg.SetValue("SWAP      FOR       ?");
                // Requires ActivePowerup to be 1 to 3. GetInput shows this alert only when it is
                // not 0, and subtracting 1 turns it back into a slot index.
                m_shop_alert_icon_2.CurrentAnimation.SetSprite(m_powerup_icons[SaveLoadHelper.ActivePowerup-1].CurrentAnimation.Sprite);
                m_shop_alert_icon_3.CurrentAnimation.SetSprite(m_powerup_icons[m_modal_mask_index].CurrentAnimation.Sprite);
                m_btn_alert_okay.X = 505;
                m_btn_alert_back.Enabled = true;
            }
        }

        /// <summary>
        /// Hides every alert widget, restores the saved NavID and reactivates the modal's buttons.
        /// On first Init these are only hidden.
        /// </summary>
        private void HideAlert()
        {
            m_shop_alert.Enabled = false;
            m_btn_alert_okay.Enabled = false;
            m_txt_alert_msg.Enabled = false;
            m_btn_alert_back.Enabled = false;
            m_shop_alert_icon.Enabled = false;
            m_shop_alert_icon_2.Enabled = false;
            m_shop_alert_icon_3.Enabled = false;

            m_shop_masks.NavID = m_prev_selected_index;
            m_btn_back_2.IsActive = true;
            m_btn_action.IsActive = true;
        }

        /// <summary>
        /// Closes the modal and reactivates the slots, then sets the navigation buttons for the
        /// current tab and page.
        /// </summary>
        public void HideMaskModal()
        {
            for (int i = 0; i < m_mask_buttons.Length; i++)
            {
                m_mask_buttons[i].IsActive = true;
            }
            for (int i = 0; i < m_powerup_buttons.Length; i++)
            {
                // The equipped powerup's slot stays inactive, matching the state SetPowerups gives
                // it.
                if (i + 1 != SaveLoadHelper.ActivePowerup)
                {
                    m_powerup_buttons[i].IsActive = true;
                }
            }
            
            m_mask_modal.Enabled = false;
            m_btn_back_2.Enabled = false;
            m_btn_action.Enabled = false;

            m_shop_masks.NavID = m_prev_selected_index;
            if (m_current_state == States.Powerups)
            {
                m_btn_back.Enabled = false;
                m_btn_next.Enabled = false;
            }
            else//STATES.MASKS
            {
                m_btn_back.Enabled = true;
                m_btn_next.Enabled = true;
                if (m_mask_page <= 0)
                {
                    m_btn_back.Enabled = false;
                }
                else
                {
                    // With 40 masks and 8 slots, max is 5, so Next is hidden on page 4, the last
                    // one.
                    int max = (int)Math.Ceiling((double)(m_masks_data.Length / m_mask_icons.Length));
                    if (m_mask_page == max-1)
                    {
                        m_btn_next.Enabled = false;
                    }
                }
            }
            
            m_btn_menu.Enabled = true;
            m_btn_shop.Enabled = true;
            m_player_head.Enabled = false;
            m_player_arms.Enabled = false;
            m_player_body.Enabled = false;
            m_player_shield.Enabled = false;
            m_modal_coins.Enabled = false;
            m_mask_name.Enabled = false;
            m_mask_note_1.Enabled = false;
            m_mask_note_2.Enabled = false;
            m_mask_note_3.Enabled = false;
            m_txt_modal_coins.Enabled = false;
            m_btn_back_2.WasTapped = false;
        }
        /// <summary>
        /// Buys the mask first if needed, adding it to the owned count, then makes it the equipped
        /// one and turns the action button into Equip. No currency changes here.
        /// </summary>
        public void EquipMask(int MaskIndex)
        {
            if (SaveLoadHelper.IsMaskBought(MaskIndex) == false)
            {
                SaveLoadHelper.BuyMask(MaskIndex);
                SaveLoadHelper.TotalMasks++;
            }

            SaveLoadHelper.ActiveMaskID = MaskIndex;
            m_btn_action.ButtonSprite = SpriteManager.Get("spr_Button_Equip");
            m_btn_action.m_selected_sprite = SpriteManager.Get("spr_Button_Selected_Equip");
            m_btn_action.PressedSprite = m_btn_action.ButtonSprite;
        }

        /// <summary>
        /// Reads each mask entry's id, name, three note lines and price into m_masks_data at the
        /// position given by its id.
        /// </summary>
        public void LoadMaskData()
        {
            // Mask data comes from the raw content files, not the content pipeline.
            XDocument doc = XDocument.Load(TitleContainer.OpenStream("Content/Data/Masks.xml"));
            var all_masks = doc.Element("masks").Elements();
            foreach (XElement curElement in all_masks)
            {
                // Ids must lie in 0 to 39. A repeated id replaces the earlier entry, and slots
                // that no id fills stay null.
                int id = int.Parse(curElement.Attribute("id").Value);
                ItemData newMask = new ItemData();
                newMask.ID = id;
                newMask.Name = curElement.Attribute("name").Value;
                
                XElement note = curElement.Element("note");
                newMask.NoteLine1 = note.Element("line_1").Value;
                newMask.NoteLine2 = note.Element("line_2").Value;
                newMask.NoteLine3 = note.Element("line_3").Value;

                newMask.Price = int.Parse(curElement.Element("price").Value);

                m_masks_data[id] = newMask;
            }
        }

        /// <summary>
        /// Builds the three fixed powerups. Their IDs 1 to 3 must equal array slot plus 1, because
        /// ActivePowerup, the preview code and SetPowerups all depend on that mapping.
        /// </summary>
        public void LoadPowerupData()
        {
            ItemData shootaData = new ItemData();
            shootaData.ID = 1;
            shootaData.Name = "DOUBLE SHOT";
            shootaData.NoteLine1 = "GET A SECOND SHOOTA'!";
            shootaData.NoteLine2 = "DO TWICE THE DAMAGE AND";
            shootaData.NoteLine3 = "TURN ENEMIES INTO PASTE.";
            shootaData.Price = 25;

            ItemData shieldData = new ItemData();
            shieldData.ID = 2;
            shieldData.Name = "SHIELD";
            shieldData.NoteLine1 = "GET A MULLIGAN ON ONE";
            shieldData.NoteLine2 = "SLAP FROM THE BADDY STICK.";
            shieldData.NoteLine3 = "";
            shieldData.Price = 30;

            ItemData magnetData = new ItemData();
            magnetData.ID = 3;
            magnetData.Name = "MAGNET";
            magnetData.NoteLine1 = "THE COINS COME TO YOU!";
            magnetData.NoteLine2 = "GO ON, BE LAZY.";
            magnetData.NoteLine3 = "";
            magnetData.Price = 15;

            m_powerup_data[0] = shootaData;
            m_powerup_data[1] = shieldData;
            m_powerup_data[2] = magnetData;
        }

        /// <summary>
        /// Runs once per frame. It fades the music in, advances the shutter phases, moves the
        /// header buttons with the side frames, and advances the frame slide.
        /// </summary>
        public override void Step(GameTime gameTime)
        {
            // Raises the volume by 0.004 each frame, so it goes from 0 to full in 250 frames and
            // is then held at 1.
            float vol = MediaPlayer.Volume + .004f;
            MediaPlayer.Volume = vol;
            if (vol >= 1)
            {
                MediaPlayer.Volume = 1;
            }
            // Phase 1 hides the header and closes the shutters by 25 pixels a frame. From the rest
            // positions -400 and 516 this takes 12 frames before both stops are met and snapped.
            if (m_shop_transition == 1 && m_screen_transition == 0)
            {
                m_shop_title.CurrentAnimation.Visible = false;
                m_shop_coins.CurrentAnimation.Visible = false;
                m_shop_souls.CurrentAnimation.Visible = false;
                m_shop_coins_text.Enabled = false;
                m_shop_souls_text.Enabled = false;

                m_shop_top_shutter.Y += sm_shop_transition_speed;
                m_shop_bottom_shutter.Y -= sm_shop_transition_speed;
                if (m_shop_top_shutter.Y >= -112 && m_shop_bottom_shutter.Y <= 303)
                {
                    m_shop_transition = 2;
                    m_shop_top_shutter.Y = -112;
                    m_shop_bottom_shutter.Y = 303;
                    // While the shutters are shut, the new tab is laid out and NavID is reset.
                    // MaxNavID is 7 for the eight mask slots and 2 for the three powerups.
                    m_shop_masks.NavID = 0;

                    if (m_current_state == States.Masks)
                    {
                        m_shop_masks.MaxNavID = 7;
                        SetMaskPage(m_mask_page);
                    }
                    else
                    {
                        SetPowerups();
                        m_shop_masks.MaxNavID = 2;
                    }
                }
            }
            else if (m_shop_transition == 2 && m_screen_transition == 0)
            {
                // Holds the shutters shut for sm_shop_transition_wait frames before phase 3.
                if (++m_current_transition_wait >= sm_shop_transition_wait)
                {
                    m_shop_transition = 3;
                    m_current_transition_wait = 0;
                }
            }
            else if (m_shop_transition == 3 && m_screen_transition == 0)
            {
                m_shop_top_shutter.Y -= sm_shop_transition_speed;
                m_shop_bottom_shutter.Y += sm_shop_transition_speed;
                // Opening also takes 12 frames back to -400 and 516. Then the header, coin and
                // soul displays are shown again.
                if (m_shop_top_shutter.Y <= -400 && m_shop_bottom_shutter.Y >= 516)
                {
                    m_shop_transition = 0;
                    m_shop_top_shutter.Y = -400;
                    m_shop_bottom_shutter.Y = 516;
                    m_shop_title.CurrentAnimation.Visible = true;
                    m_shop_coins.CurrentAnimation.Visible = true;
                    m_shop_souls.CurrentAnimation.Visible = true;
                    m_shop_coins_text.Enabled = true;
                    m_shop_souls_text.Enabled = true;
                }
            }

            // The header buttons follow the side frames every frame, so they move with the slide
            // animation.
            m_btn_shop.X = m_shop_left_frame.X + 70;
            m_btn_menu.X = m_shop_right_frame.X + 311;
            m_btn_back.X = m_btn_shop.X;
            m_btn_next.X = m_btn_menu.X;
            if (m_screen_transition == 1)
            {
                m_shop_left_frame.X -= sm_screen_transition_speed;
                m_shop_right_frame.X += sm_screen_transition_speed;
                // After sliding out, both frames are snapped to their off-screen positions and the
                // slide ends.
                if (m_shop_left_frame.X <= -391 && m_shop_right_frame.X >= 960)
                {
                    m_screen_transition = 0;
                    m_shop_left_frame.X = -391;
                    m_shop_right_frame.X = 960;
                }
            }
            else if (m_screen_transition == 2)
            {
                m_shop_left_frame.X += sm_screen_transition_speed;
                m_shop_right_frame.X -= sm_screen_transition_speed;
                // Sliding in from -391 and 960 at 20 pixels a frame meets both stops after 21
                // frames. The frames are then snapped to -2 and 581.
                if (m_shop_left_frame.X >= 10 && m_shop_right_frame.X <= 569)
                {
                    m_screen_transition = 0;
                    m_shop_left_frame.X = -2;
                    m_shop_right_frame.X = 581;
                }
            }
        }


        /// <summary>
        /// Changes the tab and starts a shutter close. The slots themselves are laid out later by
        /// Step, while the shutters are shut.
        /// </summary>
        public void SetState(States NewState)
        {
            m_shop_transition = 1;
            m_current_transition_wait = 0;

            // The header is hidden now, so it stays hidden for the whole transition.
            if (m_shop_top_shutter != null)
            {
                m_shop_title.CurrentAnimation.Visible = false;
                m_shop_coins.CurrentAnimation.Visible = false;
                m_shop_souls.CurrentAnimation.Visible = false;
                m_shop_coins_text.Enabled = false;
                m_shop_souls_text.Enabled = false;
            }

            m_current_state = NewState;
            switch (m_current_state)
            {
                case States.Masks:
                    // Every switch to Masks returns to the first page.
                    m_mask_page = 0;
                    m_shop_title.CurrentAnimation.CurrentFrame = 0;
                    m_btn_shop.ButtonSprite = SpriteManager.Get("spr_Button_Powerups");
                    break;
                case States.Powerups:
                    // Powerups has one page, so Back and Next are hidden.
                    m_btn_back.Enabled = false;
                    m_btn_next.Enabled = false;
                    m_shop_title.CurrentAnimation.CurrentFrame = 1;
                    m_btn_shop.ButtonSprite = SpriteManager.Get("spr_Button_Masks");
                    
                    break;
            }
        }

        /// <summary>
        /// Hides all mask slots and shows the three powerup slots with their prices. The equipped
        /// slot gets the equipped sprite and is made inactive.
        /// </summary>
        public void SetPowerups()
        {
            for (int i = 0; i < m_mask_icons.Length; i++)
            {
                m_mask_icons[i].CurrentAnimation.Visible = false;
                m_mask_coins[i].CurrentAnimation.Visible = false;
                m_mask_buttons[i].Enabled = false;
                m_buy_frames[i].Enabled = false;
                m_mask_prices[i].Enabled = false;
            }
            for (int i = 0; i < m_powerup_buttons.Length; i++)
            {
                m_powerup_buttons[i].CurrentAnimation.SetSprite(m_powerup_button);
                m_powerup_buttons[i].Enabled = true;
                m_powerup_frames[i].Enabled = true;
                m_powerup_buttons[i].IsActive = true;
                m_powerup_icons[i].CurrentAnimation.Visible = true;
                m_powerup_prices[i].Enabled = true;
                m_powerup_names[i].Enabled = true;
                m_powerup_souls[i].CurrentAnimation.Visible = true;
                m_powerup_prices[i].SetValue(m_powerup_data[i].Price, "{0:000}");
                if (i + 1 == SaveLoadHelper.ActivePowerup)
                {
                    m_powerup_buttons[i].CurrentAnimation.SetSprite(m_powerup_equipped_button);
                    m_powerup_buttons[i].IsActive = false;
                }
            }
        }

        /// <summary>
        /// Clamps MaskPage to 0 through the last page, sets Back and Next, hides the powerup slots,
        /// then fills the eight mask slots from that page.
        /// </summary>
        public void SetMaskPage(int MaskPage)
        {
            m_btn_back.Enabled = true;
            m_btn_next.Enabled = true;
            
            // The page is stored first so the clamps below keep it in range.
            m_mask_page = MaskPage;
            if (m_mask_page <= 0)
            {
                m_btn_back.Enabled = false;
                if (m_mask_page < 0)
                {
                    m_mask_page = 0;
                }
            }
            else
            {
                // max is 40 / 8 - 1 = 4, the index of the last page.
                int max = (int)Math.Ceiling((double)(m_masks_data.Length / m_mask_icons.Length)) - 1;
                if (m_mask_page == max)
                {
                    m_btn_next.Enabled = false;
                }
                else if (m_mask_page > max)
                {
                    m_mask_page = max;
                }
            }


            for (int i = 0; i < m_powerup_buttons.Length; i++)
            {
                m_powerup_buttons[i].Enabled = false;
                m_powerup_frames[i].Enabled = false;
                m_powerup_icons[i].CurrentAnimation.Visible = false;
                m_powerup_prices[i].Enabled = false;
                m_powerup_names[i].Enabled = false;
                m_powerup_souls[i].CurrentAnimation.Visible = false;
            }

            // The first mask index on the page: page 4 gives 32, so the slots show masks 32 to 39.
            int mask_base = m_mask_page * (m_mask_icons.Length);
            for (int i = 0; i < m_mask_icons.Length; i++)
            {
                int newIndex = mask_base + i;
                // Slots past the end of the table are hidden, not filled.
                if (newIndex < m_masks_data.Length)
                {
                    m_mask_icons[i].CurrentAnimation.SetSprite(SpriteManager.Get("spr_Mask_" + newIndex.ToString()));
                    // Unowned masks show a coin and price on the buy sprite. Owned ones hide the
                    // price and use the equipped sprite only for ActiveMaskID.
                    if (!SaveLoadHelper.IsMaskBought(newIndex))
                    {
                        m_mask_coins[i].CurrentAnimation.Visible = true;

                        m_mask_prices[i].Enabled = true;
                        m_mask_prices[i].SetValue(m_masks_data[newIndex].Price, "{0:000}");

                        m_mask_buttons[i].ButtonSprite = m_mask_buy_button;
                    }
                    else
                    {
                        if (SaveLoadHelper.ActiveMaskID == newIndex)
                        {
                            m_mask_buttons[i].ButtonSprite = m_mask_equipped_button;
                        }
                        else
                        {
                            m_mask_buttons[i].ButtonSprite = m_mask_button;
                        }

                        m_mask_coins[i].CurrentAnimation.Visible = false;
                        m_mask_prices[i].Enabled = false;
                    }
                    m_mask_icons[i].CurrentAnimation.Visible = true;
                    m_mask_buttons[i].Enabled = true;
                    m_buy_frames[i].Enabled = true;

                }
                else
                {
                    m_mask_icons[i].CurrentAnimation.Visible = false;
                    m_mask_coins[i].CurrentAnimation.Visible = false;
                    m_mask_buttons[i].Enabled = false;
                    m_buy_frames[i].Enabled = false;
                    m_mask_prices[i].Enabled = false;
                }
            }
        }
    }
}
