// The host's part, in place of the Unity engine and the level's scene file: builds the scene with
// every object, component and field that levelBuild, AdvertisingStart, GoogleAnalyticsReporter and
// PauseMenuLinks use, runs frames, turns typed commands into input and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every object the constructor makes is kept in objects under its name, so the level's fields, Run
/// and Screen can reach it later. The scene has to be complete before the first Run, because each
/// frame Run drives goes over the whole scene.
/// </summary>
public class Host
{
	/// <summary>
	/// Each frame moves the clock by this much, so wait 1 runs 10 frames and wait 0 runs none.
	/// </summary>
	const float FrameSeconds=0.1f;
	/// <summary>
	/// Run returns this instead of a screen when the first word and word count match no case, or
	/// when press names no known button.
	/// </summary>
	const string Commands="commands: tap X Y | swipe left|right | click X Y | escape | press shuffle|help|undo|pair|blocks|menu|close | wait S\n";
	/// <summary>
	/// Labels whose text Screen prints, in this order, on its first line.
	/// </summary>
	static readonly string[] Labels={"TimeText","PairButtonValue","BlockButtonValue","ShuffleButtonValue","HelpButtonValue","UndoButtonValue"};
	/// <summary>
	/// These start hidden. Screen lists those that are active and then hides them all again. A name
	/// starting with You means the level is over.
	/// </summary>
	static readonly string[] Messages={"YouWinMessage","YouWinOnMapMessage","YouLooseMessage","NotEnoughHelpMessage","FreePairEndedMessage","NoMoreShufflesMessage","NoMoreUndoMessage","NoUndoStepsMessage","HowBlocksMessage","HowPairMessage"};
	/// <summary>
	/// These also start hidden and are listed while active, but Screen leaves them as they are.
	/// </summary>
	static readonly string[] Overlays={"levelExitMessage","transparentLock","shuffleIcon","Gestures","Advertisment"};

	public levelBuild level;
	/// <summary>
	/// Each Screen call sets this when a You message was showing. Main stops reading commands once
	/// it is true.
	/// </summary>
	public bool over;
	/// <summary>
	/// Holds every made object, the loaded prefabs and a few second names, so each GameObject field
	/// of levelBuild finds an entry under its own name.
	/// </summary>
	Dictionary<string,GameObject> objects=new Dictionary<string,GameObject>();
	// The UI buttons' handlers, as the scene's buttons would call them.
	Dictionary<string,Action> buttons;

