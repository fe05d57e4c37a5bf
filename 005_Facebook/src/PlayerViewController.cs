/*
 * Shows the panel for one side of the board, black or white as IsBlack selects. It displays the
 * player's name, whether it is that side's turn, whether it is a computer player, and the score.
 * All of these are read from the Game of the board singleton. OnEnable binds to the game's events,
 * and it also registers itself on GameStarted so each new game binds again. OnDisable removes
 * these handlers. During play, ActivePlayerChanged updates the turn flag, ScoreChanged copies the
 * score, and GameOver resets the shown score to zero.
 */
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System;
using Evolution;
using Evolution.Common;
using Evolution.Multiplayer;
using Evolution.UI;
using Foundation.Databinding;
using KamisadoCore;
using KamisadoCore.AI;
using KamisadoCore.Controller;
using KamisadoCore.Model;
using UnityEngine;
using UnityEngine.UI;

public class PlayerViewController : ObservableBehaviour
{
    #region bindable property members

    [SerializeField]
    private int _score;

    [SerializeField]
    private bool _isAi;

    [SerializeField]
    private bool _playersTurn;

    #endregion

    #region properties

    public bool IsBlack;
    public Text PlayerName;
    #endregion

    #region behavior members

    /// <summary>
    /// This field holds the side's player only when it is a CleverAi. A RandomTurnPlayer still
    /// counts as AI but leaves this field null.
    /// </summary>
    private CleverAi _aiPlayer;
    private IGameSessionManager<GameStateInfo> _sessionManager;
    #endregion

    #region bindable propterties

    public bool IsPlayersTurn
    {
        get
        {
            return _playersTurn;
        }
        set
        {
            if (_playersTurn == value)
            {
                return;
            }

            _playersTurn = value;
            NotifyProperty("IsPlayersTurn", value);
        }
    }

    public bool IsAi
    {
        get
        {
            return _isAi;
        }
        set
        {
            if (_isAi == value)
            {
                return;
            }

            _isAi = value;
            NotifyProperty("IsAi", value);
        }
    }

    public int Score
    {
        get
        {
            return _score;
        }
        set
        {
            if (_score == value)
            {
                return;
            }

            _score = value;
            NotifyProperty("Score", value);
        }
    }

    private ILocalization _localization;
    #endregion
    
