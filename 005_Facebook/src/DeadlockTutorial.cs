/*
 * Scripted tutorial that walks the player through a deadlock situation using popups and board
 * arrows. StartTutorial shows the opening popups. Each change of active player then advances
 * _currentTutorialPartCount, which picks the next scripted part, and only the value 1 has one.
 * Popup callbacks drive the sequence: they move the arrow, pass a single player move on, or make
 * the AI opponent move.
 */
using KamisadoCore.AI;
using Evolution.UI.Popup;
using KamisadoCore.Model;

public class DeadlockTutorial : TutorialBase
{
	public DeadlockTutorial()
	{
		// The as cast leaves _opponent null when the game's black player is of another type.
		_opponent = MonoSingleton<BoardViewController>.Instance.Game.Black as DeadlockTutorialAi;

	}

	private DeadlockTutorialAi _opponent;

	protected override void StartTutorial()
	{
		TutorialPart0();
	}

	protected override void HandleActivePlayerChanged(bool isBlack)
	{
		switch (_currentTutorialPartCount)
		{                                    
			case 1:
				TutorialPart1();
				break;
			default:
				// Any count other than 1 only logs a warning, and the counter still advances
				// below.
				UnityEngine.Debug.LogWarning("TutorialController: Something went wrong.");
				break;
		}

		_currentTutorialPartCount++;
	}

	private void TutorialPart0()
	{
		CreateArrow(1, 7, ArrowManager.ArrowDirection.Right);
		CreateTutorialPopup("TutorialDeadlockPopupHeader0", "TutorialDeadlockPopupDescription0", null, 0);
		// Dismissing the second popup moves the arrow to (4, 4) and passes the (1, 7) to (4, 4)
		// move to NextPossiblePlayerMove.
		CreateTutorialPopup("TutorialDeadlockPopupHeader1", "TutorialDeadlockPopupDescription1", delegate (PopupElements p) { 
		        DestroyArrow();
		        CreateArrow(4, 4, ArrowManager.ArrowDirection.Right);
		        Position from = new Position(1, 7);
		        Position to = new Position(4, 4);
		        NextPossiblePlayerMove(from, to); }, 0);
	}

	private void TutorialPart1()
	{
		DestroyArrow();
		CreateArrow(0, 0, ArrowManager.ArrowDirection.Right);
		// Dismissing this popup makes the AI opponent play its scripted move and points the arrow
		// back at (4, 4).
		CreateTutorialPopup("TutorialDeadlockPopupHeader2", "TutorialDeadlockPopupDescription2", delegate(PopupElements p)
		{
			_opponent.DoMove();
			DestroyArrow();
			CreateArrow(4, 4, ArrowManager.ArrowDirection.Right);
		}, -100); 
		CreateTutorialPopup("TutorialDeadlockPopupHeader3", "TutorialDeadlockPopupDescription3", delegate (PopupElements p) { 
		        DestroyArrow(); }, -100);
		CreateTutorialPopup("TutorialDeadlockPopupHeader3_1", "TutorialDeadlockPopupDescription3_1", null, -100);
		CreateTutorialPopup("TutorialDeadlockPopupHeader4", "TutorialDeadlockPopupDescription4", null, -100);
		CreateTutorialPopup("TutorialDeadlockPopupHeader5", "TutorialDeadlockPopupDescription5", null, -100);
		CreateTutorialPopup("TutorialDeadlockPopupHeader6", "TutorialDeadlockPopupDescription6", null, -100);
		CreateTutorialPopup("TutorialDeadlockPopupHeader7", "TutorialDeadlockPopupDescription7", null, -100);
		CreateTutorialPopup("TutorialDeadlockPopupHeader8", "TutorialDeadlockPopupDescription8", null, -100);
		CreateTutorialPopup("TutorialDeadlockPopupHeader9", "TutorialDeadlockPopupDescription9", null, -100);
		CreateTutorialPopup("TutorialDeadlockPopupHeader10", "TutorialDeadlockPopupDescription10", null, -100);
	}
}
