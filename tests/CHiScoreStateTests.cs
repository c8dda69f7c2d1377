/*
 * Checks the high-score table on the shared game: the default table written at a first start, the
 * cycle of its views and its scrolling, and the name entry that saves a worthy score. Saved reads
 * the stored file with XmlSerializer as a list of lists, one inner list for each bracket, so a
 * test can check what a later start would load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using word_game.State;
using Xunit;
using static word_game.Tests.CGameFixture;

namespace word_game.Tests
{
    [Collection("game")]
    public class CHiScoreStateTests
    {
        private readonly CGameFixture m_Fixture;

        public CHiScoreStateTests(CGameFixture fixture)
        {
            m_Fixture = fixture;
        }

        // the high scores as the game creates them at its start
        private CHiScoreState NewHiScores()
        {
            // Each call builds a fresh table that reads the save file again, which is how the
            // tests see what a next start would load.
            return new CHiScoreState(m_Fixture.Game.GraphicsDevice, m_Fixture.Game.Content, Field<SpriteFont>(m_Fixture.Game, "m_LetterFont"));
        }

        private static string Substate(CHiScoreState state)
        {
            return Field<object>(state, "m_Substate").ToString();
        }

        private List<List<tHiScore>> Saved()
        {
            using (FileStream stream = File.OpenRead(Path.Combine(m_Fixture.SaveFolder, "hi scores")))
                return (List<List<tHiScore>>)new XmlSerializer(typeof(List<List<tHiScore>>)).Deserialize(stream);
        }

        [Fact]
        public void FirstStartWritesTheDefaultTableThatOpensOnAllTimeAndScrolls()
        {
            m_Fixture.Run(() =>
            {
                // With the file gone, the constructor writes the default table of three brackets
                // of twenty names each.
                File.Delete(Path.Combine(m_Fixture.SaveFolder, "hi scores"));
                CHiScoreState table = NewHiScores();

                List<List<tHiScore>> saved = Saved();
                Assert.Equal(new[] { 20, 20, 20 }, saved.Select(bracket => bracket.Count));
                Assert.Equal("zorbo", saved[0][0].szName);
                Assert.Equal("plux", saved[2][19].szName);
                Assert.Equal(20, Field<List<tHiScore>>(table, "m_Master").Count);

                Assert.Equal("ALL_TIME", Substate(table));
                // The four views cycle both ways: Right goes from ALL_TIME to SIX, two more reach
                // EIGHT and one more wraps to ALL_TIME, while Left from ALL_TIME wraps back to
                // EIGHT.
                Press(table, Keys.Right);
                Assert.Equal("SIX", Substate(table));
                Press(table, Keys.Right, Keys.Right);
                Assert.Equal("EIGHT", Substate(table));
                Press(table, Keys.Right);
                Assert.Equal("ALL_TIME", Substate(table));
                Press(table, Keys.Left);
                Assert.Equal("EIGHT", Substate(table));
                Press(table, Keys.Left, Keys.Left, Keys.Left);
                Assert.Equal("ALL_TIME", Substate(table));

                // twenty rows, ten on screen
                Press(table, Keys.Up);
                Assert.Equal(0, Field<int>(table, "m_nOffset"));
                // Up at the top left the offset at 0; eleven Downs stop at 10, which is twenty
                // rows less the ten on screen.
                Press(table, Enumerable.Repeat(Keys.Down, 11).ToArray());
                Assert.Equal(10, Field<int>(table, "m_nOffset"));
                Press(table, Keys.Up);
                Assert.Equal(9, Field<int>(table, "m_nOffset"));

                Assert.Equal(CGameState.eReturnCodes.FROM_HI_SCORE, Press(table, Keys.Escape));
            });
        }

        [Fact]
        public void NameEntrySavesAWorthyScoreIntoItsBracketAndTheAllTimeList()
        {
            m_Fixture.Run(() =>
            {
                CHiScoreState table = NewHiScores();
                tHiScore score = new tHiScore(500, 120, 7, 3, "");
                // A zero score is not worthy while 500 is; the fields are the score, the biggest
                // single win, the letter count, the biggest multiplier and the name, in the order
                // the round hands them over.
                Assert.False(CHiScoreState.IsWorthy(new tHiScore(0, 0, 7, 0, "")));
                Assert.True(CHiScoreState.IsWorthy(score));
                // SubmitScore is static, yet it moves this new table into name entry.
                CHiScoreState.SubmitScore(score);
                Assert.Equal("ENTER_NEW", Substate(table));

                // down to b and add it, take it back; enter with no name does nothing
                Press(table, Keys.Down, Keys.Space, Keys.Back, Keys.Enter);
                Assert.Equal("ENTER_NEW", Substate(table));
                Assert.Equal("", Field<string>(table, "m_szDefaultName"));

                // up from a wraps to z; twelve letters at the most
                Press(table, Keys.Up, Keys.Up);
                // The thirteenth Space is dropped at the twelve-letter limit.
                Press(table, Enumerable.Repeat(Keys.Space, 13).ToArray());
                Assert.Equal("zzzzzzzzzzzz", Field<string>(table, "m_szDefaultName"));
                Press(table, Keys.Enter);
                Assert.Equal("ALL_TIME", Substate(table));

                // read back as at the next start
                tHiScore entered = new tHiScore(500, 120, 7, 3, "zzzzzzzzzzzz");
                // Index 1 is the seven-letter bracket, matching the letter count of 7, and it
                // stays at twenty entries after the new one is added.
                Assert.Contains(entered, Saved()[1]);
                Assert.Equal(20, Saved()[1].Count);
                CHiScoreState next = NewHiScores();
                // A fresh table reading the file puts the 500 score first in its all-time list,
                // ahead of every default score.
                Assert.Equal(entered, Field<List<tHiScore>>(next, "m_Master")[0]);
            });
        }
    }
}