    #region Unity event functions
    public void OnEnable()
    {
        // The local game is the board's current game, and here it is used only to check whether
        // the match is local.
        var game = MonoSingleton<BoardViewController>.Instance.Game;
        _sessionManager = ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>();
        _localization = ServiceLocator.Instance.GetService<ILocalization>();

        // Runs again for each later game the board starts; taken off first so it is added once.
        MonoSingleton<BoardViewController>.Instance.GameStarted -= OnEnable;
        MonoSingleton<BoardViewController>.Instance.GameStarted += OnEnable;
        // add event handler to hnadle ending of game
        MonoSingleton<BoardViewController>.Instance.Game.GameOver += HandleGameOver;

        if (IsBlack)
        {
            // The turn flag is true when this panel's colour is the game's active player at the
            // moment the panel binds.
            IsPlayersTurn = MonoSingleton<BoardViewController>.Instance.Game.Black == MonoSingleton<BoardViewController>.Instance.Game.ActivePlayer;
            Score = MonoSingleton<BoardViewController>.Instance.Game.Black.Score;
            MonoSingleton<BoardViewController>.Instance.Game.Black.ScoreChanged += HandleScoreChanged;
            
            // Both computer player types count as AI, and both are labelled with the localized
            // "Computer" text.
            IsAi = MonoSingleton<BoardViewController>.Instance.Game.Black is CleverAi || MonoSingleton<BoardViewController>.Instance.Game.Black is RandomTurnPlayer;

            if (IsAi)
            {
                _aiPlayer = MonoSingleton<BoardViewController>.Instance.Game.Black as CleverAi;
                PlayerName.text = String.Format("{0} ({1})", _localization.GetText("Black"), _localization.GetText("Computer"));
            }
            else if (game.Type == GameType.Local)
            {
                PlayerName.text = String.Format("{0} ({1})", _localization.GetText("Black"), _localization.GetText("Human"));
            }
            else
            {
                // For an online game, the name comes from the session payload. If the config's
                // player for this colour equals my own player info, my name is shown; otherwise
                // the opponent's name is shown.
                var gameStateInfo = _sessionManager.GameSession.PayLoad;
                PlayerName.text = gameStateInfo.GameConfig.BlackPlayer.Equals(gameStateInfo.MyPlayerInfo)
                    ? gameStateInfo.MyPlayerInfo.Name
                    : gameStateInfo.OpponentPlayerInfo.Name;
            }
        }
        else
        {
            IsPlayersTurn = MonoSingleton<BoardViewController>.Instance.Game.White == MonoSingleton<BoardViewController>.Instance.Game.ActivePlayer;
            Score = MonoSingleton<BoardViewController>.Instance.Game.White.Score;
            MonoSingleton<BoardViewController>.Instance.Game.White.ScoreChanged += HandleScoreChanged;

            IsAi = MonoSingleton<BoardViewController>.Instance.Game.White is CleverAi || MonoSingleton<BoardViewController>.Instance.Game.White is RandomTurnPlayer;

            if (IsAi)
            {
                _aiPlayer = MonoSingleton<BoardViewController>.Instance.Game.White as CleverAi;
                PlayerName.text = String.Format("{0} ({1})", _localization.GetText("White"), _localization.GetText("Computer"));
            }
            else if (game.Type == GameType.Local)
            {
                PlayerName.text = String.Format("{0} ({1})", _localization.GetText("White"), _localization.GetText("Human"));
            }
            else
            {
                var gameStateInfo = _sessionManager.GameSession.PayLoad;
                PlayerName.text = gameStateInfo.GameConfig.WhitePlayer.Equals(gameStateInfo.MyPlayerInfo)
                    ? gameStateInfo.MyPlayerInfo.Name
                    : gameStateInfo.OpponentPlayerInfo.Name;
            }
        }

        // Removed again in OnDisable, so each enable adds it once.
        MonoSingleton<BoardViewController>.Instance.Game.ActivePlayerChanged += HandleActivePlayerChanged;
        // kep for init of viewmodel
        Awake();
    }

    /// <summary>
    /// GameStarted is removed before the null check, so a panel disabled while no game exists still
    /// stops re-binding.
    /// </summary>
    public void OnDisable()
    {
        _aiPlayer = null;
        MonoSingleton<BoardViewController>.Instance.GameStarted -= OnEnable;
        // Without a game there are no game or player events to remove, so the method stops here.
        if (MonoSingleton<BoardViewController>.Instance.Game == null)
        {
            return;
        }
        MonoSingleton<BoardViewController>.Instance.Game.GameOver -= HandleGameOver;
        MonoSingleton<BoardViewController>.Instance.Game.Black.ScoreChanged -= HandleScoreChanged;
        MonoSingleton<BoardViewController>.Instance.Game.White.ScoreChanged -= HandleScoreChanged;
        MonoSingleton<BoardViewController>.Instance.Game.ActivePlayerChanged -= HandleActivePlayerChanged;
    }
    #endregion

    #region event handlers
    private void HandleGameOver(bool blackWon)
    {
        // Only the shown value is set to zero; the player model's own score is not touched.
        ResetPoints();
    }
    private void HandleActivePlayerChanged(bool isBlack)
    {
        Debug.Log("ActivePlayerChanged: " + isBlack);
        // For example, a panel with IsBlack false that receives isBlack true sets IsPlayersTurn to
        // false.
        IsPlayersTurn = isBlack == IsBlack;
    }
    
    private void HandleScoreChanged(int score)
    {
        Score = score;
    }

    private void ResetPoints()
    {
        Score = 0;
    }
    #endregion
}
