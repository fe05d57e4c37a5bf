/*
 * Scripts the Sumo tutorial as a sequence of popups, arrows and scripted moves against a tutorial
 * AI, driven from two sources. Messages on the "TUTORIAL" action channel are handled once per
 * kind. The first scripted move opens a series of explanation popups, and the first new board
 * state starts the opponent's turn and unsubscribes the handler. After that, each change of active
 * player looks up the next step by _currentTutorialPartCount, which advances on every call.
 * Dispose removes the channel handler.
 */
using System;
using Evolution;
using Evolution.UI.Popup;
using KamisadoCore.AI;
using KamisadoCore.Model;
using KamisadoCore.Model.Interfaces;
using KamisadoCore.Model.Rules;
using UnityEngine;

public class SumoTutorial : TutorialBase
{
    private SumoTutorialAi _opponent;
    private bool _onMoveReceivedFirstCall;
    private bool _onNewBoardStateReceivedFirstCall;

    public SumoTutorial()
    {
        _onMoveReceivedFirstCall = true;
        _onNewBoardStateReceivedFirstCall = true;

        // Null when the black player is not a SumoTutorialAi; the DoMove calls in the popup
        // callbacks rely on it.
        _opponent = MonoSingleton<BoardViewController>.Instance.Game.Black as SumoTutorialAi;
        MonoSingleton<BoardViewController>.Instance.Tutorial = BoardViewController.TutorialType.Sumo;

        // The handler receives every message on the channel until OnNewBoardStateReceived or
        // Dispose removes it.
        SfApplication.ActionChannels["TUTORIAL"].Add(OnDataReceived);
    }

    private void OnDataReceived(ActionData data)
    {
        Debug.Log(data);

        if (data.Name.Equals("TutorialMove"))
        {
            OnMoveReceived(data);
        }

        if (data.Name.Equals("TutorialNewBoardState"))
        {
            OnNewBoardStateReceived(data);
        }
    }

    private void OnNewBoardStateReceived(ActionData data)
    {
        // Runs once. Unsubscribing afterwards also stops any later TutorialMove message from
        // reaching OnMoveReceived.
        if (!_onNewBoardStateReceivedFirstCall) return;
        _onNewBoardStateReceivedFirstCall = false;

        TutorialPart1();

        SfApplication.ActionChannels["TUTORIAL"].Remove(OnDataReceived);
    }

    private void OnMoveReceived(ActionData data)
    {
        // The flag is cleared before the null check, so a first TutorialMove whose Tag is not an
        // IMove uses up the only call.
        if (!_onMoveReceivedFirstCall) return;
        _onMoveReceivedFirstCall = false;

        IMove move = data.Tag as IMove;
        if (move == null)
        {
            Debug.LogWarning("SumoTutorial > OnMoveRecieved > move==null");
            return;
        }

        // The expected move is the white piece at (2,1) going to (3,0), the same move
        // TutorialPart0 sets up; the popups follow only when it matches while the count is still
        // 1.
        Piece piece = new Piece(false, new Position(2, 1), KamisadoCore.Model.Color.White, 0);
        Position position = new Position(3, 0);

        if (_currentTutorialPartCount == 1 && move.Piece.Equals(piece) && move.EndPosition.Equals(position))
        {
            DestroyArrow();
            CreateTutorialPopup("TutorialSumoPopupHeader2", "TutorialSumoPopupDescription2");
            CreateTutorialPopup("TutorialSumoPopupHeader3", "TutorialSumoPopupDescription3");
            CreateTutorialPopup("TutorialSumoPopupHeader3_1", "TutorialSumoPopupDescription3_1");
            CreateTutorialPopup("TutorialSumoPopupHeader3_2", "TutorialSumoPopupDescription3_2");
            CreateTutorialPopup("TutorialSumoPopupHeader3_3", "TutorialSumoPopupDescription3_3");
        }
    }

    protected override void StartTutorial()
    {
        TutorialPart0();
    }

    /// <summary>
    /// Mapping from count to part: 3 to 7 run parts 3 to 7, 9 to 11 run parts 8 to 10, and 1, 2 and
    /// 8 only advance the count.
    /// </summary>
    protected override void HandleActivePlayerChanged(bool isBlack)
    {
        switch (_currentTutorialPartCount)
        {
            case 1:
                break;
            case 2:
                break;
            case 3:
                TutorialPart3();
                break;
            case 4:
                TutorialPart4();
                break;
            case 5:
                TutorialPart5();
                break;
            case 6:
                TutorialPart6();
                break;
            case 7:
                TutorialPart7();
                break;
            case 8:
                break;
            case 9:
                TutorialPart8();
                break;
            case 10:
                TutorialPart9();
                break;
            case 11:
                TutorialPart10();
                break;
            default:
                Debug.LogWarning("TutorialController: Nothing to do.");
                break;
        }

        // Advanced on every call, including the empty and default cases, so each active-player
        // change moves one row down the table.
        _currentTutorialPartCount++;
    }

