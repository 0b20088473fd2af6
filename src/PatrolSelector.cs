/*
 * Acts as the marker for one point of a patrol route. While the marker is unplaced, Update runs
 * CheckPlacement each frame. That check reads the blocks at and under the marker, tints it red or
 * blue and sets canPlace. Once placed, OnGUI draws the marker's 1-based index above it while its
 * line is visible. GUIwindow draws a panel that steps between the route's points, edits the
 * route's worker count, unit types and loop mode, and can remove the route or restart designing
 * it. PatrolRoute.AddPatrolPoint supplies route and index.
 */
using Timber_and_Stone;
using UnityEngine;

public class PatrolSelector : MonoBehaviour, IGUIWindow {
    #region Members
    /// <summary>
    /// Holds the result of the last CheckPlacement, and lets CheckPlacement repaint blue only when
    /// a refused spot becomes allowed.
    /// </summary>
    public bool canPlace;
    /// <summary>
    /// While this is false, Update keeps re-checking placement; while it is true, OnGUI may draw
    /// the index label.
    /// </summary>
    public bool placed;

    /// <summary>
    /// Holds the block coordinate found by the last CheckPlacement; AddPatrolPoint copies it into
    /// the route's point.
    /// </summary>
    public Coordinate position;
    public Timber_and_Stone.PatrolRoute route;

    /// <summary>
    /// Holds the 1-based place in route.patrolPoints; the arrow buttons in GUIwindow subtract from
    /// it on that basis.
    /// </summary>
    public int index;

    /// <summary>
    /// Points to the object whose FlatLineRenderer draws the path to the next point; OnGUI also
    /// checks its renderer before drawing the label.
    /// </summary>
    public Transform line;
    #endregion

    #region Methods
    /// <summary>
    /// Tints blue only when asked; the cone animation is crossfaded in either way.
    /// </summary>
    public void Init(bool blue) {
        if(blue)
            RenderBlue();

        animation.CrossFade("cone");
    }

    public void RenderBlue() {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach(Renderer rend in renderers)
            rend.material = AManager<DesignManager>.getInstance().highlightTextureBlue;

        // Runs after the loop, so the line ends with the guard material even if the loop also
        // reached it.
        line.GetComponent<Renderer>().material = AManager<DesignManager>.getInstance().guardTexture;
    }

    public void RenderRed() {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach(Renderer rend in renderers)
            rend.material = AManager<DesignManager>.getInstance().highlightTextureRed;
    }

    private void Update() {
        if(!placed)
            CheckPlacement();
    }

    #region Placement Check
    public void CheckPlacement() {
        position = Coordinate.FromWorld(this.transform.position);

        // The first read takes the block one step down, the second the block at the marker itself.
        int blockUnder = AManager<ChunkManager>.getInstance().GetBlockAtPosition(position.chunk, position.block, Vector3.down);
        int blockHere = AManager<ChunkManager>.getInstance().GetBlockAtPosition(position.chunk, position.block, Vector3.zero);

        if(blockUnder < 1 || blockHere < 0) {
            RenderRed();
            canPlace = false;
            return;
        }

        if(blockUnder == 63 || blockUnder == 64) {
            RenderRed();
            canPlace = false;
            return;
        }

        // Neither the marker's block nor the one below it may already be designated for work.
        if(AManager<DesignManager>.getInstance().isBlockDesignatedForWork(position) || AManager<DesignManager>.getInstance().isBlockDesignatedForWork(position + new Vector3i(0, -1, 0))) {
            RenderRed();
            canPlace = false;
            return;
        }

        // Blue is applied only on the change from refused to allowed, so a spot that stays valid
        // does not reassign materials every frame, while a refused spot repaints red each time.
        if(!canPlace) {
            RenderBlue();
            canPlace = true;
        }
    }
    #endregion

    private void OnGUI() {
        if(!placed || !line.GetComponent<Renderer>().enabled)
            return;

        // Viewport coordinates run 0 to 1 with y pointing up, so the rect scales by screen size
        // and flips y for GUI space; the -15 centres the 30x30 label. Example: viewport (0.5,
        // 0.25) on 800x600 gives x 385 and y 600 - 150 - 15 = 435.
        Vector3 screenPosition = Camera.main.WorldToViewportPoint(this.transform.position + new Vector3(0, 0.7f, 0));
        GUI.Label(new Rect(Screen.width * screenPosition.x - 15.0f,
						   Screen.height - Screen.height * screenPosition.y - 15.0f,
						   30, 30 ),
				  "" + index, AManager<GUIManager>.getInstance().largeCenteredTextStyle);
    }

