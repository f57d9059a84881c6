/*
 * Checks the level rules directly on a currentLevel built by Deal, with no input or frames, and
 * reads a TouchControl one frame at a time. Deal lets a Host set up the scene and game type, then
 * reads and builds level 0 with Light and Dark materials so that free blocks can be told by
 * material name. Blocks are told apart by the type part of their names.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that play rests on: which blocks are free, how pairs are counted and dealt, and how
/// a touch is read.
/// </summary>
public class RuleTests
{
	/// <summary>Level 0 of the kind, read and dealt on the example's scene (it holds "pyramid").</summary>
	static currentLevel Deal(string kind)
	{
		// The Host is built only for the scene and game type it sets up; the object itself is not
		// kept.
		new Host(kind, "0");
		currentLevel level=new currentLevel();
		// Light marks a free block, as FreeBlocksHoldsPairsOneAfterTheOther counts.
		level.LightMaterial=new Material{name="Light"};
		level.DarkMaterial=new Material{name="Dark"};
		// The level is read from the assets before buildLevel deals it.
		level.readLevelFromAssets();
		level.buildLevel();
		return level;
	}

	static string Types(currentLevel level)
	{
		// Removed blocks are left as null entries, so they are skipped.
		return string.Join("", level.blocksOnLevel.Where(b => b!=null).Select(b => b.name.Split('_')[6]).OrderBy(t => t));
	}

	[Fact]
	public void ANearerBlockCoversAndASideNeighbourMustBeFree()
	{
		// Front layer .12./.21., back layer 3443/3443: x 1 and 2 of the back are covered.
		currentLevel level=Deal("single");
		Assert.True(level.checkRemoveFromFront(1, 0, 0));
		Assert.True(level.checkRemoveFromFront(0, 0, 1));
		Assert.False(level.checkRemoveFromFront(1, 0, 1));
		// removeBlock and addBlock take z first, as ANewDealKeepsTheRemainingTypesAndCells shows;
		// uncovering back x 1 is not enough while both side neighbours stand, and taking away back
		// x 0 frees it.
		level.removeBlock(0, 1, 0);
		Assert.False(level.checkRemoveFromFront(1, 0, 1));
		level.removeBlock(1, 0, 0);
		Assert.True(level.checkRemoveFromFront(1, 0, 1));
		level.addBlock(1, 0, 0);
		Assert.False(level.checkRemoveFromFront(1, 0, 1));
	}

	[Fact]
	public void TheBackSideCountsOnlyInADualSideGame()
	{
		currentLevel level=Deal("dual");
		// In the dual level, the check from the front fails but checkRemovePossibility allows the
		// block.
		Assert.False(level.checkRemoveFromFront(1, 0, 2));
		Assert.True(level.checkRemovePossibility(2, 1, 0));
		// Switching the shared setting to single side, with the level unchanged, makes the same
		// block unavailable.
		GameSettings.CurrentState.GameTypeSwitcher=GameTypeSwitcherPositions.SingleSide;
		Assert.False(level.checkRemovePossibility(2, 1, 0));
	}

	[Fact]
	public void FreeBlocksHoldsPairsOneAfterTheOther()
	{
		currentLevel level=Deal("single");
		int pairs=level.countFreePair();
		// Twelve blocks are dealt and eight of them are free.
		Assert.Equal(12, level.blocksCount);
		Assert.Equal(8, level.availableBlocksCount);
		Assert.Equal(8, level.blocksOnLevel.Count(b => b.renderer.material.name=="Light"));
		Assert.Equal(pairs*2, level.FreeBlocks.Count);
		// Each pair is stored as two neighbouring entries, so stepping by two visits every pair
		// once.
		for(int i=0;i<level.FreeBlocks.Count;i+=2)
		{
			Assert.True(level.FreeBlocks[i].free & level.FreeBlocks[i+1].free);
			Assert.Equal(level.FreeBlocks[i].block.name.Split('_')[6], level.FreeBlocks[i+1].block.name.Split('_')[6]);
		}
	}

	[Fact]
	public void ANewDealKeepsTheRemainingTypesAndCells()
	{
		currentLevel level=Deal("single");
		level.countFreePair();
		FreeBlock[] pair={level.FreeBlocks[0], level.FreeBlocks[1]};
		foreach(FreeBlock removed in pair)
		{
			// The entry is set to null before removeBlock, as a removal in play would leave it.
			level.blocksOnLevel[level.blocksOnLevel.IndexOf(removed.block)]=null;
			level.removeBlock(removed.z, removed.x, removed.y);
		}
		string types=Types(level);
		level.clearBlocksOnScene();
		level.buildLevel();
		// Twelve blocks minus the removed pair leaves ten in the new deal.
		Assert.Equal(10, level.blocksOnLevel.Count);
		Assert.Equal(types, Types(level));
		Assert.All(pair, removed => Assert.DoesNotContain(level.blocksOnLevel, b => b.name.StartsWith("x_"+removed.x+"_y_"+removed.y+"_z_"+removed.z+"_")));
	}

	[Fact]
	public void TouchControlTellsATapFromASwipeAndAnswersAlikeInAFrame()
	{
		// A fresh player loop keeps behaviours from earlier tests out of the frames run here.
		PlayerLoop.Clear();
		TouchControl touch=new GameObject("Scripts").AddComponent<TouchControl>();
		// A move of 0.2 reads as a tap, and a move of 3 across reads as a swipe to that side.
		Assert.Equal("tap", Gesture(touch, new Vector2(1, 1), new Vector2(1.2f, 1)));
		Assert.Equal("left", Gesture(touch, new Vector2(0, 0), new Vector2(-3, 1)));
		Assert.Equal("right", Gesture(touch, new Vector2(0, 0), new Vector2(3, -1)));
	}

	static string Gesture(TouchControl touch, Vector2 from, Vector2 to)
	{
		Input.touches.Add(new Touch{position=from, phase=TouchPhase.Began});
		// A touch that has only begun gives no gesture.
		Assert.Equal("", touch.touchDetected());
		PlayerLoop.Frame(0.1f);
		Input.touches.Add(new Touch{position=to, phase=TouchPhase.Ended});
		string answer=touch.touchDetected();
		// Within one frame, repeated calls give the same answer.
		Assert.Equal(answer, touch.touchDetected());
		Assert.Equal(answer, touch.touchDetected());
		PlayerLoop.Frame(0.1f);
		// On the next frame the gesture is gone.
		Assert.Equal("", touch.touchDetected());
		return answer;
	}
}
