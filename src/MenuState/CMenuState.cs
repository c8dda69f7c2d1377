using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace word_game.State
{
    /// <summary>
    /// Title menu with three choices. START opens a submenu that picks a letter count of 6 to 8.
    /// Update's return code tells the caller which state to enter next; PLAYING means stay here.
    /// </summary>
    class CMenuState : CGameState
    {

        // private enumerators
        private enum eChoice
        {
            START = 0,
            HISCORE,
            QUIT
        }

        // private data members
        private eChoice m_CurrentChoice;
        /// <summary>
        /// Kept between 6 and 8. Up and Down in the submenu wrap at each end.
        /// </summary>
        private byte m_LetterCount;
        private Color m_ChoiceColor;
        /// <summary>
        /// Input is edge-triggered. Each press acts once, and input re-enables only when no key at
        /// all is held.
        /// </summary>
        private bool m_bAcceptInput;
        private bool m_bInTheSubMenu;
        private Texture2D m_BGTex;
        private Texture2D m_StartTex;
        private Texture2D m_LetterTex;
        private Texture2D m_HiScoreTex;
        private Texture2D m_QuitTex;
        private Texture2D m_6Tex;
        private Texture2D m_7Tex;
        private Texture2D m_8Tex;
        private TimeSpan m_Flash;
        private SoundEffect m_ScrollSound;
        private SoundEffectInstance m_BGMusic;
        private GraphicsDevice m_Graphics;
        private ContentManager m_Content;
        private SpriteBatch m_SpriteBatch;

        // constructor
        public CMenuState( GraphicsDevice graphics, ContentManager content )
        {

            m_Graphics = graphics;
            m_Content = content;

            // set up the sprite batch
            m_SpriteBatch = new SpriteBatch( m_Graphics );

            // set up some member variables
            m_bAcceptInput = true;
            m_bInTheSubMenu = false;
            m_ChoiceColor = Color.White;
            m_CurrentChoice = eChoice.START;
            m_LetterCount = 6;
            
            // load all of the necessary textures
            m_BGTex = m_Content.Load<Texture2D>( "title screen" );
            m_StartTex = m_Content.Load<Texture2D>( "start" );
            m_LetterTex = m_Content.Load<Texture2D>( "letter count" );
            m_HiScoreTex = m_Content.Load<Texture2D>( "hi-score" );
            m_QuitTex = m_Content.Load<Texture2D>( "quit" );
            m_ScrollSound = m_Content.Load<SoundEffect>( "UI_Misc15" );

            // number textures
            m_6Tex = m_Content.Load<Texture2D>( "6" );
            m_7Tex = m_Content.Load<Texture2D>( "7" );
            m_8Tex = m_Content.Load<Texture2D>( "8" );

            // give the flash a value
            m_Flash = new TimeSpan( 0, 0, 0, 1, 0 );

            // the title screen music
            SoundEffect Sound = m_Content.Load<SoundEffect>( "vm title screen" );
            m_BGMusic = Sound.CreateInstance();
            // Looped, so the title music repeats until PlayMusic(false) or Exit stops it.
            m_BGMusic.IsLooped = true;

        }

        // public method
        public void PlayMusic( bool bPlay )
        {
            if ( bPlay )
                m_BGMusic.Play();
            else
                m_BGMusic.Stop( true );
        }

        public override eReturnCodes Update( GameTime deltaTime )
        {

            // damn dirty color management
            m_Flash = m_Flash.Subtract( deltaTime.ElapsedGameTime );
            if ( m_Flash.TotalMilliseconds <= 0 )
                m_Flash = new TimeSpan( 0, 0, 0, 1, 0 );
            // Lerp maps the remaining 1..0 s to 512..0, and values above 255 are folded back. At
            // 0.75 s this gives 384 folded to 128, and at 0.25 s it gives 128. Brightness rises
            // and falls once per second.
            int b = (int)MathHelper.Lerp( 0, 512, (float)m_Flash.TotalSeconds );
            if ( b > 255 )
                b = 512 - b;
            // Only R and B change while G stays at 255 from White, so the selected item pulses
            // between green and white.
            m_ChoiceColor.R = m_ChoiceColor.B = (byte)b;

            // get input via keyboard
            KeyboardState keyState = Keyboard.GetState();

            // see if we are taking input yet
            if ( m_bAcceptInput )
            {
                // up check
                if ( keyState.IsKeyDown( Keys.Up ) )
                {
                    // check to see if we are in the submenu or not (select top menu)
                    if ( m_bInTheSubMenu )
                    {
                        // increment
                        ++m_LetterCount;

                        // check for wrapping
                        if ( m_LetterCount > 8 )
                            m_LetterCount = 6;
                    }

                    // we are in the top menu
                    else
                    {
                        // play the sound
                        m_ScrollSound.Play();

                        // check to see which one we are at
                        switch ( m_CurrentChoice )
                        {
                            // Up moves to the previous item, wrapping from START to QUIT.
                            case eChoice.START:
                                m_CurrentChoice = eChoice.QUIT;
                                break;
                            case eChoice.HISCORE:
                                m_CurrentChoice = eChoice.START;
                                break;
                            case eChoice.QUIT:
                            default:
                                m_CurrentChoice = eChoice.HISCORE;
                                break;
                        }
                    }

                    // disable input until the keys are released
                    m_bAcceptInput = false;
                }

                // down check
                else if ( keyState.IsKeyDown( Keys.Down ) )
                {
                    // check to see if we are in the submenu or not (select top menu)
                    if ( m_bInTheSubMenu )
                    {
                        // increment
                        --m_LetterCount;

                        // check for wrapping
                        if ( m_LetterCount < 6 )
                            m_LetterCount = 8;
                    }

                    // we are in the top menu
                    else
                    {
                        // play the sound
                        m_ScrollSound.Play();

                        // check to see which one we are at
                        switch ( m_CurrentChoice )
                        {
                            // Down moves to the next item, wrapping from QUIT to START.
                            case eChoice.START:
                                m_CurrentChoice = eChoice.HISCORE;
                                break;
                            case eChoice.HISCORE:
                                m_CurrentChoice = eChoice.QUIT;
                                break;
                            case eChoice.QUIT:
                            default:
                                m_CurrentChoice = eChoice.START;
                                break;
                        }
                    }

                    // disable input until the keys are released
                    m_bAcceptInput = false;
                }

                // start button check
                else if ( keyState.IsKeyDown( Keys.Space ) )
                {
                    // check to see if we are in the submenu or not (select top menu)
                    if ( m_bInTheSubMenu )
                    {
                        // start the game logic
                        switch ( m_LetterCount )
                        {
                            // Any value outside 7 or 8 starts a game with 6 letters.
                            case 6:
                            default:
                                return eReturnCodes.INIT_WITH_6;
                            case 7:
                                return eReturnCodes.INIT_WITH_7;
                            case 8:
                                return eReturnCodes.INIT_WITH_8;
                        }
                    }

                    // we are in the top menu
                    else
                    {
                        // top level selection logic
                        switch ( m_CurrentChoice )
                        {
                            case eChoice.START:
                                // START stays in this state and only opens the submenu. Input is
                                // still locked below, so a held Space does not start the game on
                                // the next frame.
                                m_bInTheSubMenu = true;
                                break;
                            case eChoice.HISCORE:
                                return eReturnCodes.GO_TO_HISCORE;
                            case eChoice.QUIT:
                                return eReturnCodes.SHUT_DOWN;
                            default:
                                break;
                        }
                    }

                    // disable input until the keys are released
                    m_bAcceptInput = false;
                }

                // we allow back out only if we are in a submenu
                else if ( keyState.IsKeyDown( Keys.Back ) )
                {
                    if ( m_bInTheSubMenu )
                        m_bInTheSubMenu = false;
                }
            }

            // otherwise, see if the keys are released
            else
            {
                // Any held key blocks re-enabling, not just the menu keys.
                if ( !m_bAcceptInput && keyState.GetPressedKeys().Length.Equals( 0 ) )
                    m_bAcceptInput = true;
            }

            return eReturnCodes.PLAYING;
        }

        public override void Draw()
        {

            // use a temp vector to hold positions
            Vector2 temp = new Vector2();

            m_SpriteBatch.Begin();

            // draw the title screen background
            m_SpriteBatch.Draw( m_BGTex, Vector2.Zero, Color.White );

            // set the first position
            temp.X = 181;
            temp.Y = 453;

            // check to see if we are in the submenu to draw more stuff than normal
            if ( m_bInTheSubMenu )
            {
                // draw whatever letter count we are in
                switch ( m_LetterCount )
                {
                    case 6:
                    default:
                        m_SpriteBatch.Draw( m_6Tex, temp, m_ChoiceColor );
                        break;
                    case 7:
                        m_SpriteBatch.Draw( m_7Tex, temp, m_ChoiceColor );
                        break;
                    case 8:
                        m_SpriteBatch.Draw( m_8Tex, temp, m_ChoiceColor );
                        break;
                }

                // In the submenu, the number and the letter-count label share the START row, with
                // the label to the right.
                temp.X = 401;
                m_SpriteBatch.Draw( m_LetterTex, temp, Color.White );
            }

            // otherwise, draw the normal
            else
            {
                // draw the start button
                if ( !m_bInTheSubMenu && m_CurrentChoice == eChoice.START )
                    m_SpriteBatch.Draw( m_StartTex, temp, m_ChoiceColor );
                else
                    m_SpriteBatch.Draw( m_StartTex, temp, Color.White );
            }
            
            // draw the hi-scores button (#2 on list)
            temp.X = 181;
            temp.Y = 653;
            // The highlight applies only outside the submenu. While choosing a count, both lower
            // items stay white.
            if ( !m_bInTheSubMenu && m_CurrentChoice == eChoice.HISCORE ) 
                m_SpriteBatch.Draw( m_HiScoreTex, temp, m_ChoiceColor );
            else
                m_SpriteBatch.Draw( m_HiScoreTex, temp, Color.White );

            // draw the quit button (#3 on list)
            temp.Y = 853;
            if ( !m_bInTheSubMenu && m_CurrentChoice == eChoice.QUIT )
                m_SpriteBatch.Draw( m_QuitTex, temp, m_ChoiceColor );
            else
                m_SpriteBatch.Draw( m_QuitTex, temp, Color.White );

            m_SpriteBatch.End(); // spritebatch
        }

        /// <summary>
        /// Stop is skipped once the instance has been disposed.
        /// </summary>
        public override void Exit()
        {
            // kill this song
            if ( !m_BGMusic.IsDisposed )
                m_BGMusic.Stop();
        }

    }

}
