/*
 * Controls one berry bush on the terrain: its look, berry regrowth, removal and the small info
 * window that queues it for removal. The bush has three child renderers, shrub1 for the bare look
 * and shrub2 or shrub3 for the two berry-laden looks, and berryCount decides which is shown.
 * Update regrows an empty bush after 7200 seconds of game time, Gather empties it, and DeBush
 * replaces the object with a terrain block. Queueing only swaps materials and registers the bush
 * with TerrainObjectManager; the object is only destroyed when DeBush is called.
 */
using Timber_and_Stone;
using Timber_and_Stone.Tasks;
using UnityEngine;

public class Shrub : MonoBehaviour, IGUIWindow
{
	public Vector3 chunkPos;
	public Vector3 blockPos;
	public float health;
	public int berryCount; //the bush is full of berries at 8
	public float growCount;
	public int shrubIndex;

	public bool beingDeBushed;
	public bool beingGathered;

	public bool inChopQue;
	public Transform chopper;
	public Transform shrubParticles;
	public float berryCounter; //if we eat all the berries we need to reset. 2 hours
	public bool onFire;
	public Material queTextures;
	public Material textures;

    private void Start()
    {
        health = 100f;
    }

    private void Update()
    {
        if(berryCount == 0)
        {
            // Counts up only while the bush is empty; it is reset when the berries return.
            berryCounter += 1f * Time.deltaTime;
            // HideShrub first turns off every renderer because ShowShrub only enables the one look
            // it picks and would otherwise leave the bare look visible.
            if(berryCounter > 7200f)
            {
                berryCount = 8;
                berryCounter = 0f;
                HideShrub();
                ShowShrub();
            }
        }
    }

	/// <summary>
	/// Randomises facing and a size between 0.95 and 1.3. A loaded bush keeps its saved berryCount
	/// and only picks a look; a new bush has one chance in three (variant 1 of 0 to 2) of starting
	/// bare.
	/// </summary>
	public void Init(bool loadGame)
	{
		Vector3 a = base.transform.eulerAngles;

		a.y = Random.Range(0, 360);
		base.transform.eulerAngles = a;
		float scale = Random.Range(0.95f, 1.3f);
		base.transform.localScale = new Vector3(scale, scale, scale);
		int variant;
		if (loadGame)
		{
			if (this.berryCount <= 0)
			{
				base.transform.Find("shrub1").renderer.enabled = true;
				base.transform.Find("shrub2").renderer.enabled = false;
				base.transform.Find("shrub3").renderer.enabled = false;
				// A loaded bare bush gets a random head start of 0 to 6999 seconds, so saved
				// bushes do not all regrow on the same frame.
				this.berryCounter = Random.Range(0, 7000);
			}
			else
			{
				variant = Random.Range(0, 2);
				if (variant == 1)
				{
					base.transform.Find("shrub2").renderer.enabled = true;
				}
				else
				{
					base.transform.Find("shrub3").renderer.enabled = true;
				}
				base.transform.Find("shrub1").renderer.enabled = false;
			}
		}
		else
		{
			variant = Random.Range(0, 3);
			if (variant == 1)
			{
				this.berryCount = 0;
				base.transform.Find("shrub1").renderer.enabled = true;
				base.transform.Find("shrub2").renderer.enabled = false;
				base.transform.Find("shrub3").renderer.enabled = false;
			}
			else
			{
				this.berryCount = 8;
				if (variant == 2)
				{
					base.transform.Find("shrub2").renderer.enabled = true;
				}
				else
				{
					base.transform.Find("shrub3").renderer.enabled = true;
				}
				base.transform.Find("shrub1").renderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// Always succeeds, shows the bare look and empties the bush, which starts the regrowth count
	/// in Update.
	/// </summary>
	public bool Gather()
	{
		base.transform.Find("shrub1").renderer.enabled = true;
		base.transform.Find("shrub2").renderer.enabled = false;
		base.transform.Find("shrub3").renderer.enabled = false;
		this.berryCount = 0;
		return true;
	}

	public void HideShrub()
	{
		Renderer[] renderers = base.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = false;
		}
	}

	public void ShowShrub()
	{
		if (this.berryCount > 0)
		{
			int variant = Random.Range(0, 2);
			if (variant == 1)
			{
				base.transform.Find("shrub2").renderer.enabled = true;
			}
			else
			{
				base.transform.Find("shrub3").renderer.enabled = true;
			}
		}
		else
		{
			base.transform.Find("shrub1").renderer.enabled = true;
		}
	}

	public void RenderQueued()
	{
		Renderer[] renderers = base.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].material = queTextures;
		}
	}

