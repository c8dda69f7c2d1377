using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace word_game.State
{
    class CPlayState : CGameState
    {

        // private constants
        private const int ROUND_TIME_SECONDS = 120;
        private const int POINTS_PER_LETTER = 10;
        private const int MIN_WORD_LENGTH = 3;
        private const int BANK_Y_POSITION = 1000;

        // private data members
        private int m_nLetters;
        private List<char> m_Letters;
        private string m_szGuess;
        private int m_nScore;
        private int m_nMultiplier;
        private int m_nBiggestWin;
        private int m_nBiggestMult;
        private TimeSpan m_TimeLeft;
        private bool m_bRoundOver;
        private bool m_bAcceptInput;
        private CUsedWordBank m_WordBank;
        private SpriteFont m_LetterFont;
        private GraphicsDevice m_Graphics;
        private ContentManager m_Content;
        private SpriteBatch m_SpriteBatch;

        // constructor
        public CPlayState( SpriteFont letterFont, int nLetters, SpriteFont bankFont, GraphicsDevice graphics, ContentManager content )
        {

            m_Graphics = graphics;
            m_Content = content;
            m_LetterFont = letterFont;
            m_nLetters = nLetters;

            // set up the sprite batch and the bank of found words
            m_SpriteBatch = new SpriteBatch( m_Graphics );
            m_WordBank = new CUsedWordBank( bankFont, m_SpriteBatch, BANK_Y_POSITION, m_nLetters );

            // set up some member variables
            m_bAcceptInput = true;
            m_bRoundOver = false;
            m_szGuess = "";
            m_nScore = 0;
            m_nMultiplier = 1;
            m_nBiggestWin = 0;
            m_nBiggestMult = 0;
            m_TimeLeft = new TimeSpan( 0, 0, ROUND_TIME_SECONDS );

            // keep the lowercase words that fit in this round
            List<string> words = new List<string>();
            using ( StreamReader reader = new StreamReader( TitleContainer.OpenStream( Path.Combine( m_Content.RootDirectory, "words.txt" ) ) ) )
            {
                string szLine;
                while ( ( szLine = reader.ReadLine() ) != null )
                {
                    if ( szLine.Length >= MIN_WORD_LENGTH && szLine.Length <= m_nLetters && IsLowercase( szLine ) )
                        words.Add( szLine );
                }
            }

            // pick the round's word
            Random rand = new Random( Environment.TickCount );
            List<string> full = words.FindAll( szWord => szWord.Length.Equals( m_nLetters ) );
            string szRoundWord = full[rand.Next( full.Count )];

            // every word that its letters spell goes to the bank
            m_WordBank.AddAllCombinations( words.FindAll( szWord => CanSpell( szRoundWord, szWord ) ) );

            // scramble the letters
            m_Letters = new List<char>( szRoundWord.ToCharArray() );
            for ( int i = m_Letters.Count - 1; i > 0; --i )
            {
                int j = rand.Next( i + 1 );
                char cTemp = m_Letters[i];
                m_Letters[i] = m_Letters[j];
                m_Letters[j] = cTemp;
            }
        }

        // private methods

        // only a to z
        private static bool IsLowercase( string szWord )
        {
            foreach ( char c in szWord )
            {
                if ( c < 'a' || c > 'z' )
                    return false;
            }
            return true;
        }

        // can szWord be spelled from the letters, each used no more often than it appears
        private static bool CanSpell( string szLetters, string szWord )
        {
            List<char> left = new List<char>( szLetters.ToCharArray() );
            foreach ( char c in szWord )
            {
                if ( !left.Remove( c ) )
                    return false;
            }
            return true;
        }

        // hand the guess to the bank and score it
        private void Submit()
        {
            if ( m_szGuess.Length.Equals( 0 ) )
                return;

            if ( m_WordBank.Add( m_szGuess ) )
            {
                int nWin = POINTS_PER_LETTER * m_szGuess.Length * m_nMultiplier;
                m_nScore += nWin;
                m_nBiggestWin = Math.Max( m_nBiggestWin, nWin );
                m_nBiggestMult = Math.Max( m_nBiggestMult, m_nMultiplier );
                ++m_nMultiplier;
            }
            else if ( !m_WordBank.WasUsed( m_szGuess ) )
                m_nMultiplier = 1;

            // the letters go back to the row
            m_Letters.AddRange( m_szGuess.ToCharArray() );
            m_szGuess = "";
        }

        // public methods

        public override eReturnCodes Update( GameTime deltaTime )
        {
            m_WordBank.Update( deltaTime );

            // get input via keyboard
            KeyboardState keyState = Keyboard.GetState();
            Keys[] pressed = keyState.GetPressedKeys();

            // the round is over: scroll the bank by hand, enter to move on
            if ( m_bRoundOver )
            {
                if ( keyState.IsKeyDown( Keys.Left ) )
                    m_WordBank.Update( -(int)deltaTime.ElapsedGameTime.TotalMilliseconds );
                else if ( keyState.IsKeyDown( Keys.Right ) )
                    m_WordBank.Update( (int)deltaTime.ElapsedGameTime.TotalMilliseconds );

                if ( m_bAcceptInput && keyState.IsKeyDown( Keys.Enter ) )
                {
                    tHiScore score = new tHiScore( m_nScore, m_nBiggestWin, m_nLetters, m_nBiggestMult, "" );
                    if ( CHiScoreState.IsWorthy( score ) )
                        CHiScoreState.SubmitScore( score );
                    return eReturnCodes.GAME_OVER;
                }
            }

            // see if we are taking input yet
            else if ( m_bAcceptInput && pressed.Length > 0 )
            {
                Keys key = pressed[0];

                // a letter moves from the row to the guess
                if ( key >= Keys.A && key <= Keys.Z )
                {
                    char c = (char)( 'a' + ( key - Keys.A ) );
                    if ( m_Letters.Remove( c ) )
                        m_szGuess += c;
                }

                // put the last letter back
                else if ( key.Equals( Keys.Back ) && m_szGuess.Length > 0 )
                {
                    m_Letters.Add( m_szGuess[m_szGuess.Length - 1] );
                    m_szGuess = m_szGuess.Remove( m_szGuess.Length - 1 );
                }

                else if ( key.Equals( Keys.Enter ) )
                    Submit();

                // disable input until the keys are released
                m_bAcceptInput = false;
            }

            // otherwise, see if the keys are released
            if ( pressed.Length.Equals( 0 ) )
                m_bAcceptInput = true;

            // count down the round
            if ( !m_bRoundOver )
            {
                m_TimeLeft = m_TimeLeft.Subtract( deltaTime.ElapsedGameTime );
                if ( m_TimeLeft.TotalMilliseconds <= 0 || m_WordBank.NoWordsLeft() )
                {
                    m_TimeLeft = TimeSpan.Zero;
                    m_bRoundOver = true;
                    m_WordBank.MergeLists();
                }
            }

            return eReturnCodes.PLAYING;
        }

        public override void Draw()
        {
            m_SpriteBatch.Begin();

            // score, multiplier and time left
            m_SpriteBatch.DrawString( m_LetterFont, "score " + m_nScore, new Vector2( 100, 100 ), Color.White );
            m_SpriteBatch.DrawString( m_LetterFont, "x" + m_nMultiplier, new Vector2( 900, 100 ), Color.White );
            m_SpriteBatch.DrawString( m_LetterFont, string.Format( "{0}:{1:00}", m_TimeLeft.Minutes, m_TimeLeft.Seconds ), new Vector2( 1600, 100 ), Color.White );

            // the guess and the row of letters, centred
            string szRow = string.Join( " ", m_Letters );
            m_SpriteBatch.DrawString( m_LetterFont, m_szGuess, new Vector2( 960 - m_LetterFont.MeasureString( m_szGuess ).X / 2, 400 ), Color.Yellow );
            m_SpriteBatch.DrawString( m_LetterFont, szRow, new Vector2( 960 - m_LetterFont.MeasureString( szRow ).X / 2, 600 ), Color.White );

            m_WordBank.Draw();

            m_SpriteBatch.End();
        }

        public override void Exit()
        {
            // no sound to stop
        }

    }

}
