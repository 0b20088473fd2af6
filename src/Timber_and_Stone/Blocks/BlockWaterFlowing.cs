/*
 * Flowing water is transparent, can be walked through and reports material 1 like still water, but
 * it is drawn with prefabs from WaterManager instead of generated quads. On the first render, the
 * water neighbours at pX, pZ, nX and nZ are packed into a four-bit mask. That mask picks a side,
 * diagonal or upward fill model and its rotation about y.
 */
using System;
using UnityEngine;

namespace Timber_and_Stone.Blocks
{
    public class BlockWaterFlowing : BlockProperties
    {
        public BlockWaterFlowing(ushort id) : base(id)
        {
        }
        
        public override bool isTransparent()
        {
            return true;
        }

        public override bool canUnitWalkThrough()
        {
            return true;
        }

        public override uint getMaterialID() {
            return 1;
        }

        /// <summary>
        /// The model is chosen only while the caller passes null. Once it is created and kept
        /// through the ref parameter, later calls leave it unchanged even if the neighbours have
        /// since changed. The method returns null in every case.
        /// </summary>
        public override BlockRenderCords renderBlock(IBlockNeighbours neighbours, ref Transform model)
        {
            if (model == null)
            {
                Vector3 rot;
                int type = 0;
                // Bits: pX = 1, pZ = 2, nX = 4, nZ = 8; BlockWater and BlockWaterFlowing both
                // count as water.
                if (neighbours.pX is BlockWater || neighbours.pX is BlockWaterFlowing)
                    type |= 1;
                if (neighbours.pZ is BlockWater || neighbours.pZ is BlockWaterFlowing)
                    type |= 2;
                if (neighbours.nX is BlockWater || neighbours.nX is BlockWaterFlowing)
                    type |= 4;
                if (neighbours.nZ is BlockWater || neighbours.nZ is BlockWaterFlowing)
                    type |= 8;

                switch (type)
                {
                    // Each side-model case pairs a single neighbour with the three-neighbour mask
                    // that lacks its opposite. For example, 1 and 11 (1+2+8, no nX) both have
                    // water at pX but not nX and get 270 degrees. Likewise 2 pairs with 7, 4 with
                    // 14, and 8 with 13.
                    case 1:
                    case 11:
                        model = UnityEngine.Object.Instantiate(WaterManager.getInstance().waterFillSideObj, Vector3.zero, Quaternion.identity) as Transform;
                        rot = model.eulerAngles;
                        rot.y = 270;
                        model.eulerAngles = rot;
                        break;
                    case 2:
                    case 7:
                        model = UnityEngine.Object.Instantiate(WaterManager.getInstance().waterFillSideObj, Vector3.zero, Quaternion.identity) as Transform;
                        rot = model.eulerAngles;
                        rot.y = 180;
                        model.eulerAngles = rot;
                        break;
                    case 4:
                    case 14:
                        model = UnityEngine.Object.Instantiate(WaterManager.getInstance().waterFillSideObj, Vector3.zero, Quaternion.identity) as Transform;
                        rot = model.eulerAngles;
                        rot.y = 90;
                        model.eulerAngles = rot;
                        break;
                    case 8:
                    case 13:
                        model = UnityEngine.Object.Instantiate(WaterManager.getInstance().waterFillSideObj, Vector3.zero, Quaternion.identity) as Transform;
                        rot = model.eulerAngles;
                        rot.y = 0;
                        model.eulerAngles = rot;
                        break;
                    // Diagonal model for two adjacent neighbours: 3 is pX with pZ at 180, 6 is pZ
                    // with nX at 90, 12 is nX with nZ at 0, and 9 is pX with nZ at 270.
                    case 3:
                        model = UnityEngine.Object.Instantiate(WaterManager.getInstance().waterFillDiagObj, Vector3.zero, Quaternion.identity) as Transform;
                        rot = model.eulerAngles;
                        rot.y = 180;
                        model.eulerAngles = rot;
                        break;
                    case 6:
                        model = UnityEngine.Object.Instantiate(WaterManager.getInstance().waterFillDiagObj, Vector3.zero, Quaternion.identity) as Transform;
                        rot = model.eulerAngles;
                        rot.y = 90;
                        model.eulerAngles = rot;
                        break;
                    case 12:
                        model = UnityEngine.Object.Instantiate(WaterManager.getInstance().waterFillDiagObj, Vector3.zero, Quaternion.identity) as Transform;
                        rot = model.eulerAngles;
                        rot.y = 0;
                        model.eulerAngles = rot;
                        break;
                    case 9:
                        model = UnityEngine.Object.Instantiate(WaterManager.getInstance().waterFillDiagObj, Vector3.zero, Quaternion.identity) as Transform;
                        rot = model.eulerAngles;
                        rot.y = 270;
                        model.eulerAngles = rot;
                        break;
                    // Reached for masks 0, 5, 10 and 15, meaning no water neighbours, two opposite
                    // ones, or all four. The upward fill model keeps the prefab's rotation.
                    default:
                        model = UnityEngine.Object.Instantiate(WaterManager.getInstance().waterFillUpObj, Vector3.zero, Quaternion.identity) as Transform;
                        break;
                }
            }
            return null;
        }

        public override string getName() {
            return "Flowing Water";
        }
    }
}
