/*
 * Start sets the renderer's material from designType: BUILD, MINE, ROAD and CHOP each get one, and
 * CHOP also narrows the box collider to a thin 0.2 by 10 by 0.2 column.
 */
using UnityEngine;

public class GenericDesignation : ADesignation {

	public eDesignType designType;
	
	public int tile;
	
	public Material matBuild;
	public Material matMine;
	public Material matFarm;
	public Material matStock;
	public Material matShop;
	public Material matRoad;
	public Material matHall;
	
	void Start () {
		if (designType == eDesignType.BUILD) {
			renderer.material = matBuild;
		} else if (designType == eDesignType.MINE) {
			renderer.material = matMine;
		} else if (designType == eDesignType.ROAD) {
			renderer.material = matRoad;
		} else if (designType == eDesignType.CHOP) {
			renderer.material = matShop;
			transform.GetComponent<BoxCollider>().size = new Vector3(0.2f, 10, 0.2f);
		}
	}
}
