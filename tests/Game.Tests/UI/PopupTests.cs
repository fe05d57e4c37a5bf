/*
 * Tests popup queueing and the tutorial popups that show only once. Send builds a ModularPopup
 * through PopupFactory from a map of element texts and queues it with a priority. Each pressed
 * button's element is appended to a shared answers list. The first test checks that the highest
 * priority shows first and that each close brings up the next by priority. The second checks that
 * three kinds of tutorial trigger each show their popup on the first invocation only.
 */
using System.Collections.Generic;
using Evolution.UI.Popup;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests.UI
{
    public class PopupTests : GameTest
    {
        /// <summary>A command an exit trigger list holds, counting its calls.</summary>
        private class CountingCommand : MonoCommand
        {
            /// <summary>
            /// Raised once for each Invoke, whatever the args, so one instance can total the exit
            /// calls of several triggers.
            /// </summary>
            public int Count;

            public override void Invoke(object args = null)
            {
                Count++;
            }
        }

        /// <summary>
        /// The flags are the OR of every key in texts, so they name just the elements that were
        /// given a text. For example, Title with Yes gives Title | Yes and no No button. Passing
        /// answers.Add as the callback records each press in order.
        /// </summary>
        private static IPopup Send(PopupPriority priority, Dictionary<PopupElements, string> texts, List<PopupElements> answers)
        {
            var flags = PopupElements.None;
            foreach (var key in texts.Keys)
                flags |= key;
            var popup = PopupFactory.Instance.Create(texts, flags, answers.Add);
            PopupRequest.Send(priority, popup);
            return popup;
        }

        [Fact]
        public void PopupsShowByPriorityAndThePressedButtonReachesTheCallback()
        {
            StartGame();
            var answers = new List<PopupElements>();

            var gameOver = Send(PopupPriority.Normal, new Dictionary<PopupElements, string>
            {
                { PopupElements.Header, "Game over" }, { PopupElements.Body, "Again?" },
                { PopupElements.CloseButton, "No" }, { PopupElements.RightButton, "Yes" }
            }, answers);
            var hint = Send(PopupPriority.Low, new Dictionary<PopupElements, string> { { PopupElements.Title, "Hint" }, { PopupElements.Yes, "Ok" } }, answers);
            var forfeit = Send(PopupPriority.Requires, new Dictionary<PopupElements, string>
            {
                { PopupElements.Header, "Forfeit?" }, { PopupElements.LeftButton, "Yes" }, { PopupElements.RightButton, "No" }
            }, answers);

            // Requires outranks Normal and Low, so the last popup sent is current, and the earlier
            // Normal one waits inactive behind it.
            Assert.Same(forfeit, CurrentPopup);
            Assert.False(gameOver.transform.gameObject.activeSelf);
            // On the forfeit popup the RightButton text is read back as No, and pressing No
            // records RightButton.
            Assert.Equal("No", Popup.No);
            Popup.OnNo();
            Assert.Same(gameOver, CurrentPopup);
            Assert.True(Popup.ShowTitle && Popup.ShowDescription && Popup.ShowYesButton && Popup.ShowNoButton);
            Assert.Equal("Yes", Popup.Yes);
            // On the game-over popup RightButton carries the Yes text, so OnOk records RightButton
            // again. The Low hint comes last and records its Yes element.
            Popup.OnOk();
            Assert.Same(hint, CurrentPopup);
            Assert.False(Popup.ShowNoButton);
            Popup.OnOk();
            Assert.Null(CurrentPopup);
            Assert.Equal(new[] { PopupElements.RightButton, PopupElements.RightButton, PopupElements.Yes }, answers);
            // One frame later the closed game-over popup is destroyed, which Unity's overloaded ==
            // reports as equal to null.
            EngineHost.RunFrame();
            Assert.True((ModularPopup) gameOver == null);
        }

        [Fact]
        public void HintPopupsShowOnlyOnce()
        {
            StartGame();
            // A single counter sits in all three exit lists, so its Count adds up the exit calls
            // of every trigger.
            var exits = SceneObject<CountingCommand>();
            var prefab = Prefab<ModularPopup>("HintPopup");
            var hint = SceneObject<PopupTutorialTrigger>(c =>
            {
                c.PopupPrefab = prefab;
                c.TitleKey = "GameOver";
                c.YesKey = "Ok";
                c.TutorialKey = "FirstHint";
                c.ExitTriggers = new MonoCommand[] { exits };
            });
            var positive = 0;
            var decision = SceneObject<DecisionTutorialTrigger>(c =>
            {
                c.PopupPrefab = prefab;
                c.TitleKey = "Human";
                c.YesKey = "Yes";
                c.NoKey = "No";
                c.TutorialKey = "Decision";
                c.ExitTriggers = new MonoCommand[] { exits };
                c.PositiveResponse = new UnityEvent();
                c.PositiveResponse.AddListener(() => positive++);
            });
            var generic = SceneObject<InstantiateGenericTutorial>(c =>
            {
                c.Prefab = prefab;
                c.PopupProperties = new[]
                {
                    new GenericPopupProperty { Element = PopupElements.Title, Key = "Computer" },
                    new GenericPopupProperty { Element = PopupElements.Yes, Key = "Ok" }
                };
                c.PlayerPrefKey = "GenericHint";
                c.ExitTriggers = new MonoCommand[] { exits };
            });

            // In round 1 the three popups queue in invocation order and each is closed with OnOk.
            // In round 2 no trigger shows anything, so no popup is current.
            foreach (var round in new[] { 1, 2 })
            {
                hint.Invoke();
                decision.Invoke();
                generic.Invoke();
                if (round == 1)
                {
                    Assert.Equal("Game over", Popup.Title);
                    Popup.OnOk();
                    Assert.Equal("Human", Popup.Title);
                    Assert.Equal("No", Popup.No);
                    // OnOk on the decision popup is its positive answer and raises
                    // PositiveResponse, which must happen only once over both rounds.
                    Popup.OnOk();
                    Assert.Equal("Computer", Popup.Title);
                    Popup.OnOk();
                }
                Assert.Null(CurrentPopup);
            }
            Assert.Equal(1, positive);
            Assert.Equal(2 + 3, exits.Count);
            // The generic trigger keeps its shown state as "1" under its PlayerPrefKey.
            Assert.Equal("1", PlayerPrefs.GetString("GenericHint"));
        }
    }
}
