/*
 * Drives an operated ballista: the settings panel aims the barrel and requests loading, Load takes
 * one unit of resource 120 and attaches a new bolt to the barrel, and Fire detaches that bolt and
 * marks it shot. Load only completes when it is called again after the loading animation is 95%
 * through, so one call just starts the animation. Load and Fire do nothing without an operator.
 * Fire reads the model of workTask.unit, so that unit must be assigned whenever hasOperator is
 * true. Update auto-fires every frame while a bolt is loaded and the trigger zone reports a hit.
 */
using UnityEngine;
using Timber_and_Stone.Tasks;

public class Ballista : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned as the bolt by both LoadBolt and LoadLoaded.
    /// </summary>
    public Transform ammoObj;

    /// <summary>
    /// True once LoadBolt has placed a bolt; Fire clears it, and the Fire button and auto-fire only
    /// act while it is set.
    /// </summary>
    public bool loaded = false;
    /// <summary>
    /// Set by the panel's Load button only when nothing is loaded or loading; LoadBolt clears it.
    /// </summary>
    public bool loading = false;
    public bool autoReload = false;
    public bool autoFire = false;
    public bool showTargetZone = false;
    /// <summary>
    /// Load and Fire return at once while this is false.
    /// </summary>
    public bool hasOperator = false;

    public bool selected = false;

    public AudioClip loadSFX;
    public AudioClip fireSFX;

    public Transform barrel;
    public Transform newBolt;
    public Transform trigger;
    public Transform highlight;

    public Material targetMaterial;
    public Material highlightMaterial;

    /// <summary>
    /// Created in Awake with this ballista; Fire uses its unit to play the operator's animations.
    /// </summary>
    public AWorkTask workTask { get; private set; }

    /// <summary>
    /// Yaw offset in degrees, kept within 60..-60 by the panel slider and applied about the
    /// barrel's y axis.
    /// </summary>
    private float hSliderValue = 0.0f;
    /// <summary>
    /// Tilt offset in degrees, kept within 50..-50 and applied about z on top of the base
    /// 270-degree roll.
    /// </summary>
    private float vSliderValue = 0.0f;

    /// <summary>
    /// Dismantling takes two clicks: the first sets this flag, and the Confirm button then
    /// deconstructs.
    /// </summary>
    private bool confirmRemove = false;
    
    private void Awake () {
		this.workTask = new WorkOperateBallista(null, this);
    }
	
	private void Start () {
        
	}

    private void Update () {
        if (loaded && autoFire) {
            CheckForEnemies();
        }

        // The target zone renderer is turned off every frame unless the ballista is selected and
        // the player has asked to show the zone.
        if (selected && showTargetZone) {
            trigger.renderer.enabled = true;
        }
        else {
            trigger.renderer.enabled = false;
        }
    }

    /// <summary>
    /// Puts the loading pose and a bolt model on the barrel without changing loaded, loading or the
    /// resource stock, unlike LoadBolt.
    /// </summary>
    public void LoadLoaded () {

        animation.CrossFade("loading", 0.01f);
        
        // The bolt spawns 0.32 above the ballista's pivot and 0.066 along the barrel's negative
        // right axis, then is parented so it follows later barrel rotation.
        newBolt = Instantiate(ammoObj, transform.position + new Vector3(0.0f, 0.32f, 0.0f)+0.066f*-barrel.transform.right, Quaternion.identity) as Transform;
        newBolt.parent = barrel.transform;

        // Copying the barrel's world rotation and then yawing by -90 degrees lines the bolt up
        // with the barrel.
        newBolt.transform.eulerAngles = barrel.transform.eulerAngles;
        newBolt.Rotate(0.0f, -90.0f, 0.0f);
    }

    public void PlayLoadAnimation () {
        // Load calls this repeatedly, so the clip is only started when nothing is playing; a fire
        // sound still playing also keeps the load sound from starting.
        if (!audio.isPlaying) {
            audio.clip = loadSFX;
            audio.Play();
        }
        animation.CrossFade("loading", 0.01f);
        // Speed 0.4 stretches the loading animation, which sets how long Load waits before the
        // bolt appears.
        animation["loading"].speed = 0.4f;
    }

    public void LoadBolt () {
        loaded = true;
        loading = false;
        
        newBolt = Instantiate(ammoObj, transform.position + new Vector3(0.0f, 0.32f, 0.0f)+0.066f*-barrel.transform.right, Quaternion.identity) as Transform;
        newBolt.parent = barrel.transform;

        newBolt.transform.eulerAngles = barrel.transform.eulerAngles;
        newBolt.Rotate(0.0f, -90.0f, 0.0f);
    }

    public void Load () {
        if (!hasOperator)
            return;

        PlayLoadAnimation();

        // Both conditions must hold on the same call: with the animation at 95% or more but no
        // stock of resource 120, nothing is loaded and the animation keeps being requested.
        if (animation["loading"].normalizedTime >= 0.95 &&
            AManager<ResourceManager>.getInstance().materials[120] > 0) {
            
            // One unit is spent per bolt, and only at the moment the bolt is created.
            AManager<ResourceManager>.getInstance().ReduceResource(120, 1, true);
            LoadBolt();
        }
    }

    public void Fire () {
        if (!hasOperator)
            return;

        // The operator plays the hunt animation and then returns to idle once it ends.
        workTask.unit.getModel().animation.CrossFade("hunt");
        workTask.unit.getModel().animation.CrossFadeQueued("idle");

        if (!audio.isPlaying) {
            audio.clip = fireSFX;
            audio.Play();
        }
        animation.CrossFade("fire", 0.01f);

        // With no bolt yet, firing still plays the effects; otherwise the bolt is unparented so
        // barrel motion no longer moves it, then flagged as shot.
        if (newBolt != null) {
            newBolt.parent = null;
            newBolt.GetComponent<Arrow>().shot = true;
        }   

        // Cleared even when no bolt existed, so the next load is always allowed.
        loaded = false;
    }

    public void CheckForEnemies () {
        if (trigger.GetComponent<TriggerZone>().triggered) {
            Fire();
        }
    }

    public void Select () {
        // Turns the barrel's current angles back into slider values: DeltaAngle maps x from 0..360
        // into -180..180 (350 becomes -10), and z above the 270 base gives the tilt (z 280 gives
        // 10).
        hSliderValue = Mathf.DeltaAngle(0f, barrel.localEulerAngles.x);
        vSliderValue = barrel.localEulerAngles.z - 270f;

        // The highlight is shown and both materials are assigned on each selection.
        highlight.renderer.enabled = true;
        highlight.renderer.material = highlightMaterial;
        trigger.renderer.material = targetMaterial;

        selected = true;
    }
    
    public void Deselect () {
        highlight.renderer.enabled = false;
        
        selected = false;
    }

    /// <summary>
    /// Immediate-mode GUI, so it must be called from an OnGUI pass; the slider values are written
    /// back to the barrel on every call.
    /// </summary>
    public void GUIwindow () {
        GUIManager gui = AManager<GUIManager>.getInstance();

        GUI.skin = gui.skin;

        Vector3 screenPos = Camera.main.WorldToViewportPoint(transform.position);
        // A 312x320 panel centred on the ballista's screen x and starting 20 pixels below it;
        // viewport y is flipped because GUI y grows downward. At viewport (0.5, 0.5) on 1920x1080
        // the panel starts at (804, 560).
        Rect area = new Rect(screenPos.x*Screen.width-156, Screen.height-(screenPos.y*Screen.height)+20, 312, 320);

        // Only ever set true here; whatever clears mouseInGUI lies outside this method.
        if (area.Contains(Event.current.mousePosition))
            gui.mouseInGUI = true;

        // Option 10 turns off the background box; the titled window box is always drawn.
        if (!AManager<Options>.getInstance().toggleOptions[10])
            GUI.Box(area, string.Empty, gui.boxBGStyle);

        GUI.Box(area, "Ballista Settings", gui.windowStyle);

        GUI.Label(new Rect(area.xMin + 12, area.yMin+30, area.width-24, 24), " Horizontal Direction", gui.centeredTextStyle);
        // Min 60 and max -60 are reversed, so dragging right lowers the value.
        hSliderValue = GUI.HorizontalSlider(new Rect(area.xMin + 48, area.yMin+58, area.width-96, 24), hSliderValue, 60f, -60f);

        GUI.Label(new Rect(area.xMin + 12, area.yMin+74, area.width-24, 24), " Vertical Tilt", gui.centeredTextStyle);
        vSliderValue = GUI.HorizontalSlider(new Rect(area.xMin + 48, area.yMin+102, area.width-96, 24), vSliderValue, 50f, -50f);

        // Resetting to the 270-degree base before rotating makes the sliders absolute, so repeated
        // GUI calls never add up the rotation.
        barrel.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 270.0f));
        barrel.transform.Rotate(0.0f, hSliderValue, vSliderValue);

        // GUI.Button is evaluated first, so the button is drawn even when the flags block it; the
        // label shows the current stock of resource 120.
        if (GUI.Button(new Rect(area.center.x - 140, area.yMin+134, 90, 24), "Load (" + AManager<ResourceManager>.getInstance().materials[120] + ")", gui.buttonStyle) && !loaded && !loading)
            loading = true;
        // Center resets only the yaw; tilt keeps its value.
        if (GUI.Button(new Rect(area.center.x - 40, area.yMin+134, 80, 24), "Center", gui.buttonStyle))
            hSliderValue = 0.0f;
        // Clicks with nothing loaded are ignored.
        if (GUI.Button(new Rect(area.center.x + 50, area.yMin+134, 90, 24), "Fire", gui.buttonStyle) && loaded)
            Fire();

        autoReload = GUI.Toggle(new Rect(area.xMin + 16, area.yMin+164, 300, 24), autoReload, "Reload after firing.");
        autoFire = GUI.Toggle(new Rect(area.xMin + 16, area.yMin+194, 300, 24), autoFire, "Auto-fire at enemies.");
        showTargetZone = GUI.Toggle(new Rect(area.xMin + 16, area.yMin+224, 300, 24), showTargetZone, "Display target zone.");

        if (confirmRemove) {
            GUI.Label(new Rect(area.xMin + 12, area.yMax-60, area.width-12, 24), "Deconstruct? Are you sure?", gui.centeredTextStyle);
            if (GUI.Button(new Rect(area.xMin+ 46, area.yMax-30, 110, 24), "Confirm", gui.buttonStyle)) {
                confirmRemove = false;
                // DeConstruct is called with false on the BuildStructure of the same object.
                GetComponent<BuildStructure>().DeConstruct(false);
            }
            if (GUI.Button(new Rect(area.xMin + 170, area.yMax-30, 110, 24), "Cancel", gui.buttonStyle)) {
                confirmRemove = false;
            }
        }
        else {
            if (GUI.Button(new Rect(area.xMin + 40, area.yMax - 34, area.width - 80, 24), "Dismantle Ballista", gui.buttonStyle)) {
                confirmRemove = true;
            }
        }
    }
}
