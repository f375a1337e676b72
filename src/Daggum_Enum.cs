/*
 * Enumerations shared across the game, each numbered from 0 in steps of one and marked
 * Serializable. Tournament_Server keeps its ServerState here and starts in Lobby.
 */
using System;


[Serializable]
public enum AAMode
{
    FXAA2 = 0,
    FXAA3Console = 1,
    FXAA1PresetA = 2,
    FXAA1PresetB = 3,
    NFAA = 4,
    SSAA = 5,
    DLAA = 6,
}

[Serializable]
public enum BlurMode
{
    GodRays = 0,
    Radialblur = 1,
}

[Serializable]
public enum ItemType
{
    UsableAsShield = 0,
    AffectsPlayer = 1,
    AffectsOther = 2,
    Projectile = 3,
}

[Serializable]
public enum KartType
{
    Display = 0,
    Local = 1,
    Online = 2,
    Spectator = 3,
}

[Serializable]
public enum Menu
{
    StartScreen = 0,
    MainMenu = 1,
    LocalMenu = 2,
    DifficultyMenu = 3,
    Multiplayer = 4,
    HostMenu = 5,
    JoinMenu = 6,
    TournamentMenu = 7,
    Options = 8,
    Credits = 9,
    CharacterSelect = 10,
}

[Serializable]
public enum Phase
{
    Lobby = 0,
    LobbyRunning = 1,
    BeginRaceLoading = 2,
    Racing = 3,
    EndRaceLoading = 4,
}

[Serializable]
public enum Point
{
    Position = 0,
    Lap = 1,
}

[Serializable]
public enum RaceStyle
{
    GrandPrix = 0,
    TimeTrial = 1,
    CustomRace = 2,
    Online = 3,
}

[Serializable]
public enum RotationType
{
    Fixed = 0,
    Spinning = 1,
    Follow = 2,
}

[Serializable]
public enum ScreenType
{
    Full = 0,
    TopLeft = 1,
    TopRight = 2,
    BottomLeft = 3,
    BottomRight = 4,
    Top = 5,
    Bottom = 6,
}

[Serializable]
public enum ServerState
{
    Lobby = 0,
    LoadingRace = 1,
    Racing = 2,
}

[Serializable]
public enum Testing
{
    Race = 0,
    CharacterSpawning = 1,
    CutScene = 2,
    RaceInfo = 3,
    Countdown = 4,
    RaceGUI = 5,
    ScoreBoard = 6,
    NextMenu = 7,
    Loading = 8,
}

[Serializable]
public enum Type
{
    Fixed = 0,
    PathCamera = 1,
    FreeCamera = 2,
}

[Serializable]
public enum User
{
    Player = 0,
    Backer = 1,
    VIP = 2,
}
