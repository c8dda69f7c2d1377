/*
 * Runs the high-score screen. It keeps three score tables of 20 entries each, for six-, seven- and
 * eight-letter games, plus an all-time top 20 built from them. It loads and saves the tables as
 * XML in a storage container and lets the player type a name for a new score. The constructor
 * builds empty tables and calls ReadScores, which on a first run writes a seeded file and then
 * rebuilds the all-time list from the three brackets. SubmitScore switches the screen to name
 * entry, and Update reads the keyboard each frame; on Enter, AddScore inserts the score, trims the
 * tables and saves. The tables and the substate are static, so the static methods IsWorthy and
 * SubmitScore rely on an instance having been constructed first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace word_game.State
{
    /// <summary>
    /// Game state whose Update returns PLAYING while the screen stays up and FROM_HI_SCORE when
    /// Escape is pressed in a table view; Draw renders whichever substate is current.
    /// </summary>
    class CHiScoreState : CGameState
    {
        #region Constants
        /// <summary>
        /// Size of every table once trimmed. Draw's ten-row window and IsWorthy's last-index lookup
        /// both assume each list holds exactly this many entries.
        /// </summary>
        private const int SCORES_PER_BRACKET = 20;
        /// <summary>
        /// Length of one fade cycle of the blinking cursor and highlight, counted down in Update
        /// and turned into an alpha value in Draw.
        /// </summary>
        private const int CURSOR_FLASH_TIME_MS = 1000;
        /// <summary>
        /// Period of the bob animation for the scroll arrows.
        /// </summary>
        private const int ARROW_BOUNCE_TIME_MS = 500;
        #endregion

        #region Enums
        /// <summary>
        /// ALL_TIME is 0, so before any SubmitScore the static substate defaults to the all-time
        /// view. SIX, SEVEN and EIGHT map to bracket indexes 0, 1 and 2 in Draw.
        /// </summary>
        private enum eSUBSTATE { ALL_TIME = 0, SIX, SEVEN, EIGHT, ENTER_NEW };
        #endregion

        #region Members
        /// <summary>
        /// One list per word length, indexed by letter count minus 6. This is the only structure
        /// that is saved; the master list is rebuilt from it on load.
        /// </summary>
        private static List<List<tHiScore>> m_Brackets;
        /// <summary>
        /// Top SCORES_PER_BRACKET entries across all three brackets, kept in the order that
        /// tHiScore's comparison defines.
        /// </summary>
        private static List<tHiScore> m_Master;
        /// <summary>
        /// Score passed to SubmitScore. Draw highlights table rows equal to it, and Update uses it
        /// to choose which table to show after entry.
        /// </summary>
        private static tHiScore m_MostRecentScore;
        private static eSUBSTATE m_Substate;
        /// <summary>
        /// Letter currently offered for the name, always kept in 'a'..'z' by wrapping in Update.
        /// </summary>
        private char m_cNextChar;
        /// <summary>
        /// Index of the first visible row. Update keeps it between 0 and SCORES_PER_BRACKET - 10,
        /// so ten rows starting here always stay inside a 20-entry list. It is shared by all table
        /// views and reset only in Exit.
        /// </summary>
        private int m_nOffset;
        /// <summary>
        /// True once a frame has passed with no keys held. Each key action clears it, so a held key
        /// acts only once until every key is released.
        /// </summary>
        private static bool m_bKeyBuffer;
        private static bool m_bShowArrows;
        /// <summary>
        /// Name being typed, up to 12 characters. It is not cleared between submissions, so the
        /// last entered name is offered again next time.
        /// </summary>
        private static string m_szDefaultName;
        private Texture2D m_BG6Tex, m_BG7Tex, m_BG8Tex, m_BGAllTex, m_BGEnterTex;
        private Texture2D m_BillboardTex, m_6Tex, m_7Tex, m_8Tex, m_AllTex;
        private Texture2D m_ArrowTex;
        private TimeSpan m_CursorFlash;
        private TimeSpan m_ArrowBounce;
        private SpriteFont m_Font;
        private SoundEffectInstance m_BGMusic;
        private GraphicsDevice m_Graphics;
        private ContentManager m_Content;
        private SpriteBatch m_SpriteBatch;
        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the brackets from the "hi scores" file and rebuilds the master list. If the file
        /// is missing, it writes a seeded file and calls itself again to load it.
        /// </summary>
        private static void ReadScores()
        {
            // Need to ensure the appropriate StorageDevice is selected.
            IAsyncResult result = Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null);
            // Blocks until the player has chosen a storage device; the same container name and
            // file name are used by SaveScores.
            StorageDevice device = Guide.EndShowStorageDeviceSelector(result);

            // Open a storage container.
            StorageContainer container = device.OpenContainer("word game");

            // The same path that CreateHiScoresFile and SaveScores write to.
            string filename = Path.Combine(container.Path, "hi scores");

            // Only FileNotFoundException is handled here; any other failure to open or deserialize
            // leaves this method by exception.
            try
            {
                // This throws before the lists are touched, so when the file is missing the
                // brackets keep their current contents until the retry clears them.
                FileStream stream = File.Open(filename, FileMode.Open);
                
                // Need to ensure we're not loading twice
                foreach (List<tHiScore> all in m_Brackets)
                    all.Clear();
                // The master list is cleared because it is refilled by appending. The bracket
                // lists are cleared as well, although the deserialized result then replaces
                // m_Brackets with a new outer list.
                m_Master.Clear();

                // Read the file we deserialize.
                XmlSerializer deserializer = new XmlSerializer(typeof(List<List<tHiScore>>));
                // This replaces the whole outer list with what was saved, so the bracket count and
                // sizes come from the file.
                m_Brackets = (List<List<tHiScore>>)deserializer.Deserialize(stream);
                stream.Close();

                // The container is disposed only on the success path; on a missing file,
                // CreateHiScoresFile disposes it instead.
                container.Dispose();

                // Deserialize success! Make the master table
                foreach (List<tHiScore> all in m_Brackets)
                    foreach (tHiScore hi in all)
                        m_Master.Add(hi);

                // Sort and truncate
                m_Master.Sort();
                // This removes 3*20 - 20 = 40 entries from index 20 onward. With three full
                // brackets of 20 (60 entries), the 20 best by tHiScore's ordering remain.
                m_Master.RemoveRange(SCORES_PER_BRACKET, (SCORES_PER_BRACKET * 3) - SCORES_PER_BRACKET);
            }
            catch (FileNotFoundException)
            {
                // The seeded entries are written through this container, and the recursive call
                // then opens a fresh container to read them back.
                CreateHiScoresFile(container);
                ReadScores();
            }
        }

        /// <summary>
        /// Seeds every bracket with SCORES_PER_BRACKET placeholder entries, writes the brackets as
        /// XML and disposes the container it was given.
        /// </summary>
        private static void CreateHiScoresFile(StorageContainer container)
        {
            // Create the file.
            string filename = Path.Combine(container.Path, "hi scores");
            // File.Create overwrites any existing file at this path.
            FileStream stream = File.Create(filename);
                
            // Convert the object to XML data and put it in the stream.
            XmlSerializer serializer = new XmlSerializer(typeof(List<List<tHiScore>>));

            
            // Twenty placeholder rows per bracket, so the file starts with full tables. Each
            // entry's third constructor argument matches its bracket's letter count.
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "zorbo"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "quilp"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "vexar"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "blimtz"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "krondo"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "yibbe"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "plorn"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "snivvet"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "grumbo"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "twazzle"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "frel"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "wobbix"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "jexxa"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "tumbrik"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "glorp"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "splink"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "vordle"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "knubb"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "ravvo"));
            m_Brackets[0].Add(new tHiScore(0, 0, 6, 0, "ziffle"));

            // Second bracket, index 1, seeded the same way with 7 as the third argument.
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "brindo"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "qax"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "qaxxo"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "qaxxie"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "fremtol"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "skobbe"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "wozz"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "drilvox"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "pintrox"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "snorkle"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "your"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "face"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "gizmohut"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "milk"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "blenn"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "jorra"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "vimble"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "medic"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "trevix"));
            m_Brackets[1].Add(new tHiScore(0, 0, 7, 0, "skoo"));

            // Third bracket, index 2, seeded with 8 as the third argument.
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "vanthorp"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "kelvix"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "amzo"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "drubble"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "azzo"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "wuxor"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "chomble"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "arbix"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "chunko"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "bazzin"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "chizzle"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "sooz"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "takzo"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "takzobar"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "stiv"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "angu"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "mixel"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "zalb"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "gizz"));
            m_Brackets[2].Add(new tHiScore(0, 0, 8, 0, "plux"));

            // For initialization only. Just serialize the whole thing
            serializer.Serialize(stream, m_Brackets);

            // The stream must be closed before ReadScores reopens the same file on retry.
            stream.Close();

            // The caller's container is disposed here, so ReadScores must not use it after this
            // call.
            container.Dispose();
        }

        /// <summary>
        /// Stores the submitted score under the typed name in its bracket and in the master list,
        /// trims both back to SCORES_PER_BRACKET and saves.
        /// </summary>
        private static void AddScore()
        {
            // Maps letter count to bracket: 6 gives 0, 7 gives 1, 8 gives 2. Any other count
            // indexes outside the three lists.
            int nIndex = m_MostRecentScore.nLetters - 6;

            // Add to bracket
            m_MostRecentScore.szName = m_szDefaultName;
            // The name is set on the static score first, so the entry added to the bracket and the
            // one later matched by Contains and Equals carry the typed name.
            m_Brackets[nIndex].Add(m_MostRecentScore);
            m_Brackets[nIndex].Sort();
            // After the add, a full bracket has 21 entries, and this drops the one at index 20. If
            // the new score sorts last, the new score itself is the entry dropped.
            m_Brackets[nIndex].RemoveAt(SCORES_PER_BRACKET);

            // Add to master
            m_Master.Add(m_MostRecentScore);
            m_Master.Sort();
            // Same trim for the master list. Whether the new score survives here decides in Update
            // whether the all-time view or the bracket view is shown.
            m_Master.RemoveAt(SCORES_PER_BRACKET);


            // Save!
            SaveScores();
        }


        /// <summary>
        /// Writes the three brackets as XML over the "hi scores" file, but only when the chosen
        /// device is connected; otherwise nothing is saved.
        /// </summary>
        private static void SaveScores()
        {
            // Need to ensure the appropriate StorageDevice is selected.
            IAsyncResult result = Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null);
            // Blocks for device selection each time a score is saved.
            StorageDevice device = Guide.EndShowStorageDeviceSelector(result);

            // if connected
            if (device.IsConnected)
            {
                // Open a storage container.
                StorageContainer container = device.OpenContainer("word game");

                // Create the file.
                string filename = Path.Combine(container.Path, "hi scores");
                // FileMode.Create truncates the old file, so the file always holds exactly the
                // current brackets.
                FileStream stream = new FileStream(filename, FileMode.Create);

                // Convert the object to XML data and put it in the stream.
                XmlSerializer serializer = new XmlSerializer(typeof(List<List<tHiScore>>));
                // Only the brackets are written; ReadScores derives the master list from them.
                serializer.Serialize(stream, m_Brackets);

                // The stream is closed before disposing the container that holds it.
                stream.Close();

                container.Dispose();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the shared tables, loads every texture and the looping music, and then loads the
        /// saved scores.
        /// </summary>
        public CHiScoreState(GraphicsDevice graphics, ContentManager content, SpriteFont font)
        {
            m_Brackets = new List<List<tHiScore>>();
            // Three empty lists are needed before ReadScores: it clears each one, and
            // CreateHiScoresFile fills indexes 0 to 2.
            m_Brackets.Add(new List<tHiScore>());
            m_Brackets.Add(new List<tHiScore>());
            m_Brackets.Add(new List<tHiScore>());

            m_Master = new List<tHiScore>();

            m_Graphics = graphics;
            m_Content = content;
            // Draw uses this one SpriteBatch for every frame.
            m_SpriteBatch = new SpriteBatch(m_Graphics);
            m_BG6Tex = m_Content.Load<Texture2D>("hi score bg 6");
            m_BG7Tex = m_Content.Load<Texture2D>("hi score bg 7");
            m_BG8Tex = m_Content.Load<Texture2D>("hi score bg 8");
            m_BGAllTex = m_Content.Load<Texture2D>("hi score bg alltime");
            m_BGEnterTex = m_Content.Load<Texture2D>("hi score enter");
            m_BillboardTex = m_Content.Load<Texture2D>("hi score board");
            m_6Tex = m_Content.Load<Texture2D>("6-letter");
            m_7Tex = m_Content.Load<Texture2D>("7-letter");
            m_8Tex = m_Content.Load<Texture2D>("8-letter");
            m_AllTex = m_Content.Load<Texture2D>("all-time");
            m_ArrowTex = m_Content.Load<Texture2D>("arrow");
            // Timers start at full length and are counted down in Update.
            m_CursorFlash = new TimeSpan(0, 0, 0, 0, CURSOR_FLASH_TIME_MS);
            m_bKeyBuffer = false;
            m_cNextChar = 'a';
            m_szDefaultName = "";
            m_Font = font;
            m_ArrowBounce = new TimeSpan(0, 0, 0, 0, ARROW_BOUNCE_TIME_MS);
            m_nOffset = 0;

            SoundEffect bgmusic = m_Content.Load<SoundEffect>("vm high scores");
            m_BGMusic = bgmusic.CreateInstance();
            // The music repeats until PlayMusic(false) or Exit stops it.
            m_BGMusic.IsLooped = true;

            // This runs last, after the static lists exist, because it fills them.
            ReadScores();
        }

        /// <summary>
        /// Starts or stops the background music. If the sound instance has been disposed, it first
        /// recreates it from the content manager.
        /// </summary>
        public void PlayMusic(bool bPlay)
        {
            // Load the music back up if this has been beaten before
            if (m_BGMusic.IsDisposed)
            {
                SoundEffect bgmusic = m_Content.Load<SoundEffect>("vm high scores");
                m_BGMusic = bgmusic.CreateInstance();
            }

            // Stop(true) stops the sound immediately.
            if (bPlay)
                m_BGMusic.Play();
            else
                m_BGMusic.Stop(true);
        }

        // Main gameloop Update function
        public override CGameState.eReturnCodes Update(GameTime deltaTime)
        {
            // One keyboard snapshot is used for every check in this frame, including the buffer
            // re-arm at the end.
            KeyboardState KeyboardInfo = Keyboard.GetState();

            // Counts down by the frame time and wraps back to the full period once below zero. For
            // example, with 1000 ms and 16 ms frames, it runs from 1000 to about 0 and then
            // restarts.
            m_CursorFlash = m_CursorFlash.Subtract(deltaTime.ElapsedGameTime);
            if (m_CursorFlash.TotalMilliseconds < 0.0)
                m_CursorFlash = new TimeSpan(0, 0, 0, 0, CURSOR_FLASH_TIME_MS);

            // Same countdown for the arrow bob, with a 500 ms cycle.
            m_ArrowBounce = m_ArrowBounce.Subtract(deltaTime.ElapsedGameTime);
            if (m_ArrowBounce.TotalMilliseconds < 0.0)
                m_ArrowBounce = new TimeSpan(0, 0, 0, 0, ARROW_BOUNCE_TIME_MS);

            // Name entry handles letter keys; every other substate is a table view that handles
            // paging and scrolling.
            switch (m_Substate)
            {
                // Up and Down step through letters, Space appends, Backspace deletes and Enter
                // submits. Only one action is taken per key press, because m_bKeyBuffer must first
                // be re-armed by a frame with no keys held.
                case eSUBSTATE.ENTER_NEW:
                    // Input buffer.
                    // Allows for an action every other cycle
                    if (m_bKeyBuffer)
                    {
                        // Up moves backwards through the alphabet and wraps from 'a' to 'z'.
                        if (KeyboardInfo.IsKeyDown(Keys.Up))
                        {
                            m_bKeyBuffer = false;
                            if (m_cNextChar.Equals('a'))
                                m_cNextChar = 'z';
                            else
                                m_cNextChar--;
                        }
                        // Down moves forwards and wraps from 'z' to 'a'. Space, Backspace and
                        // Enter are chained to this check, so they are only tested when Down is
                        // not held.
                        if (KeyboardInfo.IsKeyDown(Keys.Down))
                        {
                            m_bKeyBuffer = false;
                            if (m_cNextChar.Equals('z'))
                                m_cNextChar = 'a';
                            else
                                m_cNextChar++;
                        }
                        else if (KeyboardInfo.IsKeyDown(Keys.Space))
                        {
                            m_bKeyBuffer = false;
                            // Names are capped at 12 characters; further presses of Space are
                            // ignored.
                            if(m_szDefaultName.Length < 12)
                                m_szDefaultName = m_szDefaultName.Insert(m_szDefaultName.Length, m_cNextChar.ToString());
                        }
                        else if (KeyboardInfo.IsKeyDown(Keys.Back))
                        {
                            m_bKeyBuffer = false;
                            // Backspace on an empty name does nothing.
                            if (m_szDefaultName.Length > 0)
                                m_szDefaultName = m_szDefaultName.Remove(m_szDefaultName.Length - 1, 1);
                        }
                        else if (KeyboardInfo.IsKeyDown(Keys.Enter))
                        {
                            // Can't have a zero-length name!
                            if (m_szDefaultName.Length > 0)
                            {
                                // AddScore saves the score and trims the tables before the choice
                                // below looks up whether the score is still in the master list.
                                AddScore();
                                // Arrows stay hidden during name entry and appear once a table is
                                // shown.
                                m_bShowArrows = true;

                                // View score
                                if (m_Master.Contains(m_MostRecentScore))
                                {
                                    m_Substate = eSUBSTATE.ALL_TIME;
                                }
                                else
                                {
                                    // A letter count other than 6, 7 or 8 leaves the substate as
                                    // ENTER_NEW.
                                    switch(m_MostRecentScore.nLetters)
                                    {
                                        case 6:
                                            m_Substate = eSUBSTATE.SIX;
                                        break;
                                        case 7:
                                            m_Substate = eSUBSTATE.SEVEN;
                                        break;
                                        case 8:
                                            m_Substate = eSUBSTATE.EIGHT;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                break;
                // All table views share this input handling: Left and Right cycle SIX, SEVEN,
                // EIGHT and ALL_TIME in a ring, and Up and Down scroll by one row.
                default:
                    // Input buffer.
                    // Allows for an action every other cycle
                    if (m_bKeyBuffer)
                    {
                        // Arrows are enabled on the first re-armed frame after name entry.
                        m_bShowArrows = true;
                        if (KeyboardInfo.IsKeyDown(Keys.Right))
                        {
                            // Forward ring: SIX to SEVEN, SEVEN to EIGHT, EIGHT to ALL_TIME, and
                            // ALL_TIME back to SIX.
                            if (m_Substate.Equals(eSUBSTATE.SIX))
                                m_Substate = eSUBSTATE.SEVEN;
                            else if (m_Substate.Equals(eSUBSTATE.SEVEN))
                                m_Substate = eSUBSTATE.EIGHT;
                            else if (m_Substate.Equals(eSUBSTATE.EIGHT))
                                m_Substate = eSUBSTATE.ALL_TIME;
                            else if (m_Substate.Equals(eSUBSTATE.ALL_TIME))
                                m_Substate = eSUBSTATE.SIX;

                            m_bKeyBuffer = false;
                        }
                        if (KeyboardInfo.IsKeyDown(Keys.Left))
                        {
                            // Reverse of the Right ring.
                            if (m_Substate.Equals(eSUBSTATE.SIX))
                                m_Substate = eSUBSTATE.ALL_TIME;
                            else if (m_Substate.Equals(eSUBSTATE.ALL_TIME))
                                m_Substate = eSUBSTATE.EIGHT;
                            else if (m_Substate.Equals(eSUBSTATE.EIGHT))
                                m_Substate = eSUBSTATE.SEVEN;
                            else if (m_Substate.Equals(eSUBSTATE.SEVEN))
                                m_Substate = eSUBSTATE.SIX;

                            m_bKeyBuffer = false;
                        }
                        if (KeyboardInfo.IsKeyDown(Keys.Up))
                        {
                            // Scrolling stops at the first row.
                            if(m_nOffset > 0)
                                m_nOffset--;
                            m_bKeyBuffer = false;
                        }
                        if (KeyboardInfo.IsKeyDown(Keys.Down))
                        {
                            // The offset can reach at most 10 (20 - 10), so Draw's rows offset to
                            // offset + 9 stay within a 20-entry list.
                            if(m_nOffset < SCORES_PER_BRACKET - 10)
                                m_nOffset++;
                            m_bKeyBuffer = false;
                        }
                        else if (KeyboardInfo.IsKeyDown(Keys.Escape))
                        {
                            // Escape is chained to the Down check, so it is only seen when Down is
                            // not held. The offset is reset by Exit, not here.
                            return eReturnCodes.FROM_HI_SCORE;
                        }
                    }

                break;
            }

            // Check for a current input. If there is none, set the buffer flag to true
            if (!m_bKeyBuffer && KeyboardInfo.GetPressedKeys().Length.Equals(0))
                m_bKeyBuffer = true;

            return eReturnCodes.PLAYING;
        }


        /// <summary>
        /// Draws the current substate's background, rows and header, then the scroll arrows, all in
        /// one SpriteBatch pass.
        /// </summary>
        public override void Draw()
        {
            // 2D section
            m_SpriteBatch.Begin();

            Vector2 vPos = new Vector2(100, 100);
            int i;
            Color c = Color.Black;
            Color cBlink = c;
            // Alpha rises from 0 to 255 as the flash timer runs down. For example, 250 ms left
            // gives 255 * (1 - 0.25) = 191.25, stored as 191. The value snaps back to 0 when the
            // timer wraps.
            cBlink.A = (byte)(MathHelper.Lerp(255, 0, (float)m_CursorFlash.TotalMilliseconds / CURSOR_FLASH_TIME_MS));


            switch (m_Substate)
            {
                case eSUBSTATE.ENTER_NEW:
                    m_SpriteBatch.Draw(m_BGEnterTex, Vector2.Zero, Color.White);

                    // Centers the score on x = 943 by subtracting half its measured width. A
                    // string 100 pixels wide starts at 893.
                    vPos.X = 943 - (m_Font.MeasureString(m_MostRecentScore.nValue.ToString()) / 2).X;
                    vPos.Y = 500;
                    m_SpriteBatch.DrawString(m_Font, m_MostRecentScore.nValue.ToString(), vPos, Color.Black);

                    // The typed name is centered the same way, and the blinking next letter
                    // follows right after it.
                    vPos.X = 943 - (m_Font.MeasureString(m_szDefaultName) / 2).X;
                    vPos.Y = 870;
                    if (m_szDefaultName.Length > 0)
                        m_SpriteBatch.DrawString(m_Font, m_szDefaultName, vPos, Color.Aqua);
                    // With an empty name the measured width is 0, so the blinking letter sits
                    // exactly at the center point.
                    m_SpriteBatch.DrawString(m_Font, m_cNextChar.ToString(), new Vector2(vPos.X + m_Font.MeasureString(m_szDefaultName).X, vPos.Y), cBlink);
                
                break;
                case eSUBSTATE.ALL_TIME:
                    m_SpriteBatch.Draw(m_BGAllTex, Vector2.Zero, Color.White);

                    vPos.Y = 200;

                    // Ten rows from the scroll offset, each 75 pixels apart starting at y = 200,
                    // so the last row is at y = 875. The just-submitted score's name blinks.
                    for (i = m_nOffset; i < m_nOffset + 10; i++)
                    {
                        tHiScore hi = m_Master[i];
                        vPos.X = 10;
                        m_SpriteBatch.DrawString(m_Font, hi.szName, vPos, (hi.Equals(m_MostRecentScore) ? cBlink : c));
                        vPos.X = 500;
                        m_SpriteBatch.DrawString(m_Font, hi.nValue.ToString(), vPos, c);
                        vPos.X = 1000;
                        m_SpriteBatch.DrawString(m_Font, hi.nBiggestMult.ToString(), vPos, c);
                        vPos.X = 1300;
                        m_SpriteBatch.DrawString(m_Font, hi.nBiggestWin.ToString(), vPos, c);
                        vPos.X = 1800;
                        m_SpriteBatch.DrawString(m_Font, hi.nLetters.ToString(), vPos, c);
                        vPos.X = 100;
                        vPos.Y += 75;
                    }

                    // The billboard is drawn after the rows here, so with the default SpriteBatch
                    // ordering it appears over them. In the bracket views it is drawn before the
                    // rows.
                    vPos.Y = 0;
                    vPos.X = 0;
                    m_SpriteBatch.Draw(m_BillboardTex, vPos, Color.White);

                    vPos.X = 575;
                    vPos.Y = 10;
                    m_SpriteBatch.Draw(m_AllTex, vPos, Color.White);
                break;
                default:
                    if(m_Substate.Equals(eSUBSTATE.EIGHT))
                        m_SpriteBatch.Draw(m_BG8Tex, Vector2.Zero, Color.White);
                    else if (m_Substate.Equals(eSUBSTATE.SEVEN))
                        m_SpriteBatch.Draw(m_BG7Tex, Vector2.Zero, Color.White);
                    else
                        m_SpriteBatch.Draw(m_BG6Tex, Vector2.Zero, Color.White);

                    vPos.Y = 0;
                    vPos.X = 0;
                    m_SpriteBatch.Draw(m_BillboardTex, vPos, Color.White);
            
                    int nIndex;

                    // Same mapping as AddScore: SIX is bracket 0, SEVEN is 1, and EIGHT is 2.
                    if (m_Substate.Equals(eSUBSTATE.SIX))
                        nIndex = 0;
                    else if (m_Substate.Equals(eSUBSTATE.SEVEN))
                        nIndex = 1;
                    else
                        nIndex = 2;

                    vPos.Y = 200;

                    // Same ten-row layout as the all-time view, but reading from the selected
                    // bracket.
                    for (i = m_nOffset; i < m_nOffset + 10; i++)
                    {
                        tHiScore hi = m_Brackets[nIndex][i];
                        vPos.X = 10;
                        m_SpriteBatch.DrawString(m_Font, hi.szName, vPos, (hi.Equals(m_MostRecentScore) ? cBlink : c));
                        vPos.X = 500;
                        m_SpriteBatch.DrawString(m_Font, hi.nValue.ToString(), vPos, c);
                        vPos.X = 1000;
                        m_SpriteBatch.DrawString(m_Font, hi.nBiggestMult.ToString(), vPos, c);
                        vPos.X = 1300;
                        m_SpriteBatch.DrawString(m_Font, hi.nBiggestWin.ToString(), vPos, c);
                        vPos.X = 1800;
                        m_SpriteBatch.DrawString(m_Font, hi.nLetters.ToString(), vPos, c);
                        vPos.Y += 75;
                    }
            
                    // Header image for the bracket being shown, at the same spot as the all-time
                    // header.
                    if (m_Substate.Equals(eSUBSTATE.SIX))
                    {
                        vPos.X = 575;
                        vPos.Y = 10;
                        m_SpriteBatch.Draw(m_6Tex, vPos, Color.White);
                    }
                    else if (m_Substate.Equals(eSUBSTATE.SEVEN))
                    {
                        vPos.X = 575;
                        vPos.Y = 10;
                        m_SpriteBatch.Draw(m_7Tex, vPos, Color.White);
                    }
                    else
                    {
                        vPos.X = 575;
                        vPos.Y = 10;
                        m_SpriteBatch.Draw(m_8Tex, vPos, Color.White);
                    }
                    break;
            }

            // Both arrows share this x position. They are hidden until SubmitScore's entry is
            // finished and a table view has handled input.
            vPos.X = 928;
            if(m_bShowArrows)
            {
                // The up arrow appears only when rows above are hidden. It bobs between y = 128
                // and y = 150 as the arrow timer runs from 0 to 500 ms.
                if(!m_nOffset.Equals(0))
                {
                    vPos.Y = MathHelper.Lerp(128, 150, (float)m_ArrowBounce.Milliseconds / ARROW_BOUNCE_TIME_MS);
                    m_SpriteBatch.Draw(m_ArrowTex, vPos, Color.White);
                }

                // The down arrow appears unless the last ten rows are showing. It is rotated by pi
                // about its top-left corner, so it points the other way and extends left of and
                // above the point, bobbing between y = 1022 and y = 1000.
                if(!m_nOffset.Equals(SCORES_PER_BRACKET - 10))
                {
                    vPos.Y = MathHelper.Lerp(1022, 1000, (float)m_ArrowBounce.Milliseconds / ARROW_BOUNCE_TIME_MS);
                    m_SpriteBatch.Draw(m_ArrowTex, vPos, null, Color.White, MathHelper.Pi, Vector2.Zero, 1, SpriteEffects.None, 0);
                }
            }
            m_SpriteBatch.End();
        }

        
        /// <summary>
        /// Resets scrolling so the next visit starts at the top. The music is stopped only if its
        /// instance still exists.
        /// </summary>
        public override void Exit()
        {
            m_nOffset = 0;

            if(!m_BGMusic.IsDisposed)
                m_BGMusic.Stop();
        }


        /// <summary>
        /// Static entry point that stores the score and switches to name entry. It does not add or
        /// save the score; that happens in AddScore when Enter is pressed.
        /// </summary>
        public static void SubmitScore(tHiScore score)
        {
            // Save
            m_MostRecentScore = score;
            // View the hi scores, will allow user to enter name
            m_Substate = eSUBSTATE.ENTER_NEW;
            // Clearing the buffer means a key still held from the previous screen does nothing
            // until all keys are released.
            m_bKeyBuffer = false;
            m_bShowArrows = false;
        }

        /// <summary>
        /// A score qualifies only if its value is strictly greater than that of the entry at index
        /// 19 of its bracket; a tie does not qualify. The letter count must be 6, 7 or 8, and the
        /// bracket must hold 20 entries, or the indexing throws.
        /// </summary>
        public static bool IsWorthy(tHiScore score)
        {
            return score.nValue > m_Brackets[score.nLetters - 6][SCORES_PER_BRACKET - 1].nValue;
        }

        #endregion
    }
}
