using System;
using System.Collections.Generic;
using System.Linq;
using Evolution;
using Evolution.UI;
using KamisadoCore;
using UnityEngine;
using Xunit;

namespace Game.Tests.Board
{
    public class TutorialTests : BoardTest
    {
        /// <summary>
        /// Starts the tutorial from the set-up screen and plays it as a learner does: each popup is confirmed, and the
        /// one field the tutorial lights (and points at with its arrow) is clicked, until the game-over popup is confirmed and the board is left.
        /// The popup titles and the learner's moves are compared in order with the expected steps (title keys, fields).
        /// </summary>
        private void PlayTutorial(Action<BoardBuilder> start, string expected)
        {
            var steps = new List<string>();
            start(OpenOfflineSetUp());
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);
            Assert.True(Board.BlockPieces);
            for (var frame = 0; Board.Game != null || CurrentPopup != null; frame++)
            {
                Assert.True(frame < 5000, string.Join(" ", steps));
                var field = Board.Fields.Cast<FieldViewController>().FirstOrDefault(f => f != null && f.AnimateFieldTutorialMode && f.Active);
                if (Popup != null && Popup.gameObject.activeSelf)
                {
                    steps.Add(Popup.Title);
                    Popup.OnOk();
                }
                else if (field != null && Board.AllowInput)
                {
                    steps.Add(field.Position.X + "," + field.Position.Y);
                    Assert.NotNull(GameObject.Find("Arrow(Clone)"));
                    Click(field);
                }
                EngineHost.RunFrame();
            }
            Changed(UIScreen.StartOfflineGame, UIScreen.InGame);
            Assert.Equal(BoardViewController.TutorialType.None, Board.Tutorial);
            Assert.False(Board.BlockPieces);
            Assert.Empty(Service<ISaveGameService>().GetSavedGames());
            Assert.Empty(EngineHost.Exceptions);
            Assert.Equal(expected.Split(' ').Select(k => k.Contains(",") ? k : Service<ILocalization>().GetText(k)), steps);
        }

        [Fact]
        public void SimpleTutorial_RunsStepByStepToTheEnd()
        {
            StartBoard();
            PlayTutorial(b => b.StartTutorial(), "TutorialPopupHeader0 TutorialPopupHeader1 TutorialPopupHeader2 TutorialPopupHeader3 5,2 TutorialPopupHeader3_1 "
                + "TutorialPopupHeader4 TutorialPopupHeader5 TutorialPopupHeader6 3,6 TutorialPopupHeader7 TutorialPopupHeader8 "
                + "TutorialPopupHeader9 7,0 GameOver");
        }

        [Fact]
        public void DeadlockTutorial_RunsStepByStepToTheEnd()
        {
            StartBoard();
            // The opponent's only move is the zero move, a deadlock it wins; the explanations still follow.
            PlayTutorial(b => b.StartDeadlockTutorial(), "TutorialDeadlockPopupHeader0 TutorialDeadlockPopupHeader1 4,4 "
                + "TutorialDeadlockPopupHeader2 TutorialDeadlockPopupHeader3 TutorialDeadlockPopupHeader3_1 TutorialDeadlockPopupHeader4 "
                + "TutorialDeadlockPopupHeader5 TutorialDeadlockPopupHeader6 TutorialDeadlockPopupHeader7 TutorialDeadlockPopupHeader8 "
                + "TutorialDeadlockPopupHeader9 TutorialDeadlockPopupHeader10 GameOver");
        }

        [Fact]
        public void SumoTutorial_RunsStepByStepToTheEnd()
        {
            StartBoard();
            // Won round (reordered), the opponent's scripted moves, a sumo push that costs the opponent its turn, the second point.
            PlayTutorial(b => b.StartSumoTutorial(), "TutorialSumoPopupHeader0 TutorialSumoPopupHeader1 3,0 TutorialSumoPopupHeader2 "
                + "TutorialSumoPopupHeader3 TutorialSumoPopupHeader3_1 TutorialSumoPopupHeader3_2 TutorialSumoPopupHeader3_3 "
                + "TutorialSumoPopupHeader4 TutorialSumoPopupHeader5 TutorialSumoPopupHeader6 0,4 TutorialSumoPopupHeader4 "
                + "TutorialSumoPopupHeader7 4,3 TutorialSumoPopupHeader4 TutorialSumoPopupDescription8 TutorialSumoPopupDescription8_1 0,3 "
                + "TutorialSumoPopupHeader9 2,1 TutorialSumoPopupHeader4 TutorialSumoPopupHeader10 3,0 GameOver");
        }
    }
}