	/// <summary>Arguments: single|dual LEVEL [SCENE 1-3] [map SIZE].</summary>
	public Host(params string[] args)
	{
		// Empties the scene, the asset cache, the input and the clock, so a second Host in one
		// process starts from nothing.
		PlayerLoop.Clear();
		GameSettings settings=GameSettings.CurrentState;
		// Any first word other than dual gives a single-side game.
		settings.GameTypeSwitcher=args[0]=="dual" ? GameTypeSwitcherPositions.DualSide : GameTypeSwitcherPositions.SingleSide;
		// Both level numbers get the given value, so the same number is read whichever side is
		// chosen.
		settings.SelectedSingleLevelNumber=settings.SelectedDualLevelNumber=int.Parse(args[1]);
		// SCENE 1 to 3 becomes enum value 0 to 2, so SCENE 2 gives Scene2. With no SCENE the value
		// is Scene1.
		settings.GameSceneSwitcher=(GameSceneSwitcherPositions)(args.Length>2 ? int.Parse(args[2])-1 : 0);
		// Map mode needs five arguments with map fourth. With only four it stays off.
		StaticSettingsForMap.MapGame=args.Length>4 && args[3]=="map";
		// SIZE is parsed with the invariant culture, so 1.5 needs a dot. Outside map mode the size
		// is 0.
		StaticSettingsForMap.size=StaticSettingsForMap.MapGame ? float.Parse(args[4],CultureInfo.InvariantCulture) : 0;

		// Rays start at z -10 and run along +z, so anything at a nearer z is hit before the
		// pyramid.
		Make("Main Camera",true).AddComponent<Camera>().transform.position=new Vector3(0,0,-10);
		// Gets a material so Screen can read the sky's texture from it.
		Make("skyBox",true).AddComponent<Renderer>().material=new Material();
		Make("Directional light",true).AddComponent<Light>();
		Make("Point light",true).AddComponent<Light>();
		// Each gets an Animation, which records only the name of the last clip played. Frame and
		// Screen read the one on LevelContainer.
		foreach(string name in new[]{"LevelContainer","BlocksButton","PairButton","ShuffleButton","UndoButton","HelpButton","MenuButton"})
		{
			Make(name,true).AddComponent<Animation>();
		}
		// Only HelpButton gets a Button, and Run checks its interactable flag before pressing
		// help.
		objects["HelpButton"].AddComponent<Button>();
		// Being a child of LevelContainer, the pyramid and the blocks dealt under it turn with the
		// angle that Frame gives the container.
		Make("pyramid",true).transform.parent=objects["LevelContainer"].transform;
		foreach(string name in new[]{"ButtonClickSound","BlockSelectSound","RotateSound","RemoveSound"})
		{
			Make(name,true).AddComponent<AudioSource>();
		}
		// The two InMessage labels get text objects but Screen does not print them.
		foreach(string name in Labels.Concat(new[]{"PairButtonValueInMessage","BlockButtonValueInMessage"}))
		{
			Make(name,true).AddComponent<Text>();
		}
		// Made inactive, so Find does not return them and Screen does not list them until
		// something activates one.
		foreach(string name in Messages.Concat(Overlays))
		{
			Make(name,false);
		}
		// Objects that a tap or click finds: they stand between the camera and the pyramid.
		Solid(objects["Gestures"],0,-4);
		// A 2 by 1 box at -4, -4 covers x -5 to -3 and y -4.5 to -3.5, so click -4 -4 hits it.
		Solid(Make("shuffle_button",true),-4,-4);
		Solid(Make("help_button",true),4,-4);
		// The position is set before the parent, and setting the parent keeps it at 0, 4 in the
		// world. As a child of levelExitMessage it can be hit only while that message is active.
		Solid(Make("AdvertisingIcon",true),0,4).transform.parent=objects["levelExitMessage"].transform;
		objects["AdvertisingIcon"].AddComponent<SpriteRenderer>();
		// Resources returns the same prefab object for a path each time, so the tag, collider and
		// renderer added here carry over into every block cloned from it.
		for(int type=1;type<=9;type++)
		{
			GameObject prefab=Resources.Load<GameObject>("blocks/"+type);
			prefab.tag="block";
			prefab.AddComponent<Collider>();
			prefab.AddComponent<Renderer>();
		}
		// Prefabs that levelBuild holds as fields, stored under those field names.
		objects["Boom"]=Resources.Load<GameObject>("prefabs/Boom");
		objects["SelectFrameForBlock"]=Resources.Load<GameObject>("prefabs/select");
		// Second names for objects already made, matching levelBuild field names that differ in
		// case or wording.
		objects["LevelExitMessage"]=objects["levelExitMessage"];
		objects["DirectLight"]=objects["Directional light"];
		objects["Pyramid"]=objects["pyramid"];
		Make("AdMobInterstitital",true).AddComponent<AdMobShowInterstitial>();
		GoogleAnalyticsV3.instance=Make("GAv3",true).AddComponent<GoogleAnalyticsV3>();
		Make("GoogleAnalyticsReporter",true).AddComponent<GoogleAnalyticsReporter>().SceneName="Level";
		Make("AdvertisingStart",true).AddComponent<AdvertisingStart>().Advertisment=objects["Advertisment"];
		// On levelExitMessage, its OnEnable runs on the frame after the message turns active, not
		// at start.
		PauseMenuLinks links=objects["levelExitMessage"].AddComponent<PauseMenuLinks>();
		links.AdvertisingIcon=objects["AdvertisingIcon"];
		// Sprites and links pair up by index.
		links.advertisingIcons=new[]{new Sprite{name="icon0"},new Sprite{name="icon1"}};
		links.advertisingIconLinks=new[]{"market://details?id=first.game","market://details?id=second.game"};

		Make("Scripts",true).AddComponent<TouchControl>();
		level=objects["Scripts"].AddComponent<levelBuild>();
		// As the scene file would: each GameObject field holds the object of its name.
		foreach(FieldInfo field in typeof(levelBuild).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(f => f.FieldType==typeof(GameObject)))
		{
			// A field whose name has no entry in objects throws KeyNotFoundException here, so each
			// new GameObject field needs an object or second name made above.
			field.SetValue(level,objects[field.Name]);
		}
		level.CameraFor3D=objects["Main Camera"].camera;
		// Named so Screen can print Light or Dark for each block.
		level.LightMaterial=new Material{name="Light"};
		level.DarkMaterial=new Material{name="Dark"};
		// Keys are the word after press. close shuts the exit message.
		buttons=new Dictionary<string,Action>{
			{"shuffle",level.PushShuffleButton},{"help",level.PushHelpButton},{"undo",level.PushUndoButton},
			{"pair",level.PushPairButton},{"blocks",level.PushBlocksButton},{"menu",level.PushMenuButton},{"close",level.closeLevelExitMessage}};
	}

