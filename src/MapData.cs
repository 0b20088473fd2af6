/*
 * Plain data holder for one map position: land, river and coast flags, biome, typography and
 * per-resource values for trees, mines and animals.
 */
using UnityEngine;

public class MapData{

	public bool land;
	public bool occupied;
	public bool river;
	public bool coast;
	public string biome;
	public Vector3 position;
	public int typography;

	public float trees;
	public float mine_copper;
	public float mine_coal;
	public float mine_tin;
        public float mine_iron;

        public float animals_sheep;
        public float animals_boar;
        public float animals_chicken;

}
