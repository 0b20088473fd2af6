/*
 * Manages a placeable guard post. While it is unplaced, Update checks every frame whether the
 * block under it can hold it and tints its highlight red or blue. UpdateRadiusMesh marks it
 * placed, resets the guard slots, collects the diamond of cells within radius of coordinate,
 * shifts each cell up or down onto a standing spot or drops it, and builds a marker mesh from what
 * remains. The work list holds one WorkGuardPosition slot per allowed guard, so maxGuards both
 * reads and resizes it. GUIwindow draws the panel that changes radius, guard count and allowed
 * unit types, and removes the post.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuardPoint : MonoBehaviour, IGUIWindow {

	/// <summary>
	/// One slot per allowed guard, with a null unit while the slot is empty. It is created in
	/// Awake, so maxGuards cannot be read or set before Awake has run.
	/// </summary>
	public List<Timber_and_Stone.Tasks.WorkGuardPosition> work { get; private set; }
	
	public Timber_and_Stone.Coordinate coordinate;
	
	public int maxGuards {
		get { return work.Count; }
		// Negative values become 0. The list grows by appending empty slots and shrinks from the
		// end, and any unit in a removed slot is interrupted; for example, going from 3 slots to 1
		// drops the last two.
		set {
			if (value < 0) {
				value = 0;
			}
			while (value > work.Count) {
				work.Add (new Timber_and_Stone.Tasks.WorkGuardPosition (null, this));
			}
			while (work.Count > value) {
				Timber_and_Stone.Tasks.WorkGuardPosition w = work[work.Count-1];
				if (w.unit != null) {
					w.unit.interruptTask();
				}
				work.RemoveAt(work.Count-1);
			}
		}
	}
	
	public bool canPlace;
	public bool placed;

	/// <summary>
	/// Cells covered by the post, rebuilt by UpdateRadiusMesh around coordinate.
	/// </summary>
	public System.Collections.Generic.List <Timber_and_Stone.Coordinate> radiusCoords = new System.Collections.Generic.List <Timber_and_Stone.Coordinate>();

	/// <summary>
	/// Manhattan reach of the covered area; the panel keeps it between 1 and 5.
	/// </summary>
	public int radius = 1;
	
	public bool allowInfantry = true;
	public bool allowArchers = true;
	
	
	/// <summary>
	/// Scratch buffers for the range mesh: CreateVoxelMesh appends to them, and UpdateRadiusMesh
	/// clears them before use and copies them into the mesh afterwards.
	/// </summary>
	public List<Vector3> newVertices = new List<Vector3>();
	public List<int> newTriangles = new List<int>();
	
	void Awake () {
		work = new List<Timber_and_Stone.Tasks.WorkGuardPosition>();
		// Goes through the setter, so the post starts with one empty slot.
		maxGuards = 1;
	}
	
	void Update () {
		// Placement is rechecked only until UpdateRadiusMesh sets placed.
		if (!placed) {
			CheckPlacement();
		}
	}
	
	/// <summary>
	/// Looks at the block under the post, offset 0.1 on x and z before conversion, and the block
	/// above it. The post is rejected if the block is below 1, the block above is below 0, the
	/// block is one of two listed types, or either block is designated for work.
	/// </summary>
	public void CheckPlacement () {
		
		Timber_and_Stone.Coordinate thisCoord = Timber_and_Stone.Coordinate.FromWorld(transform.position + new Vector3(0.1f, 0, 0.1f));
		
		int blockThis = AManager<ChunkManager>.getInstance().GetBlockAtPosition(thisCoord.chunk, thisCoord.block);
		int blockAbove = AManager<ChunkManager>.getInstance().GetBlockAtPosition(thisCoord.chunk, thisCoord.block, Vector3.up);
		
		if (blockThis < 1 || blockAbove < 0) {
			RenderRed();
			canPlace = false;
		} else if (blockThis == 63 || blockThis == 64) {
			RenderRed();
			canPlace = false;
		} else if (AManager<DesignManager>.getInstance().isBlockDesignatedForWork(thisCoord)) {
			RenderRed();
			canPlace = false;
		} else if (AManager<DesignManager>.getInstance().isBlockDesignatedForWork(thisCoord + new Timber_and_Stone.Vector3i(0, 1, 0))) {	
			RenderRed();
			canPlace = false;
		} else if (!canPlace) {
			RenderBlue();
			canPlace = true;
		}		
	}
	
	/// <summary>
	/// Both tints go on the HIGHLIGHT child, which must exist.
	/// </summary>
	public void RenderBlue () {
		transform.FindChild("HIGHLIGHT").GetComponent<Renderer>().material = AManager<DesignManager>.getInstance().highlightTextureBlue;
	}
	
	public void RenderRed () {
		transform.FindChild("HIGHLIGHT").GetComponent<Renderer>().material = AManager<DesignManager>.getInstance().highlightTextureRed;
	}
	
	public void UpdateRadiusMesh () {
		
		// Setting placed first stops Update from calling CheckPlacement again.
		placed = true;
		
		// Slots are rebuilt empty at the same count; units holding the old slots are interrupted
		// first.
		int guards = maxGuards;
		foreach (Timber_and_Stone.Tasks.WorkGuardPosition w in work) {
			if (w.unit != null) {
				w.unit.interruptTask();
			}
		}
		work.Clear ();
		for (int i = 0; i < guards; i ++) {
			work.Add (new Timber_and_Stone.Tasks.WorkGuardPosition (null, this));
		}
		
		// Clears the existing geometry on the CHUNKMESH child before new vertices are written.
		Transform showRangeMesh = transform.FindChild("CHUNKMESH");
		showRangeMesh.GetComponent<MeshFilter>().mesh.Clear();
		Mesh mesh = showRangeMesh.GetComponent<MeshFilter>().sharedMesh;
	
		newVertices.Clear();
		newTriangles.Clear();

		// Uses the same 0.1 offset as CheckPlacement; every vertex position is relative to this
		// point.
		Vector3 thisPosition = transform.position + new Vector3(0.1f, 0f, 0.1f);
		
		radiusCoords.Clear ();
		// Collects every cell with |x|+|z| <= radius; for each x, z runs from radius-|x| down to
		// |x|-radius. With radius 1 that gives 5 cells: (-1,0), (0,1), (0,0), (0,-1) and (1,0).
		// With radius 5 it gives 61.
		for (int x = -radius; x <= radius; x ++) {
			for (int z = radius-Mathf.Abs(x); z >= Mathf.Abs(x)-radius; z --) {
				radiusCoords.Add (Timber_and_Stone.Coordinate.FromChunkBlock(coordinate.chunk, coordinate.block + new Vector3(x, 0, z)));
			}
		}
		
		List <Timber_and_Stone.Coordinate> remove = new List <Timber_and_Stone.Coordinate>();
		
		for (int i = 0; i < radiusCoords.Count; i ++) {
			
			int blockType = AManager<ChunkManager>.getInstance().GetBlockAt (radiusCoords[i]);
			// Vertical neighbours are read by shifting the chunk y index by +1, +2 and -1 while
			// keeping the same block coordinate.
			int blockUp   = AManager<ChunkManager>.getInstance().GetBlockAt (radiusCoords[i].chunk.x, radiusCoords[i].chunk.y + 1, radiusCoords[i].chunk.z, radiusCoords[i].block.x, radiusCoords[i].block.y, radiusCoords[i].block.z);
			int blockUp2  = AManager<ChunkManager>.getInstance().GetBlockAt (radiusCoords[i].chunk.x, radiusCoords[i].chunk.y + 2, radiusCoords[i].chunk.z, radiusCoords[i].block.x, radiusCoords[i].block.y, radiusCoords[i].block.z);
			int blockDown = AManager<ChunkManager>.getInstance().GetBlockAt (radiusCoords[i].chunk.x, radiusCoords[i].chunk.y - 1, radiusCoords[i].chunk.z, radiusCoords[i].block.x, radiusCoords[i].block.y, radiusCoords[i].block.z);
			
			// Cells whose block is one of three listed types are dropped outright.
			if (blockType == 62 || blockType == 64 || blockType == 98) {
				
				remove.Add (radiusCoords[i]);
				continue;
				
			} else if (blockType == 0) { // if below is not air, go down
				
				// An air cell moves one level down onto a non-air cell below; if the cell below is
				// air as well, it is dropped.
				if (blockDown != 0) {
					radiusCoords[i] = Timber_and_Stone.Coordinate.FromChunkBlock(radiusCoords[i].chunk + Vector3.down, radiusCoords[i].block);
				} else {
					remove.Add (radiusCoords[i]);
					continue;
				}
			}
			
			if (blockUp != 0) { // if above not air, go up	
				// Steps up only when the cell two levels up is air; otherwise the cell is dropped.
				if (blockUp2 == 0) {
					radiusCoords[i] = Timber_and_Stone.Coordinate.FromChunkBlock(radiusCoords[i].chunk + Vector3.up, radiusCoords[i].block);
				} else {
					remove.Add (radiusCoords[i]);
					continue;
				}
			}
		}
		
		// Removals are collected and applied after the loop so the indexed walk stays intact; each
		// Remove deletes the first matching entry.
		foreach (Timber_and_Stone.Coordinate rem in remove) {
			radiusCoords.Remove(rem);
		}
		
		foreach (Timber_and_Stone.Coordinate c in radiusCoords) {
			// Each cell gets a top and four sides, with no bottom face.
			CreateVoxelMesh (c.world - thisPosition, true, true, true, true, true);
		}
		
		mesh.vertices = newVertices.ToArray();
		// Triangles are assigned after vertices because Unity checks triangle indices against the
		// current vertex array.
		mesh.triangles = newTriangles.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	
	}
	
	/// <summary>
	/// Appends one quad per enabled face for a small box at position. Each face adds four vertices
	/// and the triangles (a, a+1, a+2) and (a+2, a+3, a). Every axis spans -0.01 to 0.21 (1-0.79),
	/// so each cell shows a small box near its corner rather than a full cube.
	/// </summary>
	public void CreateVoxelMesh(Vector3 position, bool top, bool front, bool back, bool left, bool right) {
		
		if (top) {
			
			Vector3 p1 = new Vector3(0-0.01f, 1-0.79f, 0-0.01f) + position;
			Vector3 p2 = new Vector3(0-0.01f, 1-0.79f, 1-0.79f) + position;
			Vector3 p3 = new Vector3(1-0.79f, 1-0.79f, 1-0.79f) + position;
			Vector3 p4 = new Vector3(1-0.79f, 1-0.79f, 0-0.01f) + position;
			
			newVertices.Add (p1);
			newVertices.Add (p2);
			newVertices.Add (p3);
			newVertices.Add (p4);
			
			// cnt-4 is the first of the four vertices just added; for the first face cnt is 4,
			// which gives triangles 0,1,2 and 2,3,0.
			int cnt = newVertices.Count;
			
			newTriangles.Add(cnt-4);
			newTriangles.Add(cnt-3);
			newTriangles.Add(cnt-2);
			newTriangles.Add(cnt-2);
			newTriangles.Add(cnt-1);
			newTriangles.Add(cnt-4);		
		}
		
		if (front) {
			
			Vector3 p1 = new Vector3(0-0.01f, 1-0.79f, 0-0.01f) + position;
			Vector3 p2 = new Vector3(1-0.79f, 1-0.79f, 0-0.01f) + position;
			Vector3 p3 = new Vector3(0-0.01f, 0-0.01f, 0-0.01f) + position;
			Vector3 p4 = new Vector3(1-0.79f, 0-0.01f, 0-0.01f) + position;
			
			// The add order differs per face to set the winding, which decides which side of the
			// quad is visible.
			newVertices.Add (p3);
			newVertices.Add (p1);
			newVertices.Add (p2);
			newVertices.Add (p4);
			
			int cnt = newVertices.Count;
			
			newTriangles.Add(cnt-4);
			newTriangles.Add(cnt-3);
			newTriangles.Add(cnt-2);
			newTriangles.Add(cnt-2);
			newTriangles.Add(cnt-1);
			newTriangles.Add(cnt-4);
		}
		
		if (back) {
			
			Vector3 p1 = new Vector3(0-0.01f, 1-0.79f, 1-0.79f) + position;
			Vector3 p2 = new Vector3(1-0.79f, 1-0.79f, 1-0.79f) + position;
			Vector3 p3 = new Vector3(0-0.01f, 0-0.01f, 1-0.79f) + position;
			Vector3 p4 = new Vector3(1-0.79f, 0-0.01f, 1-0.79f) + position;
			
			newVertices.Add (p4);
			newVertices.Add (p2);
			newVertices.Add (p1);
			newVertices.Add (p3);	
			
			int cnt = newVertices.Count;
			
			newTriangles.Add(cnt-4);
			newTriangles.Add(cnt-3);
			newTriangles.Add(cnt-2);
			newTriangles.Add(cnt-2);
			newTriangles.Add(cnt-1);
			newTriangles.Add(cnt-4);		
		}
		
		if (left) {
			
			Vector3 p1 = new Vector3(0-0.01f, 1-0.79f, 0-0.01f) + position;
			Vector3 p2 = new Vector3(0-0.01f, 1-0.79f, 1-0.79f) + position;
			Vector3 p3 = new Vector3(0-0.01f, 0-0.01f, 0-0.01f) + position;
			Vector3 p4 = new Vector3(0-0.01f, 0-0.01f, 1-0.79f) + position;
			
			newVertices.Add (p4);
			newVertices.Add (p2);
			newVertices.Add (p1);
			newVertices.Add (p3);
			
			int cnt = newVertices.Count;
			
			newTriangles.Add(cnt-4);
			newTriangles.Add(cnt-3);
			newTriangles.Add(cnt-2);
			newTriangles.Add(cnt-2);
			newTriangles.Add(cnt-1);
			newTriangles.Add(cnt-4);
		}
		
		if (right) {
			
			Vector3 p1 = new Vector3(1-0.79f, 1-0.79f, 1-0.79f) + position;
			Vector3 p2 = new Vector3(1-0.79f, 1-0.79f, 0-0.01f) + position;
			Vector3 p3 = new Vector3(1-0.79f, 0-0.01f, 1-0.79f) + position;
			Vector3 p4 = new Vector3(1-0.79f, 0-0.01f, 0-0.01f) + position;	
			
			newVertices.Add (p4);
			newVertices.Add (p2);
			newVertices.Add (p1);
			newVertices.Add (p3);
			
			int cnt = newVertices.Count;
			
			newTriangles.Add(cnt-4);
			newTriangles.Add(cnt-3);
			newTriangles.Add(cnt-2);
			newTriangles.Add(cnt-2);
			newTriangles.Add(cnt-1);
			newTriangles.Add(cnt-4);
		}
	}

	public void GUIwindow () {
		
		// If the DesignManager's buildObject renderer is disabled, the post is deselected and
		// nothing is drawn.
		if (!AManager<DesignManager>.getInstance().buildObject.GetComponent<Renderer>().enabled) {
			AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
			return;
		}
		
		GUIManager guiMgr = AManager<GUIManager>.getInstance();
		
		GUI.skin = guiMgr.skin;
		
		Vector3 screenPoint = Camera.main.WorldToViewportPoint(transform.position);
		// The panel sits 20 px right of the post's viewport point; y is flipped because GUI
		// coordinates run downward.
		Rect rect2 = new Rect(Screen.width * screenPoint.x + 20, Screen.height - Screen.height * screenPoint.y, 150, 164 );
		
		// The background box is drawn only when toggleOptions[10] is false.
		if (!AManager<Options>.getInstance().toggleOptions[10]) {
			GUI.Box(rect2, string.Empty, AManager<GUIManager>.getInstance().boxBGStyle);
		}
		
		GUI.Box(rect2, "Guard Position", AManager<GUIManager>.getInstance().windowStyle);
		
		// Sets mouseInGUI while the cursor is over the panel.
		if (rect2.Contains(Event.current.mousePosition)) {
			AManager<GUIManager>.getInstance().mouseInGUI = true;
		}
		
		// Lowers the radius to no less than 1, rebuilds the mesh, and trims the guard count to the
		// cap (int)(radius/0.55), at least 1. For example, radius 2 gives 3.63, so 3 guards;
		// radius 1 gives 1.
		if (GUI.Button(new Rect(rect2.xMin + 87, rect2.yMin + 31, 18, 18), string.Empty, guiMgr.blankButtonStyle)) {
			radius = Mathf.Max (1, radius - 1);
			UpdateRadiusMesh ();
			maxGuards = Mathf.Min(maxGuards, (int)Mathf.Max(((float)radius / 0.55f), 1));
		}
		// Raises the radius to at most 5. The guard count is left alone because the cap only
		// grows. UpdateRadiusMesh still interrupts every current guard.
		if (GUI.Button(new Rect(rect2.xMin + 120, rect2.yMin + 31, 18, 18), string.Empty, guiMgr.blankButtonStyle)) {
			radius = Mathf.Min (radius + 1, 5);
			UpdateRadiusMesh ();
		}
		
		GUI.Label(new Rect(rect2.xMin + 22, rect2.yMin + 32, 160, 24), "Radius:    -  " + radius + "  +", guiMgr.textStyle);
		
		// Keeps the guard count between 1 and the same radius-based cap.
		if (GUI.Button(new Rect(rect2.xMin + 87, rect2.yMin + 55, 18, 18), string.Empty, guiMgr.blankButtonStyle)) {
			maxGuards = Mathf.Max(1, maxGuards - 1);
		}
		if (GUI.Button(new Rect(rect2.xMin + 120, rect2.yMin + 55, 18, 18), string.Empty, guiMgr.blankButtonStyle)) {
			maxGuards = Mathf.Min(maxGuards + 1, (int)Mathf.Max(((float)radius / 0.55f), 1));
		}
		
		GUI.Label(new Rect(rect2.xMin + 22, rect2.yMin + 56, 160, 24), "Allow:      -  " + maxGuards + "  +", guiMgr.textStyle);

		
		allowInfantry = GUI.Toggle(new Rect(rect2.xMin + 36, rect2.yMin + 80, 100, 20), allowInfantry, "Infantry");
		allowArchers = GUI.Toggle(new Rect(rect2.xMin + 36, rect2.yMin + 80 + 20, 100, 20), allowArchers, "Archers");
		
		// Deselects the post, unregisters it from guardPositions and interrupts assigned units
		// before destroying the object.
		if (GUI.Button(new Rect(rect2.xMin + 26, rect2.yMin + 130, 106, 24), "Remove", guiMgr.buttonStyle)) {
			
			AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
			
			AManager<DesignManager>.getInstance().guardPositions.Remove(this);
			
			foreach (Timber_and_Stone.Tasks.WorkGuardPosition w in work) {
				if (w.unit != null) {
					w.unit.interruptTask();
				}
			}
			
			Destroy(this.gameObject);
		}
	}
}
