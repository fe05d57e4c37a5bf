/*
 * Backs one player slot on the game setup screen. It holds bindable toggles for AI and human, a
 * score, and a list of AI strength options. Awake builds that list from the names of the
 * AiStrength enum, loads an icon for each from Resources, and selects the first option. Info later
 * turns the current choice into a PlayerInfo for starting a game.
 */
using System;
using Foundation.Databinding;
using KamisadoCore.Model;
using KamisadoCore.Model.Enums;
using UnityEngine;
using UnityEngine.UI;

public class PlayerConfigViewController : ObservableBehaviour
{
    [SerializeField]
    private AIStrengthOption[] _aiStrength;
    
    /// <summary>
    /// This index is stored and notified separately from CurrentAiStrength; setting it does not
    /// change the selected option.
    /// </summary>
    private int _aiStrengthIndex;
    
    private AIStrengthOption _currentAiStrength;

    [SerializeField]
    private bool _isAi;

    [SerializeField]
    private bool _isHuman;

    [SerializeField]
    private int _score = 1;
    
    public PlayerInfo Info
    {
        get
        {
            // Name is always "Player" and Score is always 0, whatever the _score field holds. Type
            // depends only on _isAi, so IsHuman is not consulted. The strength is parsed back from
            // the option label, which works because each label is an enum name.
            return new PlayerInfo
            {
                Name = "Player",
                Score = 0,
                Strength = (AiStrength) Enum.Parse(typeof(AiStrength), _currentAiStrength.OptionLabel),
                Type = _isAi ? PlayerType.Ai : PlayerType.Human
            };
        }
    }
	
	public bool IsHuman
    {
        get
        {
            return _isHuman;
        }
        set
        {
            // IsHuman and IsAi are separate fields, and nothing in this class keeps them opposite
            // to each other.
            if (_isHuman == value)
            {
                return;
            }

            _isHuman = value;
            NotifyProperty("IsHuman", value);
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
   
	public int AiStrengthIndex
    {
        get
        {
            return _aiStrengthIndex;
        }
        set
        {
            if (_aiStrengthIndex == value)
            {
                return;
            }

            _aiStrengthIndex = value;
            NotifyProperty("AiStrengthIndex", value);
        }
    }
   
	public AIStrengthOption[] AiStrengths
    {
        get
        {
            return _aiStrength;
        }
        set
        {
            if (_aiStrength == value)
            {
                return;
            }

            _aiStrength = value;
            NotifyProperty("AiStrengths", value);
        }
    }

    public AIStrengthOption CurrentAiStrength
    {
        get
        {
            return _currentAiStrength;
        }
        set
        {
            // AIStrengthOption does not override equality, so this check compares references; a
            // new option that has the same label still counts as a change.
            if (_currentAiStrength == value)
            {
                return;
            }

            _currentAiStrength = value;
            NotifyProperty("CurrentAiStrength", value);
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

    /// <summary>
    /// Score is not clamped to MinScore and MaxScore anywhere in this class.
    /// </summary>
    public int MaxScore = 15;
    public int MinScore = 1;
    
    protected override void Awake()
    {
        base.Awake();
        AiStrengths = GetStrengthOptions();
        // The first enum name becomes the default strength, so the enum must have at least one
        // member or this index is out of range.
        CurrentAiStrength = AiStrengths[0];
    }

    private AIStrengthOption[] GetStrengthOptions()
    {
        var strengths = Enum.GetNames(typeof(AiStrength));

        var options = new AIStrengthOption[strengths.Length];

        for (var i = 0; i < strengths.Length; i++)
        {
            options[i] = new AIStrengthOption
            {
                OptionLabel = strengths[i],
                OptionImage = GetOptionImage(strengths[i])
            };
        }
        
        return options;
    }

    private Sprite GetOptionImage(string strength)
    {
        // For example, an enum name X loads "Icons/AI_X". Resources.Load returns null when no
        // sprite exists at that path.
        return Resources.Load<Sprite>(string.Format("Icons/AI_{0}", strength));
    }

    public class AIStrengthOption : IOptionData
    {
        public string OptionLabel { get; set; }
        public Sprite OptionImage { get; set; }
    }
}
