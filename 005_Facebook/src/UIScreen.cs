/*
 * Uses one bit per screen, so a set of screens fits in one value combined with bitwise OR. The
 * bits start at 1 << 1, which leaves 1 << 0 unused, and None is 0.
 */
using System;
using UnityEngine;

/// <summary>
/// UIScreen for the screenmanager. Each bit represents one screen.
/// </summary>
[Flags]
public enum UIScreen
{
    None = 0,
    SplashScreen = (1 << 1),
    Registration = (1 << 2),
    Login = (1 << 3),
    MainMenu = (1 << 4),
    Options = (1 << 5),
    Profile = (1 << 6),
    StartOfflineGame = (1 << 7),
    InGame = (1 << 8),
    Multiplayer = (1 << 9),
    Loading=(1 << 10),
    LoadingPlayerData = (1 << 11),
    FacebookRegistration = (1 << 12),
    PlayerStats = (1 << 13),
    Ranking = (1 << 14),
    ChangePassword = (1 << 15),
    ChangeProfile = (1 << 16),
    Shop = (1 << 17),
    FindOpponent = (1 << 18),
    Credits = (1 << 19),
    Tutorial = (1 << 20),
}
