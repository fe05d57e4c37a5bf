/*
 * Builds a Game for a normal match or for one of three tutorials, then opens the in-game screen.
 * StartGame takes both players from the two PlayerConfigViewController fields and the maximum
 * score from Score. The tutorial starters use fixed localized players and a maximum score of 1 or
 * 2. The board comes either from the IBoardStateInfoFactory service or from a JSON resource. Every
 * path wraps the config in a GameStateInfo and a Game, and initializes
 * BoardViewController.Instance before changing the screen with slide-left transitions. Only the
 * sumo tutorial object is stored, and OnDestroy disposes it.
 */
using System;
using Evolution;
using Evolution.Common;
using Evolution.UI;
using Foundation.Databinding;
using KamisadoCore.Controller;
using KamisadoCore.Model;
using KamisadoCore.Services;
using UnityEngine;
using Newtonsoft.Json;



public class BoardBuilder : ObservableBehaviour
{
    public float MaxVal = 15f;

    public float MinVal = 1f;

    private float _score;

    public float Score
    {
        get
        {
            return _score;
        }
        set
        {
            // Changes smaller than 0.01 are ignored, so near-equal floats raise no notification.
            // For example, 5.004 arriving while 5 is stored leaves the stored 5 and fires nothing.
            if (Math.Abs(_score  - value) < 0.01f)
            {
                return;
            }
            
            _score = value;

            NotifyProperty("Score",value);
        }
    }

    public PlayerConfigViewController BlackConfig;
    public PlayerConfigViewController WhiteConfig;

    /// <summary>
    /// Only StartSumoTutorial assigns this field; the other tutorial objects are created without
    /// being kept.
    /// </summary>
    private TutorialBase _tutorial;


    public void StartGame()
    {
        var serviceContainer = Singleton<ServiceContainer>.Instance;

        // The int cast truncates the slider-style float score, so a Score of 7.8 gives MaxScore 7.
        var config = new GameConfig()
        {
            BlackPlayer = BlackConfig.Info,
            WhitePlayer = WhiteConfig.Info,
            MaxScore = (int)Score
        };

        var info = new GameStateInfo(1)
        {
            CurrentBoardState = serviceContainer.GetService<IBoardStateInfoFactory>().CreateInstance(),
            GameConfig = config,
            State = GameState.Running,
            Id = 1,
            Type = GameType.AI
        };

        // The second Game argument is false here and for the sumo tutorial, and true for the
        // simple and deadlock tutorials.
        var game = new Game(info, false);

        // The board is turned (black at the bottom) unless white is a human player.
        var interactive = true;
        // Any white type other than the two human ones, such as AI, leaves interactive at true.
        if (   WhiteConfig.Info.Type == PlayerType.HumanWithHint 
            || WhiteConfig.Info.Type == PlayerType.HumanWithoutHint )
        {
            interactive = false;
        }

        
        // Every starter initializes the board before asking for the screen change.
        BoardViewController.Instance.Initialize(game,config,interactive);

        // Passes dontPushOnStack false, and TransitionOrder.LeaveEnter for the transition order.
        serviceContainer.GetService<IScreenManager>().ChangeScreen(
            UIScreen.InGame, 
            dontPushOnStack: false,
            inTrans: Transition.SlideLeft,
            outTrans: Transition.SlideLeft,
            playSynchronously: TransitionOrder.LeaveEnter);
    }

