/*
 * Draws a small in-game context menu with one row that shows or hides designations and two rows
 * for camera modes. Start must run before OnGUI, because it caches the GUI manager and player
 * controller and sets the state to "closed". Other code opens the menu by changing contextState
 * and setting windowPos. Each choice performs its action and closes the menu, and a left click
 * that lands outside any GUI area also closes it.
 */
using UnityEngine;

public class ContextWindow : MonoBehaviour {
	
	public Vector2 windowPos;
	/// <summary>
	/// Only the exact value "closed" hides the window; any other string shows it.
	/// </summary>
	public string contextState;
	
	private GUIManager guiMgr;
	private ControlPlayer controller;
	
	private bool renderLeft;
	
	public void Start(){
		guiMgr = AManager<GUIManager>.getInstance();
		controller = guiMgr.controllerObj.GetComponent<ControlPlayer>();
		
		contextState = "closed";
		
	}
	
	public void OnGUI(){
		if(guiMgr.inGame){
			RenderWindow();
		}
	}
	
	public void RenderWindow(){
		
		if(contextState == "closed"){
			return;
		}
		
		// Keeps x at most Screen.width - 174; on a 1024-wide screen, for example, an x of 900
		// becomes 850.
		if(windowPos.x + 87*2 > Screen.width){
			windowPos.x = Screen.width - 87*2;
		}
		
		// The same clamp applied vertically keeps y at most Screen.height - 404.
		if(windowPos.y + 101*4 > Screen.height){
			windowPos.y = Screen.height - 101*4;
		}
		
		if(windowPos.x + 87*2 + 148 > Screen.width){
			renderLeft = true;
		}
		
		Rect windowRect = new Rect(windowPos.x,windowPos.y,87*2+38,19*4);
		
		// While option index 10 is off, a background box is drawn under the context box.
		if(!AManager<Options>.getInstance().toggleOptions[10]){
			GUI.Box(windowRect,"",guiMgr.boxBGStyle);
		}
		GUI.Box(windowRect,"",guiMgr.contextBoxStyle);
		
		// Marking the mouse as over GUI stops the outside-click check at the end from closing the
		// menu.
		if(windowRect.Contains(Event.current.mousePosition)){
			guiMgr.mouseInGUI = true;
		}
		
		// The designation row toggles, with its label and action chosen by whether the mine
		// object's renderer is enabled right now.
		if(AManager<DesignManager>.getInstance().mineObject.renderer.enabled){
			if(GUI.Button(new Rect(windowRect.xMin+4,windowRect.yMin+6,windowRect.width-8, 18),"", guiMgr.rightClickButtonStyle)){
				AManager<DesignManager>.getInstance().contextDesignToggle = false;
				AManager<DesignManager>.getInstance().HideDesignations();
				
				contextState = "closed";
			}
			guiMgr.DrawLargeTextLeft(new Rect(windowRect.xMin+6,windowRect.yMin+6,windowRect.width - 8, 18), "Hide Designations");
		}else{
			if(GUI.Button(new Rect(windowRect.xMin+4,windowRect.yMin+6,windowRect.width-8, 18),"", guiMgr.rightClickButtonStyle)){
				AManager<DesignManager>.getInstance().contextDesignToggle = true;
				AManager<DesignManager>.getInstance().ShowDesignations();
				
				contextState = "closed";
			}
			guiMgr.DrawLargeTextLeft(new Rect(windowRect.xMin+6,windowRect.yMin+6,windowRect.width - 8, 18), "Show Designations");
		}
		
		
		GUI.color = Color.black;
		GUI.Label(new Rect(windowRect.xMin,windowRect.yMin+22,windowRect.width,16), "___________________",guiMgr.lineStyle);
		GUI.color = Color.white;
		
		// The highlight goes behind the row that matches the current mode; both rows call
		// SwitchCamera, so clicking either one flips the mode.
		if(controller.fullCameraControl){
			GUI.Box(new Rect(windowRect.xMin+4,windowRect.yMin+52-1,windowRect.width-8, 18), "", guiMgr.selectedBoxStyle);
		}else{
			GUI.Box(new Rect(windowRect.xMin+4,windowRect.yMin+32-1,windowRect.width-8, 18), "", guiMgr.selectedBoxStyle);		
		}
		
		if(GUI.Button(new Rect(windowRect.xMin+4,windowRect.yMin+32,windowRect.width-8, 18),"", guiMgr.rightClickButtonStyle)){
			controller.SwitchCamera();
			contextState = "closed";
		}
		
		if(GUI.Button(new Rect(windowRect.xMin+4,windowRect.yMin+52,windowRect.width-8, 18),"", guiMgr.rightClickButtonStyle)){
			controller.SwitchCamera();
			contextState = "closed";
		}
		guiMgr.DrawLargeTextLeft(new Rect(windowRect.xMin+6,windowRect.yMin+32,windowRect.width - 8, 18), "Camera: Fixed RTS");
		guiMgr.DrawLargeTextLeft(new Rect(windowRect.xMin+6,windowRect.yMin+52,windowRect.width - 8, 18), "Camera: Full Control");
		
		if(Input.GetMouseButtonDown(0) && !guiMgr.mouseInGUI){
			contextState = "closed";
		}
	}
}