    public void GUIwindow() {
        // When the design manager's build object is not rendered, the selection is dropped and no
        // panel is drawn.
        if(!AManager<DesignManager>.getInstance().buildObject.GetComponent<Renderer>().enabled) {
            AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
            return;
        }

        GUIManager guimanager = AManager<GUIManager>.getInstance();
        GUI.skin = guimanager.skin;

        Vector3 screenPosition = Camera.main.WorldToViewportPoint(this.transform.position);
        // The window is 360 by 132 pixels, placed 20 pixels to the right of the marker's screen
        // point with its top at the marker's screen height.
        Rect windowRect = new Rect(Screen.width * screenPosition.x + 20.0f,
                                   Screen.height - Screen.height * screenPosition.y,
                                   360, 3*44);

        if(!AManager<Options>.getInstance().toggleOptions[10])
            GUI.Box(windowRect, "", AManager<GUIManager>.getInstance().boxBGStyle);

        GUI.Box(windowRect, "Patrol Route  (Point " + index + " of " + route.patrolPoints.Count + ")", AManager<GUIManager>.getInstance().windowStyle);
        if(windowRect.Contains(Event.current.mousePosition))
            AManager<GUIManager>.getInstance().mouseInGUI = true;

        // Because index is 1-based, the previous point sits at index-2, and point 1 wraps to the
        // last point. Example: index 3 of 5 selects patrolPoints[1], and index 1 selects
        // patrolPoints[4].
        if(GUI.Button(new Rect(windowRect.xMin + 8, windowRect.yMin + 28, 32, 24), "<", guimanager.buttonStyle)) {
            if(index > 1)
                AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = route.patrolPoints[index-2].markerObj.GetComponent<MonoBehaviour>();
            else
                AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = route.patrolPoints[route.patrolPoints.Count-1].markerObj.GetComponent<MonoBehaviour>();
        }

        // The next point sits at patrolPoints[index]; the last point wraps to patrolPoints[0].
        // Example: index 5 of 5 selects patrolPoints[0].
        if(GUI.Button(new Rect(windowRect.xMax - 8 - 32, windowRect.yMin + 28, 32, 24), ">", guimanager.buttonStyle))  {
			if (index < route.patrolPoints.Count)
                AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = route.patrolPoints[index].markerObj.GetComponent<MonoBehaviour>();
            else
                AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = route.patrolPoints[0].markerObj.GetComponent<MonoBehaviour>();
        }


        // Number of people
        if(GUI.Button(new Rect(windowRect.xMin + 117, windowRect.yMin + 31, 18, 18), "", guimanager.blankButtonStyle)) {
            // Keeps the worker count between 1 and 8; the maxWorkers setter adds or trims
            // WorkPatrolRoute slots, interrupting the unit of any slot it removes.
            route.maxWorkers = Mathf.Max(1, route.maxWorkers-1);
        }
        if(GUI.Button(new Rect(windowRect.xMin + 150, windowRect.yMin + 31, 18, 18), "", guimanager.blankButtonStyle)) {
            route.maxWorkers = Mathf.Min(route.maxWorkers + 1, 8);
        }
        GUI.Label(new Rect(windowRect.xMin + 56, windowRect.yMin + 32, 160, 24), "Allow:     -  " + (route.maxWorkers) + "  +", guimanager.textStyle);

        // Allow Infantry/Archers
        route.allowInfantry = GUI.Toggle(new Rect(windowRect.xMin + 64, windowRect.yMin + 32 + 20, 100, 20), route.allowInfantry, "Infantry");
        route.allowArchers = GUI.Toggle(new Rect(windowRect.xMin + 64, windowRect.yMin + 32 + 40, 100, 20), route.allowArchers, "Archers");

        
        // Captured so that paths are recomputed only when the loop mode actually changes, since
        // UpdatePaths runs a pathfind for every point.
        bool oldVal = route.loop;

        // Loop or Ping-Pong route
        GUI.Label(new Rect(windowRect.xMin + 204, windowRect.yMin + 32, 48, 24), "Route:", guimanager.textStyle);
        route.loop = GUI.Toggle(new Rect(windowRect.xMin + 212, windowRect.yMin + 32 + 20, 100, 20), route.loop, "Loop");
        // The two toggles act as a pair: the second shows the inverse of loop and writes back its
        // inverse, so clicking either one flips loop.
        route.loop = !GUI.Toggle(new Rect(windowRect.xMin + 212, windowRect.yMin + 32 + 40, 100, 20), !route.loop, "Ping-pong");

        if(oldVal != route.loop) {
            route.UpdatePaths();
        }


        if(GUI.Button(new Rect(windowRect.xMin + 18, windowRect.yMin + 32 + 65, 156, 24), "Remove Route", guimanager.buttonStyle)) {
            // The selection is cleared before RemoveRoute destroys every marker, this one
            // included.
            AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
            route.RemoveRoute();
        }

        if(GUI.Button(new Rect(windowRect.xMax - 18 - 156, windowRect.yMin + 32 + 65, 156, 24), "Edit Route", guimanager.buttonStyle)) {
            // Editing clears the selection, puts the controller into patrol designing, and hands
            // it this route so new points join it.
            AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;

            AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.PATROL;
            AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().StartDesigning();

            AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().patrolroute = route;
            AManager<DesignManager>.getInstance().ShowDesignations();
        }
    }
    #endregion
}
