/*
 * Drives the one shared game through its menus and changes of state. Single states are fed keys
 * with Press and checked on the codes they return, while the last test types through Game1 itself
 * with Type and Change, reading private fields by reflection to follow each block transition to
 * its end. The tests run in written order because each leaves the shared game where the next
 * expects it, and the first needs the title menu as the game starts it.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using word_game.State;
using Xunit;
using static word_game.Tests.CGameFixture;

namespace word_game.Tests
{
    [Collection("game")]
    [TestCaseOrderer("word_game.Tests.CWrittenOrder", "word_game.Tests")]
    public class CGame1Tests
    {
        private readonly CGameFixture m_Fixture;

        public CGame1Tests(CGameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void StartOpensTheTitleMenuWithItsMusicLooping()
        {
            m_Fixture.Run(() =>
            {
                Assert.Equal(1920, m_Fixture.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(1080, m_Fixture.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                CMenuState menu = Assert.IsType<CMenuState>(Field<CGameState>(m_Fixture.Game, "m_State"));
                SoundEffectInstance music = Field<SoundEffectInstance>(menu, "m_BGMusic");
                Assert.True(music.IsLooped);
                Assert.Equal(SoundState.Playing, music.State);
            });
        }

        [Fact]
        public void MenuKeysWrapAndChooseWhereToGo()
        {
            m_Fixture.Run(() =>
            {
                Func<CMenuState> menu = () => new CMenuState(m_Fixture.Game.GraphicsDevice, m_Fixture.Game.Content);

                // The top menu holds three choices and wraps both ways: Down picks the high
                // scores, Up from the first choice wraps to Quit, and Down twice also reaches
                // Quit.
                Assert.Equal(CGameState.eReturnCodes.GO_TO_HISCORE, Press(menu(), Keys.Down, Keys.Space));
                Assert.Equal(CGameState.eReturnCodes.SHUT_DOWN, Press(menu(), Keys.Up, Keys.Space));
                Assert.Equal(CGameState.eReturnCodes.SHUT_DOWN, Press(menu(), Keys.Down, Keys.Down, Keys.Space));

                // Start opens the letter count: 6 down wraps to 8, up from 8 wraps to 6
                CMenuState letters = menu();
                // Three Downs wrap from Quit back to Start, whose Space opens the letter count and
                // still returns PLAYING; this same menu is then pressed again, so Down from its
                // first count picks eight.
                Assert.Equal(CGameState.eReturnCodes.PLAYING, Press(letters, Keys.Down, Keys.Down, Keys.Down, Keys.Space));
                Assert.Equal(CGameState.eReturnCodes.INIT_WITH_8, Press(letters, Keys.Down, Keys.Space));
                Assert.Equal(CGameState.eReturnCodes.INIT_WITH_6, Press(menu(), Keys.Space, Keys.Down, Keys.Up, Keys.Space));
                Assert.Equal(CGameState.eReturnCodes.INIT_WITH_7, Press(menu(), Keys.Space, Keys.Up, Keys.Space));

                // Back leaves the letter count for the top menu
                Assert.Equal(CGameState.eReturnCodes.GO_TO_HISCORE, Press(menu(), Keys.Space, Keys.Back, Keys.Down, Keys.Space));
            });
        }

        // Random that hands out 0, 1, 2, 3 in turn, so that every transition is played
        private class CTurns : Random
        {
            private int m_nNext;

            /// <summary>
            /// Only this overload changes; every other Random method keeps its base behaviour. With
            /// maxValue 4 the calls give 0, 1, 2, 3, 0.
            /// </summary>
            public override int Next(int maxValue)
            {
                return m_nNext++ % maxValue;
            }
        }

        // a frame with no key down, then a press and release of each key through Game1
        private void Type(params Keys[] keys)
        {
            // The empty frame comes first so the first key is seen as a new press, not as one
            // still held.
            m_Fixture.Game.Frame();
            foreach (Keys key in keys)
            {
                SetKeys(key);
                m_Fixture.Game.Frame();
                SetKeys();
                m_Fixture.Game.Frame();
            }
        }

        // types the keys, then runs Game1's frames until the transition is over
        private CGameState Change(params Keys[] keys)
        {
            CTestGame game = m_Fixture.Game;
            CGameState from = Field<CGameState>(game, "m_State");
            Type(keys);
            // Just after the keys, the transition is in its first half and m_State still holds the
            // old state; the switch comes in a later frame.
            Assert.True(Field<bool>(game, "m_bTransition1stHalf"));
            Assert.Same(from, Field<CGameState>(game, "m_State"));

            // At 50 ms a frame, 200 frames give the transition ten seconds of game time to reach
            // NONE.
            for (int i = 0; i < 200 && !Field<object>(game, "m_TransitionType").ToString().Equals("NONE"); ++i)
                game.Frame();
            Assert.Equal("NONE", Field<object>(game, "m_TransitionType").ToString());
            Assert.False(Field<bool>(game, "m_bTransition2ndHalf"));
            return Field<CGameState>(game, "m_State");
        }

        [Fact]
        public void EveryChangeOfStatePlaysABlockTransitionAndLandsInTheRightState()
        {
            m_Fixture.Run(() =>
            {
                CTestGame game = m_Fixture.Game;
                FieldOf(typeof(Game1), "m_Rand").SetValue(game, new CTurns());
                CGameState hiScores = Field<CGameState>(game, "m_HighScores");

                for (int i = 0; i < 2; ++i)
                {
                    Assert.Same(hiScores, Change(Keys.Down, Keys.Space));
                    Assert.IsType<CMenuState>(Change(Keys.Escape));
                }

                CPlayState play = Assert.IsType<CPlayState>(Change(Keys.Space, Keys.Up, Keys.Space));
                // Space opens the letter count and Up from its first entry picks seven, as in the
                // menu test.
                Assert.Equal(7, Field<int>(play, "m_nLetters"));

                // the round runs out; Enter goes to the high scores
                game.Frame(120000);
                // The single 120000 ms frame covers the round's full two minutes, so Enter now
                // leaves the round for the same high-score object.
                Assert.Same(hiScores, Change(Keys.Enter));
                Assert.IsType<CMenuState>(Change(Keys.Escape));

                // Quit shuts the game down once the transition has covered the screen
                Type(Keys.Up, Keys.Space);
                // Up from Start wraps to Quit; the loop waits up to 100 frames for the exit flag.
                for (int i = 0; i < 100 && !Field<bool>(game, "_shouldExit"); ++i)
                    game.Frame();
                Assert.True(Field<bool>(game, "_shouldExit"));
            });
        }
    }
}
