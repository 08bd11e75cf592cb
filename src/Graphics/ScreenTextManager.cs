/*
 * Holds the font and the lines of text queued this frame. Text queued without a player shows in
 * every player's view; with a player, only in that one. Draw draws one view's text through
 * ScreenText.Draw, with the positions scaled per axis.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NightOfDoom2.Graphics
{
    class ScreenTextManager
    {
        private static int MAXTEXT = 200;
        public static SpriteFont Font;
        public static ScreenText[] TextList = new ScreenText[MAXTEXT];

        public static void LoadFont(ContentManager Content, string Filename)
        {
            Font = Content.Load<SpriteFont>(Filename);
            for (int e = 0; e < MAXTEXT; e++)
                TextList[e] = new ScreenText("");
        }

        /// <summary>
        /// Player 0 stands for every view.
        /// </summary>
        public static void RenderText(string Text, Vector2 Position, Color TextColour)
        {
            RenderText(Text, Position, TextColour, 0);
        }

        public static void RenderText(string Text, Vector2 Position, Color TextColour, int player)
        {
            for (int e = 0; e < MAXTEXT; e++)
            {
                if (TextList[e].Active == false)
                {
                    TextList[e].TextContent = Text;
                    TextList[e].Position = Position;
                    TextList[e].TextColour = TextColour;
                    TextList[e].player = player;
                    TextList[e].Active = true;
                    return;
                }
            }
        }

        public static void ClearText()
        {
            for (int e = 0; e < MAXTEXT; e++)
                TextList[e].Active = false;
        }

        public static void Draw(SpriteBatch Batch, float xscale, float yscale, int player)
        {
            for (int e = 0; e < MAXTEXT; e++)
            {
                if (TextList[e].Active && (TextList[e].player == 0 || TextList[e].player == player))
                    TextList[e].Draw(Batch, Font, xscale, yscale);
            }
        }
    }
}
