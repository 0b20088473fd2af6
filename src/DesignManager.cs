/*
 * Keeps the colony's work designations (build, mine, road, farm, livestock, hall, guard and
 * patrol), turns the player's box selections into them, and offers them to workers through pools
 * registered with the faction's work pool. For build, mine and road boxes, a Selecting method
 * refills selectedBlocks while the box changes: the start cell's world position goes in slot 0 and
 * offsets from startBlock follow. The matching Close method then checks each offset cell, stores
 * it in a pool dictionary or in roadCoords, and rebuilds the overlay mesh. Zone designations go
 * through AddDesignation, which checks the zone's cells and sets flags in ChunkManager's block
 * array. The pools read the same collections this class edits, and SaveGame and LoadGame write and
 * read all of them in one fixed line order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using Timber_and_Stone;
using Timber_and_Stone.Blocks;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

/// <summary>
/// Reached as a singleton through AManager. Start has to run before any selection, validation or
/// save/load call, because it creates the pools and collections those methods dereference. Init has
/// to run before anything reads worldSizeX, worldSizeY or worldSizeZ.
/// </summary>
public class DesignManager : AManager<DesignManager>
    {

        /// <summary>
        /// Transforms that carry a FarmDesignation component. The farm pool keeps this exact list
        /// instance from Start on, so zones must be added to and removed from this list rather than
        /// to a replacement list.
        /// </summary>
        public List<Transform> farmZones;
        public List<Transform> roadZones;
        /// <summary>
        /// Transforms that carry a LivestockDesignation component. AddDesignation appends one only
        /// after ParseLivestock accepts it, and SaveGame writes one line for each.
        /// </summary>
        public List<Transform> livestockZones;
        /// <summary>
        /// Every cell designated as road by a box selection. Membership is tested with a linear
        /// Contains. ValidateRoadBlock sets isRoad in the chunk array for these cells, and road
        /// removal clears it.
        /// </summary>
        public List<Coordinate> roadCoords;
        /// <summary>
        /// Patrol points are matched one cell higher than guard points.
        /// isBlockInMilitaryDesignations subtracts one from a patrol point's y but compares a guard
        /// point's coordinate as it is, and both validation methods use the same one-cell shift
        /// between the two sets.
        /// </summary>
        public HashSet<PatrolRoute> patrolRoutes;
        public HashSet<GuardPoint> guardPositions;
        /// <summary>
        /// Holds at most one hall. When a new hall is accepted, AddDesignation destroys the
        /// previous hall's game object and keeps the new one here.
        /// </summary>
        public Transform hallZone;
        public Transform accessPointObj;

        /// <summary>
        /// Prefabs that LoadGame instantiates to rebuild guard points and patrol points from the
        /// save file.
        /// </summary>
        public Transform patrolPointSelector;
        public Transform guardPointSelector;

        /// <summary>
        /// Slot 0 holds the world position of the selection's start cell. Slots 1 onward hold
        /// integer offsets from startBlock. For this reason the Close methods and
        /// RebuildSelectionMesh loop from index 1, and RebuildSelectionMesh uses slot 0 as its
        /// origin.
        /// </summary>
        public List<Vector3> selectedBlocks;
        public List<Transform> selectedTrees;
        /// <summary>
        /// Rebuilt from roadCoords by ParseAllRoads, together with the four edge flags below. A
        /// corner cell that lies on two map edges is listed twice.
        /// </summary>
        public List<Coordinate> edgeRoads;
        public bool edgeRoadNorth;
        public bool edgeRoadSouth;
        public bool edgeRoadWest;
        public bool edgeRoadEast;

        /// <summary>
        /// buildObject, mineObject and roadObject hold the meshes that RebuildDesignationMesh
        /// writes for types 1, 2 and 3. buildSelector holds the preview mesh that
        /// RebuildSelectionMesh(1) writes.
        /// </summary>
        public Transform buildObject;
        public Transform buildSelector;
        public Transform mineObject;
        public Transform roadObject;

        /// <summary>
        /// The selection size used at the last rebuild. The Selecting methods refill selectedBlocks
        /// only when the incoming size differs from it, so setting x to -1000 forces a refill on
        /// the next call.
        /// </summary>
        public Vector3 lastSize;


        public int chunkSizeX;
        public int chunkSizeZ;

        /// <summary>
        /// Copied from ChunkManager.worldSize by Init and truncated to int. ValidateBuildBlock
        /// reads WorldManager's worldSizeY instead of these fields.
        /// </summary>
        public int worldSizeX;
        public int worldSizeY;
        public int worldSizeZ;

        /// <summary>
        /// Set on every Selecting call: true while LeftAlt and LeftShift are both held. The Close
        /// methods read it to decide whether the box removes designations or adds them.
        /// </summary>
        public bool buildRemove;

        /// <summary>
        /// The materials assigned to the box selector by mode. removeTexture is used whenever
        /// buildRemove is on.
        /// </summary>
        public Material buildTexture;
        public Material mineTexture;
        public Material chopTexture;
        public Material guardTexture;
        public Material roadTexture;
        public Material highlightTextureBlue;
        public Material highlightTextureRed;
        public Material highlightTextureYellow;
        public Material removeTexture;

        public Transform farmDesignation;
        public Transform roadDesignation;
        public Transform hallDesignation;
        public Transform livestockDesignation;

        /// <summary>
        /// Scratch buffers shared by RebuildSelectionMesh, RebuildDesignationMesh and
        /// CreateVoxelMesh. Each rebuild clears them, then CreateVoxelMesh appends four vertices
        /// and six indices for every face it emits.
        /// </summary>
        public List<Vector3> newVertices;
        public List<int> newTriangles;
        public Transform debugGizmo;

        /// <summary>
        /// Upper bound on the number of entries in the build pool, in the mine pool and in
        /// roadCoords, each counted separately. The add branches of the Close methods check it
        /// before every insertion, so a large box is cut off rather than rejected.
        /// </summary>
        public readonly uint DesignationBlockLimit = 2500;
        /// <summary>
        /// Private pools created in Start and registered with the faction work pool. buildPool and
        /// minePool are also the stores of record for build and mine designations.
        /// </summary>
        private DesignBuildPool buildPool;
        private DesignMinePool minePool;
        private DesignFarmPool farmPool;
        private PatrolPool patrolPool;
        private GuardPool guardPool;
        private BallistaPool ballistaPool;

	    /// <summary>
	    /// While true, HideDesignations returns at once and leaves every designation visible.
	    /// ShowDesignations ignores this flag.
	    /// </summary>
	    public bool contextDesignToggle;

	    /// <summary>
	    /// Holds one build or mine entry in the LoadGame branch for files without the version
	    /// header. That format stores ids, block positions and chunk positions in separate runs of
	    /// one line, so each piece is assembled from three places.
	    /// </summary>
	    struct designationPiece
        {
            public int blockID;
            public Vector3 chunk;
            public Vector3 block;
        }

        /// <summary>
        /// Creates the pools and the guard, patrol, edge-road and road collections, then registers
        /// the six pools under fixed keys. The farm, patrol and guard pools keep references to
        /// farmZones, patrolRoutes and guardPositions, so those fields must keep the same instances
        /// afterwards. farmZones is not created here and is used as it is already assigned.
        /// </summary>
        void Start()
        {
            buildPool = new DesignBuildPool();
            minePool = new DesignMinePool();
            farmPool = new DesignFarmPool(farmZones);
            guardPositions = new HashSet<GuardPoint>();
            patrolRoutes = new HashSet<PatrolRoute>();
            edgeRoads = new List<Coordinate>();
            patrolPool = new PatrolPool(patrolRoutes);
            guardPool = new GuardPool(guardPositions);
            ballistaPool = new BallistaPool();
            roadCoords = new List<Coordinate>();

            var fc = WorldManager.getInstance().controllerObj.GetComponent<AFactionController>();
            fc.getWorkPool().RegisterPool("vanilla.build.blocks", buildPool);
            fc.getWorkPool().RegisterPool("vanilla.mine.blocks", minePool);
            fc.getWorkPool().RegisterPool("vanilla.farm.blocks", farmPool);
            fc.getWorkPool().RegisterPool("vanilla.military.patrol", patrolPool);
            fc.getWorkPool().RegisterPool("vanilla.military.guard", guardPool);
            fc.getWorkPool().RegisterPool("vanilla.military.ballista", ballistaPool);
        }

        private void Update()
        {
            // Pressing Home recomputes the edge road list and flags from roadCoords, the same step
            // CloseRoadSelection and LoadGame run.
            if (Input.GetKeyUp(KeyCode.Home))
            {
                ParseAllRoads();
            }
        }

        public void Init()
        {
            // The float world size is truncated to int. Selection, validation and road code read
            // ChunkManager or WorldManager directly instead of these fields.
            worldSizeX = (int)ChunkManager.getInstance().worldSize.x;
            worldSizeY = (int)ChunkManager.getInstance().worldSize.y;
            worldSizeZ = (int)ChunkManager.getInstance().worldSize.z;
        }


        public void AddGuardPoint(Transform selectorObj)
        {
            // The +0.1 nudge in x and z moves the point into the cell before the
            // world-to-coordinate conversion. LoadGame places guard selectors at coordinate.world
            // minus the same amount, so a saved coordinate comes back unchanged. Adding a
            // GuardPoint that is already in the set leaves the set unchanged.
            var guardPoint = selectorObj.GetComponent<GuardPoint>();
            guardPoint.coordinate = Coordinate.FromWorld(selectorObj.position + new Vector3(0.1f, 0, 0.1f));
            guardPositions.Add(guardPoint);
            guardPoint.UpdateRadiusMesh();
        }

        /// <summary>
        /// Only sets the remove flag and the box material for this frame. The trees are picked from
        /// the box bounds when CloseChopSelection runs, so nothing is cached here.
        /// </summary>
        public void SelectingChopArea(Vector3 size, Vector3 startChunk, Vector3 startBlock, Transform boxSelector)
        {
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftShift))
            {
                buildRemove = true;
                boxSelector.renderer.material = removeTexture;
            }
            else
            {
                buildRemove = false;
                boxSelector.renderer.material = chopTexture;
            }
        }


        /// <summary>
        /// Called repeatedly while a build box is dragged. Holding LeftAlt gives hollow walls,
        /// LeftShift a single wall, LeftControl every second cell along a line, and no modifier a
        /// filled box. Alt with Shift switches to remove mode, which falls through to the filled
        /// box. Each mode refills selectedBlocks with offsets and switches between the box renderer
        /// and the buildSelector preview.
        /// </summary>
        public void SelectingBuildArea(Vector3 size, Vector3 startChunk, Vector3 startBlock, Transform boxSelector)
        {
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftShift))
            {
                buildRemove = true;
                boxSelector.renderer.material = removeTexture;
            }
            else
            {
                buildRemove = false;
                boxSelector.renderer.material = buildTexture;
            }
            // Pressing or releasing any of the three modifier keys changes the mode without
            // changing the size. Invalidating lastSize makes the size test below pass, so the
            // selection is rebuilt for the new mode.
            if (Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.LeftShift))
            {
                lastSize.x = -1000f;
            }
            // The rebuild runs only when the size changed since the last rebuild, so holding a box
            // still does not refill the list or the preview mesh on every call.
            if (size != lastSize)
            {
                selectedBlocks.Clear();

                selectedBlocks.Add(ChunkManager.getInstance().GetWorldPosition(startChunk, startBlock));
                // Hollow mode keeps the cells on the box's outer x and z boundary on every layer,
                // which gives four walls with no floor or roof fill.
                if (Input.GetKey(KeyCode.LeftAlt) && !buildRemove)
                {
                   
                    boxSelector.GetComponent<MeshRenderer>().renderer.enabled = false;
                    buildSelector.GetComponent<MeshRenderer>().renderer.enabled = true;
                    // Each axis counter steps toward size by its sign and stops on equality, so
                    // for size.x = -3 the counter runs 0, -1, -2. A zero component adds nothing,
                    // and the offsets stay relative to startBlock.
                    for (int bx = 0; bx != size.x; ((!(size.x < 0)) ? new Func<int>(() => bx++) : delegate
                    {
                        return bx--;
                    }).Invoke())
                    {
                        for (int by = 0; by != size.y; ((!(size.y < 0)) ? new Func<int>(() => by++) : delegate
                        {
                            return by--;
                        }).Invoke())
                        {
                            for (int bz = 0; bz != size.z; ((!(size.z < 0)) ? new Func<int>(() => bz++) : delegate
                            {
                                return bz--;
                            }).Invoke())
                            {
                            
                                // A cell is kept when its x or z offset is at either end of its
                                // axis. For size (4, 2, 3) each layer has 12 cells, the two inner
                                // cells (1, 1) and (2, 1) are dropped, and 20 offsets result
                                // across the two layers.
                                if (bz == 0 || Mathf.Abs(bz) == Mathf.Abs(size.z) - 1 || bx == 0 || Mathf.Abs(bx) == Mathf.Abs(size.x) - 1)
                                {
                                    selectedBlocks.Add(new Vector3(bx, by, bz));
                                }
                            }
                        }
                    }
                }
                else if (Input.GetKey(KeyCode.LeftShift) && !buildRemove)
                {
                    

                    // Wall mode: the wall runs along whichever horizontal axis is longer, spans
                    // the full height, and keeps a zero offset on the other axis. When |x| equals
                    // |z|, the z axis is used.
                    boxSelector.GetComponent<MeshRenderer>().renderer.enabled = false;
                    buildSelector.GetComponent<MeshRenderer>().renderer.enabled = true;
                    // Example: size (5, 3, 2) gives an x-wall of 5 × 3 = 15 offsets, all with z =
                    // 0.
                    if (Mathf.Abs(size.x) > Mathf.Abs(size.z))
                    {
                        for (int num6 = 0; num6 != size.x; ((!(size.x < 0)) ? new Func<int>(() => num6++) : delegate
                        {
                            return num6--;
                        }).Invoke())
                        {
                            for (int num7 = 0; num7 != size.y; ((!(size.y < 0)) ? new Func<int>(() => num7++) : delegate
                            {
                                return num7--;
                            }).Invoke())
                            {
                                selectedBlocks.Add(new Vector3(num6, num7, 0f));
                            }
                        }
                    }
                    else
                    {
                        for (int num8 = 0; num8 != size.z; ((!(size.z < 0)) ? new Func<int>(() => num8++) : delegate
                        {
                            return num8--;
                        }).Invoke())
                        {
                            for (int num9 = 0; num9 != size.y; ((!(size.y < 0)) ? new Func<int>(() => num9++) : delegate
                            {
                                return num9--;
                            }).Invoke())
                            {
                                selectedBlocks.Add(new Vector3(0f, num9, num8));
                            }
                        }
                    }
                }
                else if (Input.GetKey(KeyCode.LeftControl) && !buildRemove)
                {
                    

                    // Alternate mode: a single row at y offset 0 along the longer horizontal axis,
                    // taking every second cell.
                    boxSelector.GetComponent<MeshRenderer>().renderer.enabled = false;
                    buildSelector.GetComponent<MeshRenderer>().renderer.enabled = true;
                    if (Mathf.Abs(size.x) > Mathf.Abs(size.z))
                    {
                        for (int n = 0; n != size.x;)
                        {
                            selectedBlocks.Add(new Vector3(n, 0f, 0f));
    
                            // The counter moves by 2 toward size and breaks once it passes size.
                            // With size.x = 5 the offsets are 0, 2, 4, and 6 breaks the loop. With
                            // size.x = 4 they are 0 and 2, and the loop condition ends it at 4.
                            // With size.x = -5 they are 0, -2, -4.
                            if (size.x < 0)
                            {
                                n -= 2;
                                if (n < size.x)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                n += 2;
                                if (n > size.x)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int num = 0; num != size.z;)
                        {
                            selectedBlocks.Add(new Vector3(0f, 0f, num));
                            
                            if (size.z < 0)
                            {
                                num -= 2;
                                if (num < size.z)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                num += 2;
                                if (num > size.z)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {

                    // Filled mode, also used in remove mode: every cell of the box is listed, and
                    // the plain box renderer is shown instead of the preview mesh.
                    boxSelector.GetComponent<MeshRenderer>().renderer.enabled = true;
                    buildSelector.GetComponent<MeshRenderer>().renderer.enabled = false;

                    for (int bx = 0; bx != size.x; ((!(size.x < 0)) ? new Func<int>(() => bx++) : delegate
                    {
                        return bx--;
                    }).Invoke())
                    {
                        for (int by = 0; by != size.y; ((!(size.y < 0)) ? new Func<int>(() => by++) : delegate
                        {
                            return by--;
                        }).Invoke())
                        {
                            for (int bz = 0; bz != size.z; ((!(size.z < 0)) ? new Func<int>(() => bz++) : delegate
                            {
                                return bz--;
                            }).Invoke())
                            {
                                selectedBlocks.Add(new Vector3(bx, by, bz));
                            }
                        }
                    }
                }
                // The preview mesh is rebuilt only when at least one modifier is held and Alt and
                // Shift are not held together, that is, in one of the three shaped build modes and
                // never in remove mode.
                if ((Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.LeftControl)) && (!Input.GetKey(KeyCode.LeftAlt) || !Input.GetKey(KeyCode.LeftShift)))
                {
                    RebuildSelectionMesh(1);
                }
                // Recorded only after a rebuild, so the next call skips work until the box size
                // changes again.
                lastSize = size;
            }
        }

        /// <summary>
        /// Drops the build designation at this cell and the mine designation at the cell below it,
        /// rebuilding only the overlay mesh whose pool actually changed.
        /// </summary>
        public void ReValidateBlock(Coordinate coordinate)
        {
            if (buildPool.blocks.ContainsKey(coordinate))
            {
                buildPool.blocks.Remove(coordinate);
                RebuildDesignationMesh(1);
            }
            if (minePool.blocks.ContainsKey(coordinate + Vector3.down))
            {
                minePool.blocks.Remove(coordinate + Vector3.down);
                RebuildDesignationMesh(2);
            }
        }

        /// <summary>
        /// True when the cell is in the build pool, the mine pool, a farm flag, or the military
        /// designations, checked in that order and stopping at the first match.
        /// </summary>
        public bool isBlockDesignatedForWork(Coordinate coordinate)
        {
            if(buildPool.blocks.ContainsKey(coordinate))
                return true;
            if(minePool.blocks.ContainsKey(coordinate))
                return true;
            if(ChunkManager.getInstance().CheckForFarmBlock(coordinate.chunk, coordinate.block, Vector3.zero))
                return true;
            if(isBlockInMilitaryDesignations(coordinate))
                return true;
            return false;
        }

        /// <summary>
        /// Linear scans over every guard point and every patrol point. Cost grows with the number
        /// of points, and the result depends on the offsets noted below.
        /// </summary>
        public bool isBlockInMilitaryDesignations(Coordinate coordinate)
        {
            foreach (var guard in guardPositions)
            {
                if(guard.coordinate == coordinate)
                    return true;
            }
            foreach (var route in patrolRoutes)
            {
                foreach (var point in route.patrolPoints)
                {
                    // A patrol point matches the cell one below its own coordinate, while a guard
                    // point above matches its coordinate directly.
                    if(point.coordinate - new Vector3i(0, 1, 0) == coordinate)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks through every farm zone's parallel chunk and block lists for the first matching
        /// entry, sets its state, and returns. If no zone holds the cell, nothing changes.
        /// </summary>
        public void ChangeFarmState(Vector3 chunk, Vector3 block, int state)
        {
            for (int i = 0; i < farmZones.Count; i++)
            {
                for (int j = 0; j < farmZones[i].GetComponent<FarmDesignation>().chunks.Count; j++)
                {
                    if (farmZones[i].GetComponent<FarmDesignation>().chunks[j] == chunk && farmZones[i].GetComponent<FarmDesignation>().blocks[j] == block)
                    {
                        farmZones[i].GetComponent<FarmDesignation>().farmState[j] = state;
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Same filled box as plain build mode, with no hollow, wall or alternate modes. The
        /// modifier keys do not reset lastSize here, so switching into or out of remove mode
        /// changes the material at once but leaves the list as it was until the size changes.
        /// </summary>
        public void SelectingRoadArea(Vector3 size, Vector3 startChunk, Vector3 startBlock, Transform boxSelector)
        {
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftShift))
            {
                buildRemove = true;
                boxSelector.renderer.material = removeTexture;
            }
            else
            {
                buildRemove = false;
                boxSelector.renderer.material = roadTexture;
            }
            if (size != lastSize)
            {
                selectedBlocks.Clear();

                selectedBlocks.Add(ChunkManager.getInstance().GetWorldPosition(startChunk, startBlock));
                boxSelector.GetComponent<MeshRenderer>().renderer.enabled = true;

                for (int bx = 0; bx != size.x; ((!(size.x < 0)) ? new Func<int>(() => bx++) : delegate
                {
                    return bx--;
                }).Invoke())
                {
                    for (int by = 0; by != size.y; ((!(size.y < 0)) ? new Func<int>(() => by++) : delegate
                    {
                        return by--;
                    }).Invoke())
                    {
                        for (int bz = 0; bz != size.z; ((!(size.z < 0)) ? new Func<int>(() => bz++) : delegate
                        {
                            return bz--;
                        }).Invoke())
                        {
                            selectedBlocks.Add(new Vector3(bx, by, bz));
                        }
                    }
                }
                lastSize = size;
            }
        }


        /// <summary>
        /// Same filled box as the road selection, with the mine material. Remove mode is again Alt
        /// with Shift.
        /// </summary>
        public void SelectingMineArea(Vector3 size, Vector3 startChunk, Vector3 startBlock, Transform boxSelector)
        {
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftShift))
            {
                buildRemove = true;
                boxSelector.renderer.material = removeTexture;
            }
            else
            {
                buildRemove = false;
                boxSelector.renderer.material = mineTexture;
            }
            if (size != lastSize)
            {
                selectedBlocks.Clear();

                selectedBlocks.Add(ChunkManager.getInstance().GetWorldPosition(startChunk, startBlock));
                boxSelector.GetComponent<MeshRenderer>().renderer.enabled = true;

                for (int bx = 0; bx != size.x; ((!(size.x < 0)) ? new Func<int>(() => bx++) : delegate
                {
                    return bx--;
                }).Invoke())
                {
                    for (int by = 0; by != size.y; ((!(size.y < 0)) ? new Func<int>(() => by++) : delegate
                    {
                        return by--;
                    }).Invoke())
                    {
                        for (int bz = 0; bz != size.z; ((!(size.z < 0)) ? new Func<int>(() => bz++) : delegate
                        {
                            return bz--;
                        }).Invoke())
                        {
                            selectedBlocks.Add(new Vector3(bx, by, bz));
                        }
                    }
                }
                lastSize = size;
            }
        }


        /// <summary>
        /// CheckChopDesignation runs against the box collider's bounds. The trees then added to or
        /// removed from the chop queue are whatever selectedTrees holds after that call. The list
        /// is cleared and the box destroyed in both modes.
        /// </summary>
        public void CloseChopSelection(Vector3 startChunk, Vector3 startBlock, Transform currentSelectBox)
        {
            if (buildRemove)
            {
                TerrainObjectManager.getInstance().CheckChopDesignation(currentSelectBox.collider.bounds);
                for (int i = 0; i < selectedTrees.Count; i++)
				{
					TerrainObjectManager.getInstance().RemoveFromChopQueue(selectedTrees[i].GetComponent<TreeFlora>());
				}
            }
            else
            {
                TerrainObjectManager.getInstance().CheckChopDesignation(currentSelectBox.collider.bounds);
                for (int i = 0; i < selectedTrees.Count; i++)
                {
					TerrainObjectManager.getInstance().AddToChopQue(selectedTrees[i].GetComponent<TreeFlora>());
				}
            }
            selectedTrees.Clear();
            Destroy(currentSelectBox.gameObject);
        }


        /// <summary>
        /// Applies the finished build box. In remove mode it cancels build designations under the
        /// box. Otherwise it adds a WorkBuildBlock for each offset cell that passes
        /// ValidateBuildBlock and is not already designated. It then clears the selection and
        /// preview and rebuilds the build overlay.
        /// </summary>
        public void CloseBuildSelection(Vector3 startChunk, Vector3 startBlock, int tile, Transform currentSelectBox)
        {
            // Negative tile ids index the block table by their absolute value. ValidateBuildBlock
            // still receives the signed tile.
            var block = BlockProperties.blocks[Mathf.Abs(tile)];
            Debug.Log(block);
            if (buildRemove)
            {
                // Slot 0 holds the start world position, not an offset, so it is skipped.
                for (int i = 1; i < selectedBlocks.Count; i++)
                {                    
                    var coordinate = Coordinate.FromChunkBlock(startChunk, startBlock + selectedBlocks[i]);
                    WorkBuildBlock buildWork;
                    if (buildPool.blocks.TryGetValue(coordinate, out buildWork))
                    {
                        // A worker currently running this task is interrupted before the entry is
                        // removed. A stale unit reference that is no longer on the worker's task
                        // stack is left alone.
                        if (buildWork.unit != null)
                            if(buildWork.unit.taskStackContains(buildWork))
                                buildWork.unit.interruptTask();
                        buildPool.blocks.Remove(coordinate);
                    }
                }
            }
            else
            {
                for (int i = 1; i < selectedBlocks.Count; i++)
                {
                    // The limit is checked before each insertion. With 2495 build entries and 20
                    // valid new cells, five are added and the message appears on the next pass.
                    // Cells rejected by validation or already present add nothing toward the cap.
                    if (buildPool.blocks.Count >= DesignationBlockLimit)
                    {
                        AManager<GUIManager>.getInstance().AddTextLine("Designations of this type cannot exceed " + DesignationBlockLimit + " blocks. Designation truncated.", null);
                        break;
                    }
                    var coordinate = Coordinate.FromChunkBlock(startChunk, startBlock + selectedBlocks[i]);
						
                    // Invalid cells are skipped one by one rather than failing the whole box.
                    if (!ValidateBuildBlock(coordinate, tile))
                        continue;

                    if (!buildPool.blocks.ContainsKey(coordinate))
                    {
                        buildPool.blocks.Add(coordinate, new WorkBuildBlock(buildPool, coordinate, block));
                    }
                }
            }

            selectedBlocks.Clear();

            // The preview mesh on buildSelector is emptied directly; the designation overlay is
            // rebuilt next.
            buildSelector.GetComponent<MeshFilter>().mesh.Clear();
            
            RebuildDesignationMesh(1);
            Destroy(currentSelectBox.gameObject);
        }


        /// <summary>
        /// Mirror of CloseBuildSelection for the mine pool, using ValidateMineBlock and the type-2
        /// overlay. ValidateMineBlock can change the world for scaffolding cells while the box is
        /// applied.
        /// </summary>
        public void CloseMineSelection(Vector3 startChunk, Vector3 startBlock, Transform currentSelectBox)
        {

            if (buildRemove)
            {
				for (int i = 1; i < selectedBlocks.Count; i++)
				{                    
                    var coordinate = Coordinate.FromChunkBlock(startChunk, startBlock + selectedBlocks[i]);
                    WorkMineBlock mineWork;
                    if (minePool.blocks.TryGetValue(coordinate, out mineWork))
                    {
                        if (mineWork.unit != null)
                            if(mineWork.unit.taskStackContains(mineWork))
                                mineWork.unit.interruptTask();
                        minePool.blocks.Remove(coordinate);
                    }
				}
            }
            else
            {
                for (int i = 1; i < selectedBlocks.Count; i++)
                {
                    if (minePool.blocks.Count >= DesignationBlockLimit)
                    {
                        AManager<GUIManager>.getInstance().AddTextLine("Designations of this type cannot exceed " + DesignationBlockLimit + " blocks. Designation truncated.", null);
                        break;
                    }
                    var coordinate = Coordinate.FromChunkBlock(startChunk, startBlock + selectedBlocks[i]);
					
                    if (!ValidateMineBlock(coordinate))
                        continue;

                    if (!minePool.blocks.ContainsKey(coordinate))
                    {
                        minePool.blocks.Add(coordinate, new WorkMineBlock(minePool, coordinate));
                    }
                }
            }

            selectedBlocks.Clear();

            buildSelector.GetComponent<MeshFilter>().mesh.Clear();
            
            RebuildDesignationMesh(2);
            Destroy(currentSelectBox.gameObject);
        }


        /// <summary>
        /// Applies a road box to roadCoords. Removal also clears isRoad in the chunk array.
        /// Addition relies on ValidateRoadBlock to set isRoad.
        /// </summary>
        public void CloseRoadSelection(Vector3 startChunk, Vector3 startBlock, Transform currentSelectBox)
        {
            if (buildRemove)
            {
                for (int i = 1; i < selectedBlocks.Count; i++)
                {
                    var coordinate = Coordinate.FromChunkBlock(startChunk, startBlock + selectedBlocks[i]);                  
                    
                    if (roadCoords.Contains(coordinate))
                    {
                        roadCoords.Remove(coordinate);
                        // The chunk and block vectors are cast to int to index chunkArray and the
                        // chunk's block array directly.
                        ChunkManager.getInstance().chunkArray[(int)coordinate.chunk.x, (int)coordinate.chunk.y, (int)coordinate.chunk.z].blocks[(int)coordinate.block.x, (int)coordinate.block.y, (int)coordinate.block.z].isRoad = false;
                    }
                }
            }
            else
            {
                for (int i = 1; i < selectedBlocks.Count; i++)
                {
                    // The cap counts every road cell in roadCoords, not just the ones added by
                    // this box.
                    if (roadCoords.Count >= DesignationBlockLimit)
                    {

                        AManager<GUIManager>.getInstance().AddTextLine("Designations of this type cannot exceed " + DesignationBlockLimit + " blocks. Designation truncated.", null);
                        break;
                    }
                    var coordinate = Coordinate.FromChunkBlock(startChunk, startBlock + selectedBlocks[i]);


                    // ValidateRoadBlock sets isRoad as a side effect when it accepts, including
                    // for cells already in roadCoords.
                    if (!ValidateRoadBlock(coordinate))
                            continue;

                    if (!roadCoords.Contains(coordinate))
                    {
                        roadCoords.Add(coordinate);
                    }
                }
            }

            selectedBlocks.Clear();

            // The road overlay is rebuilt first, then the box is destroyed and the edge-road flags
            // are recomputed from the new roadCoords, and finally the type-2 mesh is rebuilt.
            RebuildDesignationMesh(3);
            Destroy(currentSelectBox.gameObject);
            ParseAllRoads();
            RebuildDesignationMesh(2);
        }




        /// <summary>
        /// Returns false at the first failing check and true when all pass. Besides tile tests it
        /// rejects cells near the top chunk layer, cells above road or farm flags, and cells that
        /// clash with guard or patrol points. The overlap test at the end casts a ray, so the
        /// result depends on the current terrain.
        /// </summary>
        bool ValidateBuildBlock(Coordinate coord, int buildTile)
        {
            // Chunks in the top two chunk layers of WorldManager's height are rejected. With
            // worldSizeY = 8, chunk.y 6 and 7 fail.
            if (coord.chunk.y > WorldManager.getInstance().worldSizeY - 3)
                return false;

            // Tiles at, above and below the cell, read without the final flag so the lookup
            // behaves the same for all three.
            var tileBlock = ChunkManager.getInstance().GetBlockAtPosition(coord.chunk, coord.block, Vector3.zero, false);
            var tileAbove = ChunkManager.getInstance().GetBlockAtPosition(coord.chunk, coord.block, Vector3.up, false);
            var tileBelow = ChunkManager.getInstance().GetBlockAtPosition(coord.chunk, coord.block, Vector3.down, false);
            //check for road obstruction
            if (ChunkManager.getInstance().CheckForRoadBlock(coord.chunk, coord.block, Vector3.down))
                return false;
            //check for farm obstruction
            if (ChunkManager.getInstance().CheckForFarmBlock(coord.chunk, coord.block, Vector3.down))
                return false;
            //check for tile above building
            if (tileAbove == 80)
                return false;
            // Check for Guard Points
            foreach (var guard in guardPositions)
            {
                // A guard point blocks building in the cell directly above it.
                if (guard.coordinate + new Vector3i(0, 1, 0) == coord)
                    return false;
            }
            // Check for Patrol points
            foreach (var route in patrolRoutes)
            {
                foreach (var point in route.patrolPoints)
                {
                    // A patrol point blocks building in its own cell, which is the cell one above
                    // the one isBlockInMilitaryDesignations matches.
                    if(point.coordinate == coord)
                        return false;
                }
            }

            //check the target block
            if (tileBlock != 0 && tileBlock != 80)
                return false;

            //check for midair designation
            if (tileBelow > 40 && tileBelow < 60)
                return false;
            // For this tile id the block below must lie in 1 to 10 and must not be 6. The other
            // build ids skip this test.
            if (buildTile == 75)
            {
                if (tileBelow > 10 || tileBelow < 1 || tileBelow == 6)
                    return false;
            }

            //check for overlapping designations
            var position = ChunkManager.getInstance().Pick(coord.world + new Vector3(0, 0.6f, 0), Vector3.down, false);
            // Pick casts from 0.6 above the cell's world position straight down. Its first two
            // results are the chunk and block of the hit, and the tile found there is what the
            // range test checks.
            var target = ChunkManager.getInstance().GetBlockAtPosition(position[0], position[1], Vector3.zero, false);
            if (target > 61 && target < 66)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false at the first failing check. Scaffolding cells are handled at once instead
        /// of being designated: the scaffolding is removed, the cell is rejected, and so
        /// scaffolding never enters the mine pool.
        /// </summary>
        bool ValidateMineBlock(Coordinate coord)
        {
            //check for bedrock
            if (coord.chunk.y == 0)
                return false;
            // Reads the cell's tile and the tile above it. The range tests below work on these raw
            // ids.
            int tileBlock = ChunkManager.getInstance().GetBlockAtPosition(coord.chunk, coord.block, Vector3.zero, false);
            int tileAbove = ChunkManager.getInstance().GetBlockAtPosition(coord.chunk, coord.block, Vector3.up, false);
            //check for overlapping designations
            if (tileBlock > 61 && tileBlock < 66)
            {
                return false;
            }
            //check tileBlock for a valid mineral
            if (tileBlock <= 0 || tileBlock == 80 || tileBlock > 90)
                return false;
            //check the block above
            if ((tileAbove == 80) || (tileAbove > 95) || (tileAbove < 0))
                return false;
            // Check for Guard Points
            foreach (var guard in guardPositions)
            {
                // A guard point blocks mining of its own cell, which is the cell
                // isBlockInMilitaryDesignations also matches.
                if (guard.coordinate == coord)
                    return false;
            }
            // Check for Patrol points
            foreach (var route in patrolRoutes)
            {
                foreach (var point in route.patrolPoints)
                {
                    // A patrol point blocks mining the cell one below it.
                    if(point.coordinate + new Vector3i(0, -1, 0) == coord)
                        return false;
                }
            }
            if (ChunkManager.getInstance().CheckForFarmBlock(coord.chunk, coord.block, Vector3.zero))
                return false;
            if (ChunkManager.getInstance().CheckForRoadBlock(coord.chunk, coord.block, Vector3.zero))
                return false;
            // The scaffolding tile is replaced on the spot. If the cell touches water it is
            // registered with the water manager and set to water. Otherwise it is cleared to tile
            // 0 and resource 133 gains one unit.
            if (tileBlock == BlockProperties.BlockScaffolding.getID() || tileBlock == BlockProperties.BlockScaffoldingTop.getID())
            {
                if (ChunkManager.getInstance().BlockTouchingWater(coord.chunk, coord.block))
                {
                    ChunkManager.getInstance().waterChunk.GetComponent<WaterManager>().AddWaterBlock(coord.chunk, coord.block, true, false);
                    ChunkManager.getInstance().SetBlock(coord.chunk, coord.block, BlockProperties.BlockWater);
                } else {
                    ChunkManager.getInstance().AddBlock(coord.chunk, coord.block, 0, true, true);
                    ResourceManager.getInstance().AddResource(133, 1);
                }
                return false;
            }

            return true;
        }


        /// <summary>
        /// Builds the preview shell from selectedBlocks. Each offset cell gets a small cube, and
        /// faces shared with another selected cell are dropped. Only type 1 maps to a holder
        /// (buildSelector), and a fresh Mesh replaces the old one on every call.
        /// </summary>
        public void RebuildSelectionMesh(int type)
        {
            Transform initialBuildObj = null;
            if (type == 1)
            {
                initialBuildObj = buildSelector;
            }
            initialBuildObj.GetComponent<MeshFilter>().mesh.Clear();
            Mesh selfMesh = new Mesh();
            initialBuildObj.GetComponent<MeshFilter>().mesh = selfMesh;
            newVertices.Clear();
            newTriangles.Clear();
            // Slot 0, the start world position, minus 0.1 on every axis, is the origin for every
            // preview cube.
            Vector3 offset = selectedBlocks[0] - new Vector3(0.1f, 0.1f, 0.1f);
            for (int i = 1; i < selectedBlocks.Count; i++)
            {
                bool top = true;
                bool bot = true;
                bool left = true;
                bool right = true;
                bool back = true;
                // Every cell is compared with every other, so a box of n cells costs n²
                // comparisons. Each match clears one face flag, and the else-if chain stops at the
                // first direction that matches for a given pair.
                for (int j = 1; j < selectedBlocks.Count; j++)
                {
                    Vector3 pos = selectedBlocks[j];
                    if ((selectedBlocks[i] + Vector3.left == pos))
                    {
                        left = false;
                    }
                    else if ((selectedBlocks[i] + Vector3.right == pos))
                    {
                        right = false;
                    }
                    else if ((selectedBlocks[i] + Vector3.up == pos))
                    {
                        top = false;
                    }
                    else if ((selectedBlocks[i] + Vector3.forward == pos))
                    {
                        back = false;
                    }
                    else if ((selectedBlocks[i] + Vector3.back == pos))
                    {
                        bot = false;
                    }
                }
                // Offsets are scaled by 0.2, the cell size used here. The flags are passed by
                // position, so bot fills CreateVoxelMesh's front slot.
                CreateVoxelMesh(offset + (selectedBlocks[i] * .2f), top, bot, back, left, right);
            }


            // The vertex array is assigned before the triangle array, so the indices already point
            // into a full vertex buffer when they are set.
            selfMesh.vertices = newVertices.ToArray();
            selfMesh.triangles = newTriangles.ToArray();

            selfMesh.RecalculateNormals();
            selfMesh.RecalculateBounds();
        }

        /// <summary>
        /// Clears, then recomputes edgeRoads and the four edge flags from roadCoords. A road cell
        /// counts as west or south at index 0 of the first chunk, and as east or north at index
        /// Chunk.size - 1 of the last chunk along x or z.
        /// </summary>
        public void ParseAllRoads()
        {
            edgeRoadSouth = false;
            edgeRoadNorth = false;
            edgeRoadEast = false;
            edgeRoadWest = false;
            edgeRoads.Clear();
            foreach (var roadCoord in roadCoords)
            {
                if (roadCoord.chunk.x == 0 && roadCoord.block.x == 0)
                {
                    edgeRoads.Add(roadCoord);
                    edgeRoadWest = true;
                }
                // Example with worldSize.x = 4: a road at chunk x 3 and block x Chunk.size - 1
                // sets the east flag. A cell at chunk (0, y, 0) and block (0, y, 0) sets both west
                // and south and is added twice.
                if (roadCoord.chunk.x == ChunkManager.getInstance().worldSize.x - 1 && roadCoord.block.x == Chunk.size - 1)
                {
                    edgeRoads.Add(roadCoord);
                    edgeRoadEast = true;
                }
                if (roadCoord.chunk.z == 0 && roadCoord.block.z == 0)
                {
                    edgeRoads.Add(roadCoord);
                    edgeRoadSouth = true;
                }
                if (roadCoord.chunk.z == ChunkManager.getInstance().worldSize.z - 1 && roadCoord.block.z == Chunk.size - 1)
                {
                    edgeRoads.Add(roadCoord);
                    edgeRoadNorth = true;
                }
            }
        }

        /// <summary>
        /// Checks every cell of a livestock zone and shows a message on the first bad cell. Only
        /// after all cells pass are the isLivestock flags set and the type-2 mesh rebuilt, so a
        /// rejected zone leaves no flags behind. The zone's stored chunk and block lists are
        /// normalised in place during the check.
        /// </summary>
        public bool ParseLivestock(Transform zone)
        {
            for (int i = 0; i < zone.GetComponent<LivestockDesignation>().blocks.Count; i++)
            {
                var chunk = zone.GetComponent<LivestockDesignation>().chunks[i];
                var block = zone.GetComponent<LivestockDesignation>().blocks[i];
                // Carries out-of-range x indices into the neighbouring chunk until block.x lies in
                // 0 to Chunk.size - 1. block.x = -1 becomes chunk.x - 1 with block.x = Chunk.size
                // - 1, and block.x = Chunk.size + 2 becomes chunk.x + 1 with block.x = 2.
                while (block.x < 0)
                {
                    chunk.x--;
                    block.x = Chunk.size + block.x;
                }
                while (block.x > Chunk.size - 1)
                {
                    chunk.x++;
                    block.x = block.x - Chunk.size;
                }
                // Any nonzero block.y is added whole to chunk.y and set to 0, so y offsets are
                // counted in chunk layers rather than cells, and block.y always ends at 0.
                while (block.y < 0)
                {
                    chunk.y += block.y;
                    block.y = 0;
                }
                while (block.y > 0)
                {
                    chunk.y += block.y;
                    block.y = 0;
                }
                while (block.z < 0)
                {
                    chunk.z--;
                    block.z = Chunk.size + block.z;
                }
                while (block.z > Chunk.size - 1)
                {
                    chunk.z++;
                    block.z = block.z - Chunk.size;
                }
                // The normalised chunk and block are written back into the zone's lists, so later
                // saving and flagging use the carried values.
                zone.GetComponent<LivestockDesignation>().blocks[i] = block;
                zone.GetComponent<LivestockDesignation>().chunks[i] = chunk;
                var tileBlock = ChunkManager.getInstance().GetBlockAtPosition(zone.GetComponent<LivestockDesignation>().chunks[i], zone.GetComponent<LivestockDesignation>().blocks[i], Vector3.zero, false);
                var tileAbove = ChunkManager.getInstance().GetBlockAtPosition(zone.GetComponent<LivestockDesignation>().chunks[i], zone.GetComponent<LivestockDesignation>().blocks[i], Vector3.up, false);
                //check ground 
                if ((tileBlock < 1 || (tileBlock > 39 && (tileBlock > 72 || tileBlock < 66))) || (tileAbove != 0 && tileAbove != -99 && tileAbove != -98 && tileAbove != -95 && tileAbove != -97 && tileAbove != 19))
                {
                    AManager<GUIManager>.getInstance().AddTextLine("Invalid livestock designation.", zone);
                    return false;
                }
            }
            // Second pass over the already normalised lists; it runs only after every cell passed.
            for (int i = 0; i < zone.GetComponent<LivestockDesignation>().blocks.Count; i++)
            {
                var chunk = zone.GetComponent<LivestockDesignation>().chunks[i];
                var block = zone.GetComponent<LivestockDesignation>().blocks[i];
                ChunkManager.getInstance().chunkArray[(int)chunk.x, (int)chunk.y, (int)chunk.z].blocks[(int)block.x, (int)block.y, (int)block.z].isLivestock = true;
            }

            RebuildDesignationMesh(2);

            return true;
        }

        /// <summary>
        /// Used for each cell of a road box and for roads in the versioned load. On success it sets
        /// isRoad on the cell in place. This flag is what ValidateBuildBlock and ValidateMineBlock
        /// later test through CheckForRoadBlock.
        /// </summary>
        public bool ValidateRoadBlock(Coordinate coord)
        {
            var tileBlock = ChunkManager.getInstance().GetBlockAtPosition(coord.chunk, coord.block, Vector3.zero, false);
            var tileAbove = ChunkManager.getInstance().GetBlockAtPosition(coord.chunk, coord.block, Vector3.up, false);
            //check ground 
            if ((tileBlock < 1 || (tileBlock > 39 && (tileBlock > 72 || tileBlock < 66))) || (tileAbove != 0 && tileAbove != -98 && tileAbove != -95 && tileAbove != -97))
            {
                return false;
            }
            ChunkManager.getInstance().chunkArray[(int)coord.chunk.x, (int)coord.chunk.y, (int)coord.chunk.z].blocks[(int)coord.block.x, (int)coord.block.y, (int)coord.block.z].isRoad = true;
            return true;
        }
        /// <summary>
        /// Same two-pass shape as ParseLivestock, for a RoadDesignation zone. After flagging it
        /// calls the zone's UpdateWorldRoads and rebuilds the type-2 mesh. Unlike
        /// ValidateRoadBlock, it accepts -99 above the ground tile.
        /// </summary>
        public bool ParseRoad(Transform zone)
        {
            for (int i = 0; i < zone.GetComponent<RoadDesignation>().blocks.Count; i++)
            {
                var chunk = zone.GetComponent<RoadDesignation>().chunks[i];
                var block = zone.GetComponent<RoadDesignation>().blocks[i];
                while (block.x < 0)
                {
                    chunk.x--;
                    block.x = Chunk.size + block.x;
                }
                while (block.x > Chunk.size - 1)
                {
                    chunk.x++;
                    block.x = block.x - Chunk.size;
                }
                while (block.y < 0)
                {
                    chunk.y += block.y;
                    block.y = 0;
                }
                while (block.y > 0)
                {
                    chunk.y += block.y;
                    block.y = 0;
                }
                while (block.z < 0)
                {
                    chunk.z--;
                    block.z = Chunk.size + block.z;
                }
                while (block.z > Chunk.size - 1)
                {
                    chunk.z++;
                    block.z = block.z - Chunk.size;
                }
                zone.GetComponent<RoadDesignation>().blocks[i] = block;
                zone.GetComponent<RoadDesignation>().chunks[i] = chunk;
                var tileBlock = ChunkManager.getInstance().GetBlockAtPosition(zone.GetComponent<RoadDesignation>().chunks[i], zone.GetComponent<RoadDesignation>().blocks[i], Vector3.zero, false);
                var tileAbove = ChunkManager.getInstance().GetBlockAtPosition(zone.GetComponent<RoadDesignation>().chunks[i], zone.GetComponent<RoadDesignation>().blocks[i], Vector3.up, false);
                //check ground 
                if ((tileBlock < 1 || (tileBlock > 39 && (tileBlock > 72 || tileBlock < 66))) || (tileAbove != 0 && tileAbove != -99 && tileAbove != -98 && tileAbove != -95 && tileAbove != -97))
                {
                    AManager<GUIManager>.getInstance().AddTextLine("Invalid road designation.", zone);
                    return false;
                }
            }
            for (int i = 0; i < zone.GetComponent<RoadDesignation>().blocks.Count; i++)
            {
                var chunk = zone.GetComponent<RoadDesignation>().chunks[i];
                var block = zone.GetComponent<RoadDesignation>().blocks[i];
                ChunkManager.getInstance().chunkArray[(int)chunk.x, (int)chunk.y, (int)chunk.z].blocks[(int)block.x, (int)block.y, (int)block.z].isRoad = true;
            }

            zone.GetComponent<RoadDesignation>().UpdateWorldRoads();
            RebuildDesignationMesh(2);

            return true;
        }

        /// <summary>
        /// Rejects the hall if any cell's tile is 0 or -99. On success the old hall is removed
        /// first, then every cell of the new zone gets both isRoad and isHall, so hall cells also
        /// pass road checks.
        /// </summary>
        public bool ParseHall(Transform zone)
        {
            for (int i = 0; i < zone.GetComponent<HallDesignation>().blocks.Count; i++)
            {
                var tileBlock = ChunkManager.getInstance().GetBlockAtPosition(zone.GetComponent<HallDesignation>().chunks[i], zone.GetComponent<HallDesignation>().blocks[i], Vector3.zero, false);
                //check ground 
                if (tileBlock == 0 || tileBlock == -99)
                {
                    AManager<GUIManager>.getInstance().AddTextLine("Invalid hall designation.", null);
                    return false;
                }
            }
            // The old hall is removed before the new flags are set, so cells shared by both halls
            // end up flagged by the new one.
            RemoveOldHall();
            for (int i = 0; i < zone.GetComponent<HallDesignation>().blocks.Count; i++)
            {
                var chunk = zone.GetComponent<HallDesignation>().chunks[i];
                var block = zone.GetComponent<HallDesignation>().blocks[i];
                ChunkManager.getInstance().chunkArray[(int)chunk.x, (int)chunk.y, (int)chunk.z].blocks[(int)block.x, (int)block.y, (int)block.z].isRoad = true;
                ChunkManager.getInstance().chunkArray[(int)chunk.x, (int)chunk.y, (int)chunk.z].blocks[(int)block.x, (int)block.y, (int)block.z].isHall = true;
            }

            RebuildDesignationMesh(2);

            return true;
        }

        /// <summary>
        /// Delegates the clearing to the current hall's HallDesignation. The hallZone reference
        /// itself is replaced later by AddDesignation.
        /// </summary>
        public void RemoveOldHall()
        {
            if (hallZone == null) return;
            hallZone.GetComponent<HallDesignation>().RemoveHall();
        }

        /// <summary>
        /// Accepts a farm only if every cell's tile is 1 to 7, 11 or 12, the tile above is 0 or
        /// -99, the cell has no road flag, and no existing farm zone already claims it. The first
        /// failure shows a message and returns false before any flag is set.
        /// </summary>
        public bool ParseFarmZone(Transform zone)
        {
            for (int i = 0; i < zone.GetComponent<FarmDesignation>().blocks.Count; i++)
            {
                var tileBlock = ChunkManager.getInstance().GetBlockAtPosition(zone.GetComponent<FarmDesignation>().chunks[i], zone.GetComponent<FarmDesignation>().blocks[i], Vector3.zero, false);
                var tileAbove = ChunkManager.getInstance().GetBlockAtPosition(zone.GetComponent<FarmDesignation>().chunks[i], zone.GetComponent<FarmDesignation>().blocks[i], Vector3.up, false);
                //check ground 
                if (((tileBlock > 7 && tileBlock != 11 && tileBlock != 12) || tileBlock == 0 || tileBlock == -99) || tileBlock < 0 || (tileAbove != 0 && tileAbove != -99))
                {
                    AManager<GUIManager>.getInstance().AddTextLine("Farms can only be built on dirt and grass.", null);
                    return false;
                }
                if (ChunkManager.getInstance().CheckForRoadBlock(zone.GetComponent<FarmDesignation>().chunks[i], zone.GetComponent<FarmDesignation>().blocks[i], Vector3.zero))
                {
                    AManager<GUIManager>.getInstance().AddTextLine("Farms cannot be built in road designations.", null);
                    return false;
                }
                // Each new cell is tested against every registered zone, so the cost is cells ×
                // zones. The zone being added is not yet in farmZones when AddDesignation calls
                // this.
                for (int j = 0; j < farmZones.Count; j++)
                {
                    if (farmZones[j].GetComponent<FarmDesignation>().CheckDuplicateZone(zone.GetComponent<FarmDesignation>().chunks[i], zone.GetComponent<FarmDesignation>().blocks[i]))
                    {
                        AManager<GUIManager>.getInstance().AddTextLine("Farming designations cannot overlap.", null);
                        return false;
                    }
                }
            }
            SetFarmBlocks(zone);
            return true;
        }

        /// <summary>
        /// Sets isFarm on each listed cell with no validation. LoadGame calls it directly after
        /// reading a zone's save line.
        /// </summary>
        public void SetFarmBlocks(Transform zone)
        {
            for (int i = 0; i < zone.GetComponent<FarmDesignation>().blocks.Count; i++)
            {
                var chunk = zone.GetComponent<FarmDesignation>().chunks[i];
                var block = zone.GetComponent<FarmDesignation>().blocks[i];
                ChunkManager.getInstance().chunkArray[(int)chunk.x, (int)chunk.y, (int)chunk.z].blocks[(int)block.x, (int)block.y, (int)block.z].isFarm = true;
            }
        }


        /// <summary>
        /// Rebuilds one overlay mesh from the current data: type 1 from buildPool keys, type 2 from
        /// minePool, type 3 from roadCoords. The holder's existing mesh is cleared and refilled in
        /// place.
        /// </summary>
        public void RebuildDesignationMesh(int type)
        {
            Transform initialBuildObj = null;
            if (type == 1)
            {
                initialBuildObj = buildObject;
            }
            if (type == 2)
            {
                initialBuildObj = mineObject;
            }
            if (type == 3)
            {
                initialBuildObj = roadObject;
            }
            initialBuildObj.GetComponent<MeshFilter>().mesh.Clear();
            Mesh selfMesh = initialBuildObj.GetComponent<MeshFilter>().sharedMesh;
            newVertices.Clear();
            newTriangles.Clear();
            

            if (type == 1)
            {
                Vector3 offset = new Vector3(0.1f, 0.0f, 0.1f);
                // Copying the keys into a HashSet makes each neighbour test constant time.
                var hashSet = new HashSet<Coordinate>(buildPool.blocks.Keys);
                foreach (var block in hashSet)
                {
                    bool top = hashSet.Contains(block + Vector3i.up);
                    bool left = hashSet.Contains(block + Vector3i.left);
                    bool right = hashSet.Contains(block + Vector3i.right);
                    bool back = hashSet.Contains(block + Vector3i.backward);
                    bool front = hashSet.Contains(block + Vector3i.forward);
                    // A face is drawn only where the neighbour cell is not also designated. In a
                    // 2×1 row along x, the inner left and right faces are dropped and each cube
                    // keeps four faces. Subtracting 0.1 in x and z centres the 0.2 shell on the
                    // cell's world x and z.
                    CreateVoxelMesh(block.world - offset, !top, !back, !front, !left, !right);
                }
            }
            else if (type == 2)
            {
                Vector3 offset = new Vector3(0.1f, 0.0f, 0.1f);
                // Mine and road cubes always get all five faces, with no neighbour culling.
                foreach (var block in minePool.blocks)
                {
                    CreateVoxelMesh(block.Value.coordinate.world - offset, true, true, true, true, true);
                }
            }
            else if (type == 3)
            {
                Vector3 offset = new Vector3(0.1f, 0.0f, 0.1f);
                foreach (var road in roadCoords)
                {
                    CreateVoxelMesh(road.world - offset, true, true, true, true, true);
                }
            }
            selfMesh.vertices = newVertices.ToArray();
            selfMesh.triangles = newTriangles.ToArray();
            
            selfMesh.RecalculateNormals();
            selfMesh.RecalculateBounds();
        }

        /// <summary>
        /// Appends one 0.22-unit cube shell at position, spanning -0.01 to +0.21 on each axis, so
        /// it sits just outside a 0.2-unit cell. There is no bottom face, so at most five faces are
        /// emitted. Each enabled face adds four vertices and two triangles indexed from the end of
        /// newVertices.
        /// </summary>
        public void CreateVoxelMesh(Vector3 position, bool top, bool front, bool back, bool left, bool right)
        {
            /* 
                1
            2       3
                4
            ----TOP FACE-
            */
            if (top)
            {
                Vector3 point1 = new Vector3(-0.01f, 0.21f, -0.01f) + position;
                Vector3 point2 = new Vector3(-0.01f, 0.21f, 0.21f) + position;
                Vector3 point3 = new Vector3(0.21f, 0.21f, 0.21f) + position;
                Vector3 point4 = new Vector3(0.21f, 0.21f, -0.01f) + position;
                newVertices.Add(point1);
                newVertices.Add(point2);
                newVertices.Add(point3);
                newVertices.Add(point4);
                // The indices are taken from the end of the buffer, so faces can be appended in
                // any order. The triangles are (v-4, v-3, v-2) and (v-2, v-1, v-4).
                int v = newVertices.Count;
                newTriangles.Add(v - 4);
                newTriangles.Add(v - 3);
                newTriangles.Add(v - 2);
                newTriangles.Add(v - 2);
                newTriangles.Add(v - 1);
                newTriangles.Add(v - 4);
            }

            /*
                1       3
                
                2       4
            --- FRONT FACE ----
            */
            if (front)
            {
                Vector3 point1 = new Vector3(-0.01f, 0.21f, -0.01f) + position;
                Vector3 point2 = new Vector3(0.21f, 0.21f, -0.01f) + position;
                Vector3 point3 = new Vector3(-0.01f, -0.01f, -0.01f) + position;
                Vector3 point4 = new Vector3(0.21f, -0.01f, -0.01f) + position;
                // Each face adds its corners in its own order so that the shared index pattern
                // gives the winding that face needs. Reordering these Add calls flips the face.
                newVertices.Add(point3);
                newVertices.Add(point1);
                newVertices.Add(point2);
                newVertices.Add(point4);
                int v = newVertices.Count;
                newTriangles.Add(v - 4);
                newTriangles.Add(v - 3);
                newTriangles.Add(v - 2);
                newTriangles.Add(v - 2);
                newTriangles.Add(v - 1);
                newTriangles.Add(v - 4);
            }

            /*
                1       3
                
                2       4
            --- BACK FACE ---
            */
            if (back)
            {
                Vector3 point1 = new Vector3(-0.01f, 0.21f, 0.21f) + position;
                Vector3 point2 = new Vector3(0.21f, 0.21f, 0.21f) + position;
                Vector3 point3 = new Vector3(-0.01f, -0.01f, 0.21f) + position;
                Vector3 point4 = new Vector3(0.21f, -0.01f, 0.21f) + position;
                newVertices.Add(point4);
                newVertices.Add(point2);
                newVertices.Add(point1);
                newVertices.Add(point3);
                int v = newVertices.Count;
                newTriangles.Add(v - 4);
                newTriangles.Add(v - 3);
                newTriangles.Add(v - 2);
                newTriangles.Add(v - 2);
                newTriangles.Add(v - 1);
                newTriangles.Add(v - 4);
            }

            /*
                1       3
                
                2       4
            --- LEFT FACE ----
            */
            if (left)
            {
                Vector3 point1 = new Vector3(-0.01f, 0.21f, -0.01f) + position;
                Vector3 point2 = new Vector3(-0.01f, 0.21f, 0.21f) + position;
                Vector3 point3 = new Vector3(-0.01f, -0.01f, -0.01f) + position;
                Vector3 point4 = new Vector3(-0.01f, -0.01f, 0.21f) + position;
                newVertices.Add(point4);
                newVertices.Add(point2);
                newVertices.Add(point1);
                newVertices.Add(point3);
                int v = newVertices.Count;
                newTriangles.Add(v - 4);
                newTriangles.Add(v - 3);
                newTriangles.Add(v - 2);
                newTriangles.Add(v - 2);
                newTriangles.Add(v - 1);
                newTriangles.Add(v - 4);
            }

            /* 
                1       3
                
                2       4
            --- RIGHT FACE ---
            */
            if (right)
            {
                Vector3 point1 = new Vector3(0.21f, 0.21f, 0.21f) + position;
                Vector3 point2 = new Vector3(0.21f, 0.21f, -0.01f) + position;
                Vector3 point3 = new Vector3(0.21f, -0.01f, 0.21f) + position;
                Vector3 point4 = new Vector3(0.21f, -0.01f, -0.01f) + position;
                newVertices.Add(point4);
                newVertices.Add(point2);
                newVertices.Add(point1);
                newVertices.Add(point3);
                int v = newVertices.Count;
                newTriangles.Add(v - 4);
                newTriangles.Add(v - 3);
                newTriangles.Add(v - 2);
                newTriangles.Add(v - 2);
                newTriangles.Add(v - 1);
                newTriangles.Add(v - 4);
            }
        }

        /// <summary>
        /// Validates a farm, hall or livestock zone and registers it. A zone that fails is
        /// destroyed here, so callers must not use the transform after a false parse. Types without
        /// a branch are neither registered nor destroyed.
        /// </summary>
        public void AddDesignation(Transform design, eDesignType type)
        {
            if (type == eDesignType.FARM)
            {
                if (!ParseFarmZone(design))
                {
                    Destroy(design.gameObject);
                    return;
                }
                farmZones.Add(design);
                // The texture repeats in proportion to the zone's x and z scale, so a zone 4 × 2
                // units across tiles its texture 4 × 2 times.
                design.renderer.material.SetTextureScale("_MainTex", new Vector2(design.transform.localScale.x, design.transform.localScale.z));
            }
            else if (type == eDesignType.HALL)
            {
                if (!ParseHall(design))
                {
                    Destroy(design.gameObject);
                    return;
                }
                // Runs after ParseHall has already cleared the old hall's data, so only the old
                // game object is left to destroy.
                if (hallZone != null)
                {
                    Destroy(hallZone.gameObject);
                }
                hallZone = design;
                hallZone.renderer.material.SetTextureScale("_MainTex", new Vector2(hallZone.transform.localScale.x, hallZone.transform.localScale.z));
            }
            else if (type == eDesignType.LIVESTOCK)
            {
                if (!ParseLivestock(design))
                {
                    Destroy(design.gameObject);
                    return;
                }
                livestockZones.Add(design);
                design.renderer.material.SetTextureScale("_MainTex", new Vector2(design.transform.localScale.x, design.transform.localScale.z));
            }
        }

        /// <summary>
        /// Turns off the renderers of every overlay mesh, farm, livestock and hall zone, patrol
        /// marker and guard point, and hides the queued trees. The data is untouched.
        /// </summary>
        public void HideDesignations()
        {

            if (contextDesignToggle)
                return;
            
            buildObject.renderer.enabled = false;
            mineObject.renderer.enabled = false;
            roadObject.renderer.enabled = false;

            TerrainObjectManager.getInstance().HideTreesInQueue();

            for (int i = 0; i < farmZones.Count; i++)
            {
                farmZones[i].renderer.enabled = false;
            }
            for (int i = 0; i < livestockZones.Count; i++)
            {
                livestockZones[i].renderer.enabled = false;
            }
            if (hallZone != null)
            {
                hallZone.renderer.enabled = false;
            }
            foreach (var route in patrolRoutes)
            {
                foreach (var point in route.patrolPoints)
                {
                    // Every renderer under each marker is changed, including child objects.
                    foreach (var renderer in point.markerObj.GetComponentsInChildren<Renderer>())
                    {
                        renderer.enabled = false;
                    }
                }
            }
            foreach (var guard in guardPositions)
            {
                foreach (var renderer in guard.GetComponentsInChildren<Renderer>())
                {
                    renderer.enabled = false;
                }
            }
        }

        /// <summary>
        /// Reverse of HideDesignations, without the contextDesignToggle check.
        /// </summary>
        public void ShowDesignations()
        {

            buildObject.renderer.enabled = true;
            mineObject.renderer.enabled = true;
            roadObject.renderer.enabled = true;

            TerrainObjectManager.getInstance().ShowTreesInQueue();

            for (int i = 0; i < farmZones.Count; i++)
            {
                farmZones[i].renderer.enabled = true;
            }
            for (int i = 0; i < livestockZones.Count; i++)
            {
                livestockZones[i].renderer.enabled = true;
            }
            if (hallZone != null)
            {
                hallZone.renderer.enabled = true;
            }
            foreach (var route in patrolRoutes)
            {
                foreach (var point in route.patrolPoints)
                {
                    foreach (var renderer in point.markerObj.GetComponentsInChildren<Renderer>())
                    {
                        renderer.enabled = true;
                    }
                }
            }
            foreach (var guard in guardPositions)
            {
                foreach (var renderer in guard.GetComponentsInChildren<Renderer>())
                {
                    renderer.enabled = true;
                }
            }
        }

        public bool FindReSeeding()
        {
            // Returns false unconditionally.
            return false;
        }

        /// <summary>
        /// Tile ids outside 66 to 72, and 67, can be mined with anything. 66 and 68 need a
        /// right-hand weapon damageMod above 0, 69 above 1, and 70 and 71 above 3. 72 never
        /// qualifies. For example, tile 69 fails with damageMod 1.0 and passes with 1.5. The weapon
        /// is read only for the restricted ids.
        /// </summary>
        public bool CheckMinableBlock(APlayableEntity unit, Vector3 chunk, Vector3 block)
        {
            var tileID = ChunkManager.getInstance().GetBlockAtPosition(chunk, block, Vector3.zero, false);
            if (tileID < 66 || tileID > 72 || tileID == 67)
            {
                return true;
            }
            if (tileID == 66 && unit.weaponR.GetComponent<Equipment>().damageMod > 0.0f)
            {
                return true;
            }
            if (tileID == 68 && unit.weaponR.GetComponent<Equipment>().damageMod > 0.0f)
            {
                return true;
            }
            if (tileID == 69 && unit.weaponR.GetComponent<Equipment>().damageMod > 1.0f)
            {
                return true;
            }
            if (tileID == 70 && unit.weaponR.GetComponent<Equipment>().damageMod > 3.0f)
            {
                return true;
            }
            if (tileID == 71 && unit.weaponR.GetComponent<Equipment>().damageMod > 3.0f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the block prefab for |tile| and its resource index. Returns true if the given
        /// unit carries one of that resource, or if the global stock of it is above zero. A null
        /// unit falls through to the global stock check.
        /// </summary>
        public bool CheckBuildResources(int tile, Transform unit)
        {

            var target = ChunkManager.getInstance().blockObjects[Mathf.Abs(tile)];

            if (unit != null && unit.GetComponent<APlayableEntity>().inventory.Contains(Mathf.Abs(target.GetComponent<Resource>().resourceIndex), 1))
            {
                return true;
            }
            if (ResourceManager.getInstance().materials[Mathf.Abs(target.GetComponent<Resource>().resourceIndex)] > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes every designation to de.sav in the order LoadGame reads: header, farms, build,
        /// mine, roads, livestock, hall, guards, patrols. Returns an empty string on success and
        /// the exception text on failure.
        /// </summary>
        public string SaveGame(string gameFolder)
        {
            // The writer is created before the try, so a failure to open the file is thrown to the
            // caller rather than returned as text.
            var writer = new StreamWriter("saves/" + gameFolder + "/de.sav");
            try
            {
                string outstring = String.Empty;

                // LoadGame compares this exact header text to choose its format branch.
                writer.WriteLine("[sfv = 1.5]");

                outstring = farmZones.Count.ToString();
                writer.WriteLine(outstring);
                for (int i = 0; i < farmZones.Count; i++)
                {
                    string newstring = farmZones[i].GetComponent<FarmDesignation>().GetFarmSaveLine();
                    writer.WriteLine(newstring);
                }
                outstring = string.Empty;

                // Build section: a count line, then one line of entries ended by '/', each as
                // chunk x,y,z, block x,y,z, tile id. Two entries give two slashes and a trailing
                // empty field on load.
                outstring = String.Empty + buildPool.blocks.Count;
                writer.WriteLine(outstring);
                outstring = string.Empty;

                foreach (var block in buildPool.blocks)
                    outstring += string.Empty + block.Key.chunk.x + "," + block.Key.chunk.y + "," + block.Key.chunk.z + "," + block.Key.block.x + "," + block.Key.block.y + "," + block.Key.block.z + "," + block.Value.newBlock.getID() + "/";

                writer.WriteLine(outstring);
                outstring = string.Empty;

                // Mine section: the same layout without the tile id.
                outstring = string.Empty + minePool.blocks.Count;
                writer.WriteLine(outstring);
                outstring = string.Empty;

                foreach (var block in minePool.blocks)
                    outstring += string.Empty + block.Key.chunk.x + "," + block.Key.chunk.y + "," + block.Key.chunk.z + "," + block.Key.block.x + "," + block.Key.block.y + "," + block.Key.block.z + "/";

                writer.WriteLine(outstring);
                outstring = string.Empty;
                
                // All road cells are written as a single road line, so the road count is 1.
                outstring = "1";
                writer.WriteLine(outstring);

                // The road line holds six zero fields, the cell count at index 6, then count block
                // triples and then count chunk triples. With two cells it reads
                // 0/0/0/0/0/0/2/b1/b2/c1/c2/.
                var roadY = string.Empty;

                roadY += 0 + "/" + 0 + "/" + 0 + "/";

                roadY += 0 + "/" + 0 + "/" + 0 + "/";
                roadY += string.Empty + roadCoords.Count + "/";
                for (int j = 0; j < roadCoords.Count; j++)
                {
                    roadY += string.Empty + roadCoords[j].block.x + "," + roadCoords[j].block.y + "," + roadCoords[j].block.z + "/";
                }
                for (int i = 0; i < roadCoords.Count; i++)
                {
                    roadY += string.Empty + roadCoords[i].chunk.x + "," + roadCoords[i].chunk.y + "," + roadCoords[i].chunk.z + "/";
                }

                writer.WriteLine(roadY);

                outstring = livestockZones.Count.ToString();
                writer.WriteLine(outstring);
                for (int i = 0; i < livestockZones.Count; i++)
                {
                    string newstring = livestockZones[i].GetComponent<LivestockDesignation>().GetLivestockSaveLine();
                    writer.WriteLine(newstring);
                }

                outstring = string.Empty;

                // A 1 or 0 flag line tells LoadGame whether a hall line follows.
                if (hallZone != null)
                {
                    writer.WriteLine("1");
                    string newstring = hallZone.GetComponent<HallDesignation>().GetHallSaveLine();
                    writer.WriteLine(newstring);
                }
                else
                {
                    writer.WriteLine("0");
                }

                outstring = string.Empty;
                outstring = guardPositions.Count.ToString();
                writer.WriteLine(outstring);
                outstring = string.Empty;
                // One line per guard: maxGuards, radius, chunk xyz, block xyz, allowInfantry,
                // allowArchers. LoadGame reads these by indices 0 to 9.
                foreach (var guard in guardPositions)
                {
                    outstring += guard.maxGuards + "/" + guard.radius + "/" + guard.coordinate.chunk.x + "/" + guard.coordinate.chunk.y + "/" + guard.coordinate.chunk.z + "/";
                    outstring += guard.coordinate.block.x + "/" + guard.coordinate.block.y + "/" + guard.coordinate.block.z + "/";
                    outstring += guard.allowInfantry + "/" + guard.allowArchers + "/";
                    writer.WriteLine(outstring);
                    outstring = string.Empty;
                }

                outstring = patrolRoutes.Count.ToString();
                writer.WriteLine(outstring);
                // Each route has a header line (point count, maxWorkers, allowArchers,
                // allowInfantry, loop) followed by one line per point (chunk xyz, block xyz). The
                // order of archers and infantry here differs from the guard line and matches what
                // LoadGame reads.
                foreach (var route in patrolRoutes)
                {
                    outstring = route.patrolPoints.Count + "/";
                    outstring += route.maxWorkers + "/" + route.allowArchers + "/" + route.allowInfantry + "/" + route.loop + "/";
                    writer.WriteLine(outstring);
                    outstring = string.Empty;
                    foreach (var point in route.patrolPoints)
                    {
                        outstring += point.coordinate.chunk.x + "/" + point.coordinate.chunk.y + "/" + point.coordinate.chunk.z + "/";
                        outstring += point.coordinate.block.x + "/" + point.coordinate.block.y + "/" + point.coordinate.block.z + "/";
                        writer.WriteLine(outstring);
                        outstring = string.Empty;
                    }
                }

                writer.Flush();

                writer.Close();

                return string.Empty;
            }
            catch (Exception e)
            {
                writer.Close();
                Debug.Log(e);
                return e.ToString();
            }
        }


        /// <summary>
        /// Rebuilds designations from de.sav. A first line equal to the version header selects the
        /// full reader; anything else is read as a farm count in the older layout. Build, mine and
        /// road cells are validated again on load and dropped silently if they no longer pass.
        /// Every designation is hidden at the end.
        /// </summary>
        public void LoadGame(string gameFolder)
        {
            var reader = File.OpenText("saves/" + gameFolder + "/de.sav");
            var versionstring = reader.ReadLine();

            if (versionstring == "[sfv = 1.5]")
            {
                int numZones = int.Parse(reader.ReadLine());
                for (int i = 0; i < numZones; i++)
                {
                    var design = UnityEngine.Object.Instantiate(farmDesignation, Vector3.zero, Quaternion.identity) as Transform;
                    // AddDesignation runs on the freshly made prefab before its save line is
                    // loaded. The loaded cells are then flagged through SetFarmBlocks, and the
                    // texture scale is set again from the loaded transform.
                    AddDesignation(design, eDesignType.FARM);
                    design.GetComponent<FarmDesignation>().LoadFarmSaveLine(reader.ReadLine());
                    SetFarmBlocks(design);
                    design.renderer.material.SetTextureScale("_MainTex", new Vector2(design.transform.localScale.x, design.transform.localScale.z));
                }

                int count = int.Parse(reader.ReadLine());
                // Splitting on '/' leaves a trailing empty field after the final separator. It is
                // split like the others but skipped by the empty check.
                string[] blockAndLayer = reader.ReadLine().Split("/"[0]);

                foreach (string block in blockAndLayer)
                {
                    string[] posChunk = block.Split(","[0]);
                    if (block != string.Empty)
                    {
                        Vector3 chunk = new Vector3(int.Parse(posChunk[0]), int.Parse(posChunk[1]), int.Parse(posChunk[2]));
                        Vector3 position = new Vector3(int.Parse(posChunk[3]), int.Parse(posChunk[4]), int.Parse(posChunk[5]));
                        int tileID = int.Parse(posChunk[6]);
                        

                        // Validate build block, same as mine block below
                        var coordinate = Coordinate.FromChunkBlock(chunk, position);
                        
                        // A saved build cell that the current world no longer allows is dropped
                        // without a message.
                        if (!ValidateBuildBlock(coordinate, tileID))
                            continue;

                        if (!buildPool.blocks.ContainsKey(coordinate))
                        {
                            buildPool.blocks.Add(coordinate, new WorkBuildBlock(buildPool, coordinate, BlockProperties.blocks[Mathf.Abs(tileID)]));
                        }
                    }
                }

                RebuildDesignationMesh(1);

                count = int.Parse(reader.ReadLine());
                blockAndLayer = reader.ReadLine().Split("/"[0]);

                foreach (string block in blockAndLayer)
                {
                    string[] posChunk = block.Split(","[0]);
                    if (block != string.Empty)
                    {
                        Vector3 chunk = new Vector3(int.Parse(posChunk[0]), int.Parse(posChunk[1]), int.Parse(posChunk[2]));
                        Vector3 position = new Vector3(int.Parse(posChunk[3]), int.Parse(posChunk[4]), int.Parse(posChunk[5]));

                        // Ensure it is a valid mine pos before pushing it onto the object.
                        var coordinate = Coordinate.FromChunkBlock(chunk, position);
                        
                        if (!ValidateMineBlock(coordinate))
                            continue;

                        if (!minePool.blocks.ContainsKey(coordinate))
                        {
                            minePool.blocks.Add(coordinate, new WorkMineBlock(minePool, coordinate));
                        }
                    }
                }
                RebuildDesignationMesh(2);

                int numRoads = int.Parse(reader.ReadLine());
                Debug.Log(numRoads);
                for (int i = 0; i < numRoads; i++)
                {
                        string line = reader.ReadLine();
                        blockAndLayer = line.Split("/"[0]);                    
                        // Index 6 is the cell count after the six zero fields. Blocks start at
                        // index 7 and chunks at index 7 + count.
                        count = int.Parse(blockAndLayer[6]);

                        List<Vector3> blocks = new List<Vector3>();
                        List<Vector3> chunks = new List<Vector3>();

                        for (int b = 0; b < count; b++)
                        {
                            string[] posChunk = blockAndLayer[7 + b].Split(","[0]);
                            blocks.Add(new Vector3(int.Parse(posChunk[0]), int.Parse(posChunk[1]), int.Parse(posChunk[2])));
                        }
                        for (int b = 0; b < count; b++)
                        {
                            string[] posChunk = blockAndLayer[7 + count + b].Split(","[0]);
                            chunks.Add(new Vector3(int.Parse(posChunk[0]), int.Parse(posChunk[1]), int.Parse(posChunk[2])));
                        }
                        for (int j = 0; j < count; j++)
                        {
                            // ValidateRoadBlock sets isRoad again for each accepted cell, since
                            // the chunk flags are not stored in the save.
                            if (!ValidateRoadBlock(Coordinate.FromChunkBlock(chunks[j], blocks[j])))
                                    continue;

                            if (!roadCoords.Contains(Coordinate.FromChunkBlock(chunks[j], blocks[j])))
                            {
                                roadCoords.Add(Coordinate.FromChunkBlock(chunks[j], blocks[j]));
                            }
                        }

                }

                // Edge flags and the road overlay are derived from the loaded roadCoords, so they
                // are computed only after every road line is read.
                ParseAllRoads();
                RebuildDesignationMesh(3);

                numZones = int.Parse(reader.ReadLine());
                for (int i = 0; i < numZones; i++)
                {
                    var design = UnityEngine.Object.Instantiate(livestockDesignation, Vector3.zero, Quaternion.identity) as Transform;
                    // Livestock and hall lines are loaded before AddDesignation, so they are
                    // validated with their saved cells.
                    design.GetComponent<LivestockDesignation>().LoadLivestockLine(reader.ReadLine());
                    AddDesignation(design, eDesignType.LIVESTOCK);
                }

                string isHall = reader.ReadLine();
                if (isHall == "1")
                {
                    var design = UnityEngine.Object.Instantiate(hallDesignation, Vector3.zero, Quaternion.identity) as Transform;
                    design.GetComponent<HallDesignation>().LoadHallSaveLine(reader.ReadLine());
                    AddDesignation(design, eDesignType.HALL);
                }

                // A file that ends after the hall section returns null here, and loading finishes
                // without guards or patrols.
                string outstring = reader.ReadLine();
                if (outstring != null)
                {
                    var guardCount = int.Parse(outstring);
                    for (int i = 0; i < guardCount; i++)
                    {
                        var lineParams = reader.ReadLine().Split('/');
                        var coordinate = Coordinate.FromChunkBlock(new Vector3i(int.Parse(lineParams[2]), int.Parse(lineParams[3]), int.Parse(lineParams[4])),
                            new Vector3i(int.Parse(lineParams[5]), int.Parse(lineParams[6]), int.Parse(lineParams[7])));
                        // The selector is placed 0.1 back in x and z. AddGuardPoint adds that
                        // amount back before converting, so the saved coordinate comes back
                        // exactly.
                        Transform onball = UnityEngine.Object.Instantiate(guardPointSelector, coordinate.world - new Vector3(0.1f, 0, 0.1f), Quaternion.identity) as Transform;
                        onball.GetComponent<GuardPoint>().radius = int.Parse(lineParams[1]);
                        onball.GetComponent<GuardPoint>().allowInfantry = bool.Parse(lineParams[8]);
                        onball.GetComponent<GuardPoint>().allowArchers = bool.Parse(lineParams[9]);
                        onball.GetComponent<GuardPoint>().maxGuards = int.Parse(lineParams[0]);
                        AddGuardPoint(onball);
                    }
                    var count2 = int.Parse(reader.ReadLine());
                    for (int i = 0; i < count2; i++)
                    {
                        var lineParams = reader.ReadLine().Split('/');
                        var pointcount = int.Parse(lineParams[0]);
                        var route = new PatrolRoute();
                        route.maxWorkers = int.Parse(lineParams[1]);
                        route.allowArchers = bool.Parse(lineParams[2]);
                        route.allowInfantry = bool.Parse(lineParams[3]);
                        route.loop = bool.Parse(lineParams[4]);
                        for (int j = 0; j < pointcount; j++)
                        {
                            lineParams = reader.ReadLine().Split('/');
                            var point = Coordinate.FromChunkBlock(new Vector3i(int.Parse(lineParams[0]), int.Parse(lineParams[1]), int.Parse(lineParams[2])),
                                new Vector3i(int.Parse(lineParams[3]), int.Parse(lineParams[4]), int.Parse(lineParams[5])));
                            Transform onball = UnityEngine.Object.Instantiate(patrolPointSelector, point.world, Quaternion.identity) as Transform;
                            // Placement is checked before the point joins the route, and the point
                            // is marked placed only after being added.
                            onball.GetComponent<PatrolSelector>().CheckPlacement();
                            route.AddPatrolPoint(onball);
                            onball.GetComponent<PatrolSelector>().placed = true;
                        }
                        patrolRoutes.Add(route);
                    }
                }
                
                reader.Close();
                // The loaded designations start hidden unless contextDesignToggle is on.
                HideDesignations();
                return;


            }
            // Legacy save format
            else
            {
                // In this layout the first line is the farm count itself, and no guard or patrol
                // data follows the hall.
                int numZones = int.Parse(versionstring);
                for (int i = 0; i < numZones; i++)
                {
                    var design = UnityEngine.Object.Instantiate(farmDesignation, Vector3.zero, Quaternion.identity) as Transform;
                    AddDesignation(design, eDesignType.FARM);
                    design.GetComponent<FarmDesignation>().LoadFarmSaveLine(reader.ReadLine());
                    SetFarmBlocks(design);
                }

                int count = int.Parse(reader.ReadLine());

                // One line holds count tile ids, then count block triples, then count chunk
                // triples. With count 2, indices 0 to 1 are ids, 2 to 3 are blocks and 4 to 5 are
                // chunks.
                string[] layers = reader.ReadLine().Split("/"[0]);
                designationPiece[] pieces = new designationPiece[count];
                for (int p = 0; p < count; p++)
                    pieces[p].blockID = int.Parse(layers[p]);

                for (int p = 0; p < count; p++)
                {
                    string[] posChunk = layers[count + p].Split(","[0]);
                    pieces[p].block = new Vector3(int.Parse(posChunk[0]), int.Parse(posChunk[1]), int.Parse(posChunk[2]));
                }

                for (int p = 0; p < count; p++)
                {
                    string[] posChunk = layers[count + count + p].Split(","[0]);
                    pieces[p].chunk = new Vector3(int.Parse(posChunk[0]), int.Parse(posChunk[1]), int.Parse(posChunk[2]));
                }

                foreach (designationPiece d in pieces)
                {
                    
                        // Validate build block, same as mine block below
                        var coordinate = Coordinate.FromChunkBlock(d.chunk, d.block);
                        
                        if (!ValidateBuildBlock(coordinate, d.blockID))
                            continue;

                        if (!buildPool.blocks.ContainsKey(coordinate))
                        {
                            buildPool.blocks.Add(coordinate, new WorkBuildBlock(buildPool, coordinate, BlockProperties.blocks[Mathf.Abs(d.blockID)]));
                        }
                }
                RebuildDesignationMesh(1);

                // The mine line has count block triples followed by count chunk triples, with no
                // ids.
                count = int.Parse(reader.ReadLine());
                layers = reader.ReadLine().Split("/"[0]);
                designationPiece[] pieces2 = new designationPiece[count];

                for (int p = 0; p < count; p++)
                {
                    string[] posChunk = layers[p].Split(","[0]);
                    pieces2[p].block = new Vector3(int.Parse(posChunk[0]), int.Parse(posChunk[1]), int.Parse(posChunk[2]));
                }

                for (int p = 0; p < count; p++)
                {
                    string[] posChunk = layers[count + p].Split(","[0]);
                    pieces2[p].chunk = new Vector3(int.Parse(posChunk[0]), int.Parse(posChunk[1]), int.Parse(posChunk[2]));
                }

                foreach (designationPiece d in pieces2)
                {
                        // Ensure it is a valid mine pos before pushing it onto the object.
                        var coordinate = Coordinate.FromChunkBlock(d.chunk, d.block);
                        
                        if (!ValidateMineBlock(coordinate))
                            continue;

                        if (!minePool.blocks.ContainsKey(coordinate))
                        {
                            minePool.blocks.Add(coordinate, new WorkMineBlock(minePool, coordinate));
                        }
                }
                RebuildDesignationMesh(2);

                int numRoads = int.Parse(reader.ReadLine());
                for (int i = 0; i < numRoads; i++)
                {
                    // Each road is loaded into a RoadDesignation object from its own line.
                    var design = UnityEngine.Object.Instantiate(roadDesignation, Vector3.zero, Quaternion.identity) as Transform;
                    design.GetComponent<RoadDesignation>().LoadRoadSaveLine(reader.ReadLine());
                    AddDesignation(design, eDesignType.ROAD);
                }

                string isHall = reader.ReadLine();
                if (isHall == "1")
                {
                    var design = UnityEngine.Object.Instantiate(hallDesignation, Vector3.zero, Quaternion.identity) as Transform;
                    design.GetComponent<HallDesignation>().LoadHallSaveLine(reader.ReadLine());
                    AddDesignation(design, eDesignType.HALL);
                }

                reader.Close();
                HideDesignations();
                return;
            }
        }

        /// <summary>
        /// Offers the unclaimed work tasks of every guard point, picking the best by priority.
        /// </summary>
        private class GuardPool : iPool
        {

            public HashSet<GuardPoint> guardPoints { get; private set; }

            public GuardPool(HashSet<GuardPoint> guardPoints)
            {
                this.guardPoints = guardPoints;
            }

            /// <summary>
            /// Returns the task not being worked with the lowest getPriority below the incoming
            /// metric that the entity can perform, or null. metric is lowered to the winner's
            /// value, so a caller that passes the same metric on to other pools keeps the best
            /// bound across them.
            /// </summary>
            public AWorkTask getWork(ALivingEntity entity, ref float metric)
            {
                AWorkTask pickedTask = null;
                foreach (var guard in guardPoints)
                {
                    foreach (var task in guard.work)
                    {
                        if(!task.isBeingWorked())
                        {
                            float tmpMetric = task.getPriority(entity.coordinate);
                            if(tmpMetric < metric && entity.canPerformWork(task))
                            {
                                metric = tmpMetric;
                                pickedTask = task;
                            }
                        }
                    }
                }
                return pickedTask;
            }

            public void onComplete(AWorkTask task)
            {
            }
        }

        /// <summary>
        /// Same selection as GuardPool, over the work tasks of every patrol route.
        /// </summary>
        private class PatrolPool : iPool
        {

            public HashSet<PatrolRoute> routes { get; private set; }

            public PatrolPool(HashSet<PatrolRoute> routes)
            {
                this.routes = routes;
            }

            public AWorkTask getWork(ALivingEntity entity, ref float metric)
            {
                AWorkTask pickedTask = null;
                foreach (var route in routes)
                {
                    foreach (var task in route.work)
                    {
                        if(!task.isBeingWorked())
                        {
                            float tmpMetric = task.getPriority(entity.coordinate);
                            if(tmpMetric < metric && entity.canPerformWork(task))
                            {
                                metric = tmpMetric;
                                pickedTask = task;
                            }
                        }
                    }
                }
                return pickedTask;
            }

            public void onComplete(AWorkTask task)
            {
            }
        }

        private class BallistaPool : iPool
        {

            public BallistaPool()
            {
            }

            /// <summary>
            /// Each built structure with a Ballista component contributes its single workTask.
            /// Other structures are skipped.
            /// </summary>
            public AWorkTask getWork(ALivingEntity entity, ref float metric)
            {
                AWorkTask pickedTask = null;
                foreach (var structure in CraftingManager.getInstance().builtStructures)
                {
                    var ballista = structure.GetComponent<Ballista>();
                    if (ballista == null)
                        continue;
                    var task = ballista.workTask;
                    if(!task.isBeingWorked())
                    {
                        float tmpMetric = task.getPriority(entity.coordinate);
                        if(tmpMetric < metric && entity.canPerformWork(task))
                        {
                            metric = tmpMetric;
                            pickedTask = task;
                        }
                    }
                }
                return pickedTask;
            }

            public void onComplete(AWorkTask task)
            {
            }
        }

        /// <summary>
        /// Holds the build designations keyed by coordinate. getWork lends out entries, and
        /// onComplete drops each entry once its block is built.
        /// </summary>
        private class DesignBuildPool : iPool
        {
            
            public Dictionary<Coordinate, WorkBuildBlock> blocks = new Dictionary<Coordinate, WorkBuildBlock>();

            public DesignBuildPool()
            {
            }

            public AWorkTask getWork(ALivingEntity entity, ref float metric)
            {
                AWorkTask pickedTask = null;
                foreach (var task in blocks)
                {
                    // A task whose assigned unit no longer has it on its task stack is released
                    // and can be offered again. A task still on its unit's stack is skipped.
                    if(task.Value.unit != null)
                    {
                        if(!task.Value.unit.taskStackContains(task.Value))
                            task.Value.unit = null;
                        else
                            continue;
                    }
				
				    float tmpMetric = task.Value.getPriority(entity.coordinate);
                    if(tmpMetric < metric && entity.canPerformWork(task.Value))
                    {
                        metric = tmpMetric;
                        pickedTask = task.Value;
                    }
                }
                return pickedTask;
            }

            /// <summary>
            /// Only successful completions remove the entry and refresh the build overlay. A failed
            /// or interrupted task stays designated for another worker.
            /// </summary>
            public void onComplete(AWorkTask t)
            {
                if (t.completedSuccessfully)
                {
                    var task = t as WorkBuildBlock;
                    if (task != null)
                    {
                        blocks.Remove(task.coordinate);
                        AManager<DesignManager>.getInstance().RebuildDesignationMesh(1);
                    }
                }
            }
        }

        /// <summary>
        /// Mine counterpart of DesignBuildPool, with the same stale-claim release and success-only
        /// removal, refreshing the type-2 overlay.
        /// </summary>
        private class DesignMinePool : iPool
        {

            public Dictionary<Coordinate, WorkMineBlock> blocks = new Dictionary<Coordinate, WorkMineBlock>();

            public DesignMinePool()
            {
            }

            public AWorkTask getWork(ALivingEntity entity, ref float metric)
            {

                AWorkTask pickedTask = null;
                foreach (var task in blocks)
                {
                    if(task.Value.unit != null)
                    {
                        if(!task.Value.unit.taskStackContains(task.Value))
                            task.Value.unit = null;
                        else
                            continue;
                    }

				    float tmpMetric = task.Value.getPriority(entity.coordinate);
                    if(tmpMetric < metric && entity.canPerformWork(task.Value))
                    {
                        metric = tmpMetric;
                        pickedTask = task.Value;
                    }
                }
                return pickedTask;
            }

            public void onComplete(AWorkTask t)
            {
                if (t.completedSuccessfully)
                {
                    var task = t as WorkMineBlock;
                    if (task != null)
                    {
                        blocks.Remove(task.coordinate);
                        AManager<DesignManager>.getInstance().RebuildDesignationMesh(2);
                    }
                }
            }
        }


        /// <summary>
        /// Delegates to each FarmDesignation on the list shared with the manager's farmZones.
        /// </summary>
        private class DesignFarmPool : iPool
        {
            List<Transform> farmDesignations;

            public DesignFarmPool(List<Transform> farms)
            {
                farmDesignations = farms;
            }


            public AWorkTask getWork(ALivingEntity entity, ref float metric)
            {
                AWorkTask pickedTask = null;
                foreach (var info in Extension_Methods.GetComponentList<FarmDesignation>(farmDesignations))
                {
                    // metric is passed by ref, so each farm starts from the bound left by the
                    // farms before it. A non-null result from a later farm replaces the earlier
                    // pick.
                    AWorkTask tmpTask = info.getWork(entity, ref metric);

                    if(tmpTask != null)
                    {
                        pickedTask = tmpTask;
                    }
                }
                return pickedTask;
            }

            public void onComplete(AWorkTask t)
            {
            }
        }
    }
