/*
 * Runs one level of a pair-matching block game in Unity. At start it loads settings, picks the
 * level scale and builds the block layout, rebuilding until at least one free pair exists. Each
 * frame, Update polls touch and key input, recounts pairs and blocks when the calcFreePair flag is
 * set, checks for a win or loss, and refreshes the clock. Tapping two removable blocks with the
 * same id removes them and records an undo step; the undo, shuffle and hint actions spend limited
 * counters shown in UI labels. Win and loss are judged from those label texts, so the labels must
 * be refreshed before isGameOver runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

public class levelBuild : MonoBehaviour
{
	public GameObject AdMobInterstitital;
	[Header("Buttons")]
	[Space(5)]
	public GameObject BlocksButton;
	public GameObject PairButton;
	public GameObject ShuffleButton;
	public GameObject UndoButton;
	public GameObject HelpButton;
	public GameObject MenuButton;
	
	[Header("Game Messages")]
	[Space(5)]
	
	public GameObject YouWinMessage;
	public GameObject YouWinOnMapMessage;
	public GameObject YouLooseMessage;
	public GameObject LevelExitMessage;
	public GameObject NotEnoughHelpMessage;
	public GameObject FreePairEndedMessage;
	public GameObject NoMoreShufflesMessage;
	public GameObject NoMoreUndoMessage;
	public GameObject NoUndoStepsMessage;
	public GameObject HowBlocksMessage;
	public GameObject HowPairMessage;
	public GameObject transparentLock;
	public GameObject shuffleIcon;
	[Space(5)]
	
	[Header("Text Objects")]
	
	public GameObject TimeText;
	public GameObject PairButtonValue;
	public GameObject PairButtonValueInMessage;
	public GameObject BlockButtonValue;
	public GameObject BlockButtonValueInMessage;
	public GameObject ShuffleButtonValue;
	public GameObject HelpButtonValue;
	public GameObject UndoButtonValue;


	
	[Header("Game Params")]
	
	[Space(5)]
	
	
	
	
	public int ShuffleCount=5;
	public int HelpCount=5;
	public int UndoCount=5;
	/// <summary>
	/// Cached copies of LoadedLevel.blocksCount and countFreePair(), refreshed after every removal,
	/// undo and rebuild and mirrored into the two text labels each.
	/// </summary>
	int BlocksInGame;
	int FreePairInGame;
	
	[Header("Game Objects")]
	[Space(5)]

	public Camera CameraFor3D;
	public GameObject Scripts;
	public GameObject LevelContainer;
	public GameObject Pyramid;
	public GameObject SelectFrameForBlock;
	public GameObject Gestures;
	public GameObject DirectLight;
	public GameObject Boom;
	
	
	
	
	
	[Space(5)]
	[Header("Sounds")]
	public GameObject ButtonClickSound;
	public GameObject BlockSelectSound;
	public GameObject RotateSound;
	public GameObject RemoveSound;
	
	[Space(5)]
	[Header("Materials")]
	
	public Material LightMaterial;
	public Material DarkMaterial;
	
	
	[HideInInspector] public killBlock KillBlock; 
	/// <summary>
	/// Set after a removal or an undo; the next Update recounts pairs and blocks, runs isGameOver,
	/// then clears it, so the recount happens once per change.
	/// </summary>
	[HideInInspector] public bool calcFreePair = false;
	currentLevel LoadedLevel;
	
	/// <summary>
	/// Selection state for tapBlock: slot 0 is the first pick, slot 1 the matching second. Numbers
	/// index LoadedLevel.blocksOnLevel, IDs are compared to decide a match, and coords are stored
	/// in the order z, x, y.
	/// </summary>
	int[] selectedBlocksNumbers=new int[2];
	int[] selectedBlocksIDs=new int[2];
	int[][] selectedBlocksCoords=new int[2][];
	
	/// <summary>
	/// Level scale, 1.0 unless DefineLevelSize finds one; LoadLevel passes it on and drawSelection
	/// multiplies the frame size by it.
	/// </summary>
	float localSize=1.0f;
	
	FreeBlock[] currentPair=new FreeBlock[2];
	
	/// <summary>
	/// Number of blocks currently picked, 0, 1 or 2; it reaches 2 only for the instant before the
	/// pair is removed and reset to 0.
	/// </summary>
	int countOfSelection;
	
	
	/// <summary>
	/// Removed pairs in removal order, newest last; UndoDeletePair restores from the end and
	/// SuperShuffle empties it.
	/// </summary>
	List<UndoPair> UndoPool;
	
	
	bool NoPairMessageShowed=false;
	/// <summary>
	/// True while LevelContainer's animation plays; block taps and the shuffle tap are ignored
	/// then.
	/// </summary>
	bool PyramidRotation=false;
	/// <summary>
	/// Set while a hint coroutine runs, so taps cannot select blocks or start another shuffle or
	/// hint.
	/// </summary>
	bool PyramidLockedForSelection=false;
	bool shuffling=false;
	bool LooseMessageShowed=false;
	bool WinMessageShowed=false;
	bool levelExitMessageShowed=false;
	bool gameIsOver=false;
	bool GameWin=false;
	bool GameLoose=false;
	
	
	UnityEngine.Texture Texture1;
	UnityEngine.Texture Texture2;
	UnityEngine.Texture Texture3;
	
	int iteration;
	
	/// <summary>
	/// Assigned in Start, so it is null for any script that reads it before this component has
	/// started.
	/// </summary>
	public static levelBuild Instance{get; private set;}

	
	/// <summary>
	/// The order matters: settings are loaded before DefineLevelSize reads level sizes from them,
	/// LoadLevel needs localSize, materials are assigned before RebuildLevelWithoutNull builds the
	/// blocks, and the first counters are read only after the build.
	/// </summary>
	void Start () 
	{
		Instance=this;
		StarsCount.BlocksInCurrentLevel=0;
		Screen.sleepTimeout=SleepTimeout.NeverSleep;
		CreateUndoPool();
		SetEnviromentAndTexture();
		InititateGameSettings();
		DefineLevelSize();
		
		LoadLevel();
		
		RebuildLevelWithoutNull();
		InitiateFirstValues();
	}
	
	void Update()
	{
		// Rotation state is read first so the gesture handlers later in the same frame see whether
		// an animation is running. Win and loss messages are checked before CalcFreePairIfNeed, so
		// a result it sets is shown on the next frame.
		CheckPyramidRotation();
		CheckWinState();
		CheckLooseState();
		RenewGameTime();
		CalcFreePairIfNeed();
		
		UnityEditorScreenButtonControl();
		PhisicalButtonControl();
		GestureControl();
		GestureControlForDulaSideLevel();
		CheckFreePairMessageShow();
	}
	
	void CreateUndoPool()
	{
		UndoPool=new List<UndoPair>();
	}
	
	void SetEnviromentAndTexture()
	{
		
		// Scenes 1 and 3 both load into Texture1 with the same skybox angle; scene 2 also retints
		// both lights. The Vector4 values convert implicitly to Color as RGBA.
		if(GameSettings.CurrentState.GameSceneSwitcher==GameSceneSwitcherPositions.Scene1)
		{
			Texture1=Resources.Load<Texture>("textures/texture");
			GameObject.Find("skyBox").renderer.material.SetTexture(0, Texture1); 
			GameObject.Find("skyBox").transform.localEulerAngles=new Vector3(0.0f, 0.0f, 284.0f);	
		}
		
		if(GameSettings.CurrentState.GameSceneSwitcher==GameSceneSwitcherPositions.Scene2)
		{
			Texture2=Resources.Load<Texture>("textures/texture2");
			GameObject.Find("skyBox").renderer.material.SetTexture(0, Texture2);
			GameObject.Find("skyBox").transform.localEulerAngles=new Vector3(0.0f, 0.0f, 67.0f);	
			GameObject.Find("Directional light").light.intensity=0.62f;
			GameObject.Find("Directional light").light.color=new Vector4(0.87f, 0.72f, 0.25f, 1.0f);
			GameObject.Find("Point light").light.intensity=0.94f;
			GameObject.Find("Point light").light.color=new Vector4(0.3098f, 0.3921f, 0.9176f, 1.0f);
		}
		
		if(GameSettings.CurrentState.GameSceneSwitcher==GameSceneSwitcherPositions.Scene3)
		{
			Texture1=Resources.Load<Texture>("textures/texture3");
			GameObject.Find("skyBox").renderer.material.SetTexture(0, Texture1); 
			GameObject.Find("skyBox").transform.localEulerAngles=new Vector3(0.0f, 0.0f, 284.0f);	
		}
	}
	
	void InititateGameSettings()
	{
		GameSettings.CurrentState.editor = new GameSettings.SettingsEditor();
		GameSettings.CurrentState.editor.LoadSettingsFromDisk();
	}
	
	void DefineLevelSize()
	{
		// Dual-sided levels also show the swipe hint object. Map games take their size from
		// StaticSettingsForMap; other games index the level list with the selected number. If
		// neither game type matches, localSize stays 1.0.
		if(GameSettings.CurrentState.GameTypeSwitcher==GameTypeSwitcherPositions.DualSide)
		{
			Gestures.SetActive(true);
			int SelectedLevelNumberForDual=GameSettings.CurrentState.SelectedDualLevelNumber;
			if(!StaticSettingsForMap.MapGame)
			{	
				localSize=GameSettings.CurrentState.levels.DualLevels[SelectedLevelNumberForDual].size;
			}
			if(StaticSettingsForMap.MapGame)
			{
				localSize=StaticSettingsForMap.size;
			}
			
		}
		
		if(GameSettings.CurrentState.GameTypeSwitcher==GameTypeSwitcherPositions.SingleSide)
		{
			int SelectedLevelNumberForSingle=GameSettings.CurrentState.SelectedSingleLevelNumber;
			if(!StaticSettingsForMap.MapGame)
			{
				localSize=GameSettings.CurrentState.levels.SingleLevels[SelectedLevelNumberForSingle].size;
			}
			if(StaticSettingsForMap.MapGame)
			{
				localSize=StaticSettingsForMap.size;
			}
		}
	}
	
	void LoadLevel()
	{
		LoadedLevel=new currentLevel();
		
		LoadedLevel.localSize=localSize;
		// Materials are set after reading and before the build in RebuildLevelWithoutNull, which
		// is the point at which they are needed.
		LoadedLevel.readLevelFromAssets();
		
		LoadedLevel.DarkMaterial=DarkMaterial;
		LoadedLevel.LightMaterial=LightMaterial;
	}
	
	void InitiateFirstValues()
	{
		FreePairInGame=LoadedLevel.countFreePair();
		BlocksInGame=LoadedLevel.blocksCount;
		PairButtonValue.GetComponent<Text>().text=FreePairInGame.ToString();
		PairButtonValueInMessage.GetComponent<Text>().text=FreePairInGame.ToString();
		
		
		BlockButtonValue.GetComponent<Text>().text=BlocksInGame.ToString();
		BlockButtonValueInMessage.GetComponent<Text>().text=BlocksInGame.ToString();
		
		ShuffleButtonValue.GetComponent<Text>().text=ShuffleCount.ToString();
		HelpButtonValue.GetComponent<Text>().text=HelpCount.ToString();
		UndoButtonValue.GetComponent<Text>().text=UndoCount.ToString();
		

	}
	
	void CheckGameExceptions()
	{
		// Exactly two blocks left with no free pair cannot be cleared, so this ends the game as a
		// loss even when shuffles remain.
		if( BlocksInGame==2 & FreePairInGame==0 )
		{
			GameLoose=true;
			gameIsOver=true;
		}
	}
	
	void CheckPyramidRotation()
	{
		PyramidRotation=LevelContainer.animation.isPlaying;	
	}
	
	void CheckWinState()
	{
		if(GameWin==true & !WinMessageShowed)
		{
			showWinMessage();
			WinMessageShowed=true;
		}
	}
	
	void CheckLooseState()
	{
		if(GameLoose==true & !LooseMessageShowed)
		{
			showLooseMessage();
			LooseMessageShowed=true;
		}
	}
	
	void RenewGameTime()
	{
		if(!gameIsOver)
		{
			float secs;
	  		float mins;
	  		float hrs;
	  		// For example, 3725.4 seconds gives hrs 1, mins floor(62.09) minus 60 = 2, and secs
	  		// 3725 minus 120 minus 3600 = 5, shown as 01:02:05. The clock freezes once gameIsOver
	  		// is set.
	  		hrs = Mathf.Floor(Time.timeSinceLevelLoad / 3600);
	  		mins = Mathf.Floor(Time.timeSinceLevelLoad / 60) - (hrs * 60);
	  		secs = Mathf.Floor(Time.timeSinceLevelLoad) - (mins * 60) - (hrs * 3600);
			
			StarsCount.SecondPassed=(int)Mathf.Floor(Time.timeSinceLevelLoad);
			
	  		TimeText.GetComponent<Text>().text =hrs.ToString("00")+ ":"+ mins.ToString("00")+":"+secs.ToString("00");
		}	
	}
	
	void CalcFreePairIfNeed()
	{
		if(calcFreePair)
		{
			// The labels are rewritten before isGameOver because that method compares the label
			// texts, not the fields.
			FreePairInGame=LoadedLevel.countFreePair();
			BlocksInGame=LoadedLevel.blocksCount;
			PairButtonValue.GetComponent<Text>().text=FreePairInGame.ToString();
			PairButtonValueInMessage.GetComponent<Text>().text=FreePairInGame.ToString();
			BlockButtonValue.GetComponent<Text>().text=BlocksInGame.ToString();
			BlockButtonValueInMessage.GetComponent<Text>().text=BlocksInGame.ToString();
			isGameOver();
			calcFreePair=false;	
		}	
	}
	
	void UnityEditorScreenButtonControl()
	{
		
	}
	
	void PhisicalButtonControl()
	{
		// The Escape key (the Android back button) opens the same exit dialog as the menu button.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			PushMenuButton();
		}
		
		
	}
	
	/// <summary>
	/// A tap is handled only if the ray hits a collider. Block taps and shuffle are ignored while
	/// the pyramid is turning or a hint is playing, help while a hint is playing.
	/// </summary>
	void GestureControl()
	{
		// A tap may hit the hint overlay, a block, or the shuffle or help object in the scene.
		// Each check is independent, but one hit has only one name and tag. Unlike PushHelpButton,
		// a help tap that cannot be used does nothing and shows no message.
		if(Scripts.GetComponent<TouchControl>().touchDetected()=="tap")
		{
			
			
			Ray ray=CameraFor3D.ScreenPointToRay(Input.GetTouch(0).position);
            RaycastHit hit;
			
            if (Physics.Raycast(ray, out hit))
			{
               
				if(hit.collider.gameObject.name=="Gestures")
				{
					Gestures.SetActive(false);
				}
				
				
			    if(hit.collider.gameObject.tag=="block" & !PyramidRotation & !PyramidLockedForSelection )
				{
					tapBlock(hit.collider.gameObject);
					// The pair count is recomputed right after every block tap, even a plain
					// selection, while the block count waits for the calcFreePair pass.
					FreePairInGame=LoadedLevel.countFreePair();
					PairButtonValue.GetComponent<Text>().text=FreePairInGame.ToString();
					PairButtonValueInMessage.GetComponent<Text>().text=FreePairInGame.ToString();
				}
				
				if(hit.collider.gameObject.name=="shuffle_button" & !PyramidRotation & !PyramidLockedForSelection )
				{
					if(PlayerPrefs.GetInt("Sound")==1)
					{
						ButtonClickSound.audio.Play();
					}
					StartCoroutine(SuperShuffle());
				}
				if(hit.collider.gameObject.name=="help_button" & !PyramidLockedForSelection )
				{
					if(PlayerPrefs.GetInt("Sound")==1)
					{
						ButtonClickSound.audio.Play();
					}
					if(PairButtonValue.GetComponent<Text>().text!="0" & HelpCount>0)
					{
						HelpCount--;
						HelpButtonValue.GetComponent<Text>().text=HelpCount.ToString();
						showFreePair();
					}
					
				}
				
				
				
				
				
				
				
				
				
				
				
				
			}
		}
	}
	
	void GestureControlForDulaSideLevel()
	{
		if(GameSettings.CurrentState.GameTypeSwitcher==GameTypeSwitcherPositions.DualSide)
		{
			// Each swipe flips currentSide at once and picks a left or right animation clip by its
			// direction; until the clip ends, PyramidRotation blocks block taps.
			if(Scripts.GetComponent<TouchControl>().touchDetected()=="left" )
			{
				if(LoadedLevel.currentSide=="front")
				{
					LevelContainer.animation.Play("rotateToBackLeft");
					if(PlayerPrefs.GetInt("Sound")==1)
					{	
						RotateSound.audio.Play();
					}
					LoadedLevel.currentSide="back";
				}
				else
				{
					LevelContainer.animation.Play("rotateToFrontLeft");
					if(PlayerPrefs.GetInt("Sound")==1)
					{	
						RotateSound.audio.Play();
					}
					LoadedLevel.currentSide="front";
				}	
			}
			
			if(Scripts.GetComponent<TouchControl>().touchDetected()=="right" )
			{
				if(LoadedLevel.currentSide=="front")
				{
					LevelContainer.animation.Play("rotateToBackRight");
					if(PlayerPrefs.GetInt("Sound")==1)
					{	
						RotateSound.audio.Play();
					}
					LoadedLevel.currentSide="back";
				}
				else
				{
					LevelContainer.animation.Play("rotateToFrontRight");
					if(PlayerPrefs.GetInt("Sound")==1)
					{	
						RotateSound.audio.Play();
					}
					LoadedLevel.currentSide="front";
				}	
			}
		}
	}
	
	void CheckFreePairMessageShow()
	{
		
		
		// Shown at most once until SuperShuffle or an undo resets NoPairMessageShowed. It is
		// skipped when two or fewer blocks remain, a case CheckGameExceptions treats as a loss.
		if(FreePairInGame==0 & !NoPairMessageShowed & !gameIsOver & !GameLoose & BlocksInGame>2)
		{
			FreePairEndedMessage.SetActive(true);
			NoPairMessageShowed=true;
		}
		
	}
	
	void ClearSelection()
	{
		countOfSelection=0;
		undrawSelection(selectedBlocksNumbers[0]);
	}
	
	bool UndoPossible()
	{
		bool possible=false;
		// Needs at least two recorded pairs and an undo label other than "0".
		if(UndoPool.Count>1 & UndoButtonValue.GetComponent<Text>().text!="0")
		{
			possible=true;
		}
		return possible;
	}
	
	public void isGameOver()
	{
		if(!gameIsOver)
		{
			
			
			// Win: the block label reads "0". Loss: no free pair and availableBlocksCount at most
			// 1, or no free pair and no shuffles left. Each outcome also requests an interstitial
			// ad before gameIsOver stops further checks.
			if(BlockButtonValue.GetComponent<Text>().text=="0")
			{
				GameWin=true;
				AdMobInterstitital.GetComponent<AdMobShowInterstitial>().ShowInterstitial();
				gameIsOver=true;
			}
			if(PairButtonValue.GetComponent<Text>().text=="0" & LoadedLevel.availableBlocksCount<=1 & BlockButtonValue.GetComponent<Text>().text!="0" & !shuffling)
			{
				GameLoose=true;
				AdMobInterstitital.GetComponent<AdMobShowInterstitial>().ShowInterstitial();
				gameIsOver=true;
			}
			if(PairButtonValue.GetComponent<Text>().text=="0" & ShuffleButtonValue.GetComponent<Text>().text=="0"  & BlockButtonValue.GetComponent<Text>().text!="0" & !shuffling)
			{
				GameLoose=true;
				AdMobInterstitital.GetComponent<AdMobShowInterstitial>().ShowInterstitial();
				gameIsOver=true;
			}
			CheckGameExceptions();
		}
	}
	
	struct FreePair
	{
		public FreeBlock Block1;
		public FreeBlock Block2;
	}
	
	
	void showFreePair()
	{
	    // Walks FreeBlocks and, on each free entry, takes it and the entry after it as one pair,
	    // then steps past the second. Random.Range with int bounds excludes the upper bound, so
	    // with 3 pairs it picks index 0, 1 or 2. Callers only come here when the pair label is not
	    // "0".
	    int blockNumbers=LoadedLevel.FreeBlocks.Count;
		List<FreePair> FreePairs=new List<FreePair>();
		FreePair ThisFreePair;
		for(int i =0;i<blockNumbers;i++)
		{
			Debug.Log("Смотрим блок номер "+i.ToString());
			if(LoadedLevel.FreeBlocks[i].free)
			{
				ThisFreePair.Block1=LoadedLevel.FreeBlocks[i];
				ThisFreePair.Block2=LoadedLevel.FreeBlocks[i+1];
				FreePairs.Add(ThisFreePair);
				i=i+1;
			}
		}
		int pairIndex=UnityEngine.Random.Range(0,FreePairs.Count);
		StartCoroutine(showFreePairCoroutine(FreePairs[pairIndex]));
		
		
		
		
	}
	
	IEnumerator showFreePairCoroutine(FreePair FreePair)
	{
		// Locks selection and the help button for the whole animation and releases both after a
		// final 0.7 s pause.
		HelpButton.GetComponent<Button>().interactable=false;
		PyramidLockedForSelection=true;
		// checkRemoveFromFront decides whether each block belongs to the front or the back face;
		// the branches below use this to decide whether the pyramid must turn.
		if(LoadedLevel.checkRemoveFromFront(FreePair.Block1.x,FreePair.Block1.y,FreePair.Block1.z))
		{
			FreePair.Block1.position="front";
		}
		else
		{
			FreePair.Block1.position="back";
		}
		
		if(LoadedLevel.checkRemoveFromFront(FreePair.Block2.x,FreePair.Block2.y,FreePair.Block2.z))
		{
			FreePair.Block2.position="front";
		}
		else
		{
			FreePair.Block2.position="back";
		}
	
		
		if(FreePair.Block1.position=="front" & FreePair.Block2.position=="front")
		{
			if(LoadedLevel.currentSide=="back")
			{
				LevelContainer.animation.Play("rotateToFrontRight");
				LoadedLevel.currentSide="front";
				// Waits one second for the rotation clip before the highlight is added, so it
				// appears on the visible face.
				yield return new WaitForSeconds(1.0f);	
				FreePair.Block1.block.AddComponent("showPair");
				FreePair.Block2.block.AddComponent("showPair");
			}
			else
			{
				//если оба блока на экране то...
				FreePair.Block1.block.AddComponent("showPair");
				FreePair.Block2.block.AddComponent("showPair");
			}
		}
		
		if(FreePair.Block1.position=="back" & FreePair.Block2.position=="back")
		{
			if(LoadedLevel.currentSide=="front")
			{
				LevelContainer.animation.Play("rotateToBackRight");
				LoadedLevel.currentSide="back";
				yield return new WaitForSeconds(1.0f);
				FreePair.Block1.block.AddComponent("showPair");
				FreePair.Block2.block.AddComponent("showPair");
			}
			else
			{
				FreePair.Block1.block.AddComponent("showPair");
				FreePair.Block2.block.AddComponent("showPair");
			}
		}
		
		// && binds tighter than ||, so this reads as (front and back) or (back and front). The
		// block on the side already facing the camera is highlighted first, then the pyramid turns
		// and the other block is highlighted after another second.
		if(FreePair.Block1.position=="front" & FreePair.Block2.position=="back" | FreePair.Block1.position=="back" & FreePair.Block2.position=="front")
		{
			if(LoadedLevel.currentSide==FreePair.Block1.position)
			{
				FreePair.Block1.block.AddComponent("showPair");
				yield return new WaitForSeconds(1.0f);
				if(LoadedLevel.currentSide=="front")
				{
					LevelContainer.animation.Play("rotateToBackRight");
					LoadedLevel.currentSide="back";
				}
				else
				{
					LevelContainer.animation.Play("rotateToFrontRight");
					LoadedLevel.currentSide="front";
				}
				yield return new WaitForSeconds(1.0f);
				FreePair.Block2.block.AddComponent("showPair");
			}
			else
			{
				FreePair.Block2.block.AddComponent("showPair");
				yield return new WaitForSeconds(1.0f);
				if(LoadedLevel.currentSide=="front")
				{
					LevelContainer.animation.Play("rotateToBackRight");
					LoadedLevel.currentSide="back";
				}
				else
				{
					LevelContainer.animation.Play("rotateToFrontRight");
					LoadedLevel.currentSide="front";
				}
				yield return new WaitForSeconds(1.0f);
				FreePair.Block1.block.AddComponent("showPair");
				
			}
		}
		
		yield return new WaitForSeconds(0.7f);
		PyramidLockedForSelection=false;
		HelpButton.GetComponent<Button>().interactable=true;
	}
	
	IEnumerator showFreePairOnOtherSide()
	{
		yield return new WaitForSeconds(0.5f);
	}
	
	void showWinMessage()
	{
		if(!StaticSettingsForMap.MapGame)
		{
			YouWinMessage.SetActive(true);
		}
		if(StaticSettingsForMap.MapGame)
		{
			YouWinOnMapMessage.SetActive(true);
		}
	}
	
	void showLooseMessage()
	{
		YouLooseMessage.SetActive(true);
	}
	
	public void closeLevelExitMessage()
	{
		LevelExitMessage.SetActive(false);
		transparentLock.SetActive(false);
		levelExitMessageShowed=false;
	}
	
	void tapBlock(GameObject tapedBlock)
	{
		// Block names are split on underscores: part 1 is x, part 3 is y, part 5 is z, part 6 the
		// id and part 7 the index in blocksOnLevel; parts 0, 2 and 4 are ignored. Taps on blocks
		// that checkRemovePossibility rejects are ignored.
		string[] words = tapedBlock.name.Split("_".ToCharArray()); 
		int z = int.Parse(words[5]); 
        int x = int.Parse(words[1]);
		int y = int.Parse(words[3]);
		int id= int.Parse(words[6]);
		int gameObjectNumber=int.Parse(words[7]);
		if(LoadedLevel.checkRemovePossibility(z,x,y))
		{
			if(countOfSelection==0)
			{
				if(PlayerPrefs.GetInt("Sound")==1)
				{
					BlockSelectSound.audio.Play();
				}
				selectedBlocksNumbers[0]=gameObjectNumber;
				selectedBlocksIDs[0]=id;
				selectedBlocksCoords[0]=new int[]{z,x,y};
				countOfSelection=1;
				drawSelection(gameObjectNumber);
			}
			
			else if(countOfSelection==1)
			{
				// A removable block with a different id moves the single selection to it. Because
				// slot 0 is updated first, the same-id check below then sees the same object
				// number and does not fire.
				if(id!=selectedBlocksIDs[0])
				{
					if(PlayerPrefs.GetInt("Sound")==1)
					{
						BlockSelectSound.audio.Play();
					}
					undrawSelection(selectedBlocksNumbers[0]);
					selectedBlocksNumbers[0]=gameObjectNumber;
                    selectedBlocksIDs[0]=id;
					drawSelection(gameObjectNumber);
					selectedBlocksCoords[0]=new int[]{z,x,y};
				}
				// Same id but another object completes the pair. Tapping the selected block again
				// matches neither test and leaves the selection unchanged.
				if(id==selectedBlocksIDs[0] & gameObjectNumber!=selectedBlocksNumbers[0])
				{
					if(PlayerPrefs.GetInt("Sound")==1)
					{
						BlockSelectSound.audio.Play();
					}
					countOfSelection=2;
					selectedBlocksNumbers[1]=gameObjectNumber;
                    selectedBlocksIDs[1]=id;
					selectedBlocksCoords[1]=new int[]{z,x,y};
					
				}
			
			}
			
			if(countOfSelection==2)
			{
				if(PlayerPrefs.GetInt("Sound")==1)
				{	
					RemoveSound.audio.Play();
				}
				calcFreePair=true;
				GameObject Block1=LoadedLevel.blocksOnLevel[selectedBlocksNumbers[0]];
				GameObject Block2=LoadedLevel.blocksOnLevel[selectedBlocksNumbers[1]];
				
				// The undo record keeps the name, transform and matrix cell of both blocks. Coords
				// go in as (z, x, y), so UndoDeletePair's addBlock(x, y, z) on the Vector3 repeats
				// removeBlock's argument order.
				UndoPair UndoPair=new UndoPair();
				UndoPair.Block1Name=Block1.name;
				UndoPair.Block2Name=Block2.name;
				UndoPair.Block1LocalPosition=Block1.transform.localPosition;
				UndoPair.Block2LocalPosition=Block2.transform.localPosition;
				UndoPair.Block1LocalScale=Block1.transform.localScale;
				UndoPair.Block2LocalScale=Block2.transform.localScale;
				UndoPair.Block1Number=selectedBlocksNumbers[0];
				UndoPair.Block2Number=selectedBlocksNumbers[1];
				UndoPair.Block1Id=selectedBlocksIDs[0];
				UndoPair.Block2Id=selectedBlocksIDs[1];
				UndoPair.Block1InGameMatrix=new Vector3(selectedBlocksCoords[0][0],selectedBlocksCoords[0][1],selectedBlocksCoords[0][2]);
				UndoPair.Block2InGameMatrix=new Vector3(selectedBlocksCoords[1][0],selectedBlocksCoords[1][1],selectedBlocksCoords[1][2]);
				
				UndoPool.Add(UndoPair);
				
				// The slots and matrix cells are cleared at once, while the objects live for
				// another 0.5 s. Turning their colliders off keeps them from being tapped during
				// that delay. The selection frame is a child of Block1 and is destroyed with it.
				LoadedLevel.blocksOnLevel[selectedBlocksNumbers[0]]=null;
				LoadedLevel.blocksOnLevel[selectedBlocksNumbers[1]]=null;
				LoadedLevel.removeBlock(selectedBlocksCoords[0][0],selectedBlocksCoords[0][1],selectedBlocksCoords[0][2]);
				LoadedLevel.removeBlock(selectedBlocksCoords[1][0],selectedBlocksCoords[1][1],selectedBlocksCoords[1][2]);
				
				Destroy(Block1,0.5f);
				Destroy(Block2,0.5f);
				
				Block1.transform.collider.enabled=false;
				Block2.transform.collider.enabled=false;
				
				Block1.AddComponent("killBlock");
				Block2.AddComponent("killBlock");
				
				// Each removal spawns two Boom effects at the block positions and destroys them
				// after one second.
				GameObject o1=Instantiate(Boom) as GameObject;
				GameObject o2=Instantiate(Boom) as GameObject;
				o1.transform.position=Block1.transform.position;
				o2.transform.position=Block2.transform.position;
				Destroy(o1,1);
				Destroy (o2,1);
				
				countOfSelection=0;
			}
		}
		
	}
	
	
	/// <summary>
	/// Sets the recount flag after 0.5 s, the same delay used when destroying removed blocks.
	/// </summary>
	IEnumerator calcFreePairDelay()
	{
		yield return new WaitForSeconds(0.5f);
		calcFreePair=true;
	}
	
	void drawSelection(int blockNumber)
	{
		Transform currentBlock=LoadedLevel.blocksOnLevel[blockNumber].transform;
		// The frame copies the block's pose, is scaled by localSize, becomes a child of the block
		// and is named "select" so undrawSelection can find it.
		GameObject selectFrame=Instantiate(SelectFrameForBlock,currentBlock.position,currentBlock.rotation) as GameObject;
		selectFrame.transform.localScale=new Vector3(selectFrame.transform.localScale.x*localSize,selectFrame.transform.localScale.y*localSize,selectFrame.transform.localScale.z*localSize);
		selectFrame.transform.parent=currentBlock.transform;
		selectFrame.name="select";
	}
	
	void undrawSelection(int blockNumber)
	{
		// Removes the frame only if one exists, so calling it on an unselected block does nothing.
		Transform currentBlock=LoadedLevel.blocksOnLevel[blockNumber].transform;
		if(currentBlock.transform.FindChild("select")!=null)
		{
			Destroy(currentBlock.transform.FindChild("select").gameObject);
		}
	}
	
	/// <summary>
	/// Same rebuild and counter update as SuperShuffle, but without the delay, the overlay or
	/// clearing the undo history.
	/// </summary>
	void Shuffle()
	{
		
		if(ShuffleCount>0)
		{
			GameObject.Find("pyramid").transform.localScale=new Vector3(1,1,1);
			RebuildLevelWithoutNull();
			FreePairInGame=LoadedLevel.countFreePair();
			PairButtonValue.GetComponent<Text>().text=FreePairInGame.ToString();
			PairButtonValueInMessage.GetComponent<Text>().text=FreePairInGame.ToString();
			shuffling=true;
			ShuffleCount--;
			ShuffleButtonValue.GetComponent<Text>().text=ShuffleCount.ToString();
			shuffling=false;	
		}	
	}

	IEnumerator SuperShuffle()
	{
		if(ShuffleCount>0)
		{
			// The undo history is cleared because its records refer to the layout before the
			// rebuild.
			UndoPool.Clear();
			
			shuffleIcon.SetActive(true);
			transparentLock.SetActive(true);
			// A 0.1 s wait lets the shuffle icon and input lock appear before the rebuild runs.
			yield return new WaitForSeconds(0.1f);
			GameObject.Find("pyramid").transform.localScale=new Vector3(1,1,1);
			RebuildLevelWithoutNull();
			FreePairInGame=LoadedLevel.countFreePair();
			PairButtonValue.GetComponent<Text>().text=FreePairInGame.ToString();
			PairButtonValueInMessage.GetComponent<Text>().text=FreePairInGame.ToString();
			shuffling=true;
			ShuffleCount--;
			ShuffleButtonValue.GetComponent<Text>().text=ShuffleCount.ToString();
			shuffling=false;
			transparentLock.SetActive(false);
			shuffleIcon.SetActive(false);
			// Clearing this lets the "no free pairs" message appear again for the new layout.
			NoPairMessageShowed=false;
		}
		yield break;
	}
	
	int ServiceShuffle()
	{
		// Resets the selection and pyramid scale, clears the scene blocks, builds the level again
		// and returns the new free-pair count for RebuildLevelWithoutNull to test.
		GameObject.Find("pyramid").transform.localScale=new Vector3(1,1,1);
		countOfSelection=0;
		selectedBlocksNumbers[0]=0;
		selectedBlocksNumbers[1]=0;
		selectedBlocksIDs[0]=0;
		selectedBlocksIDs[1]=0;
		LoadedLevel.clearBlocksOnScene();
		LoadedLevel.buildLevel();
		return LoadedLevel.countFreePair();
	}
	
	/// <summary>
	/// Rebuilds until the layout has at least one free pair. Which cells are free does not depend on
	/// the deal, so with fewer than two free blocks no deal gives a pair and it stops after one.
	/// </summary>
	void RebuildLevelWithoutNull()
	{
		// ServiceShuffle is on the left, so it runs at least once per call; the loop has no
		// attempt limit.
		while(ServiceShuffle()==0 & LoadedLevel.availableBlocksCount>1)
		{
			Debug.Log("РЕБИЛД");
		}
	}
	
	void rotateDirectLight()
	{
		// Each call turns the light 0.2 degrees about Y and keeps X at 42 and Z at 5; called once
		// a frame at 60 fps this is 12 degrees per second.
		float speed=0.2f;
		float eulerY=DirectLight.transform.eulerAngles.y;
		DirectLight.transform.eulerAngles=new Vector3(42,eulerY+speed,5);
	}
	
	public void PushShuffleButton()
	{
		ShuffleButton.animation.Play("PushButton");
		if(PlayerPrefs.GetInt("Sound")==1)
		{
			ButtonClickSound.audio.Play();
		}
		// With shuffles left, the request is dropped without a message while the pyramid turns or
		// a hint plays; with none left, the message shows.
		if(ShuffleCount>0)
		{
			if(!PyramidRotation & !PyramidLockedForSelection)
			{
				StartCoroutine(SuperShuffle());
			}
		}
		else
		{
			NoMoreShufflesMessage.SetActive(true);
		}
	}
	
	public void PushHelpButton()
	{
		HelpButton.animation.Play("PushButton");
		if(PlayerPrefs.GetInt("Sound")==1)
		{
			ButtonClickSound.audio.Play();
		}
		if(HelpCount>0)
		{
			// With no free pair, the message is shown only if more than two blocks remain, and no
			// hint is spent.
			if(PairButtonValue.GetComponent<Text>().text!="0")
			{
				HelpCount--;
				HelpButtonValue.GetComponent<Text>().text=HelpCount.ToString();
				showFreePair();
			}
			else
			{
				if(BlocksInGame>2)
				{
					FreePairEndedMessage.SetActive(true);
				}
			}
		}
		else
		{
			NotEnoughHelpMessage.SetActive(true);
		}
	}
	
	public void PushUndoButton()
	{
		UndoButton.animation.Play("PushButton");
		if(PlayerPrefs.GetInt("Sound")==1)
		{
			ButtonClickSound.audio.Play();
		}
		if(UndoCount>0)
		{
			// A successful undo restores the last pair, spends one undo, clears any selection, and
			// allows the "no free pairs" message to show again.
			if(UndoPool.Count>0)
			{
				UndoDeletePair();
				UndoCount--;
				ClearSelection();
				UndoButtonValue.GetComponent<Text>().text=UndoCount.ToString();
				NoPairMessageShowed=false;
			}
			else
			{
				NoUndoStepsMessage.SetActive(true);
			}
		}
		else
		{
			NoMoreUndoMessage.SetActive(true);
		}
	}
	
	public void PushPairButton()
	{
		PairButton.animation.Play("PushButton");
		if(PlayerPrefs.GetInt("Sound")==1)
		{
			ButtonClickSound.audio.Play();
		}
		HowPairMessage.SetActive(true);
	}
	
	public void PushBlocksButton()
	{
		BlocksButton.animation.Play("PushButton");
		if(PlayerPrefs.GetInt("Sound")==1)
		{
			ButtonClickSound.audio.Play();
		}
		HowBlocksMessage.SetActive(true);
		
	}
	
	public void PushMenuButton()
	{
		// Only opens the exit dialog; closeLevelExitMessage hides it again together with
		// transparentLock.
		MenuButton.animation.Play("PushButton");
		if(PlayerPrefs.GetInt("Sound")==1)
		{
			ButtonClickSound.audio.Play();
		}
		levelExitMessageShowed=true;
		LevelExitMessage.SetActive(true);
	}
	
	
	void UndoDeletePair()
	{
		// Loads the block prefab by id from Resources/blocks, rebuilds both blocks under Pyramid
		// with the saved names, positions and scales, and gives them LevelContainer's current
		// rotation so they match the face it shows.
		UndoPair LastPair=UndoPool.Last();
		GameObject tempObject1 = Resources.Load ("blocks/"+LastPair.Block1Id,typeof(GameObject)) as GameObject;
		GameObject tempObject2 = Resources.Load ("blocks/"+LastPair.Block2Id,typeof(GameObject)) as GameObject;
		GameObject Block1=Instantiate(tempObject1) as GameObject;
		GameObject Block2=Instantiate(tempObject1) as GameObject;
		Block1.transform.parent=Pyramid.transform;
		Block2.transform.parent=Pyramid.transform;
		Block1.name=LastPair.Block1Name;
		Block2.name=LastPair.Block2Name;
		Block1.transform.localPosition=LastPair.Block1LocalPosition;
		Block2.transform.localPosition=LastPair.Block2LocalPosition;
		Block1.transform.localScale=LastPair.Block1LocalScale;
		Block2.transform.localScale=LastPair.Block2LocalScale;
		Block1.transform.rotation=LevelContainer.transform.rotation;
		Block2.transform.rotation=LevelContainer.transform.rotation;
		// Drops the restored record from the pool before the matrix and blocksOnLevel are
		// refilled.
		UndoPool.RemoveAt(UndoPool.IndexOf(UndoPool.Last()));
		
		
		
		// The float components were stored from ints, so casting back gives the same cells.
		LoadedLevel.addBlock((int)LastPair.Block1InGameMatrix.x,(int)LastPair.Block1InGameMatrix.y,(int)LastPair.Block1InGameMatrix.z);
		LoadedLevel.addBlock((int)LastPair.Block2InGameMatrix.x,(int)LastPair.Block2InGameMatrix.y,(int)LastPair.Block2InGameMatrix.z) ;
		
		LoadedLevel.blocksOnLevel[LastPair.Block1Number]=Block1;
		LoadedLevel.blocksOnLevel[LastPair.Block2Number]=Block2;
		// The recount runs on the next Update, which also updates the block label and runs
		// isGameOver.
		calcFreePair=true;
	}
	
}
