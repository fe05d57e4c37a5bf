/*
 * Scripts a guided game against a tutorial AI through a chain of popups, arrows and scripted
 * moves. StartTutorial queues the opening popups. After that, each change of active player runs
 * the next numbered part, chosen by _currentTutorialPartCount, which the handler advances every
 * time. Popup callbacks place arrows, set the move the player is to make or tell the AI to move,
 * and two flags carry state from the opening popups into the first opponent turn.
 */
using Evolution;
using Evolution.UI.Popup;
using KamisadoCore.AI;
using KamisadoCore.Model;
using KamisadoCore.Model.Rules;
using UnityEngine;

public class SimpleTutorial : TutorialBase
{
    private SimpleTutorialAi _opponent;
    /// <summary>
    /// True from TutorialPart1 until the AI has been told to move; read by the callback of the last
    /// opening popup.
    /// </summary>
    private bool _opponentsTurn;
    /// <summary>
    /// Set by the callback of the last opening popup; TutorialPart1 uses it to decide whether a
    /// popup still has to be removed.
    /// </summary>
    private bool _lastPopupClosed;

    public SimpleTutorial()
    {
        // The as-cast leaves _opponent null when the black player is not a SimpleTutorialAi, and
        // the DoMove calls on it would then throw.
        _opponent = MonoSingleton<BoardViewController>.Instance.Game.Black as SimpleTutorialAi;
    }

    protected override void HandleActivePlayerChanged(bool isBlack)
    {
        switch (_currentTutorialPartCount)
        {
            case 1:
                TutorialPart1();
                break;
            case 2:
                TutorialPart2();
                break;
            case 3:
                TutorialPart3();
                break;
            case 4:
                TutorialPart4();
                break;
            default:
                Debug.LogWarning("TutorialController: Something went wrong.");
                break;
        }

        // Advanced even after the default branch, so any count past 4 only logs the warning.
        _currentTutorialPartCount++;
    }

    protected override void StartTutorial()
    {
        TutorialPart0();
    }

    private void TutorialPart0()
    {
        CreateTutorialPopup("TutorialPopupHeader0", "TutorialPopupDescription0",
            p =>
            {
                MonoSingleton<ArrowManager>.Instance.DestroyArrow();
            });

        CreateTutorialPopup("TutorialPopupHeader1", "TutorialPopupDescription1");

        CreateTutorialPopup("TutorialPopupHeader2", "TutorialPopupDescription2",
            p =>
            {
                DestroyArrow();
                CreateArrow(5, 2, ArrowManager.ArrowDirection.Right);

                // Scripted first move from (5,7) to (5,2), the square the arrow now points at.
                var startPosition = new Position(5, 7);
                var endPosition = new Position(5, 2);
                NextPossiblePlayerMove(startPosition, endPosition);
            });

        CreateTutorialPopup("TutorialPopupHeader3", "TutorialPopupDescription3",
            p =>
            {
                // If TutorialPart1 has already run, the arrow moves straight on to (7,0).
                if (_opponentsTurn)
                {
                    DestroyArrow();
                    CreateArrow(7, 0, ArrowManager.ArrowDirection.Right);
                }

                _lastPopupClosed = true;
            }, -100);
    }

    private void TutorialPart1()
    {
        _opponentsTurn = true;

        // Both branches remove the arrow; the current popup is destroyed as well only when the
        // last opening popup has not been closed.
        if (_lastPopupClosed)
        {
            DestroyArrow();
        }
        else
        {
            DestroyCurrentPopup();
            DestroyArrow();
        }
        
        CreateTutorialPopup("TutorialPopupHeader3_1", "TutorialPopupDescription3_1", p =>
        {
            CreateArrow(7, 0, ArrowManager.ArrowDirection.Right);

            // Created inside the 3_1 popup's callback, so it appears only after that popup; its
            // own callback makes the AI move and clears _opponentsTurn.
            CreateTutorialPopup("TutorialPopupHeader4", "TutorialPopupDescription4", x =>
            {
                _opponent.DoMove();
                _opponentsTurn = false;
            });
        });
    }

    private void TutorialPart2()
    {
        DestroyArrow();

        CreateTutorialPopup("TutorialPopupHeader5", "TutorialPopupDescription5", p =>
        {
            CreateArrow(4, 7, ArrowManager.ArrowDirection.Right);
        });

        CreateTutorialPopup("TutorialPopupHeader6", "TutorialPopupDescription6", p =>
        {
            DestroyArrow();
            CreateArrow(3, 6, ArrowManager.ArrowDirection.Right);

            var startPosition = new Position(4, 7);
            var endPosition = new Position(3, 6);
            NextPossiblePlayerMove(startPosition, endPosition);
        });
    }

    private void TutorialPart3()
    {
        DestroyArrow();
        CreateArrow(1, 0, ArrowManager.ArrowDirection.Right);

        CreateTutorialPopup("TutorialPopupHeader7", "TutorialPopupDescription7", p =>
        {
            DestroyArrow();
            _opponent.DoMove();
        });
    }

    private void TutorialPart4()
    {
        CreateArrow(5, 2, ArrowManager.ArrowDirection.Right);

        CreateTutorialPopup("TutorialPopupHeader8", "TutorialPopupDescription8");

        CreateTutorialPopup("TutorialPopupHeader9", "TutorialPopupDescription9", p =>
        {
            DestroyArrow();
            CreateArrow(7, 0, ArrowManager.ArrowDirection.Right);

            var startPosition = new Position(5, 2);
            var endPosition = new Position(7, 0);
            NextPossiblePlayerMove(startPosition, endPosition);
        });
    }
}
