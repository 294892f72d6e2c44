// The game's small enums and delegate types. Member names that data files name (BuyUnit, ItemType,
// GameEventType, Preset), that are put into keys (SelectionTab, Scene) or parsed by name
// (CustomRequest, CustomResponse) matter at run time.

/// <summary>What a popup reports to its handler; FinishHide comes last, after the popup hid.</summary>
public enum PopupResponse
{
    Confirm,
    Cancel,
    Close,
    FinishHide
}

/// <summary>
/// Popup layouts. The number of a member, as a string, is the Key of the Definition that asks
/// PopupManager for that layout.
/// </summary>
public enum PopupType
{
    /// <summary>"1": a dialog with Title, Message and buttons (reset profile, exit, network error).</summary>
    Dialog = 1,
    /// <summary>A message (store credits, text messages).</summary>
    Massage = 2,
    /// <summary>A message with one OK button (the opponent left a PVP battle).</summary>
    SinglePopup = 3,
    Shop = 4,
    /// <summary>Not enough energy for the stage.</summary>
    WarnEP = 5,
    /// <summary>Waiting for the store.</summary>
    LoadingIAP = 6,
    TutorialPopup = 7,
    Revive = 8,
    /// <summary>"9": confirm spending on a dungeon (unlock).</summary>
    ConfirmBuy = 9,
    /// <summary>"10": the battle's pause menu.</summary>
    Pause = 10,
    Transfer = 11,
    /// <summary>A reward (daily reward, friend gift).</summary>
    Reward = 12,
    DisplayMessage = 13,
    PurchaseOffer = 14,
    /// <summary>"15": the title's news banner.</summary>
    Banner = 15,
    /// <summary>"40": confirm entering a PVP battle from the stage selection.</summary>
    BattleConfirm = 40
}

/// <summary>Popup layouts used by the friend page, numbered as PopupType.</summary>
public enum PopupHandleKey
{
    Message = PopupType.Massage,
    ReceiveReward = PopupType.Reward
}

/// <summary>Currency of a price (data attribute buyUnit). Coins is 0: a missing buyUnit reads "0".</summary>
public enum BuyUnit
{
    Coins = 0,
    Gems = 1,
    Both = 2
}

public enum PurchaseType
{
    Hero,
    AutoHero,
    SpecialSkill,
    Base,
    Unit,
    Support,
    Item
}

public enum GamePlayMode
{
    PVE,
    PVP,
    FakePVP
}

/// <summary>The game's scenes; the names are the scene names (Application.LoadLevel).</summary>
public enum Scene
{
    Title,
    Option,
    UserProfile,
    FriendsPage,
    MapSelection,
    UpgradeMenu,
    SelectionMenu,
    GamePlay,
    Ending,
    OP_Hero1,
    OP_Hero2,
    OP_Hero3,
    Lobby
}

public enum UnitOwner
{
    Player,
    Enemy
}

/// <summary>When an item takes effect (data attribute eventTime).</summary>
public enum GameEventType
{
    GameStart,
    PlayerPressItem
}

/// <summary>Data attribute itemType; InGame is 0, so a missing itemType reads "0".</summary>
public enum ItemType
{
    InGame = 0,
    BeforeGame = 1
}

/// <summary>How a stage presets a part of the player's setup (Levels.xml preset_type).</summary>
public enum Preset
{
    None,
    Config,
    RandomSelect
}

public enum SelectionTab
{
    Ally,
    Skill,
    Item,
    PVPItem
}

public enum StartGameState
{
    WaitingSetup,
    WaitingStartGame
}

public enum PhotonNetworkEvent
{
    Disconnected,
    PlayerDisconnected
}

public enum CustomRequest
{
    DataSync,
    HeroMove,
    StartGameReady,
    GameEnd,
    Retry,
    UpgradeMP
}

// Numbered after CustomRequest: a response's code is no request's, and the other way round.
public enum CustomResponse
{
    StartGameReady = 6,
    UpgradeMP
}

public delegate void CriticalWaveEvent();

public delegate void GenMPRateChangeHandler(UnitOwner owner, float rate);
