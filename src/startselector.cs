/*
 * Lets the player choose a start location by moving a wagon structure under the mouse while
 * selecting is true. Each frame CheckPosition picks a terrain cell, moves the wagon there and
 * copies its canBuild into goodPosition. When no cell is found, it shows the bad material and sets
 * goodPosition false.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartSelector : MonoBehaviour
{
	public bool goodPosition;
	public bool selecting;
	public Material goodTex;
	public Material badTex;
	public List<Vector3> newVertices;
	public List<int> newTriangles;
	public float voxelSize;
	public int[,] heights;
	public Transform wagonObject;
	public Transform wagon;

	private void Start()
	{
		// The wagon is created once at the origin and initialised before any position check moves
		// it.
		this.wagon = Object.Instantiate(this.wagonObject, Vector3.zero, Quaternion.identity) as Transform;
		this.wagon.GetComponent<BuildStructure>().Init(true);
	}

	private void Update()
	{
		if (this.selecting)
		{
			this.CheckPosition();
		}
	}

	public void CheckPosition()
	{
		Vector3[] pick = null;
		RaycastHit raycastHit;
		if (UnityEngine.Physics.Raycast(Camera.mainCamera.ScreenPointToRay(Input.mousePosition), out raycastHit))
		{
			// A hit on the pick plane is continued into the terrain from the hit point; any other
			// hit, or none, falls back to picking along the mouse ray from the camera.
			if (raycastHit.transform.tag == "PickPlane")
			{
				Vector3 normalized = (raycastHit.point - Camera.mainCamera.transform.position).normalized;
				pick = AManager<ChunkManager>.getInstance().Pick(raycastHit.point, normalized, true);
				if (pick == null)
				{
					this.RenderBad();
					this.goodPosition = false;
					return;
				}
			}
			else
			{
				pick = AManager<ChunkManager>.getInstance().Pick(Camera.mainCamera.transform.position, Camera.mainCamera.ScreenPointToRay(Input.mousePosition).direction, true);
				if (pick == null)
				{
					this.RenderBad();
					this.goodPosition = false;
					return;
				}
			}
		}
		else
		{
			pick = AManager<ChunkManager>.getInstance().Pick(Camera.mainCamera.transform.position, Camera.mainCamera.ScreenPointToRay(Input.mousePosition).direction, true);
			if (pick == null)
			{
				this.RenderBad();
				this.goodPosition = false;
				return;
			}
		}
		// pick[0] is the chunk, pick[1] the block and pick[2] an offset added to the block; the
		// wagon stands on the cell beside the picked face.
		Vector3 wagonBlock = pick[1] + pick[2];
		Vector3 position = AManager<ChunkManager>.getInstance().GetWorldPosition(pick[0], wagonBlock);
		// Lowering by half a voxel moves the wagon from the cell centre down to its floor.
		position += new Vector3(0f, -this.voxelSize / 2f, 0f);
		this.wagon.position = position;
		this.wagon.GetComponent<BuildStructure>().SetStartPositions(pick[0], wagonBlock);
		this.goodPosition = this.wagon.GetComponent<BuildStructure>().canBuild;
	}

	public void RenderGood()
	{
		base.transform.renderer.material = this.goodTex;
	}

	public void RenderBad()
	{
		base.transform.renderer.material = this.badTex;
	}
}