    public void StartTutorial()
    {
        var localizationService = ServiceContainer.Instance.GetService<ILocalization>();

        var blackPlayer = new PlayerInfo
        {
            Id = 0,
            Name = localizationService.GetText("OpponentTutorial"),
            Score = 0,
            Type = PlayerType.AI
        };

        var whitePlayer = new PlayerInfo
        {
            Id = 0,
            Name = localizationService.GetText("PlayerTutorial"),
            Score = 0,
            Type = PlayerType.HumanWithHint
        };

        var config = new GameConfig()
        {
            BlackPlayer = blackPlayer,
            WhitePlayer = whitePlayer,
            MaxScore = 1
        };

        var info =  new GameStateInfo(1)
        {
            CurrentBoardState = ServiceContainer.Instance.GetService<IBoardStateInfoFactory>().CreateInstance(),
            GameConfig = config,
            State = GameState.Running,
            Id = 1,
            Type = GameType.AI
        };

        var game = new Game(info,true);

        // The tutorials always pass false for the interactive flag, whatever the white player type
        // is.
        BoardViewController.Instance.Initialize(game, config,false);

        ServiceContainer.Instance.GetService<IScreenManager>().ChangeScreen(
            UIScreen.InGame,
            false,
            Transition.SlideLeft,
            Transition.SlideLeft,
            TransitionOrder.LeaveEnter);

        // The created tutorial is not stored, so OnDestroy cannot dispose it.
        new SimpleTutorial();
    }
    public void StartDeadlockTutorial()
    {
/// LOAD BOARD INFO FROM JSON //////

        string jsonFileName = "DeadlockBoardInfo";
        // If the resource is missing or is not a TextAsset, the as-cast yields null and reading
        // .text throws NullReferenceException; nothing here catches it.
        TextAsset jsonTextAsset = Resources.Load(jsonFileName) as TextAsset;

        // The deserialized board replaces the factory-created board that StartGame and
        // StartTutorial use.
        BoardStateInfo bsi = JsonConvert.DeserializeObject<BoardStateInfo>(jsonTextAsset.text);
        Debug.Log("BoardStateInfo: " + bsi.ToString());

        var localizationService = ServiceContainer.Instance.GetService<ILocalization>();

        var blackPlayer = new PlayerInfo
        {
            Id = 0,
            Name = localizationService.GetText("OpponentTutorial"),
            Score = 0,
            Type = PlayerType.Deadlock
        };

        var whitePlayer = new PlayerInfo
        {
            Id = 0,
            Name = localizationService.GetText("PlayerTutorial"),
            Score = 0,
            Type = PlayerType.HumanWithHint
        };

        var config = new GameConfig()
        {
            BlackPlayer = blackPlayer,
            WhitePlayer = whitePlayer,
            MaxScore = 1
        };

        var info =  new GameStateInfo(1)
        {
            CurrentBoardState = bsi,
            GameConfig = config,
            State = GameState.Running,
            Id = 1,
            Type = GameType.AI
        };

        var game = new Game(info,true);

        BoardViewController.Instance.Initialize(game, config,false);

        ServiceContainer.Instance.GetService<IScreenManager>().ChangeScreen(
            UIScreen.InGame,
            false,
            Transition.SlideLeft,
            Transition.SlideLeft,
            TransitionOrder.LeaveEnter);

        new DeadlockTutorial();
    }

    public void StartSumoTutorial()
    {
/// LOAD BOARD INFO FROM JSON //////

        string jsonFileName = "SumoBoardInfo";
        TextAsset jsonTextAsset = Resources.Load(jsonFileName) as TextAsset;

        // Loads the same way as the deadlock tutorial, but from the SumoBoardInfo resource.
        BoardStateInfo bsi = JsonConvert.DeserializeObject<BoardStateInfo>(jsonTextAsset.text);
        Debug.Log("BoardStateInfo: " + bsi.ToString());
        
        var localizationService = ServiceContainer.Instance.GetService<ILocalization>();

        var blackPlayer = new PlayerInfo
        {
            Id = 0,
            Name = localizationService.GetText("OpponentTutorial"),
            Score = 0,
            Type = PlayerType.SumoWrestler
        };

        var whitePlayer = new PlayerInfo
        {
            Id = 0,
            Name = localizationService.GetText("PlayerTutorial"),
            Score = 0,
            Type = PlayerType.SumoWrestlerWithHint
        };

        var config = new GameConfig()
        {
            BlackPlayer = blackPlayer,
            WhitePlayer = whitePlayer,
            MaxScore = 2
        };

        var info =  new GameStateInfo(1)
        {
            CurrentBoardState = bsi,
            GameConfig = config,
            State = GameState.Running,
            Id = 1,
            Type = GameType.AI
        };

        var game = new Game(info,false);

        BoardViewController.Instance.Initialize(game, config,false);

        ServiceContainer.Instance.GetService<IScreenManager>().ChangeScreen(
            UIScreen.InGame,
            false,
            Transition.SlideLeft,
            Transition.SlideLeft,
            TransitionOrder.LeaveEnter);

        // Each call overwrites the field, so only the most recent sumo tutorial is reachable for
        // disposal.
        _tutorial = new SumoTutorial();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The null-conditional call makes this a no-op when no sumo tutorial was started on this
        // builder.
        _tutorial?.Dispose();
    }
    

}
