using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace word_game
{

    /// <summary>
    /// Holds the round's word combinations, split into used and unused, and draws them as one
    /// horizontal strip. Before MergeLists only the used words show, in white. After it, every word
    /// shows in sorted order: used words in white, unused words in red, and unused words of the
    /// longest length flash.
    /// </summary>
    class CUsedWordBank
    {

        // private constants
        private const float PIXELS_PER_SECOND = 100.0f;
        private const ushort SCREEN_WIDTH = 1920;
        private const ushort WORD_FLASH_TIME_MS = 1000;

        // private data members
        private SpriteFont m_Font;
        private SpriteBatch m_SpriteBatch;
        private List<string> m_Used;
        private List<string> m_Unused;
        private List<tWordEx> m_EndGame;
        private int m_nYPosition;
        private float m_fScrollPosition;
        private string m_szMaster;
        private uint m_unMasterPixelLength;
        private bool m_bMerged;
        private TimeSpan m_WordFlashTimer;
        private int m_nLongestWordLength;

        // the tWord structure to hold the word plus its status plus a sorter
        private struct tWordEx : IComparable
        {
            public string szWord;
            public bool bUsed;

            /// <summary>
            /// Words are ordered by text alone, so bUsed has no effect on sort order. A non-tWordEx
            /// argument compares as equal.
            /// </summary>
            public int CompareTo(Object obj)
            {
                if (obj is tWordEx)
                {
                    tWordEx temp;
                    temp = (tWordEx)obj;
                    return szWord.CompareTo(temp.szWord);
                }

                return 0;
            }
        }

        // constructor
        public CUsedWordBank(SpriteFont font, SpriteBatch spriteBatch, int nYPosition, int nLongestWordLength)
        {
            // store the settings
            m_Font = font;
            m_SpriteBatch = spriteBatch;
            m_nYPosition = nYPosition;

            // allocate memory
            m_Used = new List<string>();
            m_Unused = new List<string>();
            m_EndGame = new List<tWordEx>();

            // save off the longest word length for color evaluation purposes
            m_nLongestWordLength = nLongestWordLength;

            // set up members
            Clear();
        }
        
        // public methods

        // use this function to add all word combinations to the bank before starting
        public void AddAllCombinations(List<string> all)
        {
            // The caller's list is kept by reference, not copied. Add and Clear will remove
            // entries from that same list.
            m_Unused = all;
            m_Used.Clear();
        }

        // determine if a word has been used yet
        public bool WasUsed(string szWord)
        {
            return m_Used.Contains(szWord);
        }

        // check to see if there are any words left
        public bool NoWordsLeft()
        {
            return (m_Unused.Count.Equals(0));
        }

        // merge lists in preparation for the word-off at the end
        public void MergeLists()
        {
            // m_EndGame is only emptied by Clear, so a second call in the same round would list
            // every word twice.
            tWordEx temp;

            // set temp to used and add the used words
            temp.bUsed = true;
            // The width is rebuilt from scratch over both lists. It is measured with the same
            // trailing space that Draw advances by, so Update's wrap point matches the drawn
            // strip.
            m_unMasterPixelLength = 0;
            foreach (string szWord in m_Used)
            {
                temp.szWord = szWord;
                m_EndGame.Add(temp);
                m_unMasterPixelLength += (uint)m_Font.MeasureString(szWord + " ").X;
            }

            // set temp to unused and add the unused words
            temp.bUsed = false;
            foreach (string szWord in m_Unused)
            {
                temp.szWord = szWord;
                m_EndGame.Add(temp);
                m_unMasterPixelLength += (uint)m_Font.MeasureString(szWord + " ").X;
            }

            // sort the end game list
            m_EndGame.Sort();

            // make it look all nice and set some stuff
            m_bMerged = true;
            // The strip is centred only while it is narrower than the screen. For example, a 600
            // px strip gives 960 - 300 = 660. The int and uint operands widen to long, so the
            // subtraction cannot wrap below zero.
            if (m_unMasterPixelLength < SCREEN_WIDTH)
                m_fScrollPosition = SCREEN_WIDTH / 2 - m_unMasterPixelLength / 2;
        }

        // Clear() - dump the list and reset
        public void Clear()
        {
            m_Used.Clear();
            m_Unused.Clear();
            m_szMaster = "";
            m_unMasterPixelLength = 0;
            m_fScrollPosition = 0.0f;
            m_bMerged = false;
            m_EndGame.Clear();

            // set up another timer BS for a damn simple flash behavior
            m_WordFlashTimer = new TimeSpan(0, 0, 0, 0, WORD_FLASH_TIME_MS);
        }

        // Update( deltaTime ) - update the bank for scrolling
        public void Update(GameTime deltaTime)
        {

            // only bother if we have over 1920 pixels
            if (m_unMasterPixelLength > SCREEN_WIDTH)
            {
                // get he distance to move and adjust
                m_fScrollPosition -= (float)deltaTime.ElapsedGameTime.TotalSeconds * PIXELS_PER_SECOND;

                // see if we need to reset
                if (m_fScrollPosition < -(long)m_unMasterPixelLength)
                    m_fScrollPosition = 0.0f;
            }

            // update the damn dirty color flash BS
            m_WordFlashTimer = m_WordFlashTimer.Subtract(deltaTime.ElapsedGameTime);
            // The timer restarts at the full period once it reaches zero. Any time past zero is
            // dropped, not carried over, so Draw always reads a value from 0 to 1000.
            if (m_WordFlashTimer.TotalMilliseconds <= 0)
                m_WordFlashTimer = new TimeSpan(0, 0, 0, 0, WORD_FLASH_TIME_MS);
        }

        // Update( readStick Y ) - update the bank manually via the read stick
        public void Update(int sMilliseconds)
        {

            // only bother if we have over 1920 pixels
            if (m_unMasterPixelLength > SCREEN_WIDTH)
            {
                // check to see which way to scroll
                if (sMilliseconds < 0)
                {
                    // get he distance to move and adjust
                    m_fScrollPosition -= sMilliseconds * 0.1f;

                    // see if we need to reset
                    if (m_fScrollPosition > 0.0f)
                        m_fScrollPosition = -(long)m_unMasterPixelLength + 10L;
                }

                // we are moving in the other direction
                else
                {
                    // get he distance to move and adjust
                    m_fScrollPosition -= sMilliseconds * 0.1f;

                    // see if we need to reset
                    if (m_fScrollPosition < -(long)m_unMasterPixelLength)
                        m_fScrollPosition = 0.0f;
                }
            }
        }

        // try to add a word to the used bank
        public bool Add(string szWord)
        {
            // see if it has not yet been used
            if (m_Unused.Contains(szWord))
            {
                // add it
                m_Used.Add(szWord);

                // and remove it from the remaining list
                m_Unused.Remove(szWord);

                // make a master string, add its pixel length, and resort
                m_szMaster += szWord;
                m_szMaster += " ";
                m_unMasterPixelLength += (uint)m_Font.MeasureString(szWord + " ").X;
                // Resorting after every add keeps the used-word strip in alphabetical order.
                m_Used.Sort();

                // reset back to the beginning if we need to
                if (m_unMasterPixelLength < SCREEN_WIDTH)
                {
                    // Once the strip is wider than the screen, the position is left where it is
                    // and Update takes over scrolling.
                    m_fScrollPosition = SCREEN_WIDTH / 2 - m_unMasterPixelLength / 2;
                }

                // and report success
                return true;
            }
            // otherwise, bug out
            else
            {
                // Words already used and words that are not valid combinations both return false.
                // Matching is case-sensitive.
                return false;
            }

        }

        // Draw() - draw the bank with scrolling
        public void Draw()
        {
            // While the strip scrolls, m_fScrollPosition is zero or negative. Update wraps it back
            // to 0 once it passes minus the strip width. At 100 px/s, a 3000 px strip restarts
            // after 30 s.
            Vector2 pos = new Vector2(m_fScrollPosition, m_nYPosition);

            // check to see if we have merged yet to determine how to draw
            if (m_bMerged)
            {
                // Words fully left of the screen are skipped but still advance pos, so later words
                // land where they belong.
                foreach (tWordEx ew in m_EndGame)
                {
                    // check to see if this word is even on the screen to bother with
                    if (pos.X > 0 - m_Font.MeasureString(ew.szWord).X)
                    {

                        // check to see if this is a used word
                        if (ew.bUsed)
                        {
                            m_SpriteBatch.DrawString(m_Font, ew.szWord + " ", pos, Color.White);
                        }

                        // not used, so draw accordingly
                        else
                        {
                            // Only unused words of the longest length flash. Shorter unused words
                            // stay plain red.
                            if (ew.szWord.Length.Equals(m_nLongestWordLength))
                            {
                                // do the damn flash kind of damn like it did
                                Color c = Color.Red;
                                // The timer runs from 1000 ms down to 0. At 500 ms this gives 0.5
                                // * 255 = 127, so the colour is (255,127,127). It fades from white
                                // to red over each second.
                                byte b = (byte)((m_WordFlashTimer.TotalMilliseconds / WORD_FLASH_TIME_MS) * 255);
                                c.B = b;
                                c.G = b;
                                
                                m_SpriteBatch.DrawString(m_Font, ew.szWord + " ", pos, c);
                            }   // if ew.szWord.Length.Equals( m_nLongestWordLength )
                            else
                            {
                                m_SpriteBatch.DrawString(m_Font, ew.szWord + " ", pos, Color.Red);
                            }   // else ew.szWord.Length.Equals( m_nLongestWordLength )
                        }   // else m_bUsed

                    }   // if pos.X > 0 - m_Font.MeasureString( ew.szWord ).X

                    // otherwise, it's out of view and we can bug out early
                    else if (pos.X > SCREEN_WIDTH)
                        break;

                    // adjust position
                    pos.X += m_Font.MeasureString(ew.szWord + " ").X;

                }   // end foreach

                // EXT: check to see if we need to draw the stuff at the beginning
                if ((m_fScrollPosition < 0) && (pos.X < SCREEN_WIDTH))
                {
                    // Wrap-around pass. When the strip has scrolled left and its end is on screen,
                    // the list is drawn again right after the end, so the strip reads as
                    // continuous. It stops once past the right edge.
                    foreach (tWordEx ew in m_EndGame)
                    {
                        // check to see if this is a used word
                        if (ew.bUsed)
                        {
                            m_SpriteBatch.DrawString(m_Font, ew.szWord + " ", pos, Color.White);
                        }

                        // not used, so draw accordingly
                        else
                        {
                            if (ew.szWord.Length.Equals(m_nLongestWordLength))
                            {
                                // do the damn flash kind of damn like it did
                                Color c = Color.Red;
                                byte b = (byte)((m_WordFlashTimer.TotalMilliseconds / WORD_FLASH_TIME_MS) * 255);
                                c.B = b;
                                c.G = b;

                                m_SpriteBatch.DrawString(m_Font, ew.szWord + " ", pos, c);
                            }   // if ew.szWord.Length.Equals( m_nLongestWordLength )
                            else
                            {
                                m_SpriteBatch.DrawString(m_Font, ew.szWord + " ", pos, Color.Red);
                            }   // else ew.szWord.Length.Equals( m_nLongestWordLength )
                        }   // else m_bUsed

                        // adjust
                        pos.X += m_Font.MeasureString(ew.szWord + " ").X;

                        // check to see if we can break
                        if (pos.X > SCREEN_WIDTH)
                            break;

                    }   // end foreach
                }

            }   // if m_bMerged

            // otherwise, display used words only
            else
            {
                foreach (string szWord in m_Used)
                {
                    // check to see if this word is even on the screen to bother with
                    if (pos.X > 0 - m_Font.MeasureString(szWord).X)
                    {
                        m_SpriteBatch.DrawString(m_Font, szWord + " ", pos, Color.White);
                    }  // if pos.X > 0 - m_Font.MeasureString( szWord ).X

                    // otherwise, it's out of view and we can bug out early
                    else if (pos.X > SCREEN_WIDTH)
                        break;

                    // adjust position
                    pos.X += m_Font.MeasureString(szWord + " ").X;

                }   // end foreach

                // EXT: check to see if we need to draw the stuff at the beginning
                if ((m_fScrollPosition < 0) && (pos.X < SCREEN_WIDTH))
                {
                    // Same wrap-around pass as the merged case, for used words only.
                    foreach (string szWord in m_Used)
                    {
                        m_SpriteBatch.DrawString(m_Font, szWord + " ", pos, Color.White);

                        // adjust position
                        pos.X += m_Font.MeasureString(szWord + " ").X;

                        // check to see if we can break
                        if (pos.X > SCREEN_WIDTH)
                            break;

                    }   // end foreach
                }

            }   // else !m_bMerged
        }

    }   // end class CUsedWordBank

}   // end namespace word_game
