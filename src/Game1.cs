/*
 * Runs the game loop around one current screen state and swaps states behind a two-half block-tile
 * transition. Update asks the current CGameState for a return code only while no transition runs.
 * A code other than PLAYING starts the first half, which Draw advances by tiling blocks over the
 * screen until it is fully covered. The next Update sees the first half finished with a transition
 * type still set, switches to the state the stored code names, and starts the second half. Draw
 * then shrinks the blocks until the timer drops below zero and clears the type.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using word_game.State;

namespace word_game
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Block fill orders for a transition: the STRIP kinds add one block at a time and the WALL
        /// kinds add a whole row or column at a time; NONE means no transition is running or
        /// pending.
        /// </summary>
        enum eTRANSITION
        {
            HORIZ_STRIP,
            VERT_STRIP,
            HORIZ_WALL,
            VERT_WALL,
            NONE
        };

        GraphicsDeviceManager graphics;
        /// <summary>
        /// Used only for transition blocks, begun and ended around each Transition call in Draw.
        /// </summary>
        SpriteBatch spriteBatch;
        /// <summary>
        /// Screen that receives Update and Draw; it is replaced only at a transition's midpoint.
        /// </summary>
        CGameState m_State;
        /// <summary>
        /// Built once in Initialize and reused for every high-score or game-over code, while menu
        /// and play states are built anew.
        /// </summary>
        CGameState m_HighScores;
        
        SpriteFont m_LetterFont;
        Texture2D  m_BlockTex;

        /// <summary>
        /// Transition progress: counts up from zero in the first half and down from one second in
        /// the second half; Transition turns it into milliseconds of block time.
        /// </summary>
        TimeSpan m_TransitionTime;
        /// <summary>
        /// Last code from m_State.Update. It is kept across frames because Update stops polling the
        /// state while a transition runs, and this stored code picks the next state at the
        /// midpoint.
        /// </summary>
        CGameState.eReturnCodes m_ReturnCode;
        Random m_Rand;

        /// <summary>
        /// True while the screen is being covered; Transition clears it once every block is drawn,
        /// which, with m_TransitionType still set, tells Update the screen is covered.
        /// </summary>
        bool m_bTransition1stHalf;
        /// <summary>
        /// True while the screen is being uncovered after the state swap.
        /// </summary>
        bool m_bTransition2ndHalf;
        eTRANSITION m_TransitionType;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
                // 16 by 9 blocks spaced 120 pixels apart in Transition fill exactly this 1920 by
                // 1080 buffer.
                graphics.PreferredBackBufferWidth  = 1920;
                graphics.PreferredBackBufferHeight = 1080;
                graphics.ApplyChanges();
            // base.Initialize runs LoadContent, so m_LetterFont is already loaded when the
            // high-score state below receives it.
            base.Initialize();
            CMenuState MenuState = new CMenuState(GraphicsDevice, Content);
            
            m_HighScores = new CHiScoreState(GraphicsDevice, Content, m_LetterFont);

            m_BlockTex = Content.Load<Texture2D>("block");
            m_State = MenuState;
            m_bTransition1stHalf = false;
            m_bTransition2ndHalf = false;
            m_TransitionType = eTRANSITION.NONE;
            m_TransitionTime = new TimeSpan(0, 0, 0);

            m_Rand = new Random(Environment.TickCount);
            MenuState.PlayMusic(true);
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            m_LetterFont = Content.Load<SpriteFont>("letters");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Also called from Update on shut-down, so the current state's Exit runs before the
            // game exits.
            m_State.Exit();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The Back button on pad one exits at any time, even mid-transition.
            GamePadState gamePad = GamePad.GetState(PlayerIndex.One);
            GamePadButtons buttons = gamePad.Buttons;

            if (buttons.Back == ButtonState.Pressed)
                this.Exit();
            // The current state is polled only when no transition is running or pending; otherwise
            // m_ReturnCode keeps the code that started the transition.
            if (!m_bTransition1stHalf && !m_bTransition2ndHalf && m_TransitionType.Equals(eTRANSITION.NONE))
            {
                m_ReturnCode = m_State.Update(gameTime);
            }
            // A code other than PLAYING with nothing in progress starts the covering half;
            // m_Rand.Next(4) yields 0 to 3, one case per transition kind.
            if (!m_ReturnCode.Equals(CGameState.eReturnCodes.PLAYING) && !m_bTransition1stHalf && m_TransitionType.Equals(eTRANSITION.NONE))
            {
                // See what transition to use
                switch (m_Rand.Next(4))
                {
                    case 0:
                        m_TransitionType = eTRANSITION.HORIZ_STRIP;
                        break;
                    case 1:
                        m_TransitionType = eTRANSITION.VERT_STRIP;
                        break;
                    case 2:
                        m_TransitionType = eTRANSITION.HORIZ_WALL;
                        break;
                    case 3:
                        m_TransitionType = eTRANSITION.VERT_WALL;
                        break;
                    default:
                        m_TransitionType = eTRANSITION.VERT_WALL;
                        break;
                    
                }

                // Timer starts at zero, so the first frame draws only the first block, row or
                // column.
                m_bTransition1stHalf = true;
                m_TransitionTime = new TimeSpan(0, 0, 0);
            }
            else if( !( m_bTransition1stHalf || m_bTransition2ndHalf ) || m_TransitionType.Equals( eTRANSITION.NONE) )
            {
                // The enclosing branch is also entered while idle. This check limits the swap to
                // the frame after the first half has covered the screen, when the type is still
                // set and the stored code is still not PLAYING.
                if (!m_ReturnCode.Equals(CGameState.eReturnCodes.PLAYING))
                {
                    m_bTransition1stHalf = false;
                    m_bTransition2ndHalf = true;
                    // The uncovering half counts down from one second, which is 1000 ms of block
                    // time against the 1440 ms a full cover takes, so it begins with only part of
                    // the grid drawn.
                    m_TransitionTime = new TimeSpan(0, 0, 0, 1);

                    // Transition complete -- change states
                    switch (m_ReturnCode)
                    {
                        // Each size code calls Exit on the old state and builds a fresh play state
                        // with that number passed in.
                        case CGameState.eReturnCodes.INIT_WITH_6:
                            {
                                m_State.Exit();
                                m_State = new CPlayState(m_LetterFont, 6, Content.Load<SpriteFont>("wordbank"), this.GraphicsDevice, Content);
                                break;
                            }

                        case CGameState.eReturnCodes.INIT_WITH_7:
                            {
                                m_State.Exit();
                                m_State = new CPlayState(m_LetterFont, 7, Content.Load<SpriteFont>("wordbank"), this.GraphicsDevice, Content);
                                break;
                            }

                        case CGameState.eReturnCodes.INIT_WITH_8:
                            {
                                m_State.Exit();
                                m_State = new CPlayState(m_LetterFont, 8, Content.Load<SpriteFont>("wordbank"), this.GraphicsDevice, Content);
                                break;
                            }
                        case CGameState.eReturnCodes.GO_TO_HISCORE:
                        case CGameState.eReturnCodes.GAME_OVER:
                            {
                                m_State.Exit();
                                // The same high-score instance is reused rather than rebuilt, and
                                // its music is restarted.
                                m_State = m_HighScores;
                                ((CHiScoreState)m_State).PlayMusic(true);
                                break;
                            }
                        case CGameState.eReturnCodes.FROM_HI_SCORE:
                            {
                                m_State.Exit();
                                // A new menu state is built each time and its music is started.
                                m_State = new CMenuState(GraphicsDevice, Content);
                                ((CMenuState)m_State).PlayMusic(true);
                                break;
                            }
                        case CGameState.eReturnCodes.SHUT_DOWN:
                        default:
                            {
                                // SHUT_DOWN and any unlisted code both end the game; UnloadContent
                                // calls the current state's Exit first.
                                UnloadContent();
                                this.Exit();
                                break;
                            }
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // The state draws first so the transition blocks are layered over it.
            m_State.Draw();

            // Transition runs only while a half is active and advances the timer itself, so
            // transition speed follows Draw calls and their ElapsedGameTime.
            if (m_bTransition1stHalf || m_bTransition2ndHalf)
            {
                spriteBatch.Begin();
                Transition(gameTime);
                spriteBatch.End();
            }

            base.Draw(gameTime);
        }


        /// <summary>
        /// Advances the transition timer and draws blocks in proportion to it, returning early once
        /// the time budget runs out. Only when every block of the grid is drawn does it fall
        /// through to the end and clear the half flags. Each kind costs 1440 ms for the full 16 by
        /// 9 grid: 144 blocks at 10 ms, 9 rows at 160 ms, or 16 columns at 90 ms.
        /// </summary>
        protected void Transition(GameTime deltaTime)
        {
            if (m_bTransition1stHalf)
            {
                // Incrementing time
                m_TransitionTime = m_TransitionTime.Add(deltaTime.ElapsedGameTime);

            }
            else if (m_bTransition2ndHalf)
            {
                // Decrementing timer
                m_TransitionTime = m_TransitionTime.Subtract(deltaTime.ElapsedGameTime);

                // Once the countdown passes zero, the second half ends with no blocks drawn this
                // frame, and clearing the type lets Update poll the new state again.
                if (m_TransitionTime.TotalMilliseconds < 0)
                {
                    m_bTransition2ndHalf = false;
                    m_TransitionType = eTRANSITION.NONE;
                    return;
                }
            }

            // Combines the Seconds and Milliseconds components, so 1.25 s gives 1250; minutes are
            // not counted.
            int nTime = (m_TransitionTime.Seconds * 1000) + (m_TransitionTime.Milliseconds);

            switch (m_TransitionType)
            {


                case eTRANSITION.HORIZ_STRIP:
                    {
                        int width = 120;
                        int height = 120;

                        // 1st half of transition
                        if (m_bTransition1stHalf)
                        {
                            for (int row = 0; row < 9; ++row)
                            {

                                for (int col = 0; col < 16; ++col)
                                {
                                    // The block is drawn before the budget check, so at least one
                                    // always shows. With nTime 25, columns 0, 1 and 2 of row 0 are
                                    // drawn before it goes negative.
                                    spriteBatch.Draw(m_BlockTex, new Vector2(col * width, row * height), Color.White);

                                    nTime -= 10;

                                    if (nTime < 0)
                                        return;
                                }

                            }
                        }
                        // 2nd half of transition
                        else if (m_bTransition2ndHalf)
                        {
                            // Same 10 ms per block, but backwards from the bottom-right corner, so
                            // top-left blocks vanish first as the countdown shrinks. At 1000 ms,
                            // 101 blocks are drawn: rows 8 to 3 fully (96) plus columns 15 to 11
                            // of row 2.
                            for (int row = 8; row > -1; --row)
                            {

                                for (int col = 15; col > -1; --col)
                                {
                                    spriteBatch.Draw(m_BlockTex, new Vector2(col * width, row * height), Color.White);

                                    nTime -= 10;

                                    if (nTime < 0)
                                        return;
                                }

                            }
                        }
                        break;
                    }

                case eTRANSITION.VERT_STRIP:
                    {
                        int width = 120;
                        int height = 120;

                        //  1st half of transition
                        if (m_bTransition1stHalf)
                        {
                            // Column-major from the left, filling each column top to bottom at 10
                            // ms per block.
                            for (int col = 0; col < 16; ++col)
                            {

                                for (int row = 0; row < 9; ++row)
                                {
                                    spriteBatch.Draw(m_BlockTex, new Vector2(col * width, row * height), Color.White);

                                    nTime -= 10;

                                    if (nTime < 0)
                                        return;
                                }

                            }
                        }
                            // 2nd half of transition
                        else if (m_bTransition2ndHalf)
                        {
                            // Reverse order from the bottom-right, so the leftmost columns clear
                            // first as time drops.
                            for (int col = 15; col > -1; --col)
                            {

                                for (int row = 8; row > -1; --row)
                                {
                                    spriteBatch.Draw(m_BlockTex, new Vector2(col * width, row * height), Color.White);

                                    nTime -= 10;

                                    if (nTime < 0)
                                        return;
                                }

                            }
                        }
                        break;
                    }

                case eTRANSITION.HORIZ_WALL:
                {
                    int width = 120;
                    int height = 120;

                    // 1st half of transition
                    if (m_bTransition1stHalf)
                    {
                        // Whole rows rise from the bottom at 160 ms each. The row is drawn before
                        // the check, so at 0 ms row 8 already shows.
                        for (int row = 8; row > -1; --row)
                        {

                            for (int col = 15; col > -1; --col)
                            {
                                spriteBatch.Draw(m_BlockTex, new Vector2(col * width, row * height), Color.White);

                                
                            }

                            nTime -= 160;

                            if (nTime < 0)
                                return;

                        }
                    }
                        // 2nd half of transition
                    else if (m_bTransition2ndHalf)
                    {
                        // Rows are drawn from the top down. At 1000 ms rows 0 to 6 show, since the
                        // seventh subtraction leaves -120.
                        for (int row = 0; row < 9; ++row)
                        {

                            for (int col = 0; col < 16; ++col)
                            {
                                spriteBatch.Draw(m_BlockTex, new Vector2(col * width, row * height), Color.White);
                                
                            }

                            nTime -= 160;

                            if (nTime < 0)
                                return;

                        }
                    }
                    break;
                }

                case eTRANSITION.VERT_WALL:
                {
                    int width = 120;
                    int height = 120;

                    // 1st half of transition
                    if (m_bTransition1stHalf)
                    {
                        // Columns sweep in from the right edge at 90 ms each; 16 columns give the
                        // same 1440 ms total.
                        for (int col = 15; col > -1; --col)
                        {

                            for (int row = 8; row > -1; --row)
                            {
                                spriteBatch.Draw(m_BlockTex, new Vector2(col * width, row * height), Color.White);


                            }

                            nTime -= 90;

                            if (nTime < 0)
                                return;

                        }
                    }
                        // 2nd half of transition
                    else if (m_bTransition2ndHalf)
                    {
                        // From the left edge. At 1000 ms columns 0 to 11 are drawn, since the
                        // twelfth subtraction leaves -80.
                        for (int col = 0; col < 16; ++col)
                        {

                            for (int row = 0; row < 9; ++row)
                            {
                                spriteBatch.Draw(m_BlockTex, new Vector2(col * width, row * height), Color.White);

                            }

                            nTime -= 90;

                            if (nTime < 0)
                                return;

                        }
                    }
                    break;
                }
            }

            // Reached only when the whole grid was drawn. After the first half the type stays set,
            // so Update sees a covered screen and swaps states; after a complete second half the
            // type is cleared too.
            if (m_bTransition2ndHalf)
                m_TransitionType = eTRANSITION.NONE;

            m_bTransition1stHalf = false;
            m_bTransition2ndHalf = false;
        }
    }
}
