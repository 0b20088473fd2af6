/*
 * Picks a scaffolding piece's model and facing from the scaffolding blocks around it, looked up
 * through ChunkManager. ShowScaffolding calls CheckAbove(true), which also makes each scaffolding
 * neighbor below, above and on either z side recheck itself with init false. That way the update
 * spreads exactly one step and never recurses back.
 */
using UnityEngine;

public class Scaffolding : MonoBehaviour {
    public Vector3 chunkPos;
    public Vector3 blockPos;

    public bool blockAbove;
    public bool blockNorthSouth;

    public int rotation;

    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


    /// <summary>
    /// Checks if there is a block above. Also show the middle or top model of the scaffolding off this.
    /// </summary>
    /// <param name="init">If set to <c>true</c> if you want to force updates all around.</param>
    public void CheckAbove(bool init) {
        // Four neighbors are read: up, down, and one step each way along z, which the names treat
        // as north (-z) and south (+z).
        int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(chunkPos, blockPos, Vector3.up, false);
        int below = AManager<ChunkManager>.getInstance().GetBlockAtPosition(chunkPos, blockPos, Vector3.down, false);
        int northcheck = AManager<ChunkManager>.getInstance().GetBlockAtPosition(chunkPos, blockPos, new Vector3(0, 0, -1), false);
        int southCheck = AManager<ChunkManager>.getInstance().GetBlockAtPosition(chunkPos, blockPos, new Vector3(0, 0, 1), false);

        if((below == (int)globalBlockInfo.eBlocks.scaffolding) && init) {
            Transform obj = AManager<ChunkManager>.getInstance().GetObjAtPosition(chunkPos, blockPos, Vector3.down);
            obj.GetComponent<Scaffolding>().CheckAbove(false);
        }
        // blockAbove, blockNorthSouth and rotation are only ever set here, never reset. A piece
        // therefore keeps its mid model and 90-degree turn after the neighbor that caused them is
        // gone.
        if(block == (int)globalBlockInfo.eBlocks.scaffolding) {
            blockAbove = true;
            if(init) {
                Transform obj = AManager<ChunkManager>.getInstance().GetObjAtPosition(chunkPos, blockPos, Vector3.up);
                obj.GetComponent<Scaffolding>().CheckAbove(false);
            }
        }
        // Scaffolding on either z side turns the piece 90 degrees; with none, rotation keeps its
        // earlier value, 0 unless set before.
        if(southCheck == (int)globalBlockInfo.eBlocks.scaffolding) {
            blockNorthSouth = true;
            rotation = 90;
            if(init) {
                Transform obj = AManager<ChunkManager>.getInstance().GetObjAtPosition(chunkPos, blockPos, new Vector3(0, 0, 1));
                obj.GetComponent<Scaffolding>().CheckAbove(false);
            }
        }
        if(northcheck == (int)globalBlockInfo.eBlocks.scaffolding) {
            blockNorthSouth = true;
            rotation = 90;
            if(init) {
                Transform obj = AManager<ChunkManager>.getInstance().GetObjAtPosition(chunkPos, blockPos, new Vector3(0, 0, -1));
                obj.GetComponent<Scaffolding>().CheckAbove(false);
            }
        }

        // scaffolding01 is the mid model shown beneath another piece; scaffolding02 is the top
        // model.
        if(blockAbove) {
            ShowMid();
        } else {
            ShowTop();
        }

        // Only the y angle is replaced, so the x and z rotation stay as they were.
        Vector3 euler = transform.eulerAngles;
        euler.y = rotation;
        transform.eulerAngles = euler;
    }


    #region ShowModel
    public void ShowTop() {
        transform.Find("scaffolding02").GetComponent<MeshRenderer>().enabled = true;
        transform.Find("scaffolding01").GetComponent<MeshRenderer>().enabled = false;
    }

    public void ShowMid() {
        transform.Find("scaffolding02").GetComponent<MeshRenderer>().enabled = false;
        transform.Find("scaffolding01").GetComponent<MeshRenderer>().enabled = true;
    }
    #endregion

    public void ShowScaffolding()
    {
        CheckAbove(true);
    }


}
