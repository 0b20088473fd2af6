/*
 * Draws an immediate-mode Unity GUI panel for one selected settler with four tabs (information,
 * professions, inventory and preferences), a rename prompt, and small equipment pickers that pop
 * out beside a panel. On every GUI event, OnGUI chooses between the tabbed window, which
 * GUI.Window renders through RenderWindow, the rename prompt from UnitRename, or nothing. The
 * fields entityMenu, rename, inventorySlot and the two sleep dropdown flags carry UI state from
 * one pass to the next. RenderWindow or ShowAdventurerInventory raise inventorySlot, and
 * InventorySlotPrefs then draws the matching picker until a choice or an outside click sets it
 * back to 0. Edits go straight into the unit's preferences dictionary, its equipment setters, the
 * shared ResourceManager material counts, or GUIManager's spare-request calls.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

/// <summary>
/// MonoBehaviour driven entirely by its public entity field: a non-null settler shows the stats
/// window, and a null one hides it and lets Update clear the per-unit dialog state.
/// </summary>
public class HumanSettlerWindow : MonoBehaviour {
	/// <summary>
	/// Screen-space rectangle of the stats window. GUI.Window returns it each pass with any drag
	/// applied, and OnGUI clamps it back inside the screen afterwards. Start gives it the 472 by
	/// 534 size that RenderWindow's fixed pixel layout is built around.
	/// </summary>
	public Rect windowRect;

	/// <summary>
	/// Shared GUIManager singleton, fetched in Start. It supplies every style and texture, the
	/// mouseInGUI flag, and the controller and storage objects used by the adventurer view. Every
	/// method dereferences it without a check, so nothing here can run before Start.
	/// </summary>
	private GUIManager guiMgr;

	/// <summary>
	/// Settler whose stats are shown. A null value hides the window; the close button sets it to
	/// null.
	/// </summary>
	public APlayableEntity entity;

	private bool draggingWindow;

	/// <summary>
	/// Selected tab: 0 Information, 1 Professions, 2 Inventory, 3 Preferences. It is not reset when
	/// entity changes, so the next unit opens on the last tab used.
	/// </summary>
	public int entityMenu;

	/// <summary>
	/// While true, OnGUI draws only the rename prompt in place of the stats window. Clicking the
	/// name on the Information tab sets it; Confirm, Cancel or Update clear it.
	/// </summary>
	public bool rename;

	/// <summary>
	/// Open state of the 'Sleep when' dropdown. Opening it clears sleepDropBox2 and opening that
	/// one clears this, so at most one of the two lists is open at a time.
	/// </summary>
	private bool sleepDropBox;
	private bool sleepDropBox2;
	/// <summary>
	/// Editable copy of the unit name while the rename prompt is open. It reaches the unit only
	/// when Confirm accepts it.
	/// </summary>
	private string tempName;

	/// <summary>
	/// Which equipment picker is open: 0 none, then 1 to 5 for the main hand, off hand, helmet,
	/// chestpiece and boots rows of ShowAdventurerInventory. RenderWindow only ever sets 1, and
	/// only on the Inventory tab; every other tab resets it to 0 while drawing.
	/// </summary>
	private int inventorySlot;

	/// <summary>
	/// Scroll offsets for the Inventory and Preferences tabs, kept between passes so each list
	/// keeps its position while the tab stays open.
	/// </summary>
	private Vector2 inventoryScrollPosition;
	private Vector2 preferencesScrollPosition;
	/// <summary>
	/// Row count (24 pixels per row) measured by the previous EntityPreferrences pass. It sizes the
	/// next pass's scroll content because the current row count is only known after all rows are
	/// drawn.
	/// </summary>
	private int prefWindowHeight;

	public void Start() {
		// Cached once here; later code assumes the singleton already exists when Start runs.
		this.guiMgr = AManager<GUIManager>.getInstance();

		// The origin is moved to (2, 2) by the clamp at the end of the first OnGUI, since the
		// clamp runs on every pass.
		this.windowRect = new Rect(0, 0, 472, 534);
	}

	public void Update() {
		// With no unit selected and no first-person unit, the open slot popup is closed and rename
		// mode is reset. With only no unit selected, rename mode and both sleep dropdowns are
		// reset, so they start closed the next time a unit is shown.
		if (this.entity == null && this.guiMgr.controllerObj.GetComponent<ControlPlayer>().firstPersonUnit == null) {
			this.inventorySlot = 0;
			this.rename = false;
		}
		else if (this.entity == null) {
			this.rename = false;
			this.sleepDropBox = false;
			this.sleepDropBox2 = false;
		}
	}

	/// <summary>
	/// Unity calls this for every GUI event, several times a frame, so all button handling here
	/// sees one event per call.
	/// </summary>
	public void OnGUI() {
		// GUI.skin only affects controls drawn in the current OnGUI call, so it is set at the top
		// of each pass.
		GUI.skin = this.guiMgr.skin;

		// The window needs an active game, a unit and no rename in progress. The rename branch
		// below does not check inGame, so the prompt stays up as long as rename is true.
		if (this.guiMgr.inGame && this.entity != null && !this.rename) {
			// Window id 5 identifies this window to Unity from one pass to the next. The hidden
			// button style draws no frame, because RenderWindow draws its own background and title
			// boxes.
			this.windowRect = GUI.Window(5, this.windowRect, RenderWindow, string.Empty, this.guiMgr.hiddenButtonStyle);

			// The picker is drawn outside the window function, in screen coordinates relative to
			// windowRect, with GUI.depth raised around it and reset to 0 afterwards.
			GUI.depth = 5000;

			// Only the Inventory tab leaves inventorySlot non-zero, so the picker can only stay
			// open while that tab is showing.
			if (this.inventorySlot > 0) {
				this.InventorySlotPrefs(this.windowRect, this.entity);
			}

			GUI.depth = 0;
		}
		else if (this.rename) {
			this.UnitRename();
		}
		
		// Both clamps run on every pass, even when nothing is drawn, and keep the window 2 pixels
		// inside the screen edges. On a 1280 by 720 screen, x stays within 2..806 (1280 - 472 - 2)
		// and y within 2..184 (720 - 534 - 2).
		this.windowRect.x = Mathf.Clamp(this.windowRect.x, 2, Screen.width - this.windowRect.width - 2);
		this.windowRect.y = Mathf.Clamp(this.windowRect.y, 2, Screen.height - this.windowRect.height - 2);
	}

	/// <summary>
	/// Window function passed to GUI.Window, so all rectangles and mouse positions inside it are
	/// relative to the window's top-left corner. It draws the background, title and tab strip, then
	/// the body of the tab in entityMenu, and finishes with the drag handle.
	/// </summary>
	public void RenderWindow(int windowID) {
		// Shared counter used by the traits grid, the professions grid and the inventory list;
		// each section resets it before use.
		int i = 0;

		// Covers the whole window at origin (0, 0), so xMin and yMin are 0 and every hiddenRect
		// offset below is a plain window-local coordinate.
		Rect hiddenRect = new Rect(0, 0, this.windowRect.width, this.windowRect.height);

		// Raises the shared guiMgr.mouseInGUI flag while the pointer is over the window. Inside
		// the window function mousePosition is window-local, which matches hiddenRect.
		if (hiddenRect.Contains(Event.current.mousePosition)) {
			this.guiMgr.mouseInGUI = true;
		}
		
		// Options toggle 10 controls whether the extra background box is drawn. Every backdrop in
		// this class uses the same check.
		if (!AManager<Options>.getInstance().toggleOptions[10]) {
			GUI.Box(hiddenRect, string.Empty, this.guiMgr.boxBGStyle);
		}
		
		// Title bar showing the unit's current name, redrawn each pass so a confirmed rename
		// appears at once.
		GUI.Box(hiddenRect, "Settler stats: " + this.entity.unitName + " ", this.guiMgr.windowStyle);
		// Panel behind the tab bodies, starting at y 48 just under the tab strip at y 26.
		GUI.Box(new Rect(hiddenRect.xMin + 4, hiddenRect.yMin + 48, 462, 482), string.Empty, this.guiMgr.tabWindowStyle);


		// Close button in the top-right corner. Clearing entity and returning at once skips the
		// rest of this pass, including the drag handle. From the next pass OnGUI no longer draws
		// the window, and Update resets rename and the sleep dropdowns.
		if (GUI.Button(new Rect(hiddenRect.xMax - 22, hiddenRect.yMin + 3, 20, 18), string.Empty, this.guiMgr.closeWindowButtonStyle)) {
			this.entity = null;

			return;
		}


		// Tab styles: the open tab uses openTabStyle, the leftmost tab uses a 'first' variant when
		// closed, and the tab just left of the open one uses a '2' variant. For example,
		// entityMenu 2 gives first-closed, closed-2, open, closed.
		GUIStyle tab1 = null;
		GUIStyle tab2 = null;
		GUIStyle tab3 = null;
		GUIStyle tab4 = null;

		if (this.entityMenu == 0) {
			tab1 = this.guiMgr.openTabStyle;
			tab2 = this.guiMgr.closedTabStyle;
			tab3 = this.guiMgr.closedTabStyle;
			tab4 = this.guiMgr.closedTabStyle;
		}
		else if (this.entityMenu == 1) {
			tab1 = this.guiMgr.firstClosedTabStyle2;
			tab2 = this.guiMgr.openTabStyle;
			tab3 = this.guiMgr.closedTabStyle;
			tab4 = this.guiMgr.closedTabStyle;
		}
		else if (this.entityMenu == 2) {
			tab1 = this.guiMgr.firstClosedTabStyle;
			tab2 = this.guiMgr.closedTabStyle2;
			tab3 = this.guiMgr.openTabStyle;
			tab4 = this.guiMgr.closedTabStyle;
		}
		else if (this.entityMenu == 3) {
			tab1 = this.guiMgr.firstClosedTabStyle;
			tab2 = this.guiMgr.closedTabStyle;
			tab3 = this.guiMgr.closedTabStyle2;
			tab4 = this.guiMgr.openTabStyle;
		}

		// Tabs are 124 pixels wide but start 112 apart (at x 4, 116, 228 and 340), so neighbours
		// overlap by 12 pixels. A click updates entityMenu before the body check below, so the new
		// tab's contents appear in the same pass.
		if (GUI.Button(new Rect(hiddenRect.xMin + 4, hiddenRect.yMin + 26, 124, 26), "Information", tab1)) {
			this.entityMenu = 0;
		}

		if (GUI.Button(new Rect(hiddenRect.xMin + 116, hiddenRect.yMin + 26, 124, 26), "Professions", tab2)) {
			this.entityMenu = 1;
		}

		if (GUI.Button(new Rect(hiddenRect.xMin + 228, hiddenRect.yMin + 26, 124, 26), "Inventory", tab3)) {
			this.entityMenu = 2;
		}
		
		if (GUI.Button(new Rect(hiddenRect.xMin + 340, hiddenRect.yMin + 26, 124, 26), "Preferences", tab4)) {
			this.entityMenu = 3;
		}


		if (this.entityMenu == 0) {
			// Invisible button over the name and level lines. Clicking it copies the current name
			// into tempName and sets rename, so from the next pass OnGUI shows the rename prompt
			// instead of this window.
			if (GUI.Button(new Rect(hiddenRect.xMin + 16, hiddenRect.yMin + 74, 240, 38), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				this.tempName = this.entity.unitName;
				this.rename = true;
			}

			// Leaving the Inventory tab closes any open equipment picker.
			this.inventorySlot = 0;

			GUI.Label(new Rect(hiddenRect.xMin + 16, hiddenRect.yMin + 76, 600, 24), this.entity.unitName, this.guiMgr.largeTextStyle);
			// Level and name come from the active profession only; the Professions tab lists the
			// others.
			GUI.Label(new Rect(hiddenRect.xMin + 30, hiddenRect.yMin + 98, 600, 24), "Lv. " + this.entity.getProfession().getLevel() + " " + this.entity.getProfession().getProfessionName(), this.guiMgr.textStyle);

			GUI.Label(new Rect(hiddenRect.xMin + 16, hiddenRect.yMin + 138, 600, 24), "Health:", this.guiMgr.textStyle);
			GUI.Box(new Rect(hiddenRect.xMin + 92, hiddenRect.yMin + 136, 142, 22), string.Empty, this.guiMgr.boxStyle);
			// Each bar fills part of a 138-pixel track inside a 142-pixel box. Health is scaled as
			// a 0..100 value, so 50 hitpoints draws 69 pixels; the width is not capped.
			GUI.DrawTexture(new Rect(hiddenRect.xMin + 94, hiddenRect.yMin + 138, 138 * (this.entity.hitpoints / 100f), 18), this.guiMgr.progress);

			GUI.Label(new Rect(hiddenRect.xMin + 16, hiddenRect.yMin + 168, 600, 24), "Fatigue:", this.guiMgr.textStyle);
			GUI.Box(new Rect(hiddenRect.xMin + 92, hiddenRect.yMin + 166, 142, 22), string.Empty, this.guiMgr.boxStyle);
			// Fatigue is drawn inverted as 1 - fatigue, so a rested unit shows a full bar. A
			// fatigue of 0.25 draws 103.5 pixels.
			GUI.DrawTexture(new Rect(hiddenRect.xMin + 94, hiddenRect.yMin + 168, 138 * (1 - this.entity.fatigue), 18), this.guiMgr.progress);
			
			GUI.Label(new Rect(hiddenRect.xMin + 16, hiddenRect.yMin + 198, 600, 24), "Level " + this.entity.getProfession().getLevel() + ":", this.guiMgr.textStyle);
			GUI.Box(new Rect(hiddenRect.xMin + 92, hiddenRect.yMin + 196, 142, 22), string.Empty, this.guiMgr.boxStyle);
			// PercentToNextLevel is used as a 0..1 fraction of the track; 0.5 fills 69 pixels.
			GUI.DrawTexture(new Rect(hiddenRect.xMin + 94, hiddenRect.yMin + 198, 138 * this.entity.getProfession().PercentToNextLevel(), 18), this.guiMgr.progress);

			
			GUI.Label(new Rect(hiddenRect.xMin + 244, hiddenRect.yMin + 138, 600, 24), "Morale:", this.guiMgr.textStyle);
			GUI.Box(new Rect(hiddenRect.xMin + 318, hiddenRect.yMin + 136, 142, 22), string.Empty, this.guiMgr.boxStyle);
			// Positive morale fills a normal bar from the left, so 0.5 draws 69 pixels. Zero or
			// negative morale draws a red bar anchored to the right end of the track instead. For
			// example, -0.25 starts at 320 + 138 * 0.75 = 423.5, is 34.5 pixels wide and ends at
			// 458, where the track ends. A morale of exactly 0 takes this branch with a zero
			// width.
			if (this.entity.morale > 0) {
				GUI.DrawTexture(new Rect(hiddenRect.xMin + 320, hiddenRect.yMin + 138, 138 * this.entity.morale, 18), this.guiMgr.progress);
			}
			else {
				GUI.DrawTexture(new Rect(hiddenRect.xMin + 320 + (138 * (1 + this.entity.morale)), hiddenRect.yMin + 138, -138 * this.entity.morale, 18), this.guiMgr.progressRed);
			}
			
			GUI.Label(new Rect(hiddenRect.xMin + 244, hiddenRect.yMin + 168, 600, 24), "Hunger:", this.guiMgr.textStyle);
			GUI.Box(new Rect(hiddenRect.xMin + 318, hiddenRect.yMin + 166, 142, 22), string.Empty, this.guiMgr.boxStyle);
			// Negative hunger is clamped to an empty bar by Mathf.Max; values above 1 are not
			// capped.
			GUI.DrawTexture(new Rect(hiddenRect.xMin + 320, hiddenRect.yMin + 168, 138 * Mathf.Max(this.entity.hunger, 0), 18), this.guiMgr.progress);

			
			// Absolute x 14 matches hiddenRect.xMin + 14 because hiddenRect starts at 0.
			GUI.Box(new Rect(14, hiddenRect.yMin + 246, 436, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Label(new Rect(hiddenRect.xMin + 18, hiddenRect.yMin + 248, 600, 24), "Traits:", this.guiMgr.textStyle);

			// Each trait the unit has takes the next cell of a three-column grid: i % 3 steps 142
			// pixels right and i / 3 steps 24 pixels down from y 272. The fourth trait shown (i =
			// 3) lands in column 0 of row 1, at y 296.
			i = 0;
						
			// The first trait's label leaves out the column term because i is always 0 at that
			// point. Every trait key is read from the unit's preferences dictionary.
			if (entity.preferences["trait.hardworker"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24, hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Hard Worker", this.guiMgr.textStyle);
				i++;
			}

			if (entity.preferences["trait.lazy"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Lazy", this.guiMgr.textStyle);
				i++;
			}
			
			if (entity.preferences["trait.badvision"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Bad Vision", this.guiMgr.textStyle);
				i++;
			}

			if (entity.preferences["trait.goodvision"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Good Vision", this.guiMgr.textStyle);
				i++;
			}

			if (entity.preferences["trait.charismatic"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Charismatic", this.guiMgr.textStyle);
				i++;
			}

			if (entity.preferences["trait.courageous"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Courageous", this.guiMgr.textStyle);
				i++;
			}

			if (entity.preferences["trait.disloyal"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Disloyal", this.guiMgr.textStyle);
				i++;
			}

			if (entity.preferences["trait.overeater"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Overeater", this.guiMgr.textStyle);
				i++;
			}

			if (entity.preferences["trait.clumsy"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Clumsy", this.guiMgr.textStyle);
				i++;
			}
			
			if (entity.preferences["trait.quicklearner"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Quick Learner", this.guiMgr.textStyle);
				i++;
			}

			if (entity.preferences["trait.cowardly"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Cowardly", this.guiMgr.textStyle);
				i++;
			}

			if (entity.preferences["trait.strongback"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Strong Back", this.guiMgr.textStyle);
				i++;
			}

			if (entity.preferences["trait.weakback"]) {
				GUI.Label(new Rect(hiddenRect.xMin + 24 + ((i % 3) * 142), hiddenRect.yMin + 272 + ((i / 3) * 24), 308, 24), "Weak Back", this.guiMgr.textStyle);
				i++;
			}

			GUI.Box(new Rect(14, hiddenRect.yMin + 386, 436, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Label(new Rect(hiddenRect.xMin + 18, hiddenRect.yMin + 388, 600, 24), "Current Task:", this.guiMgr.textStyle);
			// The task description gets a 48-pixel-high label, two text rows, under the Current
			// Task header.
			GUI.Label(new Rect(hiddenRect.xMin + 24, hiddenRect.yMin + 388 + 24, 420, 48), this.entity.getWhatImDoing(), this.guiMgr.textStyle);
		}
		else if (this.entityMenu == 1) {
			// The Professions tab has no picker, so any open one is closed here.
			this.inventorySlot = 0;

			GUI.Label(new Rect(hiddenRect.xMin + 18, hiddenRect.yMin + 76, 600, 24), this.entity.unitName, this.guiMgr.largeTextStyle);
			GUI.Label(new Rect(hiddenRect.xMin + 30, hiddenRect.yMin + 98, 600, 24), "Lv. " + this.entity.getProfession().getLevel() + " " + this.entity.getProfession().getProfessionName(), this.guiMgr.textStyle);
			
			i = 0;
			// Lists every profession the unit holds in a two-column grid. The variable named row
			// holds i % 2, which picks a 160-pixel horizontal step, and column holds i / 2, which
			// picks a 24-pixel vertical step; i = 3 lands at btnX 160, btnY 24. Clicking a name
			// passes that profession's runtime type to setProfession, and the level number is
			// printed over the button's right end.
			foreach (AProfession profession in this.entity.getProfessions()) {
				var row = i % 2;
				var column = i / 2;
				var btnX = row * 160;
				var btnY = column * 24;

				if (GUI.Button(new Rect(hiddenRect.xMin + btnX + 80, hiddenRect.yMin + btnY + 136, 150, 24), profession.getProfessionName(), this.guiMgr.leftBlankButton)) {
					this.entity.setProfession(profession.GetType());
				}

				GUI.Label(new Rect(hiddenRect.xMin + btnX + 210, hiddenRect.yMin + btnY + 140, 32, 24), profession.getLevel().ToString(), this.guiMgr.textStyle);

				i++;
			}
		}
		else if (this.entityMenu == 2) {
			// The viewport fills the body under the tabs and stops 40 pixels above the window
			// bottom. With a height of 534 it ends at y 494, which leaves room for the encumbrance
			// slider at 504.
			Rect inventoryScrollArea = new Rect(hiddenRect.xMin + 10, hiddenRect.yMin + 72, hiddenRect.width - 20, hiddenRect.height - 112);
			var inventorySize = entity.inventory.Count;
			// Content height is a fixed 620 pixels for the equipment block, the headers and the
			// Always Keep grid, plus 32 per inventory stack; three stacks give 716. The 50-pixel
			// content width is narrower than the viewport, so only vertical scrolling comes into
			// play.
			int hiddenInventoryArea = 620 + (inventorySize * 32);
			Rect inventoryScrollViewRect = new Rect(0, 0, 50, hiddenInventoryArea);
			inventoryScrollPosition = GUI.BeginScrollView(inventoryScrollArea, inventoryScrollPosition, inventoryScrollViewRect);

			


			// Inside the scroll view, coordinates are relative to the scrolled content, so
			// absolute values such as 14 and 4 are used here instead of hiddenRect offsets.
			GUI.Box(new Rect(14, 4, 408, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Label(new Rect(18, 6, (408 - 50), 24), "Equipment", this.guiMgr.textStyle);
			
			// Only Archer, Infantry and Forager get a clickable main-hand slot. It opens picker 1,
			// which OnGUI draws through InventorySlotPrefs. The other four slots, and the main
			// hand of any other profession, are inert boxes.
			if (this.entity.getProfession() is Timber_and_Stone.Profession.Human.Archer || this.entity.getProfession() is Timber_and_Stone.Profession.Human.Infantry || this.entity.getProfession() is Timber_and_Stone.Profession.Human.Forager) {
				if (GUI.Button(new Rect(160, 44, 264, 24), string.Empty, this.guiMgr.buttonStyle)) {
					this.inventorySlot = 1;
				}
			}
			else {
				GUI.Box(new Rect(160, 44, 264, 24), string.Empty, this.guiMgr.boxStyle);
			}
			GUI.Box(new Rect(160, 76, 264, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Box(new Rect(160, 108, 264, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Box(new Rect(160, 140, 264, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Box(new Rect(160, 172, 264, 24), string.Empty, this.guiMgr.boxStyle);
			
			GUI.Label(new Rect(46, 48, 300, 24), "Main Hand", this.guiMgr.textStyle);
			GUI.Label(new Rect(46, 80, 300, 24), "Off Hand", this.guiMgr.textStyle);
			GUI.Label(new Rect(46, 112, 300, 24), "Helmet", this.guiMgr.textStyle);
			GUI.Label(new Rect(46, 144, 300, 24), "Chestpiece", this.guiMgr.textStyle);
			GUI.Label(new Rect(46, 176, 300, 24), "Boots", this.guiMgr.textStyle);

			// One tall strip texture supplies the icons for all five slot rows, placed beside
			// their labels.
			GUI.DrawTexture(new Rect(26, 30, 14, 200), this.guiMgr.equipIcons);

			// Each filled slot shows its tile and its name. The GUIContent tooltip is 'mass/'
			// followed by the item's mass.
			if (this.entity.weaponR != null) {
				GUI.DrawTexture(new Rect(164, 38, 64, 64), this.entity.weaponR.GetComponent<Equipment>().tile);
				// Main-hand items whose name contains 'Arrow' also show, in parentheses, the stock
				// count from ResourceManager.materials at the item's resourceIndex.
				if (this.entity.weaponR.GetComponent<Equipment>().equipmentName.Contains("Arrow")) {
					GUI.Label(new Rect(204, 48, 240, 20), new GUIContent(this.entity.weaponR.GetComponent<Equipment>().equipmentName + "  (" + AManager<ResourceManager>.getInstance().materials[this.entity.weaponR.GetComponent<Equipment>().resourceIndex] + ")", "mass/" + this.entity.weaponR.GetComponent<Resource>().mass), this.guiMgr.textStyle);
				}
				else {
					GUI.Label(new Rect(204, 48, 240, 20), new GUIContent(this.entity.weaponR.GetComponent<Equipment>().equipmentName, "mass/" + this.entity.weaponR.GetComponent<Resource>().mass), this.guiMgr.textStyle);
				}
			}
			
			if (this.entity.weaponL != null) {
				GUI.DrawTexture(new Rect(164, 70, 64, 64), this.entity.weaponL.GetComponent<Equipment>().tile);
				GUI.Label(new Rect(204, 80, 240, 20), new GUIContent(this.entity.weaponL.GetComponent<Equipment>().equipmentName, "mass/" + this.entity.weaponL.GetComponent<Resource>().mass), this.guiMgr.textStyle);
			}
			
			if (this.entity.armorHelm != null) {
				GUI.DrawTexture(new Rect(164, 102, 64, 64), this.entity.armorHelm.GetComponent<Equipment>().tile);
				GUI.Label(new Rect(204, 112, 240, 20), new GUIContent(this.entity.armorHelm.GetComponent<Equipment>().equipmentName, "mass/" + this.entity.armorHelm.GetComponent<Resource>().mass), this.guiMgr.textStyle);
			}
			
			if (this.entity.armorChest != null) {
				GUI.DrawTexture(new Rect(164, 134, 64, 64), this.entity.armorChest.GetComponent<Equipment>().tile);
				GUI.Label(new Rect(204, 144, 240, 20), new GUIContent(this.entity.armorChest.GetComponent<Equipment>().equipmentName, "mass/" + this.entity.armorChest.GetComponent<Resource>().mass), this.guiMgr.textStyle);
			}
			
			if (this.entity.armorBoots != null) {
				GUI.DrawTexture(new Rect(164, 166, 64, 64), this.entity.armorBoots.GetComponent<Equipment>().tile);
				GUI.Label(new Rect(204, 176, 240, 20), new GUIContent(this.entity.armorBoots.GetComponent<Equipment>().equipmentName, "mass/" + this.entity.armorBoots.GetComponent<Resource>().mass), this.guiMgr.textStyle);
			}



			i = 0;
			GUI.Box(new Rect(14, 220, 408, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Label(new Rect(18, 222, 300, 24), "Inventory", this.guiMgr.textStyle);
			// Weight is rounded to two decimals: 3.14159 becomes Mathf.Round(314.159) / 100 =
			// 3.14. An infinite limit prints as '?'. The right-aligned style lets this label share
			// the header row with 'Inventory'.
			GUI.Label(new Rect(18, 222, (408 - 20), 24), "Mass: " + Mathf.Round(this.entity.GetInventoryWeight() * 100) / 100 + " / " + (float.IsInfinity(this.entity.inventoryMaxWeight) ? "?" : this.entity.inventoryMaxWeight.ToString()), this.guiMgr.rightTextStyle);

			// One row per stack, 32 pixels apart from y 256. A count above 1 is appended, so five
			// of a resource reads 'name x5', and a single item shows its name alone.
			foreach (KeyValuePair<Resource, int> pair in this.entity.inventory) {
				GUI.Box(new Rect(160, 256 + i * 32, 264, 24), string.Empty, this.guiMgr.boxStyle);

				Resource resource = pair.Key;
				GUI.DrawTexture(new Rect(162, 250 + i * 32, 64, 64), resource.tile);
				string resourceName = resource.resourceName;
				if (pair.Value > 1) {
					resourceName += " x" + pair.Value;
				}
				GUI.Label(new Rect(204, 260 + i * 32, 240, 20), new GUIContent(resourceName, "mass/" + resource.mass), this.guiMgr.textStyle);

				i++;
			}



			i = 0;

			// Everything after the stack list moves down 32 pixels per stack, so the Always Keep
			// section always starts just below the last row.
			var inventoryOffset = inventorySize * 32;
			GUI.Box(new Rect(14, 280 + inventoryOffset, 408, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Label(new Rect(18, 284 + inventoryOffset, (408 - 50), 24), "Always Keep:", this.guiMgr.textStyle);

			// Lays out 22 fixed entries in two columns 198 pixels apart, with rows 24 pixels
			// apart. Each switch case pairs a label with the request id used by
			// inventory.requested and by GUIManager's AddSpare and RemoveSpare. The ids are not
			// sequential, so the label and id must stay paired in the same case.
			int col = 0;
			int row = 0;
			for (int j = 0; j < 22; j++) {
				var resourceName = string.Empty;
				var invReq = 0;
				
				switch(j) {
					case 0: resourceName = "Food"; invReq = 32; break;
					case 1: resourceName = "Torch"; invReq = 31; break;
					case 2: resourceName = "Ladder"; invReq = 30; break;
					case 3: resourceName = "Sword"; invReq = 1; break;
					case 4: resourceName = "Polearm"; invReq = 2; break;
					case 5: resourceName = "Bow"; invReq = 3; break;
					case 6: resourceName = "Arrows"; invReq = 4; break;
					case 7: resourceName = "Pickaxe"; invReq = 10; break;
					case 8: resourceName = "Axe"; invReq = 11; break;
					case 9: resourceName = "Hammer"; invReq = 12; break;
					case 10: resourceName = "Hoe"; invReq = 13; break;
					case 11: resourceName = "Fishing Pole"; invReq = 14; break;
					case 12: resourceName = "Shears"; invReq = 15; break;
					case 13: resourceName = "Hunting Knife"; invReq = 16; break;
					case 14: resourceName = "Crook"; invReq = 17; break;
					case 15: resourceName = "Chain Helm"; invReq = 20; break;
					case 16: resourceName = "Plate Helm"; invReq = 21; break;
					case 17: resourceName = "Tunic"; invReq = 22; break;
					case 18: resourceName = "Chain Chest"; invReq = 23; break;
					case 19: resourceName = "Plate Chest"; invReq = 24; break;
					case 20: resourceName = "Boots"; invReq = 25; break;
					case 21: resourceName = "Shield"; invReq = 26; break;
				}

				var spacing = 198;

				GUI.Label(new Rect(22 + col * spacing, 312 + inventoryOffset + row * 24, 140, 24), resourceName);

				var invString = "0";
				// An id that has no entry in inventory.requested shows as 0.
				if (this.entity.inventory.requested.ContainsKey(invReq)) {
					invString = this.entity.inventory.requested[invReq].ToString();
				}

				GUI.Label(new Rect(170 + col * spacing, 316 + inventoryOffset + row * 24, 24, 24), invString, this.guiMgr.centeredTextStyle);

				// The '-' and '+' buttons pass the id to GUIManager's RemoveSpare and AddSpare.
				// The count label is drawn before them, so a change shows from the next pass. The
				// labels after the buttons only print the signs over the blank button faces.
				if (GUI.Button(new Rect(152 + col * spacing, 312 + inventoryOffset + row * 24, 22, 22), string.Empty, this.guiMgr.buttonStyle)) {
					this.guiMgr.RemoveSpare(this.entity, invReq);
				}

				if (GUI.Button(new Rect(192 + col * spacing, 312 + inventoryOffset + row * 24, 22, 22), string.Empty, this.guiMgr.buttonStyle)) {
					this.guiMgr.AddSpare(this.entity, invReq);
				}

				GUI.Label(new Rect(158 + col * spacing, 310 + inventoryOffset + row * 24, 22, 22), "-");
				GUI.Label(new Rect(198 + col * spacing, 310 + inventoryOffset + row * 24, 22, 22), "+");

				// col and row are set for the next entry: after j = 0 they become (1, 0), after j
				// = 1 they become (0, 1). The last entry, j = 21, sits at (1, 10), 240 pixels
				// below the first row and inside the 620-pixel base height.
				col = (j+1) % 2;
				row = (j+1) / 2;
			}
			
			GUI.EndScrollView();

			GUI.Label(new Rect(hiddenRect.xMin + 50, hiddenRect.yMin + 502, 156, 24), "Encumbrance Limit: ", this.guiMgr.textStyle);
			// The slider sits outside the scroll view so it stays fixed. Its value is written back
			// to the unit on every pass while this tab is open, rounded to a whole number in
			// 1..16.
			this.entity.inventoryMaxWeight = Mathf.Round(GUI.HorizontalSlider(new Rect(hiddenRect.xMin + 214, hiddenRect.yMin + 504, 228, 24), this.entity.inventoryMaxWeight, 1, 16));
		}
		else if (this.entityMenu == 3) {
			// The Preferences tab has no picker, so any open one is closed here.
			this.inventorySlot = 0;

			// Preferences are chosen by the active profession's display name, so the string
			// comparisons in EntityPreferrences have to match getProfessionName exactly.
			this.EntityPreferrences(this.entity.getProfession().getProfessionName(), hiddenRect);
		}

		if (this.windowRect.Contains(Event.current.mousePosition)) {
			this.guiMgr.mouseInGUI = true;
		}

		// Only the title strip, 468 by 24 pixels from the window's corner, starts a drag.
		GUI.DragWindow(new Rect(0, 0, 468, 24));
	}

	/// <summary>
	/// Draws the Preferences tab as a scrolling list of sections: General, Autonomy, Notifications
	/// and Sleep. Each section is a header box followed by rows 24 pixels apart, and count is the
	/// running row index that places every control. Toggles write their result straight back into
	/// entity.preferences. The final row total goes into prefWindowHeight and sizes the scroll
	/// content on the next call.
	/// </summary>
	public void EntityPreferrences(string profession, Rect window) {
		// The viewport is the tab body minus 12 pixels at the bottom. Content height is
		// (prefWindowHeight + 3) * 24, the previous pass's row count plus three spare rows. On the
		// very first pass prefWindowHeight is 0, so the content is only 72 pixels tall until the
		// following pass corrects it.
		Rect preferencesScrollArea = new Rect(window.xMin + 10, window.yMin + 72, window.width - 20, window.height - 84);
		Rect preferencesScrollViewRect = new Rect(0, 0, 50, (prefWindowHeight + 3) * 24);
		preferencesScrollPosition = GUI.BeginScrollView(preferencesScrollArea, this.preferencesScrollPosition, preferencesScrollViewRect);

		int count = 0;

		GUI.Box(new Rect(14, 12, 408, 24), string.Empty, this.guiMgr.boxStyle);
		GUI.Label(new Rect(18, 14, (408 - 50), 24), "General", this.guiMgr.textStyle);
		count++;

		entity.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
		count++;

		// An extra increment with nothing drawn leaves a blank row before the next header; the
		// same pattern comes before each later section.
		count++;

		GUI.Box(new Rect(14, 12 + count * 24, 408, 24), string.Empty, this.guiMgr.boxStyle);
		GUI.Label(new Rect(18, 14 + count * 24, (408 - 50), 24), "Autonomy", this.guiMgr.textStyle);
		count++;
		
		// Only Wood Chopper, Forager, Archer and Infantry have autonomy options. Any other
		// profession shows just the header followed by a blank row.
		if (profession == "Wood Chopper") {
			entity.preferences["preference.ChopClosestTree"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.ChopClosestTree"], "Independently chop nearest trees.");
			count++;
		}
		else if (profession == "Forager") {
			entity.preferences["preference.hunt.berries"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.hunt.berries"], "Gather berries for food.");
			count++;
			entity.preferences["preference.hunt.chicken"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.hunt.chicken"], "Hunt chicken for food and other resources.");
			count++;
			entity.preferences["preference.hunt.boar"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.hunt.boar"], "Hunt boar for food and other resources.");
			count++;
			entity.preferences["preference.hunt.sheep"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.hunt.sheep"], "Hunt sheep for resources.");
			count++;
		}
		else if (profession == "Archer") {
			// Archer duty modes act as radio buttons. An invisible button covers each row and,
			// when clicked, sets that mode's key true and the other four false. The GUI.Toggle
			// drawn at the same spot only shows the current value, because its return value is
			// discarded. Archer's training key is preference.train.archer.
			if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				entity.preferences["preference.patrol"] = true;
				entity.preferences["preference.guard"] = false;
				entity.preferences["preference.operatesiege"] = false;
				entity.preferences["preference.train.archer"] = false;
				entity.preferences["preference.default"] = false;
			}
			GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.patrol"], "Walk patrol routes.");
			count++;
			
			if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				entity.preferences["preference.patrol"] = false;
				entity.preferences["preference.guard"] = true;
				entity.preferences["preference.operatesiege"] = false;
				entity.preferences["preference.train.archer"] = false;
				entity.preferences["preference.default"] = false;
			}
			GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.guard"], "Stand at guard positions.");
			count++;
			
			if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				entity.preferences["preference.patrol"] = false;
				entity.preferences["preference.guard"] = false;
				entity.preferences["preference.operatesiege"] = true;
				entity.preferences["preference.train.archer"] = false;
				entity.preferences["preference.default"] = false;
			}
			GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.operatesiege"], "Operate siege weapons.");
			count++;
			
			if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				entity.preferences["preference.patrol"] = false;
				entity.preferences["preference.guard"] = false;
				entity.preferences["preference.operatesiege"] = false;
				entity.preferences["preference.train.archer"] = true;
				entity.preferences["preference.default"] = false;
			}
			GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.train.archer"], "Combat training using Archery Targets.");
			count++;
			
			if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				entity.preferences["preference.patrol"] = false;
				entity.preferences["preference.guard"] = false;
				entity.preferences["preference.operatesiege"] = false;
				entity.preferences["preference.train.archer"] = false;
				entity.preferences["preference.default"] = true;
			}
			GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.default"], "Idle.");
			count++;
			
			// Attack-charge-targets is an ordinary toggle outside the duty group and can be on
			// with any mode.
			entity.preferences["preference.attackchargetargets"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.attackchargetargets"], "Seek and attack charge target enemies.");
			count++;
		}
		else if (profession == "Infantry") {
			// Same five-way radio group as the Archer's, except the training key is
			// preference.train.infantry, which points to dummies rather than targets.
			if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				entity.preferences["preference.patrol"] = true;
				entity.preferences["preference.guard"] = false;
				entity.preferences["preference.operatesiege"] = false;
				entity.preferences["preference.train.infantry"] = false;
				entity.preferences["preference.default"] = false;
			}
			GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.patrol"], "Walk patrol routes.");
			count++;
			
			if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				entity.preferences["preference.patrol"] = false;
				entity.preferences["preference.guard"] = true;
				entity.preferences["preference.operatesiege"] = false;
				entity.preferences["preference.train.infantry"] = false;
				entity.preferences["preference.default"] = false;
			}
			GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.guard"], "Stand at guard positions.");
			count++;
			
			if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				entity.preferences["preference.patrol"] = false;
				entity.preferences["preference.guard"] = false;
				entity.preferences["preference.operatesiege"] = true;
				entity.preferences["preference.train.infantry"] = false;
				entity.preferences["preference.default"] = false;
			}
			GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.operatesiege"], "Operate siege weapons.");
			count++;
			
			if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				entity.preferences["preference.patrol"] = false;
				entity.preferences["preference.guard"] = false;
				entity.preferences["preference.operatesiege"] = false;
				entity.preferences["preference.train.infantry"] = true;
				entity.preferences["preference.default"] = false;
			}
			GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.train.infantry"], "Combat training using dummies.");
			count++;
			
			if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
				entity.preferences["preference.patrol"] = false;
				entity.preferences["preference.guard"] = false;
				entity.preferences["preference.operatesiege"] = false;
				entity.preferences["preference.train.infantry"] = false;
				entity.preferences["preference.default"] = true;
			}
			GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.default"], "Idle.");
			count++;
			
			entity.preferences["preference.attackchargetargets"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["preference.attackchargetargets"], "Seek and attack charge target enemies.");
			count++;
		}

		count++;

		GUI.Box(new Rect(14, 12 + count * 24, 408, 24), string.Empty, this.guiMgr.boxStyle);
		GUI.Label(new Rect(18, 14 + count * 24, (408 - 50), 24), "Notifications", this.guiMgr.textStyle);

		// A notification row is drawn only when its check matches the profession name; unmatched
		// professions leave this section empty.
		count++;
		
		// Notification checks are separate ifs rather than else-ifs, so a profession in more than
		// one group gets every matching row. Tailor shows the shears row and both crafting rows,
		// Engineer shows the hammer row and both crafting rows, and Builder shows only the hammer
		// row. Every tool-break row shares the one key notification.brokentool, each with its own
		// wording.
		if (profession == "Wood Chopper") {
			entity.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.brokentool"], "Axe has broken.");
			count++;
			entity.preferences["notification.collect.woodcutter"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.collect.woodcutter"], "Resources collected.");
			count++;
		}
		if (profession == "Forager") {
			entity.preferences["notification.collect.forager"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.collect.forager"], "Resources gathered.");
			count++;
		}
		if (profession == "Fisherman") {
			entity.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.brokentool"], "Hoe has broken.");
			count++;
			entity.preferences["notification.collect.fisherman"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.collect.fisherman"], "Resources Gathered.");
			count++;
		}
		if (profession == "Herder") {
			entity.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.brokentool"], "Tools have broken.");
			count++;
			entity.preferences["notification.collect.herder"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.collect.herder"], "Resources collected.");
			count++;
		}
		if (profession == "Tailor") {
			entity.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.brokentool"], "Shears have broken.");
			count++;
		}
		if (profession == "Engineer" || profession == "Carpenter" || profession == "Blacksmith" || profession == "Stone Mason" || profession == "Builder") {
			entity.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.brokentool"], "Hammer has broken.");
			count++;
		}
		if (profession == "Engineer" || profession == "Carpenter" || profession == "Blacksmith" || profession == "Stone Mason" || profession == "Tailor") {
			entity.preferences["notification.craftersuccess"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.craftersuccess"], "Crafting success.");
			count++;
			entity.preferences["notification.crafterfail"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.crafterfail"], "Crafting failure.");
			count++;
		}
		if (profession == "Miner") {
			entity.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.brokentool"], "Pickaxe has broken.");
			count++;
			entity.preferences["notification.collect.miner.resource"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.collect.miner.resource"], "Resources collected.");
			count++;
			entity.preferences["notification.collect.miner.ore"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.collect.miner.ore"], "Metal Ore collected.");
			count++;
		}
		if (profession == "Farmer") {
			entity.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.brokentool"], "Hoe has broken.");
			count++;
			entity.preferences["notification.collect.farmer"] = GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["notification.collect.farmer"], "Food Harvested.");
			count++;
		}

		count++;

		GUI.Box(new Rect(14, 12 + count * 24, 408, 24), string.Empty, this.guiMgr.boxStyle);
		GUI.Label(new Rect(18, 14 + count * 24, (408 - 50), 24), "Sleep", this.guiMgr.textStyle);
		count++;

		// Autonomous and scheduled sleep form a two-way radio group. It uses the same
		// hidden-button-under-toggle pattern as the duty modes, so clicking either row sets one
		// key and clears the other.
		if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
			entity.preferences["sleep.autonomous"] = true;
			entity.preferences["sleep.schedule"] = false;
		}
		GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["sleep.autonomous"], "Sleep autonomously based on fatigue.");
		count++;

		if (GUI.Button(new Rect(14, 14 + count * 24, 400, 24), string.Empty, this.guiMgr.hiddenButtonStyle)) {
			entity.preferences["sleep.schedule"] = true;
			entity.preferences["sleep.autonomous"] = false;
		}
		GUI.Toggle(new Rect(14, 14 + count * 24, 400, 24), entity.preferences["sleep.schedule"], "Scheduled sleep.");
		count++;

		count++;

		// Autonomous sleep shows two dropdowns side by side, at x 48 and 230. Closed, a dropdown
		// is a button labelled with the current choice. Open, it is three option buttons on rows
		// count, count + 1 and count + 2 over a 72-pixel box. These rows do not advance count.
		if (entity.preferences["sleep.autonomous"]) {
			GUI.Label(new Rect(48, 14 + count * 24, 358, 24), "Sleep when: ", this.guiMgr.textStyle);
			GUI.Label(new Rect(230, 14 + count * 24, 358, 24), "Awake when: ", this.guiMgr.textStyle);
			count++;

			if (!this.sleepDropBox) {
				// The label is found by checking the three flags in order, so the last one that is
				// true wins. If none is set, the button is blank.
				string sleepWhen = string.Empty;
				if (entity.preferences["sleep.autonomous.winded"]) { sleepWhen = "Winded"; }
				if (entity.preferences["sleep.autonomous.fatigued"]) { sleepWhen = "Fatigued"; }
				if (entity.preferences["sleep.autonomous.exhausted"]) { sleepWhen = "Exhausted"; }
				// Opening this list also closes the 'Awake when' list.
				if (GUI.Button(new Rect(48, 10 + count * 24, 140, 24), sleepWhen, this.guiMgr.buttonStyle)) {
					this.sleepDropBox = true;
					this.sleepDropBox2 = false;
				}
			}
			else {
				GUI.Box(new Rect(48, 10 + count * 24, 140, 72), string.Empty, this.guiMgr.boxStyle);
				// Picking an option closes the list and leaves exactly one of the three
				// sleep-threshold flags true.
				if (GUI.Button(new Rect(48, 10 + count * 24, 140, 24), "Winded", this.guiMgr.blankButtonStyle)) {
					this.sleepDropBox = false;
					entity.preferences["sleep.autonomous.winded"] = true;
					entity.preferences["sleep.autonomous.fatigued"] = false;
					entity.preferences["sleep.autonomous.exhausted"] = false;
				}
				if (GUI.Button(new Rect(48, 10 + (count + 1) * 24, 140, 24), "Fatigued", this.guiMgr.blankButtonStyle)) {
					this.sleepDropBox = false;
					entity.preferences["sleep.autonomous.winded"] = false;
					entity.preferences["sleep.autonomous.fatigued"] = true;
					entity.preferences["sleep.autonomous.exhausted"] = false;
				}
				if (GUI.Button(new Rect(48, 10 + (count + 2) * 24, 140, 24), "Exhausted", this.guiMgr.blankButtonStyle)) {
					this.sleepDropBox = false;
					entity.preferences["sleep.autonomous.winded"] = false;
					entity.preferences["sleep.autonomous.fatigued"] = false;
					entity.preferences["sleep.autonomous.exhausted"] = true;
				}
			}

			// Same scheme for the wake threshold, using the rested, wellrested and energetic keys.
			// Opening this list closes the 'Sleep when' list.
			if (!this.sleepDropBox2) {
				string wakeWhen = string.Empty;
				if (entity.preferences["sleep.autonomous.rested"]) { wakeWhen = "Rested"; }
				if (entity.preferences["sleep.autonomous.wellrested"]) { wakeWhen = "Well Rested"; }
				if (entity.preferences["sleep.autonomous.energetic"]) { wakeWhen = "Energetic"; }
				if (GUI.Button(new Rect(230, 10 + count * 24, 140, 24), wakeWhen, this.guiMgr.buttonStyle)) {
					this.sleepDropBox = false;
					this.sleepDropBox2 = true;
				}
			}
			else {
				GUI.Box(new Rect(230, 10 + count * 24, 140, 72), string.Empty, this.guiMgr.boxStyle);
				if (GUI.Button(new Rect(230, 10 + count * 24, 140, 24), "Rested", this.guiMgr.blankButtonStyle)) {
					this.sleepDropBox2 = false;
					entity.preferences["sleep.autonomous.rested"] = true;
					entity.preferences["sleep.autonomous.wellrested"] = false;
					entity.preferences["sleep.autonomous.energetic"] = false;
				}
				if (GUI.Button(new Rect(230, 10 + (count + 1) * 24, 140, 24), "Well Rested", this.guiMgr.blankButtonStyle)) {
					this.sleepDropBox2 = false;
					entity.preferences["sleep.autonomous.rested"] = false;
					entity.preferences["sleep.autonomous.wellrested"] = true;
					entity.preferences["sleep.autonomous.energetic"] = false;
				}
				if (GUI.Button(new Rect(230, 10 + (count + 2) * 24, 140, 24), "Energetic", this.guiMgr.blankButtonStyle)) {
					this.sleepDropBox2 = false;
					entity.preferences["sleep.autonomous.rested"] = false;
					entity.preferences["sleep.autonomous.wellrested"] = false;
					entity.preferences["sleep.autonomous.energetic"] = true;
				}
			}
		}

		// Scheduled sleep lists twelve period toggles in two columns at x 48 and 230, six rows
		// deep. Each toggle writes its own key, and any combination may be on. If both sleep modes
		// were true, this block would start on the same row as the dropdowns.
		if (entity.preferences["sleep.schedule"]) {
			GUI.Label(new Rect(48, 14 + count * 24, 358, 24), "Sleep during: ", this.guiMgr.textStyle);
			count++;

			entity.preferences["sleep.schedule.midnight"] = GUI.Toggle(new Rect(48, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.midnight"], "Midnight");
			entity.preferences["sleep.schedule.midday"] = GUI.Toggle(new Rect(230, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.midday"], "Midday");
			count++;

			entity.preferences["sleep.schedule.latenight"] = GUI.Toggle(new Rect(48, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.latenight"], "Late Night");
			entity.preferences["sleep.schedule.afternoon"] = GUI.Toggle(new Rect(230, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.afternoon"], "Afternoon");
			count++;

			entity.preferences["sleep.schedule.dawn"] = GUI.Toggle(new Rect(48, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.dawn"], "Dawn");
			entity.preferences["sleep.schedule.lateafternoon"] = GUI.Toggle(new Rect(230, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.lateafternoon"], "Late Afternoon");
			count++;

			entity.preferences["sleep.schedule.earlymorning"] = GUI.Toggle(new Rect(48, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.earlymorning"], "Early Morning");
			entity.preferences["sleep.schedule.dusk"] = GUI.Toggle(new Rect(230, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.dusk"], "Dusk");
			count++;

			entity.preferences["sleep.schedule.morning"] = GUI.Toggle(new Rect(48, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.morning"], "Morning");
			entity.preferences["sleep.schedule.evening"] = GUI.Toggle(new Rect(230, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.evening"], "Evening");
			count++;

			entity.preferences["sleep.schedule.latemorning"] = GUI.Toggle(new Rect(48, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.latemorning"], "Late Morning");
			entity.preferences["sleep.schedule.night"] = GUI.Toggle(new Rect(230, 14 + count * 24, 170, 24), entity.preferences["sleep.schedule.night"], "Night");
		}

		// This last increment counts the row that neither the dropdown row nor the final schedule
		// row adds for itself. The total is then saved to size the next pass's scroll content.
		count++;

		this.prefWindowHeight = count;
		
		GUI.EndScrollView();
	}

	/// <summary>
	/// Draws the picker selected by inventorySlot next to the given panel rect, in screen
	/// coordinates, and handles both choosing and dismissing. For slot 1 the contents depend on the
	/// unit's profession; slots 2 to 5 are drawn only for Adventurer. Choosing an entry applies it
	/// and sets inventorySlot back to 0, and a left click outside the picker does the same.
	/// </summary>
	public void InventorySlotPrefs(Rect window, APlayableEntity unit) {
		// bgArea stays zero-sized when no branch matches, for example slot 2 on a non-Adventurer.
		// In that case any left click closes the picker at the end.
		var bgArea = new Rect(0, 0, 0, 0);
		var clickArea = new Rect(0, 0, 0, 0);

		if (this.inventorySlot == 1) {
			if (unit.getProfession() is Timber_and_Stone.Profession.Human.Archer) {
				// Archer, Infantry and Forager pickers open 434 pixels right of the panel's left
				// edge and 116 pixels down, level with the main-hand row.
				bgArea = new Rect(window.xMin + 434, window.yMin + 116, 132, 92);

				if (!AManager<Options>.getInstance().toggleOptions[10]) {
					GUI.Box(bgArea, string.Empty, this.guiMgr.boxBGStyle);
				}

				GUI.Box(bgArea, "<   Arrow Type", this.guiMgr.windowStyle);

				// Highlighted row: 0 best (the default), 1 worst, 2 flaming. If both the worst and
				// fire flags are true, the fire row wins because it is checked last. Each of the
				// three invisible buttons sets its flag, clears the other two and closes the
				// picker.
				int containerGUI = 0;
				if (unit.preferences["inventory.archer.worstarrows"]) { containerGUI = 1; }
				if (unit.preferences["inventory.archer.firearrows"]) { containerGUI = 2; }
				GUI.Box(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22 * containerGUI, 128, 22), string.Empty, this.guiMgr.selectedBoxStyle);

				if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23, 128, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					unit.preferences["inventory.archer.bestarrows"] = true;
					unit.preferences["inventory.archer.worstarrows"] = false;
					unit.preferences["inventory.archer.firearrows"] = false;
					this.inventorySlot = 0;
				}

				if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22, 128, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					unit.preferences["inventory.archer.bestarrows"] = false;
					unit.preferences["inventory.archer.worstarrows"] = true;
					unit.preferences["inventory.archer.firearrows"] = false;
					this.inventorySlot = 0;
				}

				if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22 + 22, 128, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					unit.preferences["inventory.archer.bestarrows"] = false;
					unit.preferences["inventory.archer.worstarrows"] = false;
					unit.preferences["inventory.archer.firearrows"] = true;
					this.inventorySlot = 0;
				}
				
				GUI.Label(new Rect(bgArea.xMin + 12, bgArea.yMin + 26, 120, 24), "Best Quality", this.guiMgr.textStyle);
				GUI.Label(new Rect(bgArea.xMin + 12, bgArea.yMin + 26 + 22, 120, 24), "Worst Quality", this.guiMgr.textStyle);
				GUI.Label(new Rect(bgArea.xMin + 12, bgArea.yMin + 26 + 22 + 22, 120, 24), "Flaming", this.guiMgr.textStyle);
			}

			// Swords and polearms are a pair of exclusive flags. The highlight reads only the
			// polearms flag, so row 0 (Swords) is highlighted whenever polearms is false.
			if (unit.getProfession() is Timber_and_Stone.Profession.Human.Infantry) {
				bgArea = new Rect(window.xMin + 434, window.yMin + 116, 132, 70);

				if (!AManager<Options>.getInstance().toggleOptions[10]) {
					GUI.Box(bgArea, string.Empty, this.guiMgr.boxBGStyle);
				}

				GUI.Box(bgArea, "< Weapon Type", this.guiMgr.windowStyle);

				var containerGUI = 0;
				if (unit.preferences["inventory.infantry.polearms"]) { containerGUI = 1; }
				GUI.Box(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22 * containerGUI, 128, 22), string.Empty, this.guiMgr.selectedBoxStyle);

				if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23, 128, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					unit.preferences["inventory.infantry.polearms"] = false;
					unit.preferences["inventory.infantry.swords"] = true;
					this.inventorySlot = 0;
				}

				if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22, 128, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					unit.preferences["inventory.infantry.polearms"] = true;
					unit.preferences["inventory.infantry.swords"] = false;
					this.inventorySlot = 0;
				}
				GUI.Label(new Rect(bgArea.xMin + 12, bgArea.yMin + 26, 120, 24), "Swords", this.guiMgr.textStyle);
				GUI.Label(new Rect(bgArea.xMin + 12, bgArea.yMin + 26 + 22, 120, 24), "Polearms", this.guiMgr.textStyle);
			}

			// The Adventurer main-hand options are the sword, polearm and fire-arrow index lists
			// from ResourceManager, joined in that order. The popup is 47 pixels for the title and
			// Remove row plus 22 per option, so five options give 157 pixels.
			if (unit.getProfession() is Timber_and_Stone.Profession.Human.Adventurer) {
				List<int> adventurerMainHand = new List<int>();
				adventurerMainHand.AddRange(AManager<ResourceManager>.getInstance().listIndexSword);
				adventurerMainHand.AddRange(AManager<ResourceManager>.getInstance().listIndexPolearm);
				adventurerMainHand.AddRange(AManager<ResourceManager>.getInstance().listIndexArrowFire);
				
				bgArea = new Rect(window.xMin + 434, window.yMin + 50, 200, 47 + adventurerMainHand.Count * 22);

				if (!AManager<Options>.getInstance().toggleOptions[10]) {
					GUI.Box(bgArea, string.Empty, this.guiMgr.boxBGStyle);
				}

				GUI.Box(bgArea, "<  Main Hand", this.guiMgr.windowStyle);
				
				// Remove puts any equipped item back into the shared stock by incrementing
				// materials at its resourceIndex, then empties the slot.
				if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23, bgArea.width - 4, 22), "- Remove -", this.guiMgr.blankButtonStyle)) {
					if (unit.weaponR != null) {
						AManager<ResourceManager>.getInstance().materials[unit.weaponR.GetComponent<Resource>().resourceIndex]++;
					}
					unit.SetHandR(null);
					this.inventorySlot = 0;
				}
				// An option with zero stock is drawn grey and gets no button. Otherwise, clicking
				// it puts any equipped item back into stock, equips the option and takes one from
				// the stock at the option's resourceIndex. For example, with 2 of option A in
				// stock and item B equipped, choosing A drops A's count to 1 and raises B's count
				// by 1.
				for (int i = 0; i < adventurerMainHand.Count; i++) {
					if (AManager<ResourceManager>.getInstance().materials[adventurerMainHand[i]] == 0) {
						GUI.color = Color.gray;
					}
					else if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22 + i * 22, bgArea.width - 4, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
						if (unit.weaponR != null) {
							AManager<ResourceManager>.getInstance().materials[unit.weaponR.GetComponent<Resource>().resourceIndex]++;
						}
						unit.SetHandR(AManager<ResourceManager>.getInstance().resourceObjects[adventurerMainHand[i]].GetComponent<Resource>());
						AManager<ResourceManager>.getInstance().materials[AManager<ResourceManager>.getInstance().resourceObjects[adventurerMainHand[i]].GetComponent<Resource>().resourceIndex]--;
						this.inventorySlot = 0;
					}
					// Checked again after the button, so an option whose stock this click just
					// brought to 0 is also greyed in this pass. GUI.color goes back to white after
					// each row's labels so later rows start ungreyed.
					if (AManager<ResourceManager>.getInstance().materials[adventurerMainHand[i]] == 0) {
						GUI.color = Color.gray;
					}
					
					// The item name is left-aligned and the stock count right-aligned within
					// almost the same rectangle, so both fit on one row.
					GUI.Label(new Rect(bgArea.xMin + 6, bgArea.yMin + 25 + 22 + i * 22, 194, 22), AManager<ResourceManager>.getInstance().resourceObjects[adventurerMainHand[i]].GetComponent<Equipment>().equipmentName, this.guiMgr.textStyle);
					GUI.Label(new Rect(bgArea.xMin + 6, bgArea.yMin + 25 + 22 + i * 22, 188, 22), string.Empty + AManager<ResourceManager>.getInstance().materials[adventurerMainHand[i]], this.guiMgr.rightTextStyle);
					GUI.color = Color.white;
				}
			}

			// Forager chooses between knife and bow, two exclusive flags. The highlight reads only
			// the bow flag, so row 0 (Hunting Knife) shows whenever bow is false.
			if (unit.getProfession() is Timber_and_Stone.Profession.Human.Forager) {
				bgArea = new Rect(window.xMin + 434, window.yMin + 116, 132, 70);
				
				if (!AManager<Options>.getInstance().toggleOptions[10]) {
					GUI.Box(bgArea, string.Empty, this.guiMgr.boxBGStyle);
				}
				
				GUI.Box(bgArea, "< Weapon Type", this.guiMgr.windowStyle);
				
				int containerGUI = 0;
				if (unit.preferences["inventory.forager.bow"]) { containerGUI = 1; }
				GUI.Box(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22 * containerGUI, 128, 22), string.Empty, this.guiMgr.selectedBoxStyle);
				
				if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23, 128, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					unit.preferences["inventory.forager.knife"] = true;
					unit.preferences["inventory.forager.bow"] = false;
					this.inventorySlot = 0;
				}
				
				if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22, 128, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					unit.preferences["inventory.forager.knife"] = false;
					unit.preferences["inventory.forager.bow"] = true;
					this.inventorySlot = 0;
				}
				GUI.Label(new Rect(bgArea.xMin + 12, bgArea.yMin + 26, 120, 24), "Hunting Knife", this.guiMgr.textStyle);
				GUI.Label(new Rect(bgArea.xMin + 12, bgArea.yMin + 26 + 22, 120, 24), "Bow & Arrow", this.guiMgr.textStyle);
			}
		}

		// Adventurer off hand: bow and shield index lists, with the same remove, equip and stock
		// bookkeeping as the main hand but through weaponL and SetHandL.
		if (this.inventorySlot == 2 && unit.getProfession() is Timber_and_Stone.Profession.Human.Adventurer) {
			List<int> adventurerOffHand = new List<int>();
			adventurerOffHand.AddRange(AManager<ResourceManager>.getInstance().listIndexBow);
			adventurerOffHand.AddRange(AManager<ResourceManager>.getInstance().listIndexShield);
			
			bgArea = new Rect(window.xMin + 434, window.yMin + 50, 200, 47 + adventurerOffHand.Count * 22);
			
			if (!AManager<Options>.getInstance().toggleOptions[10]) {
				GUI.Box(bgArea, string.Empty, this.guiMgr.boxBGStyle);
			}
			
			GUI.Box(bgArea, "<  Off Hand", this.guiMgr.windowStyle);
			
			if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23, bgArea.width - 4, 22), "- Remove -", this.guiMgr.blankButtonStyle)) {
				if (unit.weaponL != null) {
					AManager<ResourceManager>.getInstance().materials[unit.weaponL.GetComponent<Resource>().resourceIndex]++;
				}
				unit.SetHandL(null);
				this.inventorySlot = 0;
			}
			for (int i = 0; i < adventurerOffHand.Count; i++) {
				if (AManager<ResourceManager>.getInstance().materials[adventurerOffHand[i]] == 0) {
					GUI.color = Color.gray;
				}
				else if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22 + i * 22, bgArea.width - 4, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					if (unit.weaponL != null) {
						AManager<ResourceManager>.getInstance().materials[unit.weaponL.GetComponent<Resource>().resourceIndex]++;
					}
					unit.SetHandL(AManager<ResourceManager>.getInstance().resourceObjects[adventurerOffHand[i]].GetComponent<Resource>());
					AManager<ResourceManager>.getInstance().materials[AManager<ResourceManager>.getInstance().resourceObjects[adventurerOffHand[i]].GetComponent<Resource>().resourceIndex]--;
					this.inventorySlot = 0;
				}
				if (AManager<ResourceManager>.getInstance().materials[adventurerOffHand[i]] == 0) {
					GUI.color = Color.gray;
				}
				
				GUI.Label(new Rect(bgArea.xMin + 6, bgArea.yMin + 25 + 22 + i * 22, 194, 22), AManager<ResourceManager>.getInstance().resourceObjects[adventurerOffHand[i]].GetComponent<Equipment>().equipmentName, this.guiMgr.textStyle);
				GUI.Label(new Rect(bgArea.xMin + 6, bgArea.yMin + 25 + 22 + i * 22, 188, 22), string.Empty + AManager<ResourceManager>.getInstance().materials[adventurerOffHand[i]], this.guiMgr.rightTextStyle);
				GUI.color = Color.white;
			}
		}

		// Adventurer helmet: chain and plate helm lists, with the same bookkeeping through
		// armorHelm and SetHelm.
		if (this.inventorySlot == 3 && unit.getProfession() is Timber_and_Stone.Profession.Human.Adventurer) {
			List<int> adventurerHelmet = new List<int>();
			adventurerHelmet.AddRange(AManager<ResourceManager>.getInstance().listIndexChainHelm);
			adventurerHelmet.AddRange(AManager<ResourceManager>.getInstance().listIndexPlateHelm);
			
			bgArea = new Rect(window.xMin + 434, window.yMin + 50, 200, 47 + adventurerHelmet.Count * 22);
			
			if (!AManager<Options>.getInstance().toggleOptions[10]) {
				GUI.Box(bgArea, string.Empty, this.guiMgr.boxBGStyle);
			}
			
			GUI.Box(bgArea, "<  Helmet", this.guiMgr.windowStyle);
			
			if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23, bgArea.width - 4, 22), "- Remove -", this.guiMgr.blankButtonStyle)) {
				if (unit.armorHelm != null) {
					AManager<ResourceManager>.getInstance().materials[unit.armorHelm.GetComponent<Resource>().resourceIndex]++;
				}
				unit.SetHelm(null);
				this.inventorySlot = 0;
			}
			for (int i = 0; i < adventurerHelmet.Count; i++) {
				if (AManager<ResourceManager>.getInstance().materials[adventurerHelmet[i]] == 0) {
					GUI.color = Color.gray;
				}
				else if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22 + i * 22, bgArea.width - 4, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					if (unit.armorHelm != null) {
						AManager<ResourceManager>.getInstance().materials[unit.armorHelm.GetComponent<Resource>().resourceIndex]++;
					}
					unit.SetHelm(AManager<ResourceManager>.getInstance().resourceObjects[adventurerHelmet[i]].GetComponent<Resource>());
					AManager<ResourceManager>.getInstance().materials[AManager<ResourceManager>.getInstance().resourceObjects[adventurerHelmet[i]].GetComponent<Resource>().resourceIndex]--;
					this.inventorySlot = 0;
				}
				if (AManager<ResourceManager>.getInstance().materials[adventurerHelmet[i]] == 0) {
					GUI.color = Color.gray;
				}
				
				GUI.Label(new Rect(bgArea.xMin + 6, bgArea.yMin + 25 + 22 + i * 22, 194, 22), AManager<ResourceManager>.getInstance().resourceObjects[adventurerHelmet[i]].GetComponent<Equipment>().equipmentName, this.guiMgr.textStyle);
				GUI.Label(new Rect(bgArea.xMin + 6, bgArea.yMin + 25 + 22 + i * 22, 188, 22), string.Empty + AManager<ResourceManager>.getInstance().materials[adventurerHelmet[i]], this.guiMgr.rightTextStyle);
				GUI.color = Color.white;
			}
		}

		// Adventurer chestpiece: tunic, chain chest and plate chest lists, with the same
		// bookkeeping through armorChest and SetChest.
		if (this.inventorySlot == 4 && unit.getProfession() is Timber_and_Stone.Profession.Human.Adventurer) {
			List<int> adventurerChest = new List<int>();
			adventurerChest.AddRange(AManager<ResourceManager>.getInstance().listIndexTunic);
			adventurerChest.AddRange(AManager<ResourceManager>.getInstance().listIndexChainChest);
			adventurerChest.AddRange(AManager<ResourceManager>.getInstance().listIndexPlateChest);
			
			bgArea = new Rect(window.xMin + 434, window.yMin + 50, 200, 47 + adventurerChest.Count * 22);
			
			if (!AManager<Options>.getInstance().toggleOptions[10]) {
				GUI.Box(bgArea, string.Empty, this.guiMgr.boxBGStyle);
			}
			
			GUI.Box(bgArea, "<  Chestpiece", this.guiMgr.windowStyle);
			
			if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23, bgArea.width - 4, 22), "- Remove -", this.guiMgr.blankButtonStyle)) {
				if (unit.armorChest != null) {
					AManager<ResourceManager>.getInstance().materials[unit.armorChest.GetComponent<Resource>().resourceIndex]++;
				}
				unit.SetChest(null);
				this.inventorySlot = 0;
			}
			for (int i = 0; i < adventurerChest.Count; i++) {
				if (AManager<ResourceManager>.getInstance().materials[adventurerChest[i]] == 0) {
					GUI.color = Color.gray;
				}
				else if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22 + i * 22, bgArea.width - 4, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					if (unit.armorChest != null) {
						AManager<ResourceManager>.getInstance().materials[unit.armorChest.GetComponent<Resource>().resourceIndex]++;
					}
					unit.SetChest(AManager<ResourceManager>.getInstance().resourceObjects[adventurerChest[i]].GetComponent<Resource>());
					AManager<ResourceManager>.getInstance().materials[AManager<ResourceManager>.getInstance().resourceObjects[adventurerChest[i]].GetComponent<Resource>().resourceIndex]--;
					this.inventorySlot = 0;
				}
				if (AManager<ResourceManager>.getInstance().materials[adventurerChest[i]] == 0) {
					GUI.color = Color.gray;
				}
				
				GUI.Label(new Rect(bgArea.xMin + 6, bgArea.yMin + 25 + 22 + i * 22, 194, 22), AManager<ResourceManager>.getInstance().resourceObjects[adventurerChest[i]].GetComponent<Equipment>().equipmentName, this.guiMgr.textStyle);
				GUI.Label(new Rect(bgArea.xMin + 6, bgArea.yMin + 25 + 22 + i * 22, 188, 22), string.Empty + AManager<ResourceManager>.getInstance().materials[adventurerChest[i]], this.guiMgr.rightTextStyle);
				GUI.color = Color.white;
			}
		}

		// Adventurer boots: one list, with the same bookkeeping through armorBoots and SetBoots.
		if (this.inventorySlot == 5 && unit.getProfession() is Timber_and_Stone.Profession.Human.Adventurer) {
			List<int> adventurerBoots = new List<int>();
			adventurerBoots.AddRange(AManager<ResourceManager>.getInstance().listIndexBoots);
			
			bgArea = new Rect(window.xMin + 434, window.yMin + 50, 200, 47 + adventurerBoots.Count * 22);
			
			if (!AManager<Options>.getInstance().toggleOptions[10]) {
				GUI.Box(bgArea, string.Empty, this.guiMgr.boxBGStyle);
			}
			
			GUI.Box(bgArea, "<  Boots", this.guiMgr.windowStyle);
			
			if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23, bgArea.width - 4, 22), "- Remove -", this.guiMgr.blankButtonStyle)) {
				if (unit.armorBoots != null) {
					AManager<ResourceManager>.getInstance().materials[unit.armorBoots.GetComponent<Resource>().resourceIndex]++;
				}
				unit.SetBoots(null);
				this.inventorySlot = 0;
			}
			for (int i = 0; i < adventurerBoots.Count; i++) {
				if (AManager<ResourceManager>.getInstance().materials[adventurerBoots[i]] == 0) {
					GUI.color = Color.gray;
				}
				else if (GUI.Button(new Rect(bgArea.xMin + 2, bgArea.yMin + 23 + 22 + i * 22, bgArea.width - 4, 22), string.Empty, this.guiMgr.blankButtonStyle)) {
					if (unit.armorBoots != null) {
						AManager<ResourceManager>.getInstance().materials[unit.armorBoots.GetComponent<Resource>().resourceIndex]++;
					}
					unit.SetBoots(AManager<ResourceManager>.getInstance().resourceObjects[adventurerBoots[i]].GetComponent<Resource>());
					AManager<ResourceManager>.getInstance().materials[AManager<ResourceManager>.getInstance().resourceObjects[adventurerBoots[i]].GetComponent<Resource>().resourceIndex]--;
					this.inventorySlot = 0;
				}
				if (AManager<ResourceManager>.getInstance().materials[adventurerBoots[i]] == 0) {
					GUI.color = Color.gray;
				}
				
				GUI.Label(new Rect(bgArea.xMin + 6, bgArea.yMin + 25 + 22 + i * 22, 194, 22), AManager<ResourceManager>.getInstance().resourceObjects[adventurerBoots[i]].GetComponent<Equipment>().equipmentName, this.guiMgr.textStyle);
				GUI.Label(new Rect(bgArea.xMin + 6, bgArea.yMin + 25 + 22 + i * 22, 188, 22), string.Empty + AManager<ResourceManager>.getInstance().materials[adventurerBoots[i]], this.guiMgr.rightTextStyle);
				GUI.color = Color.white;
			}
		}
		
		// A left press outside bgArea in the current frame closes the picker. Otherwise a pointer
		// over the picker raises mouseInGUI. This runs outside any window function, so
		// mousePosition is in screen coordinates, the same space as bgArea.
		// Input.GetMouseButtonDown stays true for the whole frame of the press, so every GUI event
		// in that frame sees it.
		if (Input.GetMouseButtonDown(0) && !bgArea.Contains(Event.current.mousePosition) && !clickArea.Contains(Event.current.mousePosition)) {
			this.inventorySlot = 0;
		}
		else if (bgArea.Contains(Event.current.mousePosition)) {
			this.guiMgr.mouseInGUI = true;
		}
		else if (clickArea.Contains(Event.current.mousePosition)) {
			this.guiMgr.mouseInGUI = true;
		}
	}

	/// <summary>
	/// Rename prompt, 280 by 120 pixels, centred horizontally at y 150. OnGUI draws it instead of
	/// the stats window while rename is true.
	/// </summary>
	public void UnitRename() {
		Rect renameBackRect = new Rect((Screen.width / 2) - 140, 150, 280, 120);
		
		if (!AManager<Options>.getInstance().toggleOptions[10]) {
			GUI.Box(renameBackRect, string.Empty, this.guiMgr.boxBGStyle);
		}
		
		// The title shows the name currently in use; the text field below holds the edit.
		GUI.Box(renameBackRect, "Rename Settler - " + this.entity.unitName, this.guiMgr.windowStyle);
		
		if (renameBackRect.Contains(Event.current.mousePosition)) {
			this.guiMgr.mouseInGUI = true;
		}


		// TextField edits tempName each pass and limits it to 18 characters.
		tempName = GUI.TextField(new Rect(renameBackRect.xMin + 16, renameBackRect.yMin + 42, renameBackRect.width - 32, 24), this.tempName, 18);
		
		if (GUI.Button(new Rect(renameBackRect.xMin + 24, renameBackRect.yMin + 80, 100, 24), "Confirm", this.guiMgr.buttonStyle)) {
			// Confirm accepts the new name only if it contains none of \ / : ? * " ' < > | and
			// UnitManager reports no duplicate; otherwise the unit keeps its old name. In both
			// cases the prompt closes, so a rejected name is dropped without any message.
			if (!this.tempName.Contains("\\") &&
				!this.tempName.Contains("/") &&
				!this.tempName.Contains(":") &&
				!this.tempName.Contains("?") && 
				!this.tempName.Contains("*") && 
				!this.tempName.Contains("\"") && 
				!this.tempName.Contains("'") && 
				!this.tempName.Contains("<") &&
				!this.tempName.Contains(">") &&
				!this.tempName.Contains("|") &&
				!AManager<UnitManager>.getInstance().CheckDuplicateName(this.tempName)) {
				this.entity.unitName = this.tempName;
			}
			this.rename = false;
		}
		// Cancel closes the prompt and leaves the unit's name unchanged; tempName is replaced the
		// next time rename starts.
		if (GUI.Button(new Rect(renameBackRect.xMax - 24 - 100, renameBackRect.yMin + 80, 100, 24), "Cancel", this.guiMgr.buttonStyle)) {
			this.rename = false;
		}
	}

	/// <summary>
	/// Draws the equipment panel for the first-person unit at a storage structure. It shows five
	/// slot rows whose buttons set inventorySlot to 1..5, the tiles and names of equipped items,
	/// and finally the matching picker through InventorySlotPrefs. Which rows are clickable depends
	/// on the storage's storageIndex.
	/// </summary>
	public void ShowAdventurerInventory() {
		// guiMgr.adventureStorage has to be set when this runs, because its
		// BuildStructure.storageIndex is read before any check.
		var adventurerEquipIndex = this.guiMgr.adventureStorage.GetComponent<BuildStructure>().storageIndex;
		var drawnUnit = this.guiMgr.controllerObj.GetComponent<ControlPlayer>().firstPersonUnit;
		
		Rect adventurerPromptArea = new Rect((Screen.width/2)-234, 140, 468, 240);
		
		// With no first-person unit, the storage link is cleared and nothing is drawn.
		if (drawnUnit == null) {
			this.guiMgr.adventureStorage = null;
			return;
		}

		if (!AManager<Options>.getInstance().toggleOptions[10]) {
			GUI.Box(adventurerPromptArea, string.Empty, this.guiMgr.boxBGStyle);
		}
		
		GUI.Box(adventurerPromptArea, drawnUnit.unitName + " ( Adventurer ) Equipment", this.guiMgr.windowStyle);
		
		// storageIndex 6 makes the main-hand and off-hand rows clickable, 7 makes the helmet,
		// chestpiece and boots rows clickable, and 99 makes all five clickable. Any other value
		// shows every row as an inert box.
		if (adventurerEquipIndex == 6 || adventurerEquipIndex == 99) { 
			if (GUI.Button(new Rect(adventurerPromptArea.xMin + 162, adventurerPromptArea.yMin + 50, 264, 24), string.Empty, this.guiMgr.buttonStyle)) {
				this.inventorySlot = 1;
			}
			if (GUI.Button(new Rect(adventurerPromptArea.xMin + 162, adventurerPromptArea.yMin + 50 + 32, 264, 24), string.Empty, this.guiMgr.buttonStyle)) {
				this.inventorySlot = 2;
			}
		}
		else {
			GUI.Box(new Rect(adventurerPromptArea.xMin + 162, adventurerPromptArea.yMin + 50, 264, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Box(new Rect(adventurerPromptArea.xMin + 162, adventurerPromptArea.yMin + 50 + 32, 264, 24), string.Empty, this.guiMgr.boxStyle);
		}

		if (adventurerEquipIndex == 7 || adventurerEquipIndex == 99) {
			if (GUI.Button(new Rect(adventurerPromptArea.xMin + 162, adventurerPromptArea.yMin + 50 + 32 + 32, 264, 24), string.Empty, this.guiMgr.buttonStyle)) {
				this.inventorySlot = 3;
			}
			if (GUI.Button(new Rect(adventurerPromptArea.xMin + 162, adventurerPromptArea.yMin + 50 + 32 + 32 + 32, 264, 24), string.Empty, this.guiMgr.buttonStyle)) {
				this.inventorySlot = 4;
			}
			if (GUI.Button(new Rect(adventurerPromptArea.xMin + 162, adventurerPromptArea.yMin + 50 + 32 + 32 + 32 + 32, 264, 24), string.Empty, this.guiMgr.buttonStyle)) {
				this.inventorySlot = 5;
			}
		}
		else {
			GUI.Box(new Rect(adventurerPromptArea.xMin + 162, adventurerPromptArea.yMin + 50 + 32 + 32, 264, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Box(new Rect(adventurerPromptArea.xMin + 162, adventurerPromptArea.yMin + 50 + 32 + 32 + 32, 264, 24), string.Empty, this.guiMgr.boxStyle);
			GUI.Box(new Rect(adventurerPromptArea.xMin + 162, adventurerPromptArea.yMin + 50 + 32 + 32 + 32 + 32, 264, 24), string.Empty, this.guiMgr.boxStyle);
		}
		
		
		GUI.Label(new Rect(adventurerPromptArea.xMin + 56, adventurerPromptArea.yMin + 54, 300, 24), "Main Hand", this.guiMgr.textStyle);
		GUI.Label(new Rect(adventurerPromptArea.xMin + 56, adventurerPromptArea.yMin + 54 + 32, 300, 24), "Off Hand", this.guiMgr.textStyle);
		GUI.Label(new Rect(adventurerPromptArea.xMin + 56, adventurerPromptArea.yMin + 54 + 32 + 32, 300, 24), "Helmet", this.guiMgr.textStyle);
		GUI.Label(new Rect(adventurerPromptArea.xMin + 56, adventurerPromptArea.yMin + 54 + 32 + 32 + 32, 300, 24), "Chestpiece", this.guiMgr.textStyle);
		GUI.Label(new Rect(adventurerPromptArea.xMin + 56, adventurerPromptArea.yMin + 54 + 32 + 32 + 32 + 32, 300, 24), "Boots", this.guiMgr.textStyle);
		
		// Uses the same icon strip as the settler window, offset to this panel's position.
		GUI.DrawTexture(new Rect(adventurerPromptArea.xMin + 36, adventurerPromptArea.yMin + 36, 14, 200), this.guiMgr.equipIcons);
		
		if (drawnUnit.weaponR != null) {
			GUI.DrawTexture(new Rect(adventurerPromptArea.xMin + 164, adventurerPromptArea.yMin + 44, 64, 64), drawnUnit.weaponR.GetComponent<Equipment>().tile);
			// Arrow main-hand items also show their stock count from ResourceManager.materials, as
			// in the settler window, but without the mass tooltip.
			if (drawnUnit.weaponR.GetComponent<Equipment>().equipmentName.Contains("Arrow")) {
				GUI.Label(new Rect(adventurerPromptArea.xMin + 206, adventurerPromptArea.yMin + 54, 240, 20), drawnUnit.weaponR.GetComponent<Equipment>().equipmentName + "  (" + AManager<ResourceManager>.getInstance().materials[drawnUnit.weaponR.GetComponent<Equipment>().resourceIndex] + ")", this.guiMgr.textStyle);
			}
			else {
				GUI.Label(new Rect(adventurerPromptArea.xMin + 206, adventurerPromptArea.yMin + 54, 240, 20), drawnUnit.weaponR.GetComponent<Equipment>().equipmentName, this.guiMgr.textStyle);
			}
		}
		if (drawnUnit.weaponL != null) {
			GUI.DrawTexture(new Rect(adventurerPromptArea.xMin + 164, adventurerPromptArea.yMin + 44 + 32, 64, 64), drawnUnit.weaponL.GetComponent<Equipment>().tile);
			GUI.Label(new Rect(adventurerPromptArea.xMin + 206, adventurerPromptArea.yMin + 54 + 32, 240, 20), drawnUnit.weaponL.GetComponent<Equipment>().equipmentName, this.guiMgr.textStyle);
		}
		if (drawnUnit.armorHelm != null) {
			GUI.DrawTexture(new Rect(adventurerPromptArea.xMin + 164, adventurerPromptArea.yMin + 44 + 32 + 32, 64, 64), drawnUnit.armorHelm.GetComponent<Equipment>().tile);
			GUI.Label(new Rect(adventurerPromptArea.xMin + 206, adventurerPromptArea.yMin + 54 + 32 + 32, 240, 20), drawnUnit.armorHelm.GetComponent<Equipment>().equipmentName, this.guiMgr.textStyle);
		}
		if (drawnUnit.armorChest != null) {
			GUI.DrawTexture(new Rect(adventurerPromptArea.xMin + 164, adventurerPromptArea.yMin + 44 + 32 + 32 + 32, 64, 64), drawnUnit.armorChest.GetComponent<Equipment>().tile);
			GUI.Label(new Rect(adventurerPromptArea.xMin + 206, adventurerPromptArea.yMin + 54 + 32 + 32 + 32, 240, 20), drawnUnit.armorChest.GetComponent<Equipment>().equipmentName, this.guiMgr.textStyle);
		}
		if (drawnUnit.armorBoots != null) {
			GUI.DrawTexture(new Rect(adventurerPromptArea.xMin + 164, adventurerPromptArea.yMin + 44 + 32 + 32 + 32 + 32, 64, 64), drawnUnit.armorBoots.GetComponent<Equipment>().tile);
			GUI.Label(new Rect(adventurerPromptArea.xMin + 206, adventurerPromptArea.yMin + 54 + 32 + 32 + 32 + 32, 240, 20), drawnUnit.armorBoots.GetComponent<Equipment>().equipmentName, this.guiMgr.textStyle);
		}

		// The picker is placed relative to adventurerPromptArea, so it opens 434 pixels right of
		// this panel's left edge. Slots 2 to 5 draw only when the unit's profession is Adventurer.
		if (this.inventorySlot > 0) {
			this.InventorySlotPrefs(adventurerPromptArea, drawnUnit);
		}
	}
}
