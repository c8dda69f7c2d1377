/*
 * Defines an abstract game state: derived states implement Update, which takes the frame's
 * GameTime and returns an eReturnCodes value, plus Draw and Exit.
 */
namespace word_game
{
    abstract class CGameState
    {
        public enum eReturnCodes
        {
            PLAYING,
            SHUT_DOWN,
            INIT_WITH_6,
            INIT_WITH_7,
            INIT_WITH_8,
            GO_TO_HISCORE,
            GAME_OVER,
            FROM_HI_SCORE,
        };
        public abstract eReturnCodes Update(Microsoft.Xna.Framework.GameTime deltaTime);
        public abstract void Draw();
        public abstract void Exit();
    }
}
