/*
 * Checks that the options for move preview and colour-blind mode change the board shown. The
 * options apply at once to the running board, and a new board started later reads the stored
 * values.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Board
{
    public class SettingsTests : BoardTest
    {
        /// <summary>
        /// True when every piece and field icon is shown exactly as asked. When shown, each icon
        /// must carry the ColorLib sprite for its colour.
        /// </summary>
        private bool IconsShown(bool shown)
        {
            return Board.Pieces.All(p => p.ColorBlindIconRederer.gameObject.activeSelf == shown
                    && (!shown || p.ColorBlindIconRederer.sprite == ColorLib.Instance.GetSprite(p.Piece.Color)))
                && Board.Fields.Cast<FieldViewController>().All(f => f.ColorBlindIconRenderer.gameObject.activeSelf == shown
                    && (!shown || f.ColorBlindIconRenderer.sprite == ColorLib.Instance.GetSprite(f.Color)));
        }

        [Fact]
        public void PreviewAndColourBlindModeFromTheOptionsChangeWhatTheBoardShows()
        {
            StartBoard();
            var options = SceneObject<OptionsViewModel>();
            var builder = OpenOfflineSetUp();
            builder.StartGame();
            EngineHost.RunFrame();
            Click(PieceAt(5, 7));
            Assert.True(Lit(5, 2));
            Assert.True(IconsShown(false));

            // With preview off, the reachable field stays Active, so it can still be clicked, but
            // its animator no longer shows it lit.
            options.UsePreview = false;
            Assert.True(Board.Fields[5, 2].Active);
            Assert.False(Board.Fields[5, 2].Animator.GetBool("Active"));
            options.UseColorBlindMode = true;
            Assert.True(IconsShown(true));

            // A new board reads the stored settings.
            Board.StopGame();
            builder.StartGame();
            EngineHost.RunFrame();
            Assert.True(IconsShown(true));
            Click(PieceAt(5, 7));
            Assert.True(Board.Fields[5, 2].Active);
            Assert.False(Board.Fields[5, 2].Animator.GetBool("Active"));
            // Turning both options back on updates the running board at once.
            options.UsePreview = true;
            options.UseColorBlindMode = false;
            Assert.True(Lit(5, 2));
            Assert.True(IconsShown(false));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
