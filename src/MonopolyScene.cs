/*
 * Holds the shared state of a Unity scene component for a board game. Model and command handlers
 * come from getInstance calls, and incoming GamePacket items wait in a thread-safe list. The
 * remaining fields hold scene objects, UI panels, 2D and 3D variants of buttons and animators,
 * game-rule flags, and turn and auction bookkeeping. Public fields are serialized by Unity and can
 * be set in the Inspector. Private references get no Inspector value and stay null until code
 * assigns them.
 */
using System;
using UnityEngine;
using Oblalin.Client;
using Oblalin.Model;
using Oblalin.Server;
using FireSocket.Packets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public partial class MonopolyScene : OblalinMonoBehaviour

{
    /// <summary>
    /// Both handlers are fetched in field initializers, so they exist as soon as the component is
    /// constructed, before Awake or Start run.
    /// </summary>
    private ModelLocator _model = ModelLocator.getInstance();
    private CommandHandler _commandHandler = CommandHandler.getInstance();

    /// <summary>
    /// Pending packets are kept in a ThreadSafeList rather than a plain List, unlike the other
    /// collections here.
    /// </summary>
    private ThreadSafeList<GamePacket> _commandsQueue = new ThreadSafeList<GamePacket>();

    public List<PlayerVO> players = new List<PlayerVO>();

    /// <summary>
    /// Public, so Unity can fill this array from the Inspector, while the private boxes array below
    /// cannot be filled that way.
    /// </summary>
    public GameObject[] cells;
    private GameObject[] boxes;

    private GameObject boardCenter;

    private GameObject[] housePlaceholders;
    private Camera mainCamera;
    private Camera camera2D;
    private GameObject diceTransform1;
    private GameObject diceTransform2;
    private GameObject diceTransform3;

    private GameObject dice1;
    private GameObject dice2;
    private GameObject dice3;

    private GameObject buttonsCanvas2D;
    private GameObject buttonsCanvas3D;

    private Button tradeButton;
    private Button buildButton;
    private Button sellButton;
    private Button mortgageButton;
    private Button redeemButton;

    private Button tradeButton2D;
    private Button buildButton2D;
    private Button sellButton2D;
    private Button mortgageButton2D;
    private Button redeemButton2D;

    public GameObject strategyCardsHolder;

    public GameObject finishTurnButton;
    public GameObject bankruptButton;
    public GameObject statusImage;
    /// <summary>
    /// Public and serialized, so a value saved in the scene replaces this initializer of true.
    /// </summary>
    public bool activated = true;

    public bool tutorialMode = false;

    /// <summary>
    /// The three dictionaries use the default ordinal string comparer, so keys are case-sensitive,
    /// and calling Add with an existing key throws ArgumentException.
    /// </summary>
    public Dictionary<String, Vector3> pawnOffsets = new Dictionary<string, Vector3>();
    public Dictionary<String, GameObject> playerViews = new Dictionary<string, GameObject>();
    public Dictionary<String, GameObject> playerPawns = new Dictionary<string, GameObject>();

    private Animator dice1Animator;
    private Animator dice2Animator;
    private Animator dice3Animator;

    private Animator luckCardAnimator;
    private Animator chestCardAnimator;

    public GameObject rollButtonImage;

    public GameObject rightPanel;

    public GameObject boardCanvas;

    private RuntimeAnimatorController luckCardController;
    private RuntimeAnimatorController chestCardController;
    private RuntimeAnimatorController luckCardController2D;
    private RuntimeAnimatorController chestCardController2D;
    /// <summary>
    /// Each controller array has exactly six slots, and any index outside 0 to 5 throws
    /// IndexOutOfRangeException.
    /// </summary>
    private RuntimeAnimatorController[] diceControllers = new RuntimeAnimatorController[6];
    private RuntimeAnimatorController[] diceControllers2D = new RuntimeAnimatorController[6];

    private Dictionary<string, Material> diceMaterials = new Dictionary<string, Material>();

    /// <summary>
    /// Starts true, and it is the switch between the paired 2D and 3D buttons, canvases and
    /// animator controllers declared above.
    /// </summary>
    private bool is3DView = true;

    public bool chatEnabled = true;
    public List<String> chatMessages = new List<string>();

    private GameObject UICanvas;

    public GameObject forSalePanel;
    public GameObject auctionPanel;
    private Slider auctionSlider;
    private Text auctionBidValue;

    public GameObject landBoughtPanel;
    public GameObject strategyPanel;
    public GameObject landInfoPanel;
    public GameObject inventoryPanel;
    public GameObject rentPanel;
    public GameObject tradePanel;
    public GameObject jailPanel;
    public GameObject chooseDicePanel;
    public Button playDice1Btn;
    public Button playDice2Btn;
    public Button playDice3Btn;
    public GameObject buildSellPanel;
    public GameObject buildSellPanelContent;
    public GameObject mortgageRedeemPanel;
    public GameObject travelPanel;
    public GameObject mortgageRedeemPanelContent;
    public GameObject playerMortgagedPanel;
    public GameObject castPanel;
    public GameObject passToPlayerPanel;
    public GameObject gameOverPanel;

    public GameObject achievementsHolder;
    public GameObject extrasPanel;
    public GameObject bugPanel;
    public GameObject chatPanel;
    public GameObject coinsPanelCanvas;
    public GameObject seatOutPanel;
    public GameObject wheelOfFortunePanel;
    public GameObject russianRoulettePanel;

    public WheelOfFortuneRotor wheelOfFortuneController;

    public RussianRoulette russianRouletteController;

    public GameObject tradeButtons;
    public GameObject travelButton;

    private Button rollDoublesButton;

    private Button pay100Button;
    private Button useCardButton;
    private Button saveButton;

    private GameObject tabela;
    private GameObject olympics;
    private GameObject lighting;
    private GameObject trap;
    private GameObject bed;

    private bool tabelaShown = false;

    private GameObject cashParticle;
    private GameObject tornadoParticle;

    private GameObject jail;
    private bool jailDown = false;


    public bool gameInited = false;
    public bool playersInfoReceived = false;
    public bool gameStarted = false;
    public int timeToThink = 0;


    /// <summary>
    /// Starts at -1, unlike the other int fields, which start at 0.
    /// </summary>
    public int currentTimerTime = -1;

    public bool isFastGame = false;
    public bool jailRent = false;
    public bool preboughtLands = false;
    public bool isSpeedDice = false;
    public bool auctionMode = false;
    public bool strategyCards = false;
    public int capitalWin = 0;
    public int rentalWin = 0;


    /// <summary>
    /// Null until assigned, so reading Length or indexing before then throws
    /// NullReferenceException.
    /// </summary>
    public int[] places;
    public int currentPlayerID;
    public int lastDice1Value;
    public int lastDice2Value;
    public int lastDice3Value;

    private SinglePlayerController _singlePlayerController;

    public bool canSell = false;
    public bool canBuild = false;
    public bool canMortage = false;
    public bool canUnmortage = false;
    public bool canTravel = false;

    /// <summary>
    /// These five arrays start null. The arrays starting at hitOnLands are created empty, so Length
    /// and foreach work on those before anything assigns them.
    /// </summary>
    public string[] buildOnLands;
    public string[] sellOnLands;
    public string[] mortageAvailableLands;
    public string[] unmortageAvailableLands;
    public string[] travelAvailableLands;

    public string[] hitOnLands = new string[] { };
    public string[] olympicsOnLands = new string[] { };
    public string[] lightingOnLands = new string[] { };
    public string[] trapBedOnLands = new string[] { };
    private string[] playingStrategyCardLandOptions = new string[] { };

    public IEnumerator showStrategyCardsCoroutine;
    public StrategyCard playingStrategyCard;

    /// <summary>
    /// Both land IDs start at -1 rather than the default 0 for an int.
    /// </summary>
    private int forSaleLandID = -1;
    private int biddingForLandID = -1;

    /// <summary>
    /// Starts at 1 rather than the default 0.
    /// </summary>
    private int nextUpdate = 1;
    public bool canFinish;
    public bool finishSuccess;

    public bool gameOver;

    /// <summary>
    /// The auction bid state starts with highestBid and both bidder IDs at 0.
    /// </summary>
    public int highestBid;
    public int highestBidderID;
    public int currentBidderID;
    /// <summary>
    /// Starts as string.Empty rather than null, so string methods on it do not throw before a
    /// bidder is known.
    /// </summary>
    public string currentBidderUsername = string.Empty;

    private bool buildEnabled;
    private bool sellEnabled;
    private bool mortageEnabled;
    private bool unmortageEnabled;
    private bool travelEnabled;
    public bool hitEnabled;
    public bool olympicsSelectionEnabled;
    public bool lightingSelectionEnabled;
    public bool trapSelectionEnabled;
    public bool bedSelectionEnabled;
    /// <summary>
    /// These selection flags default to false, so no land or hit selection is active until one is
    /// set.
    /// </summary>
    public bool strategyLandSelectionEnabled;

    private Material mortgageMaterial;
    private Material unmortgageMaterial;
    public Material shieldMaterial;
    public Material selectPlayerMaterial;

    public List<BidItem> bidHistory = new List<BidItem>();

    public List<CardVO> propertyCards = new List<CardVO>();

    /// <summary>
    /// Starts at 1 second rather than 0.
    /// </summary>
    private float strategyCardClickedTime = 1f;

    private GameObject optionsMenu;
    private GameObject infoMenu;
    public GameObject optionsButton;

    public GameObject fsButton;

    public GameObject infoButton;
    private GameObject timeImage;

    private GameObject actFastGreenBar;
    private GreenBarMono greenBarMono;

    public Tutorial tutorial;

    /// <summary>
    /// All five tutorial gates start true. Being public, each one can be overridden per scene in
    /// the Inspector.
    /// </summary>
    public bool tutorialEnabledBuild = true;
    public bool tutorialEnabledSell = true;
    public bool tutorialEnabledTrade = true;
    public bool tutorialEnabledMortgage = true;
    public bool tutorialEnabledRedeem = true;

    public GameObject immunityButton;

    /// <summary>
    /// Both press times default to 0.
    /// </summary>
    private float bidLastPressTime;
    private float foldLastPressTime;




}