	/// <summary>
	/// Replaces any earlier entry with the same name. Objects made here join the scene, unlike
	/// prefabs loaded from Resources.
	/// </summary>
	GameObject Make(string name, bool active)
	{
		GameObject made=new GameObject(name);
		made.SetActive(active);
		objects[name]=made;
		return made;
	}

	/// <summary>
	/// Raycast sees a box of localScale around the position: 2 wide, 1 high, with its front face at
	/// z -5.5.
	/// </summary>
	static GameObject Solid(GameObject solid, float x, float y)
	{
		solid.AddComponent<Collider>();
		solid.transform.position=new Vector3(x,y,-5);
		solid.transform.localScale=new Vector3(2,1,1);
		return solid;
	}

	/// <summary>Plays one command and returns the screen after it.</summary>
	public string Run(string command)
	{
		// Empty entries are dropped, so extra spaces do no harm.
		string[] words=command.Split(new[]{' '},StringSplitOptions.RemoveEmptyEntries);
		// The key is the first word plus the word count, so tap 1 2 gives tap3, while tap 1
		// matches no case. An empty line gives an empty key and falls to default.
		switch(words.Length>0 ? words[0]+words.Length : "")
		{
			case "tap3":
				// Began and Ended at one point in two frames give TouchControl a distance of 0,
				// which is under 0.5, so it reads a tap.
				Touch(Point(words),TouchPhase.Began);
				Touch(Point(words),TouchPhase.Ended);
				break;
			case "swipe2":
				// The touch ends 3 away, well past 0.5. Only left gives -3; any other word reads
				// as right.
				Touch(new Vector2(0,0),TouchPhase.Began);
				Touch(new Vector2(words[1]=="left" ? -3 : 3,0),TouchPhase.Ended);
				break;
			case "click3":
				// The click lasts one frame, because Frame clears input when it ends.
				Input.mousePosition=Point(words);
				Input.mouseButtonDown=true;
				Frame();
				break;
			case "escape1":
				Input.keyDown=KeyCode.Escape;
				Frame();
				break;
			case "press2":
				// An unknown name returns the command list without running any frame.
				if(!buttons.ContainsKey(words[1])) return Commands;
				// The help button is the one the level makes not interactable (while a hint plays); then it takes no click.
				if(words[1]!="help" || level.HelpButton.GetComponent<Button>().interactable) buttons[words[1]]();
				break;
			case "wait2":
				// A bad number throws FormatException, which Main catches. wait 0 runs no frames
				// here, only the two below.
				for(int frames=(int)Math.Round(Number(words[1])/FrameSeconds);frames>0;frames--) Frame();
				break;
			default:
				return Commands;
		}
		// Two frames more let the level recount and show what follows from the command.
		Frame();
		Frame();
		return Screen();
	}

	static float Number(string word)
	{
		return float.Parse(word,CultureInfo.InvariantCulture);
	}

	static Vector2 Point(string[] words)
	{
		return new Vector2(Number(words[1]),Number(words[2]));
	}

