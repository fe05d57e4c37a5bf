/*
 * Shows the score of one colour's player and also exposes an IsActive flag for binding. Awake
 * reads the current score from the board singleton's game and subscribes to that player's
 * ScoreChanged event. It also hooks itself to GameStarted, so each new game reads the score and
 * subscribes again. OnDestroy removes the GameStarted hook.
 */
using Foundation.Databinding;
using KamisadoCore.Controller;
using UnityEngine;

public class PointsViewController : ObservableBehaviour
{
    public bool IsBlack;

    [SerializeField]
    private int _score;

    private bool _isActive;

    public bool IsActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            if (_isActive == value)
            {
                return;
            }

            _isActive = value;
            NotifyProperty("IsActive", value);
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

    protected override void Awake()
    {
        // Runs again for each later game the board starts; taken off first so it is added once.
        MonoSingleton<BoardViewController>.Instance.GameStarted -= Awake;
        MonoSingleton<BoardViewController>.Instance.GameStarted += Awake;
        // IsBlack picks which player's score this view follows, either Game.Black or Game.White.
        if (IsBlack)
        {
            Score = MonoSingleton<BoardViewController>.Instance.Game.Black.Score;
            MonoSingleton<BoardViewController>.Instance.Game.Black.ScoreChanged += HandleScoreChanged;
        }
        else
        {
            Score = MonoSingleton<BoardViewController>.Instance.Game.White.Score;
            MonoSingleton<BoardViewController>.Instance.Game.White.ScoreChanged += HandleScoreChanged;
        }
        
        // Base Awake runs only after Score holds the player's current value.
        base.Awake();
    }

    protected override void OnDestroy()
    {
        MonoSingleton<BoardViewController>.Instance.GameStarted -= Awake;
        base.OnDestroy();
    }

    private void HandleScoreChanged(int score)
    {
        Score = score;
    }
}
