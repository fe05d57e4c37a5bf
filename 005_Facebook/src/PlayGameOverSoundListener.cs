/*
 * Plays a win or a loss sound when the board's current game ends, judged from the side of the
 * human player. Awake hooks OnGameOver onto the game. Awake is itself hooked to the board's game
 * start, so each new game is hooked too. OnDestroy undoes both hooks unless the application is
 * quitting.
 */
using KamisadoCore.Controller;
using System;
using UnityEngine;
using Evolution;

public class PlayGameOverSoundListener : MonoBehaviour
{
    public UiPlaySound PlaySoundWin;
    public UiPlaySound PlaySoundLost;

    private bool _isQuitting;

    void Awake()
    {
        // Subscribes to the game that exists at Awake, and again to each later game the board starts
        // (taken off first so it is added once).
        MonoSingleton<BoardViewController>.Instance.GameStarted -= Awake;
        MonoSingleton<BoardViewController>.Instance.GameStarted += Awake;
        if (MonoSingleton<BoardViewController>.Instance.Game != null)
            MonoSingleton<BoardViewController>.Instance.Game.GameOver += OnGameOver;
    }

    /// <summary>
    /// In a local game between two humans the win sound always plays; otherwise it plays when a
    /// human side won. For example, with black human, white not human and blackWon false, neither
    /// test holds, so the loss sound plays.
    /// </summary>
    private void OnGameOver(bool blackWon)
    {
        if(MonoSingleton<BoardViewController>.Instance.Game.Type == GameType.Local)
        {
            if (AreBothHumanPlayers())
                PlaySoundWin.Play();
            else
            {
                if (MonoSingleton<BoardViewController>.Instance.GameConfig.BlackPlayer.Type == PlayerType.Human && blackWon ||
                    MonoSingleton<BoardViewController>.Instance.GameConfig.WhitePlayer.Type == PlayerType.Human && !blackWon)
                {
                    PlaySoundWin.Play();
                }
                else
                {
                    PlaySoundLost.Play();
                }
            }
        }
        else
        {
            // If both sides are human, one of these tests always holds, so the win sound plays.
            if (MonoSingleton<BoardViewController>.Instance.GameConfig.BlackPlayer.Type == PlayerType.Human && blackWon ||
                    MonoSingleton<BoardViewController>.Instance.GameConfig.WhitePlayer.Type == PlayerType.Human && !blackWon)
            {
                PlaySoundWin.Play();
            }
            else
            {
                PlaySoundLost.Play();
            }
        }
    }

    private bool AreBothHumanPlayers()
    {
        return MonoSingleton<BoardViewController>.Instance.GameConfig.BlackPlayer.Type == PlayerType.Human &&
               MonoSingleton<BoardViewController>.Instance.GameConfig.WhitePlayer.Type == PlayerType.Human;
    }

    //unsubscribe from the event to avoid memory leaks
    void OnDestroy()
    {
        // OnApplicationQuit sets the flag before objects are destroyed at quit, so during shutdown
        // the board is left untouched.
        if (MonoSingleton<BoardViewController>.Instance.Game != null && !_isQuitting)
            MonoSingleton<BoardViewController>.Instance.Game.GameOver -= OnGameOver;
        if (!_isQuitting)
            MonoSingleton<BoardViewController>.Instance.GameStarted -= Awake;
    }

    void OnApplicationQuit()
    {
        _isQuitting = true;
    }
}
