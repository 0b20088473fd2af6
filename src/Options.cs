/*
 * Keeps the player's settings and answers each frame's input queries for bound actions. Each
 * action has an index into the parallel keys and modifiers arrays, and each Get...Key method tests
 * that pair against Unity's Input. Every query returns false while GUIManager is remapping a key,
 * a state that Update copies into keyMapping each frame. The toggleOptions flags drive
 * ChangeLighting, ChangeShadows and ChangeAmbientOcclusion, which push them into the materials,
 * the cameras and the TimeManager's lights. SaveConfig and LoadConfig write and read a text file
 * with one value per line in one fixed order, so the two must change together; LoadConfig ends by
 * reapplying the rendering toggles.
 */
using UnityEngine;
using System.IO;
using System.Globalization;
using System;

public class Options : AManager<Options>
{
    /// <summary>
    /// Bound key per action, by index: 0 pause, 1 unit info, 2 profession, 3 equipment, 4
    /// preferences, 5 halt, 6 idle, 7 and 8 tab forward and back, 9 to 12 camera forward, back,
    /// left and right, 13 and 14 zoom in and out, 15 and 16 rotate left and right, 17 depth down,
    /// 18 depth up, 19 menu, 20 cancel, 21 structure rotate, 22 grid toggle, 23 hover info. Setting
    /// an entry to KeyCode.None makes that action's query return false.
    /// </summary>
    public KeyCode[] keys;
    /// <summary>
    /// Modifier for the key at the same index. KeyCode.None means the action needs no modifier held
    /// (for the hold-style camera and hover queries, no Ctrl or Alt). SaveConfig and LoadConfig
    /// index this array with keys.Length, so it needs at least as many entries as keys.
    /// </summary>
    public KeyCode[] modifiers;
    public string[] actions;

    /// <summary>
    /// True while GUIManager's keyboardMapIndex is above -1. Every Get...Key query then returns
    /// false, which keeps the key being captured for a new binding from also triggering its action.
    /// </summary>
    public bool keyMapping = false;
    
    /// <summary>
    /// Must match whether terrain_textures currently holds gridTexture as _OutlineTex, because
    /// ToggleGrid picks the next state from this flag and not from the material.
    /// </summary>
    public bool showGrid = false;
    
    /// <summary>
    /// In this code these values are only written and read by SaveConfig and LoadConfig, as
    /// invariant-culture floats in this order.
    /// </summary>
    public float scrollSpeed;
    public float zoomSpeed;
    public float rotateSpeed;
    public float musicVolume;
    public float soundfxVolume;
    public float drawDistance;
    
    public Material textures;
    public Material terrain_textures;
    
	/// <summary>
	/// cameraMain gets both the rendering path and ambient occlusion; cameraFP gets only ambient
	/// occlusion.
	/// </summary>
	public Transform cameraMain;
	public Transform cameraFP;
    
    /// <summary>
    /// Indexed flags: 4 run in background (applied by LoadConfig), 6 vertex lighting, 7 shadows, 8
    /// soft rather than hard shadows, 9 ambient occlusion, 10 as eToggles. Each is saved on its own
    /// line as True or False, which bool.Parse reads back.
    /// </summary>
    public bool[] toggleOptions;

    /// <summary>
    /// Indices into toggleOptions; 10 is "Transparent backgrounds for GUI windows", which hides
    /// the background box drawn under a window.
    /// </summary>
    public enum eToggles { hideWindowBG = 10 }
    /// <summary>
    /// Same value as eToggles.hideWindowBG, so either name indexes toggleOptions[10].
    /// </summary>
    public enum OptionTypes { TransparentWindows = 10 }
    
    /// <summary>
    /// Read from the file by LoadConfig and saved as it stands; full screen is requested as its
    /// inverse.
    /// </summary>
    public bool windowedMode;

    /// <summary>
    /// ChangeLighting puts one of these on both materials: the vertex shader when toggleOptions[6]
    /// is on, the pixel shader otherwise.
    /// </summary>
    public Shader shader_VertexLighting;
    public Shader shader_PixelLighting;
    
    public Texture2D gridTexture;
    
    void Start()
    {
        
    }
    
