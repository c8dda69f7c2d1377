/*
 * Plays rounds of CPlayState outside Game1, building each as the game would and driving it with
 * Press. Submit turns a word into letter keys and Enter, Row reads the letters left in the row and
 * Unfound reads the words the bank still holds, so scoring, letter moves and the end of a round
 * can be checked against the dictionary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using word_game.State;
using Xunit;
using static word_game.Tests.CGameFixture;

namespace word_game.Tests
{
    [Collection("game")]
    public class CPlayStateTests
    {
        private readonly CGameFixture m_Fixture;

        public CPlayStateTests(CGameFixture fixture)
        {
            m_Fixture = fixture;
        }

        // a round as Game1 starts it
        private CPlayState NewRound(int nLetters)
        {
            CTestGame game = m_Fixture.Game;
            return new CPlayState(Field<SpriteFont>(game, "m_LetterFont"), nLetters, game.Content.Load<SpriteFont>("wordbank"), game.GraphicsDevice, game.Content);
        }

        private static void Submit(CPlayState play, string szWord)
        {
            // Keys.A plus the letter's offset from 'a' gives its key, the mapping CPlayState
            // reverses, so only a to z can be typed.
            Press(play, szWord.Select(c => Keys.A + (c - 'a')).Append(Keys.Enter).ToArray());
        }

        private static string Row(CPlayState play)
        {
            return new string(Field<List<char>>(play, "m_Letters").ToArray());
        }

        private static List<string> Unfound(CPlayState play)
        {
            return Field<List<string>>(Field<CUsedWordBank>(play, "m_WordBank"), "m_Unused");
        }

        [Fact]
        public void ARoundScoresTheDictionaryWordsThatItsLettersSpell()
        {
            m_Fixture.Run(() =>
            {
                CPlayState play = NewRound(6);
                string szRow = Row(play);
                Assert.Equal(6, szRow.Length);

                // A word counts as spelled when no letter occurs in it more often than in the row.
                Func<string, bool> spelled = szWord => szWord.All(c => szWord.Count(d => d == c) <= szRow.Count(d => d == c));
                List<string> expected = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Content", "words.txt"))
                    .Where(w => w.Length >= 3 && w.Length <= 6 && w.All(c => c >= 'a' && c <= 'z') && spelled(w)).ToList();
                // Both lists are sorted, so only which words appear and how often must match, not
                // the bank's order.
                Assert.Equal(expected.OrderBy(w => w), Unfound(play).OrderBy(w => w));

                string szWord = Unfound(play).First(w => w.Length < 6);
                Submit(play, szWord);
                // With multiplier 1, a four-letter word scores 10 × 4 × 1 = 40, and the hit raises
                // the multiplier to 2.
                Assert.Equal(10 * szWord.Length, Field<int>(play, "m_nScore"));
                Assert.Equal(2, Field<int>(play, "m_nMultiplier"));

                // an empty guess and the same word again change nothing; a non-word sets the multiplier back
                Press(play, Keys.Enter);
                // The bank refuses the repeat, but it was used, so nothing moves; a single letter
                // is shorter than any bank word and never used, so it resets the multiplier.
                Submit(play, szWord);
                Assert.Equal(10 * szWord.Length, Field<int>(play, "m_nScore"));
                Assert.Equal(2, Field<int>(play, "m_nMultiplier"));
                Submit(play, szRow.Substring(0, 1));
                Assert.Equal(1, Field<int>(play, "m_nMultiplier"));

                // two minutes on, Enter hands the score to the name entry
                play.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMinutes(2)));
                Assert.Equal(CGameState.eReturnCodes.GAME_OVER, Press(play, Keys.Enter));
                CGameState table = Field<CGameState>(m_Fixture.Game, "m_HighScores");
                Assert.Equal("ENTER_NEW", Field<object>(table, "m_Substate").ToString());
                Assert.Equal(10 * szWord.Length, Field<tHiScore>(table, "m_MostRecentScore").nValue);

                // enter a name, which leaves the table on all-time
                Press(table, Keys.Space, Keys.Enter);
            });
        }

        [Fact]
        public void LettersMoveBetweenTheRowAndTheGuess()
        {
            m_Fixture.Run(() =>
            {
                CPlayState play = NewRound(7);
                string szRow = Row(play);
                char cFirst = szRow[0];

                // a letter leaves the row once for each time it is there
                Press(play, Enumerable.Repeat(Keys.A + (cFirst - 'a'), 8).ToArray());
                Assert.Equal(new string(cFirst, szRow.Count(c => c == cFirst)), Field<string>(play, "m_szGuess"));

                // Back puts the last one back
                Press(play, Keys.Back);
                Assert.Equal(szRow.Count(c => c == cFirst) - 1, Field<string>(play, "m_szGuess").Length);
                // The row and the guess together always hold the round's seven letters.
                Assert.Equal(7, Row(play).Length + Field<string>(play, "m_szGuess").Length);

                // a submit returns every letter to the row
                Submit(play, szRow.Substring(1, 1));
                // Submit puts the whole guess back, so the row matches its starting letters in any
                // order.
                Assert.Equal(szRow.OrderBy(c => c), Row(play).OrderBy(c => c));
                Assert.Equal("", Field<string>(play, "m_szGuess"));
            });
        }

        [Fact]
        public void FindingEveryWordEndsTheRoundAtOnce()
        {
            m_Fixture.Run(() =>
            {
                CPlayState play = NewRound(6);
                // A copy is walked because finding words changes the bank's own list; the last
                // find ends the round without the clock.
                foreach (string szWord in Unfound(play).ToList())
                    Submit(play, szWord);

                Assert.True(Field<bool>(play, "m_bRoundOver"));
                Assert.True(Field<bool>(Field<CUsedWordBank>(play, "m_WordBank"), "m_bMerged"));

                // letters no longer count once the round is over
                Press(play, Keys.A + (Row(play)[0] - 'a'));
                Assert.Equal("", Field<string>(play, "m_szGuess"));
            });
        }
    }
}
