/*
 * Controls one tree on the terrain: health rises over time and decides which child renderers are
 * visible as the tree moves from seed (shown as a stump) to sapling to full tree, and the class
 * also handles chopping, burning, stump removal and a small info window. Below 50 health the stump
 * shows, from 50 to under 90 the sapling, and at 90 and up the full tree. Visibility changes
 * follow a hide-everything-then-show pattern, so ShowTree expects HideTree to have run first.
 * Blocks are written through ChunkManager when the tree burns or its stump is removed, and chop
 * requests go through TerrainObjectManager's queue.
 */
using UnityEngine;
using Timber_and_Stone;

public class TreeFlora : MonoBehaviour, IGUIWindow
{
    public Vector3 chunkPos;
    public Vector3 blockPos;

    public float health;
    public int type; //deciduous or coniferous
    public string stage; //full, sapling, seed
    public bool beingChopped;
    public bool inChopQue;
    public bool onFire;
    public int treeIndex;

    public Transform chopper;

    public int randColor; // random texture variant for trees
    // Use this for initialization

    public Material textures;
    /// <summary>
    /// RenderQueued puts this material on every child renderer to mark a tree waiting in the chop
    /// queue, and RenderTextured swaps textures back.
    /// </summary>
    public Material queTextures;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (onFire) //if on fire there can be no slow growth
        {
            return;
        }
        // trees slowly grow
        if (health < 100)
        {
            // At .01 per second of scaled game time, a stump at 0 needs about 5000 seconds to
            // reach the sapling threshold of 50, then another 4000 to pass 90.
            health += .01f * Time.deltaTime;

            if (health > 100)
            {
                health = 100;
            }
            else if (stage == "seed" && health > 50)
            {
                // SproutSapling and GrowFull each turn off the previous stage's model and turn on
                // the next, so only one stage stays visible.
                SproutSapling();
            }
            else if (stage == "sapling" && health > 90)
            {
                GrowFull();
            }
        }
        else
        {
            health = 100;
        }
    }
    public void Init()
    {
        // create a starting tree configuration, also used in the creation of a forest

        transform.rotation = new Quaternion(transform.rotation.x, Random.Range(0, 360), transform.rotation.z, transform.rotation.w);
        // The euler assignment sets the final yaw, a random whole angle from 0 to 359 degrees.
        Vector3 eulerAngles = transform.eulerAngles;
        eulerAngles.y = Random.Range(0, 360);
        transform.eulerAngles = eulerAngles;

        // give the trees thier scale
        float scalar = Random.Range(1.1f, 1.8f);
        transform.localScale = new Vector3(scalar, scalar, scalar);

        // Range with int arguments excludes the upper bound, so this gives 1 to 5. Folding 5 into
        // 1 leaves variants 1 to 4, with variant 1 twice as likely as each of the others.
        randColor = Random.Range(1, 6); // get a random color for the tree
        if (randColor == 5)
        {
            randColor = 1; // if we choose a 5th tree config, we simply default to the first one
        }

        // The checks run in this order so the last match wins. For example, 95 sets sapling and
        // then full, while 30 only matches the seed check.
        if (health >= 50)
        {
            stage = "sapling";
        }
        if (health >= 90)
        {
            stage = "full";
        }
        if (health < 50)
        {
            stage = "seed";
        }
        HideTree();
        ShowTree();
    }

    public void Chop()
    {
        // Materials are restored first, so a tree that RenderQueued tinted grows back with its
        // normal look.
        RenderTextured();
        // Health 0 restarts growth from the stump, and Update sprouts it again once health passes
        // 50.
        health = 0;

        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            r.enabled = false;
        }
        transform.Find("treestump").renderer.enabled = true;
        beingChopped = false;
        inChopQue = false;
        stage = "seed";
    }

    public void SproutSapling()
    {
        stage = "sapling";
        transform.Find("treestump").renderer.enabled = false;

        if (type == 1)
        {
            transform.Find("sapling1").renderer.enabled = true;
        }
        else if (type == 2)
        {
            transform.Find("sapling2").renderer.enabled = true;
        }
    }
    public void ChopSwing()
    {
        // Only full trees play the chop animation, so swings at saplings or stumps show nothing.
        if(stage != "full"){
            return;
        }
        if (type == 1)
        {
            // Rewinding to 0 before the crossfade replays the swing from the start, even if the
            // last one is still playing.
            transform.Find("treeround" + randColor).animation["chop"].normalizedTime = 0;
            transform.Find("treeround" + randColor).animation.CrossFade("chop", 0.1f);
        }
        else if (type == 2)
        {
            transform.Find("treepine" + randColor).animation["chop"].normalizedTime = 0;
            transform.Find("treepine" + randColor).animation.CrossFade("chop", 0.1f);
        }
    }

    public void Burn()
    {
        // Health 5 and the seed stage put the tree under the stump threshold. Because onFire is
        // set, ShowTree picks a burnt stump instead, and Update stops all growth.
        health = 5;
        stage = "seed"; // reset the tree when its on fire, so the tree is reset when it normalizes
        onFire = true;
        AManager<ChunkManager>.getInstance().AddBlock(chunkPos, blockPos, 65, true, false);
        HideTree();
        ShowTree();
    }

    public void GrowFull()
    {
        stage = "full";
        // Each time a tree reaches full growth it gets a new variant, picked the same way as in
        // Init.
        randColor = UnityEngine.Random.Range(1, 6); // get a random color for the tree
        if (randColor == 5)
        {
            randColor = 1; // if we choose a 5th tree config, we simply default to the first one
        }
        if (type == 1)
        {
            transform.Find("sapling1").renderer.enabled = false;
            transform.Find("treeround" + randColor + "/tree").renderer.enabled = true;
            transform.Find("treeround" + randColor + "/stump").renderer.enabled = true;
        }
        else if (type == 2)
        {
            transform.Find("sapling2").renderer.enabled = false;
            transform.Find("treepine" + randColor + "/tree").renderer.enabled = true;
            transform.Find("treepine" + randColor + "/stump").renderer.enabled = true;
        }
    }

    public void DeStump()
    {
        // Destroy takes effect at the end of the frame, so the AddBlock call below still runs with
        // this tree's positions.
        Destroy(this.gameObject);
        AManager<ChunkManager>.getInstance().AddBlock(chunkPos, blockPos, 4, true, false);
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (collider.transform.tag == "Arrow")
        {
            // Because the arrow is parented to the tree, it moves with the tree and is destroyed
            // along with it.
            collider.transform.parent = transform;
            collider.transform.GetComponent<Arrow>().Stick();
        }
    }
    public void OnTriggerExit(Collider collider)
    {
    }
    public void HideTree()
    {
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            r.enabled = false;
        }
    }
    public void RenderQueued()
    {
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            r.material = queTextures;
        }
    }
    public void RenderTextured()
    {
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            r.material = textures;
        }
    }
    // Show tree *after* its grown/chopped etc
    public void ShowTree()
    {
        if (onFire)
        {
            // Range(1, 4) picks burnt stump 1, 2 or 3, and no other model is shown while the tree
            // burns.
            transform.Find("burntstump" + UnityEngine.Random.Range(1, 4)).renderer.enabled = true;
            return;
        }
        if (health < 50)
        {
            transform.Find("treestump").renderer.enabled = true;
        }
        else if (health < 90)
        {
            if (type == 1)
            {
                transform.Find("sapling1").renderer.enabled = true;
            }
            else if (type == 2)
            {
                transform.Find("sapling2").renderer.enabled = true;
            }
        }
        else
        {
            if (type == 1)
            {
                // This uses the current randColor, so it shows the variant that Init or GrowFull
                // last chose.
                transform.Find("treeround" + randColor + "/stump").renderer.enabled = true;
                transform.Find("treeround" + randColor + "/tree").renderer.enabled = true;
            }
            else if (type == 2)
            {
                transform.Find("treepine" + randColor + "/stump").renderer.enabled = true;
                transform.Find("treepine" + randColor + "/tree").renderer.enabled = true;
            }
        }
    }

    public string GetSaveData()
    {
        // Builds nine slash-separated fields with a trailing slash: chunk x, y, z, block x, y, z,
        // health, then the chop-queue and fire flags as True or False. Example:
        // 0/0/0/3/5/7/100/False/False/.
        string treeData = string.Empty;
        treeData += chunkPos.x;
        treeData += "/" + chunkPos.y;
        treeData += "/" + chunkPos.z;
        treeData += "/" + blockPos.x;
        treeData += "/" + blockPos.y;
        treeData += "/" + blockPos.z;
        treeData += "/" + health;
        treeData += "/" + inChopQue;
        treeData += "/" + onFire;
        treeData += "/";
        return treeData;
    }

    public void GUIwindow()
    {
        GUIManager guiM = AManager<GUIManager>.getInstance();
        GUI.skin = guiM.skin;
        Vector3 uiPos = Camera.main.WorldToViewportPoint(transform.position);
        // Places a 206 by 74 box 20 pixels right of the tree's screen point. Viewport y is flipped
        // because GUI coordinates grow downward.
        Rect container = new Rect((Screen.width * uiPos.x) + 20, Screen.height - (Screen.height * uiPos.y), 206, 74);

        if (container.Contains(Event.current.mousePosition))
        {
            AManager<GUIManager>.getInstance().mouseInGUI = true;
        }
        if (!AManager<Options>.getInstance().toggleOptions[10]) // box simplify option
        {
            GUI.Box(container, string.Empty, AManager<GUIManager>.getInstance().boxBGStyle);
        }

        string name;
        string options;
        // Label bounds: 90 and up is a full tree, 50 and below a stump, and anything in between a
        // sapling.
        if (health >= 90)
        {
            name = "Full Grown Tree";
            options = "Chop Tree";
        }
        else if (health <= 50)
        {
            name = "Tree Stump";
            options = "Remove Stump";
        }
        else
        {
            name = "Tree Sapling";
            options = "Chop Sapling";
        }

        GUI.Box(container, name, AManager<GUIManager>.getInstance().windowStyle);
        if (!inChopQue)
        {
            if (GUI.Button(new Rect(container.xMin + 16, container.yMin + 36, 180, 24), options, AManager<GUIManager>.getInstance().buttonStyle))
            {
                AManager<TerrainObjectManager>.getInstance().AddToChopQue(this);
                // The queued tint is applied only while the mine marker object's renderer is
                // enabled.
                if (AManager<DesignManager>.getInstance().mineObject.renderer.enabled)
                {
                    RenderQueued();
                }
                // Either button also clears the player's selected object.
                AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
            }
        }
        else
        {
            if (GUI.Button(new Rect(container.xMin + 16, container.yMin + 36, 180, 24), "Do Not Chop", AManager<GUIManager>.getInstance().buttonStyle))
            {
                AManager<TerrainObjectManager>.getInstance().RemoveFromChopQueue(this);
                AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
            }
        }
    }

}