    /// <summary>
    /// Branches on showGrid before flipping it. With showGrid false, gridTexture is applied and the
    /// flag becomes true; a second call clears the outline and sets it back to false.
    /// </summary>
    public void ToggleGrid()
    {
        if (showGrid)
        {
            terrain_textures.SetTexture("_OutlineTex", null);
        }
        else
        {
            terrain_textures.SetTexture("_OutlineTex", gridTexture);
        }
        showGrid = !showGrid;
    }
    
    public void ChangeLighting()
    {
        // Vertex-lit mode forces shadows (7) and ambient occlusion (9) off, then reapplies both so
        // the lights and cameras match the cleared flags. The per-pixel branch leaves 7 and 9 as
        // they are and doesn't reapply them.
        if (toggleOptions[6] == true)
        {
            textures.shader = shader_VertexLighting;
            terrain_textures.shader = shader_VertexLighting;
            
            cameraMain.camera.renderingPath = RenderingPath.VertexLit;
            
            toggleOptions[7] = false;
            toggleOptions[9] = false;
            ChangeShadows();
            ChangeAmbientOcclusion();
        }
        else
        {
            textures.shader = shader_PixelLighting;
            terrain_textures.shader = shader_PixelLighting;
            
            // Only the main camera's rendering path is switched back to Forward.
            cameraMain.camera.renderingPath = RenderingPath.Forward;
        }
    }
    
    public void ChangeShadows()
    {
        // The sun and the moon always get the same shadow mode.
        Transform sunlight = AManager<TimeManager>.getInstance().sunLight;
        Transform moonlight = AManager<TimeManager>.getInstance().moonLight;
        
        // Flag 7 gates shadows, and flag 8 only chooses soft over hard when 7 is on. For example,
        // 7 false with 8 true gives None.
        if (toggleOptions[7] == true)
        {
            if (toggleOptions[8] == true)
            {
                sunlight.light.shadows = LightShadows.Soft;
                moonlight.light.shadows = LightShadows.Soft;
            }
            else
            {
                sunlight.light.shadows = LightShadows.Hard;
                moonlight.light.shadows = LightShadows.Hard;
            }
        }
        else
        {
            sunlight.light.shadows = LightShadows.None;
            moonlight.light.shadows = LightShadows.None;
        }
    }
    
    public void ChangeAmbientOcclusion()
    {
        // Both cameras follow the same flag 9.
        cameraMain.GetComponent<SSAOEffectDepthCutoff>().enabled = toggleOptions[9];
        cameraFP.GetComponent<SSAOEffectDepthCutoff>().enabled = toggleOptions[9];
    }
    
