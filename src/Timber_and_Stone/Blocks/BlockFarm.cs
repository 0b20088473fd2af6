/*
 * Serves tilled land and every crop stage as one block class, using the block id to choose both
 * the display name and the crop model. Ids 41 to 56 come in pairs per crop, with the odd id
 * loading the half-grown prefab and the even id the fully grown one. Id 40 and any other id get an
 * empty GameObject as model. A new crop model gets a random quarter-turn about y, and then the
 * base renderer draws the solid block under it.
 */
using UnityEngine;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public class BlockFarm : SimpleSolidBlock
    {
        public BlockFarm(ushort id) : base(id)
        {
            // Side and bottom faces use (1,4); the top face is then given (15,0).
            this.setUVAll(new Vector2(1, 4));
            this.setUVTop(new Vector2(15, 0));
        }
		
		public override BlockRenderCords renderBlock(IBlockNeighbours neighbours, ref Transform model) {
			// A model is only created when the caller passes none, so an existing crop model keeps
			// its prefab and rotation.
			if (model == null) {
				ChunkManager cm = AManager<ChunkManager>.getInstance();

				Transform prefab = null;

				// Pick the appropriate prefab for the model.
				switch (getID()) {
					case 41: prefab = cm.halfWheat;    break;
					case 42: prefab = cm.fullWheat;    break;
					
					case 43: prefab = cm.halfPotato;   break;
					case 44: prefab = cm.fullPotato;   break;
					
					case 45: prefab = cm.halfTurnip;   break;
					case 46: prefab = cm.fullTurnip;   break;
					
					case 47: prefab = cm.halfPumpkin;  break;
					case 48: prefab = cm.fullPumpkin;  break;
					
					case 49: prefab = cm.halfFlax;     break;
					case 50: prefab = cm.fullFlax;     break;
					
					case 51: prefab = cm.halfCarrot;   break;
					case 52: prefab = cm.fullCarrot;   break;
					
					case 53: prefab = cm.halfCorn;     break;
					case 54: prefab = cm.fullCorn;     break;
					
					case 55: prefab = cm.halfCotton;   break;
					case 56: prefab = cm.fullCotton;   break;
				}

				// No crop model. Spawn an empty GameObject instead.
				if (prefab == null) {
					// An empty object still gives the base renderer a non-null model for ids with
					// no crop prefab.
					model = new GameObject().transform;
				}
				else {
					model = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as Transform;
					
					// The integer Random.Range excludes its upper bound, so the turn is 0, 90, 180
					// or 270 degrees.
					model.Rotate(new Vector3(0, 90 * Random.Range(0, 4), 0));
				}
			}
			
			return base.renderBlock(neighbours, ref model);
		}
		
		public override string getName() {
			switch (getID()) {
				case 40: return "Tilled Land";
				
				case 41: return "Wheat Crop";
				case 42: return "Wheat Crop";
				
				case 43: return "Potato Crop";
				case 44: return "Potato Crop";
				
				case 45: return "Turnip Crop";
				case 46: return "Turnip Crop";
				
				case 47: return "Pumpkin Crop";
				case 48: return "Pumpkin Crop";
				
				case 49: return "Flax Crop";
				case 50: return "Flax Crop";
				
				case 51: return "Carrot Crop";
				case 52: return "Carrot Crop";

				case 53: return "Corn Crop";
				case 54: return "Corn Crop";
				
				case 55: return "Cotton Crop";
				case 56: return "Cotton Crop";
			}
			
			// Ids outside 40..56 get an empty name.
			return string.Empty;
		}
    }
}
