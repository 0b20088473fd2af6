/*
 * Represents a livestock zone as blocks paired with their chunk coordinates, kept in the parallel
 * blocks and chunks lists it inherits. It saves and restores its transform and those lists as one
 * '/'-separated line. It also draws a screen-space window beside the zone whose button removes the
 * zone: the road flag on its blocks is cleared, it is dropped from the design manager's livestock
 * zones, and its object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class LivestockDesignation : ADesignation, IGUIWindow {
    public LivestockDesignation() : base(){
    }

    /// <summary>
    /// Indexes chunks with the blocks index, so both lists must be the same length, with entry i of
    /// each describing the same block.
    /// </summary>
    public void RemoveDesignation(){
        for(int i = 0; i < blocks.Count; i++){
            AManager<ChunkManager>.getInstance().chunkArray[(int)chunks[i].x, (int)chunks[i].y, (int)chunks[i].z].blocks[(int)blocks[i].x, (int)blocks[i].y, (int)blocks[i].z].isRoad = false;
        }
        AManager<DesignManager>.getInstance().livestockZones.Remove( this.transform );
        Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Format: position x/y/z, scale x/y/z, block count, then one 'x,y,z' field per block followed
    /// by one per chunk, each field ending in '/'.
    /// </summary>
    public string GetLivestockSaveLine(){
        string line = string.Empty;
        line += transform.position.x + "/" + transform.position.y + "/" + transform.position.z + "/";
        line += transform.localScale.x + "/" + transform.localScale.y + "/" + transform.localScale.z + "/";
        line += string.Empty + blocks.Count + "/";
        for(int i = 0; i < blocks.Count; i++){
            line += string.Empty + blocks[i].x + "," + blocks[i].y + "," + blocks[i].z + "/";
        }
        for(int i = 0; i < chunks.Count; i++){
            line += string.Empty + chunks[i].x + "," + chunks[i].y + "," + chunks[i].z + "/";
        }
        return line;
    }

    /// <summary>
    /// Uses the block count for both loops, so with a count of 2, blocks come from fields 7–8 and
    /// chunks from fields 9–10. Entries are appended to whatever the lists already hold, and
    /// coordinates are parsed as int.
    /// </summary>
    public void LoadLivestockLine(string line){
        string[] lineValues = line.Split("/"[0]);
        transform.position = new Vector3(float.Parse(lineValues[0]), float.Parse(lineValues[1]), float.Parse(lineValues[2]));
        transform.localScale = new Vector3(float.Parse(lineValues[3]), float.Parse(lineValues[4]), float.Parse(lineValues[5]));
        int size = int.Parse(lineValues[6]);
        for(int i = 0; i < size; i++){
            string[] blockVectorAsStrings = lineValues[7+i].Split(","[0]);
            blocks.Add(new Vector3(int.Parse(blockVectorAsStrings[0]),int.Parse(blockVectorAsStrings[1]),int.Parse(blockVectorAsStrings[2])));
        }
        for(int i = 0; i < size; i++){
            string[] chunkVectorAsStrings = lineValues[7+size+i].Split(","[0]);
            chunks.Add(new Vector3(int.Parse(chunkVectorAsStrings[0]),int.Parse(chunkVectorAsStrings[1]),int.Parse(chunkVectorAsStrings[2])));
        }
    }

    /// <summary>
    /// Deselects and draws nothing when the build object's renderer is hidden. Otherwise it places
    /// a 300×80 box 20 px right of the zone's viewport position, flipping y because viewport y
    /// grows upward while GUI y grows downward. It flags mouseInGUI when the cursor is over the
    /// box.
    /// </summary>
    public void GUIwindow(){
        if(!AManager<DesignManager>.getInstance().buildObject.GetComponent<Renderer>().enabled){//Checking if GUI should be hiding.
            AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
            return;
        }
        GUIManager guiManager = AManager<GUIManager>.getInstance();
        GUI.skin = guiManager.skin;
        
        Vector3 structureToUI = Camera.main.WorldToViewportPoint(this.transform.position);
        Rect rekt = new Rect(Screen.width * structureToUI.x + 20, Screen.height - Screen.height * structureToUI.y, 300, 80);
        if(rekt.Contains(Event.current.mousePosition)){
            AManager<GUIManager>.getInstance().mouseInGUI = true;
        }
        
        if(!AManager<Options>.getInstance().toggleOptions[10]){
            GUI.Box(rekt, string.Empty, AManager<GUIManager>.getInstance().boxBGStyle);
        }
        GUI.Box(rekt, "Livestock Designation", AManager<GUIManager>.getInstance().windowStyle);
        // The button has no text of its own; the label drawn after it over the same rect supplies
        // the caption. Clicking removes the zone and clears the selection.
        if(GUI.Button(new Rect(rekt.xMin + 46, rekt.yMin + 36, 204, 28),string.Empty,AManager<GUIManager>.getInstance().buttonStyle)){
            this.RemoveDesignation();
            AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
        }
        GUI.Label(new Rect (rekt.xMin + 46, rekt.yMin + 36, 204, 28),"Remove This Designation",AManager<GUIManager>.getInstance().centeredTextStyle);
    }
}
