/*
 * Draws the patrol-route creation window each GUI pass and reacts to its three buttons. Restart
 * clears the route and starts patrol designing again, Done ends designing and adds the route to
 * the design manager's patrol list, and Cancel removes the route and ends designing. Done and
 * Cancel also reset militaryMenu to 0.
 */
using System;
using System.Linq;
using UnityEngine;
using Timber_and_Stone;

public partial class GUIManager : AManager<GUIManager> // Used for GUI / HUD
{
    public void PatrolWindow(PatrolRoute route)
    {
        // The 400-wide window is centred horizontally, so on a 1920-wide screen x = 960 - 200 =
        // 760.
        Rect windowPos = new Rect(Screen.width / 2 - 200, 98, 400, 102);
        
        if(!Options.getInstance().toggleOptions[0x0A]) GUI.Box(windowPos, string.Empty, boxBGStyle);
        
        GUI.Box(windowPos, "Creating Patrol Route", windowStyle);

        GUI.Label(new Rect(windowPos.xMin + 12, windowPos.yMin + 32, windowPos.width - 24, 24), "Right Click to remove previous point.", centeredTextStyle);
        
        if (GUI.Button(new Rect(windowPos.xMin + 12, windowPos.yMax - 32, 118, 24), "Restart", buttonStyle))
        {
            // Restart clears the existing points before switching the controller back into patrol
            // design mode.
            route.RemoveRoute();
            
            WorldManager.getInstance().controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.PATROL;
            WorldManager.getInstance().controllerObj.GetComponent<ControlPlayer>().StartDesigning();
        }

        if (GUI.Button(new Rect(windowPos.xMin + 142, windowPos.yMax- 32, 118, 24), "Done", buttonStyle))
        {
            WorldManager.getInstance().controllerObj.GetComponent<ControlPlayer>().CancelDesigning(false);
            
            militaryMenu = 0;
            
            // The route is stored only on Done; Cancel and Restart remove it instead.
            DesignManager.getInstance().patrolRoutes.Add(route);
        }

        if (GUI.Button(new Rect(windowPos.xMin + 272, windowPos.yMax - 32, 118, 24), "Cancel", buttonStyle))
        {
            route.RemoveRoute();
            
            militaryMenu = 0;
            
            WorldManager.getInstance().controllerObj.GetComponent<ControlPlayer>().CancelDesigning(true);
        }

        // Sets the shared mouseInGUI flag while the cursor is inside the window; it is never
        // cleared here.
        if (windowPos.Contains(Event.current.mousePosition)) mouseInGUI = true;
    }

    public void GuardWindow(Transform patrolUnit)
    {
        
    }
}