    private void TutorialPart0()
    {
        // All fields are disabled first; the first popup's callback then names the scripted move
        // from (2,1) to (3,0).
        MonoSingleton<BoardViewController>.Instance.DeactivateAllFields();
        CreateTutorialPopup("TutorialSumoPopupHeader0", "TutorialSumoPopupDescription0", p =>
        {
            CreateArrow(2, 1, ArrowManager.ArrowDirection.Right);

            var startPosition = new Position(2, 1);
            var endPosition = new Position(3, 0);
            NextPossiblePlayerMove(startPosition, endPosition);
        });

        CreateTutorialPopup("TutorialSumoPopupHeader1", "TutorialSumoPopupDescription1");
    }

    private void TutorialPart1()
    {
        CreateTutorialPopup("TutorialSumoPopupHeader4", "TutorialSumoPopupDescription4", p => { _opponent.DoMove(); });
    }

    private void TutorialPart3()
    {
        // The arrow first marks the piece at (0,7); the second popup's callback moves it to the
        // target (0,4) and sets that move.
        CreateArrow(0, 7, ArrowManager.ArrowDirection.Right);
        CreateTutorialPopup("TutorialSumoPopupHeader5", "TutorialSumoPopupDescription5");
        CreateTutorialPopup("TutorialSumoPopupHeader6", "TutorialSumoPopupDescription6", p =>
        {
            DestroyArrow();
            CreateArrow(0, 4, ArrowManager.ArrowDirection.Right);

            var startPosition = new Position(0, 7);
            var endPosition = new Position(0, 4);
            NextPossiblePlayerMove(startPosition, endPosition);
        });
    }

    /// <summary>
    /// Parts 1, 4, 6 and 9 all show the Header4 popup, whose callback makes the AI move.
    /// </summary>
    private void TutorialPart4()
    {
        DestroyArrow();
        CreateTutorialPopup("TutorialSumoPopupHeader4", "TutorialSumoPopupDescription4", p => { _opponent.DoMove(); });
    }

    private void TutorialPart5()
    {
        CreateArrow(4, 7, ArrowManager.ArrowDirection.Right);
        CreateTutorialPopup("TutorialSumoPopupHeader7", "TutorialSumoPopupDescription7", p =>
        {
            DestroyArrow();
            CreateArrow(4, 3, ArrowManager.ArrowDirection.Right);

            var startPosition = new Position(4, 7);
            var endPosition = new Position(4, 3);
            NextPossiblePlayerMove(startPosition, endPosition);
        });
    }

    private void TutorialPart6()
    {
        DestroyArrow();
        CreateTutorialPopup("TutorialSumoPopupHeader4", "TutorialSumoPopupDescription4", p => { _opponent.DoMove(); });
    }

    private void TutorialPart7()
    {
        CreateTutorialPopup("TutorialSumoPopupDescription8", "TutorialSumoPopupDescription8");
        CreateTutorialPopup("TutorialSumoPopupDescription8_1", "TutorialSumoPopupDescription8_1", p =>
        {
            DestroyArrow();
            CreateArrow(0, 3, ArrowManager.ArrowDirection.Right);

            // Moves the piece placed on (0,4) in TutorialPart3 one more square, to (0,3).
            var startPosition = new Position(0, 4);
            var endPosition = new Position(0, 3);
            NextPossiblePlayerMove(startPosition, endPosition);
        });

    }

    private void TutorialPart8()
    {
        DestroyArrow();
        CreateTutorialPopup("TutorialSumoPopupHeader9", "TutorialSumoPopupDescription9", p =>
        {
            // The arrow marks the target (2,1), not the piece at (2,7).
            CreateArrow(2, 1, ArrowManager.ArrowDirection.Right);

            var startPosition = new Position(2, 7);
            var endPosition = new Position(2, 1);
            NextPossiblePlayerMove(startPosition, endPosition);
        });
    }

    private void TutorialPart9()
    {
        CreateTutorialPopup("TutorialSumoPopupHeader4", "TutorialSumoPopupDescription4", p =>
        {
            DestroyArrow();
            _opponent.DoMove();
        });
    }

    private void TutorialPart10()
    {
        // Sets up the same (2,1) to (3,0) move as TutorialPart0.
        CreateArrow(2, 1, ArrowManager.ArrowDirection.Right);
        CreateTutorialPopup("TutorialSumoPopupHeader10", "TutorialSumoPopupDescription10", p =>
        {
            DestroyArrow();
            CreateArrow(3, 0, ArrowManager.ArrowDirection.Right);
            var startPosition = new Position(2, 1);
            var endPosition = new Position(3, 0);
            NextPossiblePlayerMove(startPosition, endPosition);
        });
    }

    public override void Dispose()
    {
        // Removes the channel handler in case no new-board-state message arrived to do it.
        SfApplication.ActionChannels["TUTORIAL"].Remove(OnDataReceived);
    }
}
