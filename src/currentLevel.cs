using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level in play: which cells of the pyramid hold a block, the block objects and their types.
/// Cells are indexed [z, x, y]: z is the layer counted from the front, y the row from the bottom.
/// </summary>
public class currentLevel
{
	public float localSize=1.0f;
	public Material DarkMaterial;
	public Material LightMaterial;
	public string currentSide="front";
	public List<GameObject> blocksOnLevel=new List<GameObject>();
	public List<FreeBlock> FreeBlocks=new List<FreeBlock>();
	public int blocksCount;
	public int availableBlocksCount;
	
	bool[,,] cells;
	List<int> blockTypes=new List<int>();
	int layers;
	int columns;
	int rows;
	
	/// <summary>
	/// Reads levels/single/N or levels/dual/N: layers front first with a blank line between, a line
	/// per row from the top, a character per column: '.' empty, a digit 1-9 a block of that type.
	/// </summary>
	public void readLevelFromAssets()
	{
		string path="levels/single/"+GameSettings.CurrentState.SelectedSingleLevelNumber;
		if(GameSettings.CurrentState.GameTypeSwitcher==GameTypeSwitcherPositions.DualSide)
		{
			path="levels/dual/"+GameSettings.CurrentState.SelectedDualLevelNumber;
		}
		string[] layerTexts=Resources.Load<TextAsset>(path).text.Replace("\r","").Trim().Split(new string[]{"\n\n"}, System.StringSplitOptions.None);
		layers=layerTexts.Length;
		rows=layerTexts[0].Split('\n').Length;
		columns=layerTexts[0].Split('\n')[0].Length;
		cells=new bool[layers,columns,rows];
		for(int z=0;z<layers;z++)
		{
			string[] lines=layerTexts[z].Split('\n');
			for(int row=0;row<rows;row++)
			{
				for(int x=0;x<columns;x++)
				{
					if(lines[row][x]!='.')
					{
						cells[z,x,rows-1-row]=true;
						blockTypes.Add(lines[row][x]-'0');
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Deals the types in random order over the occupied cells, under the object "pyramid". The name
	/// x_X_y_Y_z_Z_TYPE_N is what levelBuild.tapBlock parses; N is the slot in blocksOnLevel.
	/// </summary>
	public void buildLevel()
	{
		Transform pyramid=GameObject.Find("pyramid").transform;
		List<int> types=new List<int>(blockTypes);
		blocksOnLevel=new List<GameObject>();
		for(int z=0;z<layers;z++)
		{
			for(int x=0;x<columns;x++)
			{
				for(int y=0;y<rows;y++)
				{
					if(cells[z,x,y])
					{
						int index=Random.Range(0,types.Count);
						int type=types[index];
						types.RemoveAt(index);
						GameObject block=Object.Instantiate(Resources.Load("blocks/"+type,typeof(GameObject))) as GameObject;
						block.name="x_"+x+"_y_"+y+"_z_"+z+"_"+type+"_"+blocksOnLevel.Count;
						block.transform.parent=pyramid;
						block.transform.localPosition=new Vector3(x-(columns-1)/2.0f,y-(rows-1)/2.0f,z-(layers-1)/2.0f)*localSize;
						block.transform.localScale=new Vector3(localSize,localSize,localSize);
						blocksOnLevel.Add(block);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys the blocks still in play and keeps their types for the next deal. Before the first
	/// deal the types read from the level stay.
	/// </summary>
	public void clearBlocksOnScene()
	{
		if(blocksOnLevel.Count>0)
		{
			blockTypes.Clear();
			foreach(GameObject block in blocksOnLevel)
			{
				if(block!=null)
				{
					blockTypes.Add(int.Parse(block.name.Split('_')[6]));
					Object.Destroy(block);
				}
			}
		}
	}
	
	/// <summary>
	/// No block nearer at the same x, y, and the left or right cell free.
	/// </summary>
	public bool checkRemoveFromFront(int x, int y, int z)
	{
		return freeFrom(x,y,z,-1);
	}
	
	/// <summary>
	/// In a dual-side game a block may also be taken from the back.
	/// </summary>
	public bool checkRemovePossibility(int z, int x, int y)
	{
		return checkRemoveFromFront(x,y,z) | GameSettings.CurrentState.GameTypeSwitcher==GameTypeSwitcherPositions.DualSide & freeFrom(x,y,z,1);
	}
	
	bool freeFrom(int x, int y, int z, int step)
	{
		for(int layer=z+step;layer>=0 & layer<layers;layer+=step)
		{
			if(cells[layer,x,y])
			{
				return false;
			}
		}
		return x==0 || !cells[z,x-1,y] || x==columns-1 || !cells[z,x+1,y];
	}
	
	public void removeBlock(int z, int x, int y)
	{
		cells[z,x,y]=false;
	}
	
	public void addBlock(int z, int x, int y)
	{
		cells[z,x,y]=true;
	}
	
	/// <summary>
	/// Every two free blocks of one type are a pair, put into FreeBlocks one after the other. Counts
	/// the blocks in play and the free ones, paints free blocks light and others dark, and returns
	/// the number of pairs.
	/// </summary>
	public int countFreePair()
	{
		FreeBlocks.Clear();
		blocksCount=0;
		availableBlocksCount=0;
		Dictionary<int,FreeBlock> unpaired=new Dictionary<int,FreeBlock>();
		foreach(GameObject block in blocksOnLevel)
		{
			if(block==null)
			{
				continue;
			}
			blocksCount++;
			string[] words=block.name.Split('_');
			FreeBlock freeBlock=new FreeBlock();
			freeBlock.block=block;
			freeBlock.x=int.Parse(words[1]);
			freeBlock.y=int.Parse(words[3]);
			freeBlock.z=int.Parse(words[5]);
			freeBlock.free=checkRemovePossibility(freeBlock.z,freeBlock.x,freeBlock.y);
			block.renderer.material=freeBlock.free ? LightMaterial : DarkMaterial;
			if(freeBlock.free)
			{
				availableBlocksCount++;
				int type=int.Parse(words[6]);
				if(unpaired.ContainsKey(type))
				{
					FreeBlocks.Add(unpaired[type]);
					FreeBlocks.Add(freeBlock);
					unpaired.Remove(type);
				}
				else
				{
					unpaired[type]=freeBlock;
				}
			}
		}
		return FreeBlocks.Count/2;
	}
}
