/*
 * Draws a resource inventory panel with Unity's immediate-mode GUI: a boxed window, a button that
 * shows or hides a filter side panel, and a scrollable list of stock counts read from the
 * materials array. The filter flags set by the side panel's toggles are read further down in the
 * same call, so they choose which index groups become rows. Rows are stacked by a running counter,
 * so only rows that are drawn take up vertical space. Icons and names come from ResourceManager's
 * resource objects at the same index as the count, while weapons and armor use hard-coded text.
 * The panel's position comes from rStart, and its open state, scroll offset and flags are fields
 * kept on the class between frames.
 */
using UnityEngine;

public partial class GUIManager : AManager<GUIManager> {

	/// <summary>
	/// Builds the whole panel on each call and keeps no local state between calls. It reads
	/// Event.current and issues GUI calls, so it has to run inside Unity's OnGUI pass. Because the
	/// list is laid out again on every call, any change to the flags or to materials shows up the
	/// next time it runs.
	/// </summary>
	public void ResourcesMenu() {
		// Running row index for the scroll list. Each drawn row adds one, and a row's top edge is
		// 4 + resourceCounter * 40.
		int resourceCounter = 0;
		
		// Main window is 224 wide and 432 tall, with its top-left corner at rStart. The controls
		// below are placed as offsets from rStart, so moving rStart moves the whole panel.
		Rect containerRect = new Rect( rStart.x,rStart.y, 224, 432 );
		// Marks that the pointer is over this panel. The method only ever sets mouseInGUI to true
		// and never clears it, so whatever reads the flag must reset it elsewhere.
		if (containerRect.Contains(Event.current.mousePosition)) {
			mouseInGUI = true;
		}
		GUI.Box( containerRect, "", boxStyle );
		// The button sits at rStart.y + 28 and is 24 tall, so it ends at y + 52. The scroll area
		// starts 4 pixels below that, at y + 56. GUI.Button returns true only on the event where
		// the click completes, so each click flips showResPref exactly once.
		if (GUI.Button( new Rect( rStart.x + 8, rStart.y + 24 + 4, 208, 24 ), "Preferrences", buttonStyle )) {
			showResPref = !showResPref;
		}
		// The visible scroll area runs from rStart.y + 56 to rStart.y + 414, which keeps it inside
		// the 432-tall window.
		Rect scrollRect = new Rect( rStart.x, rStart.y + 56, 220, 358);
		// Fixed content size used by the scroll view. At 40 pixels per row, the 3800-pixel height
		// can hold 95 rows (3800 / 40). It does not follow resourceCounter, so the scroll range
		// stays the same however many rows are filtered out.
		Rect containerRect2 = new Rect(0, 0, 200, 3800);
		// The filter panel is drawn before the list. Toggles changed on this event are therefore
		// already applied when the rows below test the flags.
		if (showResPref) {
			// Side panel placed 226 pixels to the right of rStart, so it sits just outside the
			// 224-wide main window with a 2-pixel gap. It also sets mouseInGUI, so the pointer
			// counts as over the GUI on either box.
			Rect containerRect3 = new Rect( rStart.x + 226, rStart.y + 32, 224, 200 );
			if (containerRect3.Contains(Event.current.mousePosition)) {
				mouseInGUI = true;
			}
			GUI.Box( containerRect3, "", boxStyle );
			// GUI.Toggle returns the new state, and that value must be written back to the field
			// or the click would be lost on the next frame. The eight toggles are 24 pixels apart,
			// starting at rStart.y + 40.
			resRawMats = GUI.Toggle(new Rect( rStart.x + 226 + 8, rStart.y + 40, 192, 24 ), resRawMats, "Show Raw Materials");
			resBuildMats = GUI.Toggle(new Rect( rStart.x + 226 + 8, rStart.y + 40 + 24, 208, 24 ), resBuildMats, "Show Building Materials");
			resCraftMats = GUI.Toggle(new Rect( rStart.x + 226 + 8, rStart.y + 40 + 48, 208, 24 ), resCraftMats, "Show Crafting Materials");
			resTools = GUI.Toggle(new Rect( rStart.x + 226 + 8, rStart.y + 40 + 72, 192, 24 ), resTools, "Show Tools");
			resWeapons = GUI.Toggle(new Rect( rStart.x + 226 + 8, rStart.y + 40 + 96, 192, 24 ), resWeapons, "Show Weapons");
			resArmor = GUI.Toggle(new Rect( rStart.x + 226 + 8, rStart.y + 40 + 120, 192, 24 ), resArmor, "Show Armor");
			resEquipped = GUI.Toggle(new Rect( rStart.x + 226 + 8, rStart.y + 40 + 144, 192, 24 ), resEquipped, "Show Equipped Items");
			// Last toggle is at rStart.y + 40 + 168 = y + 208 and ends at y + 232. That matches
			// the panel box, which runs from y + 32 with height 200 to y + 232.
			resHideZeros = GUI.Toggle(new Rect( rStart.x + 226 + 8, rStart.y + 40 + 168, 192, 24 ), resHideZeros, "Hide Unavailable");
		}
		// The returned scroll offset is stored in resourceScrollPosition so the list keeps its
		// scroll position from frame to frame. Every Rect up to EndScrollView is measured from the
		// content area's top-left corner, not from the screen.
		resourceScrollPosition = GUI.BeginScrollView(scrollRect, resourceScrollPosition, containerRect2);
		// Rows start at the top of the content area whatever was drawn above.
		resourceCounter = 0;
		//Raw Mats
		if (resRawMats) {
			// Each loop walks an inclusive range of indices, and the same index selects both the
			// count in materials and the object in ResourceManager's resourceObjects. The two
			// arrays must line up entry for entry. Groups come out in the order the loops are
			// written, so reordering the loops reorders the list.
			for (int i = 0; i <= 3; i++) {
				// Equivalent to !resHideZeros || materials[i] > 0. With hiding off, every index in
				// the range gets a row, including zero counts. With hiding on, only positive
				// counts get a row, and skipped indices do not advance resourceCounter, so no gaps
				// appear.
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					// Row layout: a 36x36 frame at x = 12. For example, with resourceCounter = 2
					// the frame top is 4 + 80 = 84 and the labels sit at y = 94.
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					// The icon rectangle is 64x64, larger than the 36x36 frame under it, and
					// starts at the same corner. Both the icon and the name are fetched with
					// GetComponent<Resource>() on the object at index i.
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					// Count column starts at x = 176 (58 + 118), right after the 120-wide name
					// label's start, and shows the raw integer from materials.
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ),materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			// Second raw-material range, indices 7 through 15 inclusive, so nine rows if none are
			// hidden.
			for (int i = 7; i <= 15; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			// A loop from 28 to 28 runs once. It is a single index written in the same form as the
			// ranges around it.
			for (int i = 28; i <= 28; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			// Indices 40 and 41. This group closes the first raw-material block; more raw
			// materials come after the crafting block.
			for (int i = 40; i <= 41; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
		}

		//Building Mats
		if (resBuildMats) {
			// Building materials are drawn from scattered index ranges in this fixed order: 5,
			// 44–49, 26–27, 24–25, 30, then 50–52. The list order follows these loops, not the
			// index order.
			for (int i = 5; i <= 5; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			// Six rows, 44 through 49, appended straight after index 5.
			for (int i = 44; i <= 49; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			// Indices 26–27 are drawn before 24–25, so these items appear in the list in reverse
			// index order.
			for (int i = 26; i <= 27; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			for (int i = 24; i <= 25; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			for (int i = 30; i <= 30; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			// Last building group, indices 50 through 52.
			for (int i = 50; i <= 52; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
		}

		//Crafting Materials
		if (resCraftMats) {
			// Crafting materials: index 6, then 16 through 23, for up to nine rows in total.
			for (int i = 6; i <= 6; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			for (int i = 16; i <= 23; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
		}
		
		//More Raw Mats
		if (resRawMats) {
			// A second block also controlled by resRawMats. It is drawn after the crafting block,
			// so when crafting materials are shown they appear between the two groups of raw
			// materials.
			for (int i = 33; i <= 40; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			

		}

		//Tools
		if (resTools) {
			// Index 112 is listed first, ahead of the 93–111 range that follows.
			for (int i = 112; i <= 112; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
			// Nineteen rows, 93 through 111 inclusive. This is the longest single range in the
			// list.
			for (int i = 93; i <= 111; i++) {
				if (!resHideZeros || (resHideZeros && materials[i] > 0)) {
					GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
					GUI.DrawTexture( new Rect( 12, 4 + resourceCounter * 40, 64, 64 ), ResourceManager.getInstance().resourceObjects[i].GetComponent< Resource >().tile);
					GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
					GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[i].ToString(), textStyle);
					resourceCounter++;
				}
			}
		}
		//Weapons
		if (resWeapons) {
			// Weapon rows take their counts from fixed materials indices but draw no icon. Their
			// names are literal strings here, not read from ResourceManager, so renaming an item
			// in the resource data does not change these labels.
			if (!resHideZeros || (resHideZeros && materials[61] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				// Two-line names put the first line at row top + 6 and the second at row top + 24;
				// single-line names use + 14. The leading spaces indent the second line under the
				// first.
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Copper", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Short Sword", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[61].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[62] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Iron", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Broadsword", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[62].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[63] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Bronze", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Broadsword", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[63].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[64] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Steel", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Broadsword", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[64].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[65] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				// Single-line label at y offset 14, the same position the icon rows use for their
				// name.
				GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),"Short Bow", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[65].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[66] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),"Self Bow", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[66].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[67] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 14 + resourceCounter * 40, 120, 24 ),"Longbow", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[67].ToString(), textStyle);
				resourceCounter++;
			}

			// Arrow rows use indices 87 through 92, drawn after the bows at 65–67 and still under
			// the weapons flag.
			if (!resHideZeros || (resHideZeros && materials[87] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Stone Tipped", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Arrows", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[87].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[88] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Copper Tipped", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Arrows", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[88].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[89] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Iron Tipped", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Arrows", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[89].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[90] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Bronze Tipped", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Arrows", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[90].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[91] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Steel Tipped", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Arrows", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[91].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[92] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Flaming", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Arrows", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[92].ToString(), textStyle);
				resourceCounter++;
			}
		}

		//Armor
		if (resArmor) {
			// Armor rows follow the same hard-coded two-line pattern as the weapons. Their counts
			// come from materials indices 68 through 78 here.
			if (!resHideZeros || (resHideZeros && materials[68] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Copper Chain", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Mail Coif", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[68].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[69] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Iron Chain", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Mail Coif", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[69].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[70] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Bronze Chain", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Mail Coif", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[70].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[71] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Steel Chain", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Mail Coif", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[71].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[72] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Bronze", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Plate Helm", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[72].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[73] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Steel", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Plate Helm", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[73].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[74] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Steel", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Great Helm", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[74].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[75] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Copper Chain", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Mail Shirt", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[75].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[76] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Iron Chain", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Mail Shirt", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[76].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[77] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Bronze Chain", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Mail Shirt", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[77].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[78] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Steel Chain", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Mail Shirt", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[78].ToString(), textStyle);
				resourceCounter++;
			}

			// This armor group uses indices 80 through 86, continuing under the same resArmor
			// flag.
			if (!resHideZeros || (resHideZeros && materials[80] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Iron", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Cuirass", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[80].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[81] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Bronze", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Cuirass", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[81].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[82] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Steel", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Cuirass", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[82].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[83] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Copper Plated", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Boots", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[83].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[84] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Iron Plated", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Boots", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[84].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[85] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Bronze Plated", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Boots", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[85].ToString(), textStyle);
				resourceCounter++;
			}
			if (!resHideZeros || (resHideZeros && materials[86] > 0)) {
				GUI.Box( new Rect( 12, 4 + resourceCounter * 40, 36, 36 ), "", boxStyle );
				GUI.Label(new Rect( 58, 6 + resourceCounter * 40, 120, 24 ),"Steel Plated", textStyle);
				GUI.Label(new Rect( 58, 24 + resourceCounter * 40, 120, 24 ),"   Boots", textStyle);
				GUI.Label(new Rect( 58 + 118, 14 + resourceCounter * 40, 100, 24 ), materials[86].ToString(), textStyle);
				resourceCounter++;
			}
		}
		
		
		// Closes the scroll view opened by BeginScrollView. The two calls must stay paired, so an
		// early return added anywhere between them would leave the scroll view open for the rest
		// of the GUI pass.
		GUI.EndScrollView();
	}
}
