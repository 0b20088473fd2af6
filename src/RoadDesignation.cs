/*
 * Marks a set of world blocks as a road and gives the player an on-screen window for removing it.
 * The inherited blocks and chunks lists are paired by index, so blocks[i] is a position inside the
 * chunk at chunks[i]. UpdateWorldRoads copies border blocks into edgeCoordinates and the
 * DesignManager's edgeRoads, and RemoveRoad takes those same entries back out. GetRoadSaveLine
 * writes the exact format that LoadRoadSaveLine parses.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;


public class RoadDesignation : ADesignation, IGUIWindow {

	public List<Coordinate> edgeCoordinates;
	public List<Coordinate> hallCoordinates;

	public RoadDesignation() {
	}


	public void Awake ()
	{
		edgeCoordinates = new List<Coordinate>();
	}


    /// <summary>
    /// Destroy this designation from the world.
    /// </summary>
    public void RemoveRoad()
    {
        // Clears isRoad on each block by looking it up through its paired chunk; the loop runs to
        // blocks.Count, so chunks must be at least as long.
        for (int i = 0; i < blocks.Count; i++)
        {
            AManager<ChunkManager>.getInstance().chunkArray[(int)chunks[i].x, (int)chunks[i].y, (int)chunks[i].z].blocks[(int)blocks[i].x, (int)blocks[i].y, (int)blocks[i].z].isRoad = false;
        }
			foreach(Coordinate coord in edgeCoordinates) {
				AManager<DesignManager>.getInstance().edgeRoads.Remove(coord);
			}
        // ParseAllRoads runs only after this road's blocks, edge entries and zone entry are gone,
        // and the GameObject is destroyed last.
        AManager<DesignManager>.getInstance().roadZones.Remove(transform);
        AManager<DesignManager>.getInstance().ParseAllRoads();
        Destroy(this.gameObject);
    }



    /// <summary>
    /// Records the blocks of this road that lie on the world's edges and flags the matching edge roads.
    /// </summary>
    public void UpdateWorldRoads()
    {
        // Each test pairs an outermost chunk with an outermost block index, 0 on the low side and
        // 31 on the high side. In a world 8 chunks wide, a block is east only at chunk x 7, block
        // x 31. A corner block passes two tests and is added to both lists twice. The edge flags
        // are only set true here, never cleared.
        for (int i = 0; i < chunks.Count; i++)
        {
            if (chunks[i].x == 0)
            {
                if (blocks[i].x == 0) {
					edgeCoordinates.Add(Coordinate.FromChunkBlock(chunks[i], blocks[i]));
					AManager<DesignManager>.getInstance().edgeRoads.Add(Coordinate.FromChunkBlock(chunks[i], blocks[i]));
					AManager<DesignManager>.getInstance().edgeRoadWest = true;
				}
            }

            if (chunks[i].x == AManager<ChunkManager>.getInstance().worldSize.x - 1)
            {
                if (blocks[i].x == 31){
					edgeCoordinates.Add(Coordinate.FromChunkBlock(chunks[i], blocks[i]));
                    AManager<DesignManager>.getInstance().edgeRoads.Add(Coordinate.FromChunkBlock(chunks[i], blocks[i]));
					AManager<DesignManager>.getInstance().edgeRoadEast = true;
				}
            }

            if (chunks[i].z == 0)
            {
                if (blocks[i].z == 0) {
					edgeCoordinates.Add(Coordinate.FromChunkBlock(chunks[i], blocks[i]));
					AManager<DesignManager>.getInstance().edgeRoads.Add(Coordinate.FromChunkBlock(chunks[i], blocks[i]));
					AManager<DesignManager>.getInstance().edgeRoadSouth = true;
				}
            }

            if (chunks[i].z == AManager<ChunkManager>.getInstance().worldSize.z - 1)
            {
                if (blocks[i].z == 31){
					edgeCoordinates.Add(Coordinate.FromChunkBlock(chunks[i], blocks[i]));
                    AManager<DesignManager>.getInstance().edgeRoads.Add(Coordinate.FromChunkBlock(chunks[i], blocks[i]));
					AManager<DesignManager>.getInstance().edgeRoadNorth = true;
				}
            }
        }

    }

    /// <summary>
    /// Gets the road save line. Saves the position, then the scale, then all chunk and block data.
    /// </summary>
    /// <returns>The road save line.</returns>
    public string GetRoadSaveLine()
    {
        // Layout: position, scale, block count, then one x,y,z entry per block, then one per
        // chunk, each field ending in '/'. With two blocks, fields 7 and 8 hold blocks and fields
        // 9 and 10 hold chunks.
        string saveLine = string.Empty;
        saveLine += transform.position.x + "/" + transform.position.y + "/" + transform.position.z + "/";
        saveLine += transform.localScale.x + "/" + transform.localScale.y + "/" + transform.localScale.z + "/";

        // Only the block count is written, and the loader reads that many chunk entries too, so
        // both lists must be the same length.
        saveLine += string.Empty + blocks.Count + "/";

        for (int i = 0; i < blocks.Count; i++)
        {
            saveLine += string.Empty + blocks[i].x + "," + blocks[i].y + "," + blocks[i].z + "/";
        }
        for (int i = 0; i < chunks.Count; i++)
        {
            saveLine += string.Empty + chunks[i].x + "," + chunks[i].y + "," + chunks[i].z + "/";
        }

        return saveLine;
    }

    /// <summary>
    /// Loads a road save line, then rebuilds the blocklists
    /// </summary>
    /// <param name="line">Line.</param>
    public void LoadRoadSaveLine(string line)
    {
        string[] vars = line.Split("/"[0]);

        transform.position = new Vector3(float.Parse(vars[0]), float.Parse(vars[1]), float.Parse(vars[2]));
        transform.localScale = new Vector3(float.Parse(vars[3]), float.Parse(vars[4]), float.Parse(vars[5]));

        int length = int.Parse(vars[6]);
        // Entries are appended to whatever blocks and chunks already hold. edgeCoordinates is not
        // rebuilt here.
        for (int i = 0; i < length; i++)
        {
            string[] block = vars[7 + i].Split(","[0]);
            blocks.Add(new Vector3(int.Parse(block[0]), int.Parse(block[1]), int.Parse(block[2])));
        }
        for (int i = 0; i < length; i++)
        {
            // Chunk fields start right after the block fields, at 7 plus the block count.
            string[] chunk = vars[7 + length + i].Split(","[0]);
            chunks.Add(new Vector3(int.Parse(chunk[0]), int.Parse(chunk[1]), int.Parse(chunk[2])));
        }
    }

		public void GUIwindow() {
			// While the build object's renderer is off, the selection is dropped and nothing is
			// drawn.
			if(!AManager<DesignManager>.getInstance().buildObject.GetComponent<Renderer>().enabled) {
				AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
				return;
			}

			GUIManager guiManager = AManager<GUIManager>.getInstance();
			GUI.skin = guiManager.skin;
			Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);
			// The window sits 20 pixels right of the road's screen point. Viewport y is flipped
			// because GUI coordinates start at the top of the screen.
			Rect rect = new Rect((Screen.width * pos.x) + 20, Screen.height - (Screen.height * pos.y), 300, 80);
			// Only sets mouseInGUI while the cursor is inside the window; this method never clears
			// it.
			if(rect.Contains(Event.current.mousePosition)) {
				AManager<GUIManager>.getInstance().mouseInGUI = true;
			}
			if(!AManager<Options>.getInstance().toggleOptions[(int)Options.eToggles.hideWindowBG])
				GUI.Box(rect, string.Empty, AManager<GUIManager>.getInstance().boxBGStyle);
			GUI.Box(rect, "Road Designation", AManager<GUIManager>.getInstance().windowStyle);
			// The button has no text; the label drawn afterwards over the same rectangle supplies
			// centered text. The selection is cleared after removal because this road's GameObject
			// has been destroyed.
			if(GUI.Button(new Rect(rect.xMin + 56, rect.yMin + 36, 184, 28), string.Empty, AManager<GUIManager>.getInstance().buttonStyle)) {
				RemoveRoad();
				AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
			}
			GUI.Label(new Rect(rect.xMin + 56, rect.yMin + 36, 184, 28), "Remove This Road", AManager<GUIManager>.getInstance().centeredTextStyle);
		}
}