	public void RenderTextured()
	{
		Renderer[] renderers = base.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].material = textures;
		}
	}

	public void DeBush(Transform chopper)
	{
		RenderTextured();
		Object.Instantiate(shrubParticles, base.transform.position + new Vector3(0f, 0.15f, 0f), Quaternion.identity);
		Object.Destroy(base.gameObject);
		// Object.Destroy is deferred until the end of the frame, so chunkPos and blockPos are
		// still readable for the block placed at the bush's cell.
		AManager<ChunkManager>.getInstance().AddBlock(this.chunkPos, this.blockPos, 4, true, false);
	}

	public void OnTriggerEnter(Collider collider)
	{
		if (collider.transform.tag == "Arrow")
		{
			collider.transform.parent = base.transform;
			collider.transform.GetComponent<Arrow>().Stick();
		}
	}

	/// <summary>
	/// Writes chunk and block coordinates, berry count and queue flag as eight slash-separated
	/// values with a trailing slash, the bools as True or False.
	/// </summary>
	public string GetSaveData()
	{
		string text = string.Empty;
		text += this.chunkPos.x;
		text = text + "/" + this.chunkPos.y;
		text = text + "/" + this.chunkPos.z;
		text = text + "/" + this.blockPos.x;
		text = text + "/" + this.blockPos.y;
		text = text + "/" + this.blockPos.z;
		text = text + "/" + this.berryCount;
		text = text + "/" + this.inChopQue;
		return text + "/";
	}

	public void GUIwindow()
	{
		GUIManager instance = AManager<GUIManager>.getInstance();

		GUI.skin = instance.skin;
		Vector3 viewport = Camera.main.WorldToViewportPoint(base.transform.position);
		// The window sits 20 pixels right of the bush's screen point; the y value is flipped
		// because viewport y runs bottom-up while GUI y runs top-down.
		Rect rect = new Rect(Screen.width * viewport.x + 20f, Screen.height - Screen.height * viewport.y, 206f, 74f);

		if (rect.Contains(Event.current.mousePosition))
		{
			AManager<GUIManager>.getInstance().mouseInGUI = true;
		}
		if (!AManager<Options>.getInstance().toggleOptions[10])
		{
			GUI.Box(rect, string.Empty, AManager<GUIManager>.getInstance().boxBGStyle);
		}
		GUI.Box(rect, "Bush", AManager<GUIManager>.getInstance().windowStyle);

		if (!this.inChopQue)
		{
			if (GUI.Button(new Rect(rect.xMin + 16f, rect.yMin + 36f, 180f, 24f), "Remove Bush", AManager<GUIManager>.getInstance().buttonStyle))
			{
				// Queued bushes only switch to the queue material while the design mine object is
				// visible; both buttons clear the player's selected object.
				AManager<TerrainObjectManager>.getInstance().AddToDeBushQue(this);
				if (AManager<DesignManager>.getInstance().mineObject.renderer.enabled)
				{
					this.RenderQueued();
				}
				AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
			}
		}
		else if (GUI.Button(new Rect(rect.xMin + 14f, rect.yMin + 36f, 184f, 24f), "Cancel Removing Bush", AManager<GUIManager>.getInstance().buttonStyle))
		{
			// Cancelling restores the normal material, unregisters the bush and clears inChopQue.
			this.RenderTextured();
			AManager<TerrainObjectManager>.getInstance().RemoveFromDebushQue(this);
			this.inChopQue = false;
			AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
		}
	}
}
