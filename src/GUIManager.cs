/*
 * Drives the game's immediate-mode interface. Start puts it in the start menu with no selections.
 * Update polls hot keys and refreshes the material counts it displays. OnGUI runs on each GUI
 * event: it routes drawing to the game-over, in-game or start-menu screen, then labels any design
 * selection with its size. Fields hold all state between frames, so flags such as showDesign,
 * escapeMenu and unit decide what later frames draw. The escape key opens a paused menu and saves,
 * and the cancel key closes one layer of open menus per press, innermost first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GUIManager : AManager<GUIManager> {

	public bool inStartMenu;
	public bool inGame;
	/// <summary>
	/// Holds the ControlPlayer component used by the cancel handling and by Update, which reads it
	/// whenever no unit is selected, so it must be assigned before the first frame.
	/// </summary>
	public Transform controllerObj;

	public List<int> indexesWorkshops;
	public List<int> indexesDoors;
	public List<int> indexesFurniture;
	public List<int> indexesMilitary;
	public List<int> indexesSiegecraft;
	public List<int> indexesLighting;
	public List<int> indexesDecor;
	public List<int> indexesStorage;

	public List<int> indexesBuildMats;
	public List<int> indexesFarmingMats;

	public int topTotal;
	public int topStartY;
	public int topButtonHeight;
	public int topButtonWidth;
	public int topXSpacing;

	public int designationTotal;
	public int designationButtonHeight;
	public int designationButtonWidth;

	public int chatBoxWidth;
	public int chatBoxHeight;

	/// <summary>
	/// Below zero means no escape menu is open and 0 means the main escape menu is shown; Start
	/// sets it to -1.
	/// </summary>
	public int escapeMenu;

	public int inventorySlot;
	/// <summary>
	/// Records whether time was already stopped when the escape menu opened, so closing the menu
	/// does not unpause a game the player had paused.
	/// </summary>
	public bool escapePaused;

	/// <summary>
	/// Cleared at the start of every OnGUI pass, so it only reflects what the current pass sets.
	/// </summary>
	public bool mouseInGUI;

	public Vector2 creditsScrollPosition;

	// Units
	public APlayableEntity migrant;
	/// <summary>
	/// Currently selected unit. Cancel clears it once no menu is open, and while it is null Update
	/// may reset inventorySlot.
	/// </summary>
	public APlayableEntity unit;
    public int unitMenu;
	public Transform siegeObj;
	public int clickX;
	public int clickY;

	public int nestedSlot;

	public Transform designSelection;

	public Transform loadingObj;

	/// <summary>
	/// Names the start-menu screen to show; Start sets it to "Main".
	/// </summary>
	public string startMenu;

	public string tutorText;

	public Vector2 grabPosition;

	bool showStructures;
	public bool showDesign;
	bool showCrafting;

	// Designation Stuff
	bool showBuild;
	bool buildTypeChosen;
	bool showFarm;
	bool farmTypeChosen;

	bool showMine;
	bool showChop;
	bool showRoad;
	bool showHall;
	bool showLivestock;
	bool showStorage;

	public bool showMilitary;

	int craftingMenu;
	int structuresMenu;

	public int militaryMenu;

	// Queueing

	public int totalQueue;

	public int totalRes;

	public bool showResPref;
	public int selectedRes;

	// Structures
	public bool showUnitRename;
	public bool structureRename;
	public bool structureOwnership;
	public bool structureListUnits;
	public bool deconstructure;
	public string tempName;

    public bool showEquipment;
    public string equipSlot;

    Vector2 rStart;
    Vector2 dStart;
    Vector2 cStart;

    /// <summary>
    /// Accumulates half of each frame's delta time, so it passes 1 after roughly two seconds of
    /// game time and then triggers a materials refresh.
    /// </summary>
    public float halfSecond;	

	// Inventory = true,  Material = false
	public bool resWeapons;
	public bool resTools;
	public bool resRawMats;
	public bool resBuildMats;
	public bool resCraftMats;
    public bool resEquipped;
	public bool resArmor;
	public bool resHideZeros;

	public bool sleepDropBox;
	public bool sleepDropBox2;

	public bool draggingUnitWindow;
	public bool draggingWatchWindow;
	public bool draggingStorageWindow;

	public Vector2 chatScrollPosition;
	public Vector2 inventoryScrollPosition;
	public Vector2 preferencesScrollPosition;
	public Vector2 miscScrollPosition;
	public Vector2 resourceScrollPosition;
	public Vector2 farmScrollPosition;
	public Vector2 buildScrollPosition;
	public Vector2 rawScrollPos;
	public Vector2 buildScrollPos;
	public Vector2 craftScrollPos;
	public Vector2 toolsScrollPos;
	public Vector2 weaponsScrollPos;
	public Vector2 armorScrollPos;
	public Vector2 queScrollPos;
	public Vector2 loadgameScroll;
    public Vector2 EquipScrollPosition;
	public Vector2 controlsScrollPosition;
	public Vector2 controlsScrollPosition2;

	public Vector2 optionsScrollPosition;

	public Vector2 unitInventoryScrollPosition;

	public string GUIMode;

	public Vector2 unitWindowPosition;
	public Vector2 unitWindowClickPosition;
	public Vector2 watchWindowPosition;
	public Vector2 watchWindowClickPosition;
	public Vector2 storageWindowPosition;
	public Vector2 storageWindowClickPosition;

	public Font myFont;

	/// <summary>
	/// Sized in Start to match the ResourceManager's array, then pointed at that same array on each
	/// refresh in Update.
	/// </summary>
	public int[] materials;

	// Skins
	public GUISkin skin;
	public GUIStyle boxStyle;
	public GUIStyle selectedBoxStyle;
	public GUIStyle contextBoxStyle;
	public GUIStyle textStyle;
	public GUIStyle buttonStyle;
	public GUIStyle rightClickButtonStyle;
	public GUIStyle blankButtonStyle;
	public GUIStyle centeredTextStyle;
	public GUIStyle largeCenteredTextStyle;
	public GUIStyle largeTextStyle;
	public GUIStyle rightTextStyle;
	public GUIStyle largeRightTextStyle;
	public GUIStyle leftBlankButton;
	public GUIStyle prefButton;
	
	public GUIStyle windowStyle;
	public GUIStyle windowStyleBlank;
	public GUIStyle textlineStyle;
	public GUIStyle notificationlineStyle;
	public GUIStyle hiddenButtonStyle;
	public GUIStyle openTabStyle;
	public GUIStyle closedTabStyle;
	public GUIStyle closedTabStyle2;
	public GUIStyle firstClosedTabStyle;
	public GUIStyle firstClosedTabStyle2;
	public GUIStyle tabWindowStyle;
	public GUIStyle boxBGStyle;
	public GUIStyle closeWindowButtonStyle;
	public GUIStyle minimizeButtonStyle;
	public GUIStyle maximizeButtonStyle;
	public GUIStyle lineStyle;

	public List<string> loadSettlementNames;
	public List<string> loadDayCounters;
	public List<string> loadUnitCounters;
	public List<string> loadWorldSizes;
	public List<string> loadLastPlays;

	public List<int> watchedResources;

	public int numberOfLoadGames;

	public int day;
	public string timeOfDay;
	public bool gameOver;

	// Textures
	public Texture2D tileWoodH;
	public Texture2D tileWood2H;
	public Texture2D progressBar;
	public Texture2D progress;
	public Texture2D progressRed;
    public Texture2D equipIcons;
	public Texture2D arrowButtons;
	public Texture2D arrowButtons2;
	public Texture2D rightArrow;
	public Texture2D bubble;
	public Texture2D tile_stop;
	public Texture2D tile_stop2;
	public Texture2D tile_prof;
	public Texture2D tile_pref;
    public Texture2D tile_equip;
	public Texture2D tile_info;

	public Texture2D biomeKey;

	public Texture2D logo;

	public Texture2D merchantTexure;
	public Texture2D traderTexture;

	public Texture2D gameSpeedButtons;
	public Texture2D gameSpeedSelector;

	public List<string> textLines;
	
	public List<Transform> textLinkObjects;
	
	public List<string> notificationLines;
	public List<Transform> notificationObjects;

	// Resource Menus (Raw Mats, etc)
	public int matsSort;
	public int resPosIndex;
	public int resPosTab;
	public int resPosTabTotal;
	public int queuePosIndex;

	// Menu Settings (set to attribute index)
	public int[] rawMatsSortType;
	public int[] rawMatsSortName;
	public int[] rawMatsSortQuality;

	public int[] buildMatsSortType;
	public int[] buildMatsSortName;
	public int[] buildMatsSortQuality;

	public int[] craftSortType;
	public int[] craftMatsSortName;
	public int[] craftMatsSortQuality;

	public int[] toolsSortType;
	public int[] toolsSortName;
	public int[] toolsSortQuality;

	public int[] weaponsSortType;
	public int[] weaponSortName;
	public int[] weaponsSortQuality;
	
	public int[] armorSortType;
	public int[] armorSortName;
	public int[] armorSortQuality;

	// Preferences
	public string[] thankYou;

	// Keyboard Mapping
	public int keyboardMapIndex;
	public bool keyboardMod;
	public string keyboardKey;

	public string saveError;

	public MapData selectedBlock;
	public Transform mapSelectorObj;
	public Transform mapSelector;

	public Transform merchant;
	public Transform trader;
	public Transform adventureStorage;

	public List<int> tradeTypesGiven;
	public List<int> tradeAmountsGiven;
	public List<int> tradeTypesTaken;
	public List<int> tradeAmountsTaken;

	public List<Vector4> buyables;
	public List<Vector3> sellables;

	public bool tradeWindow;


	// Use this for initialization
	void Start () {

		inStartMenu = true;
		inGame = false;

		// -1 marks no selected entry for these indexes and no open escape menu.
		resPosIndex = -1;
		queuePosIndex = -1;
		keyboardMapIndex = -1;
		escapeMenu = -1;
		mouseInGUI = false;

		startMenu = "Main";
		GUIMode = "normal";

		// Inventory = true,  Material = false
		resWeapons = true;
		resTools = true;
		resRawMats = true;
		resBuildMats = true;
		resCraftMats = true;
        resEquipped = false;
		resArmor = true;
		resHideZeros = false;
		
		// A zero-filled array until Update's first refresh, so there is a value per material from
		// the first frame.
		materials = new int[AManager<ResourceManager>.getInstance().materials.Length];

		// Five whitespace-only lines of increasing length are logged before the title and welcome
		// lines.
		AddTextLine(" ", null, false);
		AddTextLine("  ", null, false);
		AddTextLine("   ", null, false);
		AddTextLine("    ", null, false);
		AddTextLine("     ", null, false);
		AddTextLine("Timber and Stone", null, false);
		AddTextLine("Beta Version 1.52", null, false);
		AddTextLine("Welcome.", null, false);

		selectedBlock = null;
	}

	void Update () {

		CheckHotKeys();

		// Time.deltaTime follows Time.timeScale, so while paused at scale 0 nothing accumulates
		// and the counts are not refreshed. At 60 frames per second each frame adds about 0.0083,
		// so a refresh comes about every 120 frames.
		halfSecond += .5f * Time.deltaTime;

		if (halfSecond > 1)
		{
			// Assigning the array shares it rather than copying it, so from here on the counts
			// shown are the ResourceManager's live values.
			materials = AManager<ResourceManager>.getInstance().materials;
			halfSecond = 0;
		}
        
        // With no selected unit and no first-person unit, the slot falls back to 0.
        if (unit == null && controllerObj.GetComponent<ControlPlayer>().firstPersonUnit == null)
        {
            inventorySlot = 0;
        }
	}

	public void CheckHotKeys() {

		// ESCAPE
		if (AManager<Options>.getInstance().GetMenuKey() && escapeMenu < 0 && inGame) // < 0 = none , 0 = menu
		{
			if (Time.timeScale == 0)
			{
				escapePaused = true;
			}
			else
			{
				escapePaused = false;
			}

			escapeMenu = 0;
			// Time is stopped only after escapePaused has recorded the previous state; swapping
			// these two steps would always record a pause.
			Time.timeScale = 0;

			// The game is saved each time the escape menu opens.
			AManager<WorldManager>.getInstance().SaveGame();
		}
		else
		if (AManager<Options>.getInstance().GetMenuKey() && escapeMenu == 0 && inGame)
		{
			escapeMenu = -1;
			// For example, if the player had paused at time scale 0, escapePaused is true and the
			// game stays paused after the menu closes; otherwise time resumes at scale 1.
			if (!escapePaused)
			{
				Time.timeScale = 1;
			}
		}

		// CANCEL
		if(AManager<Options>.getInstance().GetCancelKey())
		{
			// Each cancel press closes only the innermost open layer: a design submenu first, then
			// the design panel itself, then crafting, then structures, and finally the unit
			// selection.
			if(showDesign)
			{
				if(showBuild)
				{
					showBuild = false;
					buildTypeChosen = false;
					// Closing a submenu passes false to CancelDesigning; only closing the whole
					// design panel passes true.
					controllerObj.GetComponent<ControlPlayer>().CancelDesigning(false);
				}
				else
				if (showFarm)
				{
					showFarm= false;
					controllerObj.GetComponent<ControlPlayer>().CancelDesigning(false);
				}
				else
				if (showMine)
				{
					showMine= false;
					controllerObj.GetComponent<ControlPlayer>().CancelDesigning(false);
				}
				else
				if (showMilitary)
				{
					showMilitary= false;
					militaryMenu = 0;
					controllerObj.GetComponent<ControlPlayer>().CancelDesigning(false);
				}
				else
				if (showChop)
				{
					showChop= false;
					controllerObj.GetComponent<ControlPlayer>().CancelDesigning(false);
				}
				else
				{
					// With no submenu open, the whole design panel closes: true is passed to
					// CancelDesigning, all submenu flags are reset and showDesign is cleared.
					controllerObj.GetComponent<ControlPlayer>().CancelDesigning(true);
					DesignRestart ();
					showDesign = false;
				}
			}
			else
			if(showCrafting)
			{
				showCrafting = false;
			}
			else
			if(showStructures)
			{
				showStructures = false;
				structuresMenu = 0;
			}
			else
			if(unit != null)
			{
				unit = null;
				showUnitRename = false;
			}
		}
	}

	/// <summary>
	/// Resets every design submenu flag to closed and the military menu to 0. It leaves showDesign
	/// alone, so callers close the panel themselves.
	/// </summary>
	public void DesignRestart()
	{
		showBuild = false;
		showFarm = false;
		showMilitary = false;
		militaryMenu = 0;
		showMine = false;
		showChop = false;
		buildTypeChosen = false;
		farmTypeChosen = false;

	}

	public void OnGUI() {

		// Assigned on every pass because GUI.skin applies to the drawing calls that follow within
		// this OnGUI.
		GUI.skin = skin;	// set custom skin

		// These are reset on each pass so the screens drawn below set them afresh; a single-space
		// tutor text is the default when nothing else sets it.
		mouseInGUI = false;

		tutorText = " ";

		// Game over replaces every other screen, including the selection size label, for as long
		// as the flag is set.
		if(gameOver) { GameOverMenu(); return; }

		if (inGame) // IN GAME
		{
			InGameGUI ();
		}
		else if(inStartMenu) {
			StartMenuGUI();
		}

		// Absolute values show negative scales as positive sizes, in the order x, z, then y, 24
		// pixels below the cursor.
		if (designSelection != null) {
			GUI.Label (new Rect (Event.current.mousePosition.x, Event.current.mousePosition.y + 24,
			                    100, 24), Mathf.Abs (designSelection.localScale.x) + " x " 
			           + Mathf.Abs (designSelection.localScale.z) + " x " + 
			           Mathf.Abs (designSelection.localScale.y), blankButtonStyle);
		}
	}

	/// <summary>
	/// Coroutine that starts the named game after a delay. WaitForSeconds counts scaled time, so a
	/// time scale of 0 holds the start back.
	/// </summary>
	private IEnumerator LoadGame(float delay, string name)
	{
		yield return new WaitForSeconds(delay);
		AManager<WorldManager>.getInstance().StartGame(name);
	}

}