    /// <summary>
    /// True if Ctrl, Alt or Shift on either side is held. The anyKey test returns early when
    /// nothing is pressed, skipping the six key lookups.
    /// </summary>
    public bool ModifierKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.LeftShift)
            || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.RightShift))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    void Update()
    {
        // Refreshed every frame so the Get...Key queries see the current remapping state.
        keyMapping = AManager<GUIManager>.getInstance().keyboardMapIndex > -1;
    }
    
    /// <summary>
    /// Press-style test, shared by most queries below. With no modifier bound, it is true on the
    /// frame keys[0] goes down while no Ctrl, Alt or Shift is held, so a Ctrl chord doesn't also
    /// fire the plain binding. With a modifier bound, it is true on the frame the key goes down
    /// while that modifier is held. Example: keys[0] Space with modifiers[0] None fires on Space
    /// alone, not on Shift+Space.
    /// </summary>
    public bool GetPauseKey()
    {
        if (!Input.anyKey)
            return false;
        
        // An unbound action or an active remap returns false before any key is tested.
        if (keys[0] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[0] == KeyCode.None && Input.GetKeyDown(keys[0]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[0]) && Input.GetKey(modifiers[0]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 1, same press-style test as GetPauseKey.
    /// </summary>
    public bool GetUnitInfoKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[1] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[1] == KeyCode.None && Input.GetKeyDown(keys[1]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[1]) && Input.GetKey(modifiers[1]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 2, press-style.
    /// </summary>
    public bool GetUnitProfessionKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[2] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[2] == KeyCode.None && Input.GetKeyDown(keys[2]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[2]) && Input.GetKey(modifiers[2]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 3, press-style.
    /// </summary>
    public bool GetUnitEquipmentKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[3] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[3] == KeyCode.None && Input.GetKeyDown(keys[3]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[3]) && Input.GetKey(modifiers[3]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 4, press-style.
    /// </summary>
    public bool GetUnitPreferencesKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[4] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[4] == KeyCode.None && Input.GetKeyDown(keys[4]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[4]) && Input.GetKey(modifiers[4]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 5, press-style.
    /// </summary>
    public bool GetUnitHaltKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[5] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[5] == KeyCode.None && Input.GetKeyDown(keys[5]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[5]) && Input.GetKey(modifiers[5]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 6, press-style.
    /// </summary>
    public bool GetUnitIdleKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[6] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[6] == KeyCode.None && Input.GetKeyDown(keys[6]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[6]) && Input.GetKey(modifiers[6]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 7, press-style like GetPauseKey.
    /// </summary>
    public bool GetTabForwardKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (!Input.anyKey)
            return false;
        
        if (keys[7] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[7] == KeyCode.None && Input.GetKeyDown(keys[7]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[7]) && Input.GetKey(modifiers[7]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 8, press-style.
    /// </summary>
    public bool GetTabBackwardKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[8] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[8] == KeyCode.None && Input.GetKeyDown(keys[8]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[8]) && Input.GetKey(modifiers[8]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Hold-style test. With no modifier bound, it is true on every frame keys[9] is held unless
    /// Ctrl or Alt is down. Shift is not checked, so Shift plus the key still moves. With a
    /// modifier bound it uses GetKeyDown, so it is true only on the press frame, not while the key
    /// is held.
    /// </summary>
    public bool GetCameraForwardKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[9] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[9] == KeyCode.None && Input.GetKey(keys[9])
            && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)
            && !Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.RightAlt))
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[9]) && Input.GetKey(modifiers[9]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 10, same hold-style test as GetCameraForwardKey.
    /// </summary>
    public bool GetCameraBackwardKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[10] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[10] == KeyCode.None && Input.GetKey(keys[10])
            && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)
            && !Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.RightAlt))
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[10]) && Input.GetKey(modifiers[10]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 11, same hold-style test as GetCameraForwardKey.
    /// </summary>
    public bool GetCameraLeftKey()
    {
        if (keys[11] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[11] == KeyCode.None && Input.GetKey(keys[11])
            && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)
            && !Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.RightAlt))
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[11]) && Input.GetKey(modifiers[11]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 12, same hold-style test as GetCameraForwardKey.
    /// </summary>
    public bool GetCameraRightKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[12] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[12] == KeyCode.None && Input.GetKey(keys[12])
            && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)
            && !Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.RightAlt))
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[12]) && Input.GetKey(modifiers[12]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Hold-style like camera movement, but the no-modifier case uses ModifierKey, so Shift also
    /// blocks it.
    /// </summary>
    public bool GetCameraZoomInKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[13] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[13] == KeyCode.None && Input.GetKey(keys[13]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[13]) && Input.GetKey(modifiers[13]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 14, hold-style like GetCameraZoomInKey.
    /// </summary>
    public bool GetCameraZoomOutKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[14] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[14] == KeyCode.None && Input.GetKey(keys[14]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[14]) && Input.GetKey(modifiers[14]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 15, hold-style like GetCameraZoomInKey.
    /// </summary>
    public bool GetCameraRotateLeftKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[15] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[15] == KeyCode.None && Input.GetKey(keys[15]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[15]) && Input.GetKey(modifiers[15]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 16, hold-style like GetCameraZoomInKey.
    /// </summary>
    public bool GetCameraRotateRightKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[16] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[16] == KeyCode.None && Input.GetKey(keys[16]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[16]) && Input.GetKey(modifiers[16]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 17, press-style.
    /// </summary>
    public bool GetDepthLevelDownKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[17] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[17] == KeyCode.None && Input.GetKeyDown(keys[17]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[17]) && Input.GetKey(modifiers[17]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 22, placed here out of numeric order; press-style.
    /// </summary>
    public bool GetGridToggleKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[22] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[22] == KeyCode.None && Input.GetKeyDown(keys[22]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[22]) && Input.GetKey(modifiers[22]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 18, press-style.
    /// </summary>
    public bool GetDepthLevelUpKey()
    {
        if (!Input.anyKey)
           return false;
        
        if (keys[18] == KeyCode.None || keyMapping)
           return false;
        
        if (modifiers[18] == KeyCode.None && Input.GetKeyDown(keys[18]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[18]) && Input.GetKey(modifiers[18]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 19, press-style.
    /// </summary>
    public bool GetMenuKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[19] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[19] == KeyCode.None && Input.GetKeyDown(keys[19]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[19]) && Input.GetKey(modifiers[19]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 20, press-style.
    /// </summary>
    public bool GetCancelKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[20] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[20] == KeyCode.None && Input.GetKeyDown(keys[20]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[20]) && Input.GetKey(modifiers[20]))
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Index 21, press-style.
    /// </summary>
    public bool GetStructureRotateKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[21] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[21] == KeyCode.None && Input.GetKeyDown(keys[21]) && !ModifierKey())
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[21]) && Input.GetKey(modifiers[21]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Index 23, hold-style like camera movement, so it stays true while held and ignores Shift.
    /// </summary>
    public bool GetHoverInfoKey()
    {
        if (!Input.anyKey)
            return false;
        
        if (keys[23] == KeyCode.None || keyMapping)
            return false;
        
        if (modifiers[23] == KeyCode.None && Input.GetKey(keys[23])
            && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)
            && !Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.RightAlt))
        {
            return true;
        }
        else if (Input.GetKeyDown(keys[23]) && Input.GetKey(modifiers[23]))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Writes one value per line in the exact order LoadConfig reads: the key and modifier names
    /// for each action, the toggles, six floats, the chat box size, the watched-resource count and
    /// ids, the screen size and windowed flag, four window positions, the resource window height
    /// and three shown flags.
    /// </summary>
    public void SaveConfig()
    {
        // The path is relative to the working directory. StreamWriter replaces any existing file
        // and throws if the saves directory is missing.
        StreamWriter sw = new StreamWriter("saves/config.sav");
        // Floats are written in one culture, the one LoadConfig reads them in.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under a comma-decimal culture 0.5 would print as 0,5; the invariant culture gives 0.5.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        
        for (int i = 0; i < keys.Length; i++)
        {
            // Enum.GetName writes the member name, e.g. Space, which Enum.Parse in LoadConfig
            // turns back into the same KeyCode.
            sw.WriteLine(Enum.GetName(typeof(KeyCode), keys[i]));
            sw.WriteLine(Enum.GetName(typeof(KeyCode), modifiers[i]));
        }
        
        for (int i = 0; i < toggleOptions.Length; i++)
        {
            // A bool prints as True or False.
            sw.WriteLine(toggleOptions[i]);
        }
        
        sw.WriteLine(scrollSpeed);
        sw.WriteLine(zoomSpeed);
        sw.WriteLine(rotateSpeed);
        sw.WriteLine(musicVolume);
        sw.WriteLine(soundfxVolume);
        sw.WriteLine(drawDistance);
        
        sw.WriteLine(AManager<GUIManager>.getInstance().chatBoxWidth);
        sw.WriteLine(AManager<GUIManager>.getInstance().chatBoxHeight);
        
        int numWatchedResources = AManager<GUIManager>.getInstance().watchedResources.Count;
        sw.WriteLine(numWatchedResources);
        for (int i = 0; i < numWatchedResources; i++)
        {
            sw.WriteLine(AManager<GUIManager>.getInstance().watchedResources[i]);
        }
        
        // This saves the current resolution, which LoadConfig passes back to Screen.SetResolution.
        sw.WriteLine(Screen.width);
        sw.WriteLine(Screen.height);
        sw.WriteLine(windowedMode);
        
        // Window positions are written as floats and read back with float.Parse.
        sw.WriteLine(AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().windowRect.x);
        sw.WriteLine(AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().windowRect.y);
        sw.WriteLine(AManager<GUIManager>.getInstance().GetComponent<CraftingQueueWindow>().windowRect.x);
        sw.WriteLine(AManager<GUIManager>.getInstance().GetComponent<CraftingQueueWindow>().windowRect.y);
        sw.WriteLine(AManager<GUIManager>.getInstance().storageWindowPosition.x);
        sw.WriteLine(AManager<GUIManager>.getInstance().storageWindowPosition.y);
        sw.WriteLine(AManager<GUIManager>.getInstance().watchWindowPosition.x);
        sw.WriteLine(AManager<GUIManager>.getInstance().watchWindowPosition.y);
        
        sw.WriteLine(AManager<GUIManager>.getInstance().GetComponent<ResourceWindow>().windowHeight);
        sw.WriteLine(AManager<GUIManager>.getInstance().GetComponent<ResourceWindow>().windowShown);
        sw.WriteLine(AManager<GUIManager>.getInstance().GetComponent<StorageCapWindow>().windowShown);
        sw.WriteLine(AManager<GUIManager>.getInstance().GetComponent<CraftingQueueWindow>().windowShown);
        
        sw.Flush();
        sw.Close();
        CultureInfo.CurrentCulture = culture;
    }
    
    /// <summary>
    /// Reads back the file SaveConfig writes, in the same order. keys.Length and
    /// toggleOptions.Length decide how many lines are consumed, so the arrays must be the same size
    /// as when the file was saved. A missing or malformed line makes a Parse call throw, and
    /// loading stops partway with earlier fields already set.
    /// </summary>
    public void LoadConfig()
    {
        StreamReader sr = File.OpenText("saves/config.sav");
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        
        for (int i = 0; i < keys.Length; i++)
        {
            // Enum.Parse is case-sensitive here and throws on a name that isn't a KeyCode member.
            keys[i] = (KeyCode)(Enum.Parse(typeof(KeyCode), sr.ReadLine()));
            modifiers[i] = (KeyCode)(Enum.Parse(typeof(KeyCode), sr.ReadLine()));
        }

        for (int i = 0; i < toggleOptions.Length; i++)
        {
            toggleOptions[i] = bool.Parse(sr.ReadLine());
        }
        // Flag 4 takes effect at once; the rendering flags wait for the calls at the end.
        Application.runInBackground = toggleOptions[4];

        scrollSpeed = float.Parse(sr.ReadLine());
        zoomSpeed = float.Parse(sr.ReadLine());
        rotateSpeed = float.Parse(sr.ReadLine());
        musicVolume = float.Parse(sr.ReadLine());
        soundfxVolume = float.Parse(sr.ReadLine());
        drawDistance = float.Parse(sr.ReadLine());
        
        AManager<GUIManager>.getInstance().chatBoxWidth = int.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().chatBoxHeight = int.Parse(sr.ReadLine());
        
        // Ids already watched are skipped, so loading twice doesn't duplicate them, but the loop
        // still reads every id line to keep later reads aligned.
        int numWatchedResources = int.Parse(sr.ReadLine());
        for (int i = 0; i < numWatchedResources; i++)
        {
            int resID = int.Parse(sr.ReadLine());
            if (!AManager<GUIManager>.getInstance().watchedResources.Contains(resID))
            {
                AManager<GUIManager>.getInstance().watchedResources.Add(resID);
            }
        }
        
        // C# evaluates arguments left to right, so width, height and windowed are read in the
        // order they were saved; windowed is kept, and full screen is its inverse.
        Screen.SetResolution(int.Parse(sr.ReadLine()), int.Parse(sr.ReadLine()), !(windowedMode = bool.Parse(sr.ReadLine())));
        
        AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().windowRect.x = float.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().windowRect.y = float.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().GetComponent<CraftingQueueWindow>().windowRect.x = float.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().GetComponent<CraftingQueueWindow>().windowRect.y = float.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().storageWindowPosition.x = float.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().storageWindowPosition.y = float.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().watchWindowPosition.x = float.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().watchWindowPosition.y = float.Parse(sr.ReadLine());
        
        AManager<GUIManager>.getInstance().GetComponent<ResourceWindow>().windowHeight = int.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().GetComponent<ResourceWindow>().windowShown = bool.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().GetComponent<StorageCapWindow>().windowShown = bool.Parse(sr.ReadLine());
        AManager<GUIManager>.getInstance().GetComponent<CraftingQueueWindow>().windowShown = bool.Parse(sr.ReadLine());

        // The culture is restored only after the last parse, because every float above depends on
        // it.
        sr.Close();
        CultureInfo.CurrentCulture = culture;
        
        // ChangeShadows runs first. If vertex lighting is on, ChangeLighting then clears flags 7
        // and 9 and reapplies shadows and ambient occlusion itself, and the final
        // ChangeAmbientOcclusion repeats with the same flag.
        ChangeShadows();
        ChangeLighting();
        ChangeAmbientOcclusion();
    }
}
