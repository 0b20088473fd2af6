/*
 * Stores one chunk's three-dimensional grid of block values, sized from the chunk manager's
 * chunkSize at construction, along with the chunk's transform and a list of child transforms. Each
 * block packs its Work, Road, Hall, Farm and Livestock markers into one byte of flags. The bool
 * properties read and write single bits through the set, clear and test helpers.
 */
using UnityEngine;
using System.Collections.Generic;


public class ChunkData{
	
	[System.FlagsAttribute]
	public
	enum BlockFlag : byte {
		None = 0,
		Meta = 1,
		Work = 2,
		Road = 4,
		Hall = 8,
		Farm = 16,
		Livestock = 32,
		All = 0xff
	};
	
	public struct BlockData{
		public int blockType;
		public float blockHP;
		ChunkData.BlockFlag flags;
		
		public bool closedNode;
		
		#region flags
		public bool beingWorked{
			get {return anyFlags(ChunkData.BlockFlag.Work);}
			set {if ( value ) setFlags( ChunkData.BlockFlag.Work );else clrFlags( ChunkData.BlockFlag.Work );}
		}
		public bool isLivestock{
			get {return anyFlags(ChunkData.BlockFlag.Livestock);}
			set {if ( value ) setFlags( ChunkData.BlockFlag.Livestock );else clrFlags( ChunkData.BlockFlag.Livestock );}
		}
		public bool isRoad{
			get {return anyFlags(ChunkData.BlockFlag.Road);}
			set {if ( value ) setFlags( ChunkData.BlockFlag.Road );else clrFlags( ChunkData.BlockFlag.Road );}
		}
		public bool isHall{
			get {return anyFlags(ChunkData.BlockFlag.Hall);}
			set {if ( value ) setFlags( ChunkData.BlockFlag.Hall );else clrFlags( ChunkData.BlockFlag.Hall );}
		}
		public bool isFarm{
			get {return anyFlags(ChunkData.BlockFlag.Farm);}
			set {if ( value ) setFlags( ChunkData.BlockFlag.Farm );else clrFlags( ChunkData.BlockFlag.Farm );}
		}
		
		#region utils
		public void setFlags(ChunkData.BlockFlag flags){
			this.flags = (ChunkData.BlockFlag)((byte)this.flags|(byte)flags);
		}
		public void clrFlags(ChunkData.BlockFlag flags){
			// Clearing ANDs with the inverted mask, so only the given bits drop; e.g. Road|Farm
			// (20) with Road cleared leaves Farm (16).
			this.flags = (ChunkData.BlockFlag)((byte)this.flags&~(byte)flags);
		}
		/// <summary>
		/// True only when every bit of the mask is set, so None always passes here, while
		/// anyFlags(None) is always false.
		/// </summary>
		public bool allFlags(ChunkData.BlockFlag flags){
			return ((byte)this.flags&(byte)flags)==(byte)flags;
		}
		public bool anyFlags(ChunkData.BlockFlag flags){
			return ((byte)this.flags&(byte)flags)>0;
		}
		public ChunkData.BlockFlag getFlags(){
			return flags;
		}
		#endregion
		#endregion

	}
	
	
	
	public BlockData[,,] blocks{get;private set;}
	public bool fullStone, fullAir;
	
	public Transform chunkObj;
	public List<Transform> childObjects;
	
	
	public ChunkData(){
		ChunkManager chunkManager = AManager<ChunkManager>.getInstance();
		
		// Each size is truncated to int, so a component of 15.9 gives 15 cells.
		int chunkSizeX = (int)chunkManager.chunkSize.x;
		int chunkSizeY = (int)chunkManager.chunkSize.y;
		int chunkSizeZ = (int)chunkManager.chunkSize.z;
		this.childObjects = new List<Transform>();
		this.blocks = new BlockData[chunkSizeX,chunkSizeY,chunkSizeZ];
	}
	
	
	
}