	void Touch(Vector2 position, TouchPhase phase)
	{
		// The touch lives one frame, because Frame clears input at its end.
		Input.touches.Add(new Touch{position=position,phase=phase});
		Frame();
	}

	void Frame()
	{
		PlayerLoop.Frame(FrameSeconds);
		// No turn clips exist here, so the host sets the container in the last clip's end pose.
		GameObject container=objects["LevelContainer"];
		string clip=container.animation.lastPlayed;
		// A clip name containing Back gives 180 degrees about y, and any other name or none gives
		// 0. The angle is set after the frame, so the level sees it from the next frame on.
		container.transform.localEulerAngles=new Vector3(0,clip!=null && clip.Contains("Back") ? 180 : 0,0);
	}

	/// <summary>
	/// Besides building the text, this sets over and hides every message, so a second call in a row
	/// no longer shows a message.
	/// </summary>
	public string Screen()
	{
		StringBuilder screen=new StringBuilder();
		foreach(string label in Labels)
		{
			screen.Append(label+" "+objects[label].GetComponent<Text>().text+"  ");
		}
		screen.AppendLine("SecondPassed "+StarsCount.SecondPassed);
		GameObject sky=objects["skyBox"];
		// Texture id 0 is read. If nothing was set there, the line prints none.
		Texture texture=sky.renderer.material.GetTexture(0);
		screen.AppendLine("skyBox "+(texture ? texture.name : "none")+" turned "+Format(sky.transform.localEulerAngles.z)
			+"  Directional light "+Format(objects["Directional light"].light.intensity)+"  Point light "+Format(objects["Point light"].light.intensity));
		// Uses activeInHierarchy, so an object under an inactive parent is not listed.
		string[] shown=Messages.Concat(Overlays).Where(name => objects[name].activeInHierarchy).ToArray();
		screen.Append("shown: "+string.Join(" ",shown));
		if(objects["levelExitMessage"].activeInHierarchy)
		{
			Sprite icon=objects["AdvertisingIcon"].GetComponent<SpriteRenderer>().sprite;
			screen.Append(" (AdvertisingIcon "+(icon ? icon.name : "none")+")");
		}
		screen.AppendLine();
		screen.AppendLine("turn: "+objects["LevelContainer"].animation.lastPlayed);
		// Prefabs are kept out of the scene, so only dealt blocks that are active and not yet
		// taken out are listed.
		foreach(GameObject block in GameObject.FindGameObjectsWithTag("block"))
		{
			Vector3 p=block.transform.position;
			// A child named select marks a selected block, and a disabled collider marks a removed
			// one.
			screen.AppendLine(block.name+" at "+Format(p.x)+" "+Format(p.y)+" "+Format(p.z)+" "+(block.renderer.material ? block.renderer.material.name : "")
				+" scale "+Format(block.transform.localScale.x)+(block.transform.FindChild("select")!=null ? " selected" : "")+(block.collider.enabled ? "" : " removed"));
		}
		over=shown.Any(name => name.StartsWith("You"));
		// A message is closed by the player's next tap, so each shows once.
		foreach(string name in Messages)
		{
			objects[name].SetActive(false);
		}
		return screen.ToString();
	}

	static string Format(float value)
	{
		// Rounds to two places. Adding 0.0 turns -0 into 0, so -0.001 prints 0 rather than -0.
		return (Math.Round(value,2)+0.0).ToString(CultureInfo.InvariantCulture);
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		// LEVEL is required. A non-number there throws from int.Parse, which is not caught.
		if(args.Length<2)
		{
			Console.WriteLine("usage: single|dual LEVEL [SCENE 1-3] [map SIZE]");
			return;
		}
		Host host=new Host(args);
		// Runs only Run's two closing frames, so behaviours start and the opening screen prints
		// before any input.
		Console.Write(host.Run("wait 0"));
		string line;
		// Ends when the level is over or when input ends.
		while(!host.over && (line=Console.ReadLine())!=null)
		{
			try
			{
				Console.Write(host.Run(line));
			}
			catch(FormatException)
			{
				Console.Write("numbers, please\n");
			}
		}
		if(host.over)
		{
			Console.WriteLine("the level is over");
		}
	}
}
