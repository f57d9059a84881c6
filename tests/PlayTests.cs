/*
 * Plays the example's game end to end through a Host, one test for each player action, with tests
 * run one at a time because they share the console, the static random state and the scene. Each
 * test calls Start to seed UnityEngine.Random, build a Host from the level arguments and run a
 * zero wait, then drives play with text commands through Run, which keeps the screen text that
 * Host.Run returns. Blocks are found in the scene by tag and enabled collider and are told apart
 * by the type part of their names. Free blocks are the ones with the Light material. Assertions
 * read the screen lines, the label texts, the scene objects and the text captured from the
 * console.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization=true)]

/// <summary>
/// One test for each thing a player can do, played on the example's scene as a player would:
/// seeded deals, frames and input through Host.Run, and what the screen shows.
/// </summary>
public class PlayTests
{
	/// <summary>
	/// Holds all console output of one test; xUnit builds a new instance for each test, so every
	/// test starts with an empty writer.
	/// </summary>
	StringWriter output=new StringWriter();
	Host host;
	string screen;

	public PlayTests()
	{
		// Redirecting here means the output checks later in a test search only text written since
		// this instance was built.
		Console.SetOut(output);
	}

	void Start(int seed, params string[] args)
	{
		// Seeding before the Host is built makes the deal repeatable, so the seeds named in the
		// tests give the layouts their comments describe.
		UnityEngine.Random.InitState(seed);
		host=new Host(args);
		// The zero wait runs a first step so that screen is filled before any assertion reads it.
		screen=host.Run("wait 0");
	}

	string Run(string command)
	{
		// Keeps the latest screen text so that Shown and the screen checks see the state after the
		// last command.
		return screen=host.Run(command);
	}

	string Shown()
	{
		// The third line (index 2) holds the messages and panels on show; the second line holds
		// the skybox and lights, which TheSceneSetsSkyboxAndLights reads.
		return screen.Split('\n')[2];
	}

	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<Text>().text;
	}

	static GameObject[] Blocks()
	{
		// Only blocks with an enabled collider count, so removed blocks that are still playing out
		// are left out.
		return GameObject.FindGameObjectsWithTag("block").Where(b => b.collider.enabled).ToArray();
	}

	static string Type(GameObject block)
	{
		// Names look like x_1_y_0_z_2_4, so splitting on '_' gives seven parts and part 6 is the
		// type, here 4.
		return block.name.Split('_')[6];
	}

	static string Types()
	{
		// Sorting lets two deals compare equal whatever their scene order, giving for example
		// 112233334444 for level 0.
		return string.Join("", Blocks().Select(Type).OrderBy(t => t));
	}

	static GameObject[] FreePair(Func<GameObject,bool> where=null)
	{
		// The first type with at least two free blocks gives its first two; null means no free
		// pair is left, which PlayOut treats as a dead end.
		return Blocks().Where(b => b.renderer.material.name=="Light" && (where==null || where(b))).GroupBy(Type)
			.Where(g => g.Count()>1).Select(g => g.Take(2).ToArray()).FirstOrDefault();
	}

	void Tap(GameObject block)
	{
		// Invariant culture keeps a dot as the decimal separator in the command whatever the
		// machine's locale.
		Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", block.transform.position.x, block.transform.position.y));
	}

	void Remove(GameObject[] pair)
	{
		// The first tap selects a block and the second, on the same type, removes the pair.
		Tap(pair[0]);
		Tap(pair[1]);
	}

	/// <summary>Removes free pairs, shuffling at a dead end, until the level is over.</summary>
	void PlayOut()
	{
		while(!host.over)
		{
			GameObject[] pair=FreePair();
			// A dead end is met with a shuffle; the loop stops only when host.over turns true, by
			// a win or a loss.
			if(pair==null) Run("press shuffle"); else Remove(pair);
		}
	}

	[Fact]
	public void StartDealsTheLevelWithAFreePairAndShowsTheCounters()
	{
		Start(0, "single", "0");
		Assert.Same(host.level, levelBuild.Instance);
		// Level 0 deals twelve blocks: two each of types 1 and 2 and four each of types 3 and 4.
		Assert.Equal("112233334444", Types());
		Assert.All(Blocks(), b => Assert.Equal(1f, b.transform.localScale.x));
		Assert.NotEqual("0", Label("PairButtonValue"));
		Assert.Equal(new[]{"12", "12", "5", "5", "5"}, new[]{"BlockButtonValue", "BlockButtonValueInMessage", "ShuffleButtonValue", "HelpButtonValue", "UndoButtonValue"}.Select(Label));
		Assert.DoesNotContain("Gestures", Shown());

		Start(0, "dual", "0");
		Assert.Equal(16, Blocks().Length);
		// The dual level has 16 blocks drawn at 0.9 scale and shows the gesture help.
		Assert.All(Blocks(), b => Assert.Equal(0.9f, b.transform.localScale.x));
		Assert.Contains("Gestures", Shown());

		// The trailing "map" and "0.8" arguments set the block scale to 0.8.
		Start(0, "single", "0", "1", "map", "0.8");
		Assert.All(Blocks(), b => Assert.Equal(0.8f, b.transform.localScale.x));
	}

	[Theory]
	[InlineData("1", "skyBox texture turned 284  Directional light 1  Point light 1")]
	[InlineData("2", "skyBox texture2 turned 67  Directional light 0.62  Point light 0.94")]
	[InlineData("3", "skyBox texture3 turned 284  Directional light 1  Point light 1")]
	public void TheSceneSetsSkyboxAndLights(string scene, string shown)
	{
		Start(0, "single", "0", scene);
		Assert.Equal(shown, screen.Split('\n')[1]);
	}

	[Fact]
	public void TapsSelectMoveTheSelectionAndRemoveAPair()
	{
		Start(0, "single", "0");
		GameObject[] pair=FreePair();
		GameObject other=Blocks().First(b => b.renderer.material.name=="Light" && Type(b)!=Type(pair[0]));
		Tap(other);
		// A selected block gets a child named select; tapping a block of another type moves the
		// selection and removes nothing.
		Assert.NotNull(other.transform.FindChild("select"));
		Tap(pair[0]);
		Assert.Null(other.transform.FindChild("select"));
		Assert.NotNull(pair[0].transform.FindChild("select"));
		Tap(pair[1]);
		Assert.All(pair, b => Assert.NotNull(b.GetComponent<killBlock>()));
		Assert.NotNull(GameObject.Find("Boom(Clone)"));
		// The count drops from 12 to 10 at once while the killBlock pieces and the Boom effect
		// play.
		Assert.Equal(10, Blocks().Length);
		Assert.Equal("10", Label("BlockButtonValue"));
		Run("wait 0.5");
		// After half a second both blocks are destroyed, which Unity's bool conversion reports as
		// false.
		Assert.All(pair, b => Assert.False(b));
	}

	[Fact]
	public void ClearingTheLastPairWins()
	{
		Start(0, "single", "0");
		PlayOut();
		Assert.Contains("YouWinMessage", Shown());
		Assert.Contains("AdMobShowInterstitial", output.ToString());

		Start(0, "single", "0", "1", "map", "1");
		PlayOut();
		Assert.Contains("YouWinOnMapMessage", Shown());
	}

	[Fact]
	public void AStuckLevelLoses()
	{
		// Seed 2 leaves the last two blocks one behind the other.
		Start(2, "single", "0");
		PlayOut();
		Assert.Contains("YouLooseMessage", Shown());
		Assert.Equal("2", Label("BlockButtonValue"));
		Assert.Contains("AdMobShowInterstitial", output.ToString());
		// No deal of two blocks in one line gives a pair: a shuffle deals once and ends.
		Run("press shuffle");
		Assert.Equal("2", Label("BlockButtonValue"));

		// Seed 5 runs into a dead end with eight blocks left; with no shuffles left that loses.
		Start(5, "single", "0");
		// Five presses spend every shuffle the level starts with, so the dead end cannot be
		// shuffled away.
		for(int i=0;i<5;i++) Run("press shuffle");
		PlayOut();
		Assert.Contains("YouLooseMessage", Shown());
		Assert.Equal("8", Label("BlockButtonValue"));
	}

	[Fact]
	public void ADeadEndShowsFreePairEndedOnce()
	{
		Start(5, "single", "0");
		while(FreePair()!=null) Remove(FreePair());
		Assert.Contains("FreePairEndedMessage", Shown());
		Assert.Equal("6", Label("BlockButtonValue"));
		// The message goes away after a second of waiting.
		Run("wait 1");
		Assert.DoesNotContain("FreePairEndedMessage", Shown());
	}

	[Fact]
	public void ShuffleDealsTheRemainingBlocksAnew()
	{
		Start(0, "single", "0");
		Remove(FreePair());
		GameObject[] before=Blocks();
		string types=Types();
		Run("press shuffle");
		Assert.Equal("4", Label("ShuffleButtonValue"));
		// The old block objects are destroyed and new ones with the same types are dealt.
		Assert.All(before, b => Assert.False(b));
		Assert.Equal(types, Types());
		Run("press undo");
		// A shuffle leaves no step to undo.
		Assert.Contains("NoUndoStepsMessage", Shown());
		// Tapping at (-4, -4) spends a shuffle too, taking the count from 4 to 3.
		Run("tap -4 -4");
		Assert.Equal("3", Label("ShuffleButtonValue"));
		for(int i=0;i<3;i++) Run("press shuffle");
		Assert.Equal("0", Label("ShuffleButtonValue"));
		Run("press shuffle");
		Assert.Contains("NoMoreShufflesMessage", Shown());
	}

	[Fact]
	public void HintMarksAFreePairAndTurnsToItsOtherBlock()
	{
		Start(0, "single", "0");
		Run("press help");
		Assert.Equal("4", Label("HelpButtonValue"));
		GameObject[] marked=Blocks().Where(b => b.GetComponent<showPair>()!=null).ToArray();
		Assert.Equal(2, marked.Length);
		Assert.Equal(Type(marked[0]), Type(marked[1]));
		// A hint grows both blocks to 1.2 of their size; two seconds later they shrink back and
		// lose showPair.
		Assert.All(marked, b => Assert.Equal(1.2f, b.transform.localScale.x, 3));
		Run("wait 2");
		Assert.All(marked, b => Assert.Equal(1f, b.transform.localScale.x, 3));
		Assert.All(marked, b => Assert.Null(b.GetComponent<showPair>()));
		// The 3D help button spends a hint too; while one plays, neither button starts another.
		Run("tap 4 -4");
		Assert.Equal("3", Label("HelpButtonValue"));
		Run("tap 4 -4");
		Run("press help");
		Assert.Equal("3", Label("HelpButtonValue"));
		Assert.All(Blocks().Where(b => b.GetComponent<showPair>()!=null), b => Assert.Equal(1.2f, b.transform.localScale.x, 3));
		// Hints 0.8 s apart overlap, seed 0 hints one pair twice; each block gets its size back.
		for(int i=0;i<3;i++)
		{
			Run("wait 0.6");
			Run("press help");
		}
		Run("wait 2");
		Run("tap 4 -4");
		// All five hints are spent by here, so the next press gets NotEnoughHelpMessage.
		Assert.Equal("0", Label("HelpButtonValue"));
		Assert.DoesNotContain(Blocks(), b => b.GetComponent<showPair>()!=null);
		Assert.All(Blocks(), b => Assert.Equal(1f, b.transform.localScale.x, 3));
		Run("press help");
		Assert.Contains("NotEnoughHelpMessage", Shown());

		// Seed 0 in the dual level hints a pair with one block on each side.
		Start(0, "dual", "0");
		Run("press help");
		// Only one block is marked at first; its partner is marked after the turn to the back.
		GameObject first=Blocks().Single(b => b.GetComponent<showPair>()!=null);
		Run("wait 1");
		Assert.Contains("turn: rotateToBackRight", screen);
		Run("wait 1");
		GameObject second=Blocks().Single(b => b.GetComponent<showPair>()!=null);
		Assert.NotSame(first, second);
		Assert.Equal(Type(first), Type(second));
	}

	[Fact]
	public void UndoPutsTheLastPairBack()
	{
		Start(0, "single", "0");
		Run("press undo");
		// With an empty history undo gives a different message from the one shown once the undo
		// count is spent.
		Assert.Contains("NoUndoStepsMessage", Shown());
		for(int i=0;i<5;i++)
		{
			string[] pair=FreePair().Select(b => b.name).ToArray();
			Remove(FreePair());
			Run("press undo");
			// Each undo brings back both blocks of the pair, restoring all 12.
			Assert.Equal(12, Blocks().Length);
			Assert.All(pair, name => Assert.NotNull(GameObject.Find(name)));
		}
		Assert.Equal("0", Label("UndoButtonValue"));
		Assert.Equal("12", Label("BlockButtonValue"));
		Remove(FreePair());
		Run("press undo");
		Assert.Contains("NoMoreUndoMessage", Shown());
	}

	[Fact]
	public void InfoButtonsShowTheirMessages()
	{
		Start(0, "single", "0");
		Run("press pair");
		Assert.Contains("HowPairMessage", Shown());
		Run("press blocks");
		Assert.Contains("HowBlocksMessage", Shown());
	}

	[Fact]
	public void MenuOpensAndClosesTheExitMessage()
	{
		Start(0, "single", "0");
		Run("press menu");
		Assert.Contains("levelExitMessage", Shown());
		Run("press close");
		Assert.DoesNotContain("levelExitMessage", Shown());
		Run("escape");
		Assert.Contains("levelExitMessage", Shown());
	}

	[Fact]
	public void DualSideTurnsAndTakesBlocksFromTheBack()
	{
		Start(0, "dual", "0");
		Run("tap 0 -4");
		// A tap hides the gesture help the dual level opens with.
		Assert.DoesNotContain("Gestures", Shown());
		Run("swipe left");
		Assert.Contains("turn: rotateToBackLeft", screen);
		// The back layer is covered from the front, and now faces the camera.
		GameObject[] pair=FreePair(b => b.name.Contains("_z_2_"));
		Remove(pair);
		// Removed blocks lose their collider at once, before they are destroyed.
		Assert.All(pair, b => Assert.False(b.collider.enabled));
		Assert.Equal("14", Label("BlockButtonValue"));
		Run("swipe left");
		Assert.Contains("turn: rotateToFrontLeft", screen);
		Run("swipe right");
		Assert.Contains("turn: rotateToBackRight", screen);
	}

	[Fact]
	public void TheTimerCountsHoursMinutesAndSeconds()
	{
		Start(0, "single", "0");
		Run("wait 3725");
		// 3725 seconds is 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
		Assert.Equal("01:02:05", Label("TimeText"));
		Assert.Equal(3725, StarsCount.SecondPassed);
	}

	[Fact]
	public void AdvertisingStartShowsItsAdvertisement()
	{
		Start(0, "single", "0");
		Assert.Contains("Advertisment", Shown());
	}

	[Fact]
	public void GoogleAnalyticsReporterLogsItsScene()
	{
		Start(0, "single", "0");
		Assert.Contains("GoogleAnalyticsV3 LogScreen Level", output.ToString());
	}

	[Fact]
	public void TheExitMessageIconOpensItsLink()
	{
		Start(0, "single", "0");
		Run("press menu");
		string icon=GameObject.Find("AdvertisingIcon").GetComponent<SpriteRenderer>().sprite.name;
		Run("click 0 4");
		// The id in the opened text depends on the icon sprite: "icon0" selects "first", any other
		// sprite "second".
		Assert.Contains("OpenURL market://details?id="+(icon=="icon0" ? "first" : "second")+".game", output.ToString());
	}
}
