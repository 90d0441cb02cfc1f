/*
 * Central controller for a first-person game in which the player collects pages while exposure to
 * a pursuing figure builds up. Start runs once and keeps the object alive across scene loads, then
 * opens the main menu with time stopped. Menu buttons set the difficulty, conditions and level,
 * and StartNewGame then loads the scene or resets it in place. During play, FixedUpdate raises or
 * decays exposureLevel depending on whether canPlayerSeeSlenderman passes, and Update turns
 * exposure into screen effects and checks for a win. Exposure above 100 ends in GameOverLose, and
 * collecting every page ends in GameOverWin.
 */
using UnityEngine;

public class GameManager : MonoBehaviour 
{
	public enum Store {iTunes, GooglePlay, AmazonAppStore, Nook, AndroidPit, Other};
	public enum Version {Paid, Free};
	public enum Conditions {Day, Night};
	
	public Store store = Store.iTunes;
	public Version version;
	/// <summary>
	/// Set only by the Day/Night buttons, and read by SetupConditions and EnableFog when the scene
	/// is prepared.
	/// </summary>
	private Conditions conditions = Conditions.Day;
	
	public bool enableLevelSelect = false;
	public bool enableRateMePanel = false;
	
	public bool deletePlayerPrefs = false;
	public bool useTouchController = false;
	
	public bool showAllPages = false;
	
	public Shader vignetteShader;
    public Shader separableBlurShader;
    public Shader chromAberrationShader;
    public bool platformSupportsImageEffects = true;
	
	public GameObject mouseController;
	public GameObject touchController;
	
	public SlendermanBasic slendermanBasic;
	
	public float distanceToSlenderman;
	/// <summary>
	/// Running threat value. It rises while the figure is seen, is multiplied by decayRate while
	/// unseen, and the game is lost once it passes 100.
	/// </summary>
	public float exposureLevel;
	public float exposureFactor;
	/// <summary>
	/// Per-tick multiplier for exposure while the figure is unseen. It is copied from
	/// defaultDecayRate each time a scene is set up.
	/// </summary>
	public float decayRate;
	public float defaultDecayRate;
	
	public float minVignetteIntensity = 5.0f;
	public float maxVignetteIntensity = 50.0f;
	
	public float wobbleStrength = 1.0f;
	public float wobbleSpeed = 1.0f;
	public float wobbleFactor;
	public bool wobbleEnabled;
	
	/// <summary>
	/// Target page count for the win check in Update. The score label's denominator is pages.Length
	/// instead.
	/// </summary>
	public int numberOfMcGuffins;
	public int numberOfMcGuffinsFound;
	public GameObject mcGuffinPrefab;
	
	public GameObject[] pages;
	
	public UIPanel mainMenuPanel;
	public UIPanel loadingPanel;
	public UIButton continueButton;
	
	public UIPanel helpPanel;
	
	public UIPanel optionsPanel;
	
	public UIPanel gameOverPanel;
	public UIPanel gameOverWinPanel;
	
	public UIPanel quitPanel;
	public UIPanel diffPanel;
	public UIPanel conditionsPanel;
	
	public UISlider sensativitySlider;

	public UIPanel scorePanel;
	
	public UIPanel rateMePanel;
	
	public UIPanel levelSelectPanel;
	
	public UILabel pagesFoundLabel;
	
	public UIButton quitButton;
	
	public UICheckbox useImageEffectsCheckbox;
	public UICheckbox useFogCheckbox;
	
	public UIPopupList languagePopUpList;
	
	public float lookSensativity;
	
	public AudioClip mcguffinFoundSound;
	public AudioClip gameOverLoseSound;
	public AudioClip gameOverWinSound;
	
	public AudioClip footStepSound;
	
	private static float DEFAULT_LOOK_SENSTIVITY = 0.8f;
	
	private static string PP_LOOK_SENSATIVITY = "LookSensativity";
	private static string PP_ENABLE_IMAGE_EFFECTS = "EnableImageEffects";
	/// <summary>
	/// Key for the flag that suppresses the rate-me panel once the player has declined it.
	/// </summary>
	private static string PP_DONT_SHOW_RATE_ME = "DontShowRateMe1";
	private static string PP_USE_FOG = "UseFog";
	
	
	public GameObject playerSpawnPoint;
	
	private Camera cam;
	
	private GameObject slenderman;
	private Transform headXform;
	public Vector3 viewPos;
	
	public bool canSeeSlenderman;
	public bool prevCanSeeSlenderman;
	
	/// <summary>
	/// Projection captured in Start. Each wobble frame starts from this matrix, so offsets do not
	/// accumulate across frames.
	/// </summary>
	private Matrix4x4 originalProjection;
	
	private GLEffects glEffects;
	
	private bool isGameInProgress = false;
	
	public UISprite logoSprite;
	public UILabel freeLabel;
	public UIButton buyFullVersionButton;
	
	public UILabel upsellLabel;
	
	private Vignetting vignetting;
	
	private Vector3 lastCamPosition;
	private float camDelta;
	
	private AudioObject staticNoise;
	
	private NavMeshAgent slenderNavMeshAgent;
	
	/// <summary>
	/// Counts FixedUpdate ticks since the last sighting sound. It gates the next cue against
	/// ticksBetweenAudioCues.
	/// </summary>
	private int ticksSinceLastPlayed = 0;
	public int ticksBetweenAudioCues;
	
	public float easyDecayRate;
	public float medDecayRate;
	public float hardDecayRate;
	
	public float easyExposureFactor;
	public float medExposureFactor;
	public float hardExposureFactor;
	
	private static string googlePlayStoreURL = "https://play.google.com/store/apps/details?id=com.cyrotor.slenderman&hl=en";
	
	private int orgScreenWidth;
	private int orgScreenHeight;
	
	/// <summary>
	/// 1 = easy, 2 = medium, 3 = hard. It stays 0 until a difficulty button is pressed, and
	/// PlaceMcGuffins places no pages for 0.
	/// </summary>
	private int diffSetting;
	
	public enum GameMode {Pause, GameOver, Running};
	
	public GameMode currentMode = GameMode.Pause;
	
	private int pageIndex;
	
	private string level1Name = "level1";
	private string level2Name = "level2";
	private string level3Name = "level3";
	
	private string levelToLoad;
	/// <summary>
	/// Name of the scene last requested. It starts null, so the first game always triggers an
	/// asynchronous load.
	/// </summary>
	private string levelLoaded;
	
	private bool enableImageEffects;
	
	private bool useFog;
	
	/// <summary>
	/// Found by tag after each scene load, so it is null until the first level has loaded.
	/// EnableFog checks for that.
	/// </summary>
	private GameObject nightSkyBox;
	
	// Use this for initialization
	void Start () 
	{		
		Debug.Log("GameManager: Start");
		Debug.Log("Store = " + store);
		
		// Keeps this manager alive through LoadLevelAsync, so OnLevelWasLoaded on this instance
		// finishes setting up each new scene.
		DontDestroyOnLoad(this);
		
		LoadLanguage();
		
		// Casting the 64-bit tick count to int keeps only its low bits. The seed still changes on
		// every launch.
		Random.seed = (int)System.DateTime.Now.Ticks;
		
		// Clearing happens before LoadLanguage's counterpart LoadGameSettings runs, so the
		// settings read below fall back to their defaults.
		if (deletePlayerPrefs)
		{
			PlayerPrefs.DeleteAll();
		}
		
		SetController();
		
		HideAllPageSpawns();
		
		orgScreenWidth = Screen.width;
		
		orgScreenHeight = Screen.height;
				
		// Forces the lowest quality level at startup. The true argument applies expensive changes
		// such as anti-aliasing immediately.
		QualitySettings.SetQualityLevel(0, true);
		
		cam = Camera.main;
		
		SetLayerCulling(cam);
		
		SlendermanBasic foundSlenderman = (SlendermanBasic)FindObjectOfType(typeof(SlendermanBasic));
		
		slenderman = foundSlenderman.gameObject;
		
		slenderNavMeshAgent = slenderman.GetComponent<NavMeshAgent>();
		
		// Head anchor on the figure's skeleton. canPlayerSeeSlenderman aims its sight ray at this
		// point.
		headXform = slenderman.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Anchor");
		
		// Must be captured before WobbleCamera ever writes cam.projectionMatrix.
		originalProjection = cam.projectionMatrix;
		
		glEffects = (GLEffects)FindObjectOfType(typeof(GLEffects));
		
		LoadGameSettings();
		
		ShowMainPanel();
		
		HideSpawnPoints();
		
		isGameInProgress = false;
		
		// Starts near silence. FixedUpdate rescales the volume from exposure on every tick.
		staticNoise = AudioController.Play("StaticNoise", 0.001f);
		
		PlayAmbientAudio();
		
		// Shows the menu, sets timeScale to 0 and plays menu music, so nothing moves until a game
		// starts.
		PauseButtonPressed();
		
		
		SetupVersion();
	}
	
	private void LoadLanguage()
	{
		// The saved choice wins. Otherwise the system language enum name, such as "English", is
		// used. OptionsOKButtonPressed writes the same key.
		string language = PlayerPrefs.GetString("Language1", Application.systemLanguage.ToString());
		Localization.instance.currentLanguage = language;
		languagePopUpList.selection = language;
	}
	
	private void SetupVersion()
	{
		if (version == Version.Free)
		{
			logoSprite.color = new Color(0, 1, 0);
		}
	}
	
	private void PlayAmbientAudio()
	{
		// Plays every AmbientAudio component in the loaded scene. The bool overload below instead
		// drives the AudioSource of objects tagged AmbientAudio.
		AmbientAudio[] ambi = (AmbientAudio[])FindObjectsOfType(typeof(AmbientAudio));
		foreach (AmbientAudio aa in ambi) aa.Play();
	}
	
	private void HideSpawnPoints()
	{
		Debug.Log("HideSpawnPoints");
		SpawnPoint[] spawnpoints = (SpawnPoint[])FindObjectsOfType(typeof(SpawnPoint));
		
		for (int i = 0;i < spawnpoints.Length;i++)
		{
			// Spawn markers stay in the scene as positions only. Their renderers are turned off so
			// they are not drawn.
			spawnpoints[i].renderer.enabled = false;
		}
	}
	
	private void LoadGameSettings()
	{
		Debug.Log("LoadGameSettings");
		
		// With no saved value the sensitivity is 0.8. It is pushed into the slider so the UI
		// matches the loaded value.
		lookSensativity = PlayerPrefs.GetFloat(PP_LOOK_SENSATIVITY, DEFAULT_LOOK_SENSTIVITY);
		sensativitySlider.sliderValue = lookSensativity;
		
		bool state = false;
		
		if (Application.platform == RuntimePlatform.Android)
		{
			state = false;	
		}
		else
		{
			
		}
		
		Debug.Log ("2" + PlayerPrefs.GetInt(PP_ENABLE_IMAGE_EFFECTS));
		Debug.Log ("2" + PlayerPrefsX.GetBool(PP_ENABLE_IMAGE_EFFECTS, state));
		// Applies the stored flag straight to the main camera. SetVignetting adds or removes the
		// component to match it.
		enableImageEffects = PlayerPrefsX.GetBool(PP_ENABLE_IMAGE_EFFECTS, state);
		Debug.Log("enableImageEffects = " + enableImageEffects);
		SetVignetting(Camera.main, enableImageEffects);
		useImageEffectsCheckbox.isChecked = enableImageEffects;
		
		useFog = PlayerPrefsX.GetBool(PP_USE_FOG, false);
		useFogCheckbox.isChecked = useFog;
	}
	
	private void SaveGameSettings()
	{
		Debug.Log("SaveGameSettings");
		PlayerPrefs.SetFloat(PP_LOOK_SENSATIVITY, lookSensativity);
	}
	
	private void LoadNewScene()
	{
		// A new level is loaded asynchronously, and setup then waits for OnLevelWasLoaded.
		// Replaying the loaded level skips the load and resets the scene in place.
		if (levelToLoad != levelLoaded)
		{
			Application.LoadLevelAsync(levelToLoad);
			levelLoaded = levelToLoad;
		}
		else
		{
			SetupLoadedScene();
			PlayGameAudio();
			AudioController.PlayNextMusicOnPlaylist();
		}
	}
	
	private void SetupLoadedScene()
	{
		// Resets per-round state. Exposure and found count go back to zero before pages and the
		// player are placed again.
		exposureLevel = 0.0f;
		numberOfMcGuffinsFound = 0;
		
		PlaceMcGuffins();
		
		SetPlayer();
		
		isGameInProgress = true;
		
		slendermanBasic.ChangeStateToIdle();
		
		// Difficulty only sets defaultDecayRate, so a difficulty button must be pressed before
		// this runs for the choice to take effect.
		decayRate = defaultDecayRate;
		
		// Resets the footstep distance baseline so the spawn teleport does not count as walking.
		lastCamPosition = cam.transform.position;
		
		ticksSinceLastPlayed = 0;
		
		ShowScorePanel();
		HideLoadingPanel();
		
		EnableFog(useFog);
		
		SetupConditions();
	}
	
	private void SetupConditions()
	{
		if (conditions == Conditions.Day)
		{
			Debug.Log("Set day conditions");
			// Fog and camera background share one color, white for day and black for night, so
			// distant geometry blends into the sky.
			RenderSettings.fogColor = new Color(1, 1, 1);
			Camera.mainCamera.backgroundColor = new Color(1, 1, 1);			
		}
		else if (conditions == Conditions.Night)
		{
			Debug.Log("Set night conditions");
			RenderSettings.fogColor = new Color(0, 0, 0);
			Camera.mainCamera.backgroundColor = new Color(0, 0, 0);
		}
		else
		{
			Debug.Log("Conditions not set");
		}
		
		EnableFog(useFog);
	}
	
	private void SetController()
	{
		// Phones always get the touch controller, whatever the inspector flag says.
		if (Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.IPhonePlayer)
		{
			useTouchController = true;
		}
			
		if (useTouchController)
		{
			touchController.SetActiveRecursively(true);
			mouseController.SetActiveRecursively(false);
		}
		else
		{
			touchController.SetActiveRecursively(false);
			mouseController.SetActiveRecursively(true);	
		}	
	}
	
	private void SetPlayer()
	{
		Debug.Log("SetPlayer");
		// May replace playerSpawnPoint with a random Respawn object. The controller is then moved
		// to it.
		PlacePlayerOnPlayerSpawn();
		
		// Set Transform of controller
		if (useTouchController)
		{
			touchController.transform.position = playerSpawnPoint.transform.position;
			touchController.transform.rotation = playerSpawnPoint.transform.rotation;
		}
		else
		{
			mouseController.transform.position = playerSpawnPoint.transform.position;
			mouseController.transform.rotation = playerSpawnPoint.transform.rotation;
		}
		
		// Also reset camera's rotation
		Camera.main.transform.rotation = Quaternion.identity;		
	}
	
	
	void PlaceMcGuffins()
	{
		// Removes pages left from a previous round before new ones are placed.
		GameObject[] gos = GameObject.FindGameObjectsWithTag("Page");
		foreach (GameObject page in gos) Destroy(page);
		
		// The showAllPages debug switch places a page at every spawn marker of all three tags.
		// With it off, only the chosen difficulty's markers are used.
		if (showAllPages)
		{
			PlaceAllByDifficulty("Easy");
			PlaceAllByDifficulty("Med");
			PlaceAllByDifficulty("Hard");
		}
		else if (diffSetting == 1)
		{
			PlaceByDifficulty("Easy");
		}
		else if (diffSetting == 2)
		{
			PlaceByDifficulty("Med");
		}
		else if (diffSetting == 3)
		{
			PlaceByDifficulty("Hard");
		}
	}
	
	void PlaceAllByDifficulty(string tagName)
	{
		GameObject[] diffs = GameObject.FindGameObjectsWithTag(tagName);
		
		foreach (GameObject diff in diffs)
		{
			diff.renderer.enabled = false;
			Debug.Log("FOUND");
			RaycastHit hit;
			
			// Casts backward, against the marker's forward, for up to 100 units to find a surface.
			// Markers with no surface behind them place nothing.
			if (Physics.Raycast(diff.transform.position, -diff.transform.forward, out hit, 100))
			{
				Debug.Log("hit");
				// Always uses the first page prefab. The page sits 0.06 units off the surface
				// along its normal so it does not clip into the surface.
				GameObject page = (GameObject)Instantiate(pages[0], hit.point + (hit.normal * 0.06f), diff.transform.rotation);
				page.transform.forward = hit.normal;
			}
			else
			{
				Debug.Log("no hit");
			}
		}
	}
	
	void PlaceByDifficulty(string tagName)
	{
		// Each SpawnParent gets one page, and its index selects the prefab. With 3 parents,
		// prefabs 0, 1 and 2 are used.
		GameObject[] parents = GameObject.FindGameObjectsWithTag("SpawnParent");
		
		pageIndex = 0;
		
		foreach (GameObject parent in parents)
		{
			// The parameter passed to PlacePage shadows the pageIndex field. The field is
			// post-incremented here so each parent gets the next index.
			PlacePage(parent, tagName, pageIndex++);
		}
	}
	
	void HideAllPageSpawns()
	{
		HideObjects(GameObject.FindGameObjectsWithTag("Easy"));
		HideObjects(GameObject.FindGameObjectsWithTag("Med"));
		HideObjects(GameObject.FindGameObjectsWithTag("Hard"));	
	}
	
	void HideObjects(GameObject[] gos)
	{
		foreach (GameObject go in gos) go.renderer.enabled = false;
	}
	
	void PlacePage(GameObject spawnParent, string tagName, int pageIndex)
	{
		// Looks for a child named after the difficulty tag, such as "Med". Parents without one are
		// skipped silently.
		Transform diff = spawnParent.transform.FindChild(tagName);
		
		if (diff != null)
		{	
			if (diff.childCount > 0)
			{
					
				// Random.Range with ints excludes its upper bound, so this picks a valid child
				// among 0 to childCount-1.
				Transform tr = diff.GetChild(Random.Range(0, diff.childCount));			
				RaycastHit hit;
	
				if (Physics.Raycast(tr.position, -tr.forward, out hit, 100))
				{
					// The modulo wraps the prefab choice. With 8 prefabs, index 9 uses prefab 1.
					GameObject page = (GameObject)Instantiate(pages[pageIndex % pages.Length], hit.point + (hit.normal * 0.06f), tr.rotation);
					page.transform.forward = hit.normal;
				}
			}
			else
			{
				Debug.Log("Could not find child " + tagName);
			}
		}
	}
	
	void Update()
	{
		glEffects.on = true;
		
		// Maps exposure to effect intensity. Exposure 50 gives 0.5.
		glEffects.intensity = exposureLevel / 100.0f;

		if (wobbleEnabled) WobbleCamera();
		
		if (platformSupportsImageEffects && enableImageEffects && vignetting != null)
		{
			// Exposure 80 gives 8. Values below 50 are raised to the 5.0 floor, and the cap is 50.
			vignetting.intensity = Mathf.Clamp(exposureLevel / 10.0f, minVignetteIntensity, maxVignetteIntensity);	
		}
		
		// Runs every frame outside GameOver, including while paused. It fires once, because
		// GameOverWin switches the mode.
		if (!currentMode.Equals(GameMode.GameOver) && numberOfMcGuffinsFound == numberOfMcGuffins)
		{
			Debug.Log("You Won!");
			GameOverWin();	
		}
		
		if (Application.platform == RuntimePlatform.Android)
		{
			// Check for escape button
			if (Input.GetKeyDown("escape"))
			{
				string deviceModel = SystemInfo.deviceModel;
				
				Debug.Log("Model = " + deviceModel);
				
				// On devices whose model string contains this code, the back key asks for
				// confirmation. Other Android devices quit at once.
				if (deviceModel.Contains("BNRV200"))
				{
					ShowQuitPanel();
				}
				else
				{
					Application.Quit();
				}
			}
		}
		else if (Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// Check for escape button
			if (Input.GetKeyDown("escape"))
			{
				ShowQuitPanel();
			}	
		}
	}
	
	private void WobbleCamera()
	{
		Matrix4x4 wobbleProjection = originalProjection;
		
    	// Exposure 50 gives a factor of 0.5. It is capped at 2.0, so exposure above 200 wobbles no
    	// harder.
    	wobbleFactor = exposureLevel / 100.0f;

		if (wobbleFactor > 2.00f) wobbleFactor = 2.0f;
		
    	// The same sine term is added to both off-diagonal entries, skewing the view. Speed and
    	// amplitude both grow with exposure.
    	wobbleProjection.m01 += (Mathf.Sin(Time.time * wobbleFactor) * (wobbleStrength * wobbleFactor));
    	wobbleProjection.m10 += (Mathf.Sin(Time.time * wobbleFactor) * (wobbleStrength * wobbleFactor));
    
	    cam.projectionMatrix = wobbleProjection;		
	}
	
	void FixedUpdate()
	{
		// Figure out increase/decrease in exposure
		if (!currentMode.Equals(GameMode.GameOver))
		{
			if (canPlayerSeeSlenderman())
			{
				distanceToSlenderman = Vector3.Distance(slenderman.transform.position, cam.transform.position);
			
				// Gain falls with the square of distance. At 5 units with a factor of 10, each
				// tick adds 0.4. At 0 units the float division yields infinity, which triggers the
				// loss below.
				exposureLevel += 1.0f /(distanceToSlenderman * distanceToSlenderman) * exposureFactor;
			
				canSeeSlenderman = true;
			}
			else
			{
				// Geometric decay. With a rate of 0.99, exposure 50 drops to 49.5 in one tick.
				exposureLevel *= decayRate;
				
				canSeeSlenderman = false;
			}
		
			if (exposureLevel > 100.0f)
			{
				Debug.Log("You Lose!");
				GameOverLose();
			}
		}
		
		// The cue fires only on the tick the figure first comes into view, and only within 40
		// units. distanceToSlenderman has just been updated on that tick.
		if (ticksSinceLastPlayed > ticksBetweenAudioCues && canSeeSlenderman && !prevCanSeeSlenderman && distanceToSlenderman < 40)
		{
			// A sighting between 10 and 40 units plays "SlenderView2". One at 10 units or closer
			// plays "SlenderView1".
			if (distanceToSlenderman > 10)
			{
				AudioController.Play("SlenderView2");
				ticksSinceLastPlayed = 0;
			}
			else
			{
				AudioController.Play("SlenderView1");
				ticksSinceLastPlayed = 0;	
			}
		}
		
		ticksSinceLastPlayed++;
		
		// Losing sight of the figure resets it to idle.
		if (!canSeeSlenderman && prevCanSeeSlenderman)
		{
			slendermanBasic.ChangeStateToIdle();	
		}
		
		prevCanSeeSlenderman = canSeeSlenderman;
		
		// Volume follows exposure from 0 to 100. The lower clamp keeps it just above zero.
		staticNoise.volume = Mathf.Clamp(exposureLevel / 100.0f, 0.0001f, 1.0f);
	}
	
	private void SetLayerCulling(Camera cam)
	{
		// Entries left at 0 use the camera's far clip plane. Only layer 8 is culled earlier, at
		// 200 units.
		float[] distances = new float[32]; 
		distances[8] = 200; 
	
		cam.layerCullDistances = distances;
		
		// Culls by spherical distance from the camera rather than by depth along the view axis, so
		// turning the head does not pop objects in and out.
		cam.layerCullSpherical = true;
	}
	
	void OnApplicationPause (bool pause)
	{
		Debug.Log ("OnApplicationPause = " + pause);
		// Returning from the background always lands on the main menu with time stopped.
		if (!pause)
		{
			PauseButtonPressed();
		}
	}

	public void FoundMcGuffin(GameObject go)
	{
		Debug.Log("Found McGuffin " + go.name);
		// Destroy takes effect at the end of the frame, so the object's collider and renderer can
		// still be switched off here to stop a second pickup in the same frame.
		Destroy(go);
		go.collider.enabled = false;
		go.renderer.enabled = false;
		numberOfMcGuffinsFound++;
		Debug.Log("numberOfMcGuffinsFound = " + numberOfMcGuffinsFound);
		
		UpdateScore();
		
		slendermanBasic.ChangeStateToIdle();
		
		AudioController.Play("PagePickup");
	}
	
	public void GameOverWin()
	{
		// Zeroing exposure clears the screen effects and noise behind the win panel.
		exposureLevel = 0.0f;
		
		AudioController.Play("WinGame");
		
		HideScorePanel();
		
		ShowGameOverWinPanel();
		
		currentMode = GameMode.GameOver;
	}
	
	public void GameOverLose()
	{
		AudioController.Play("LoseGame");
		
		HideScorePanel();
		
		ShowGameOverPanel();
		
		currentMode = GameMode.GameOver;
		
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			Handheld.Vibrate();
		}
	}
	
	public float getPercentageOfObjectsFound()
	{
		// Both operands are cast to float, so 3 of 8 gives 0.375. If numberOfMcGuffins is 0, float
		// division gives infinity or NaN rather than throwing.
		return (float)numberOfMcGuffinsFound / (float)numberOfMcGuffins;
	}
	
	public void PauseButtonPressed()
	{
		ShowMainPanel();
		
		PauseGameAudio();
		AudioController.Play("Menu Music");
		
		currentMode = GameMode.Pause;
	}
	
	public void NewGameButtonPressed()
	{
		HideMainPanel();
		
		// Without level select, the flow always uses level1. The chain is then difficulty panel,
		// conditions panel, then StartNewGame.
		if (enableLevelSelect)
		{
			ShowLevelSelectPanel();
		}
		else
		{
			ShowDiffPanel();
			levelToLoad = level1Name;
		}
	}
	
	public void SetEasyDifficulty()
	{
		// Each difficulty sets the figure's turn rate, speed and stopping distance, and selects
		// the matching decay and exposure tuning. Acceleration is 8 at every difficulty.
		slenderNavMeshAgent.angularSpeed = 90.0f;
		slenderNavMeshAgent.speed = 2.0f;
		slenderNavMeshAgent.acceleration = 8.0f;
		slendermanBasic.maxStoppingDistance = 64;
		
		defaultDecayRate = easyDecayRate;
		exposureFactor = easyExposureFactor;
		
		diffSetting = 1;
	}
	
	public void SetMedDifficulty()
	{
		slenderNavMeshAgent.angularSpeed = 180.0f;
		slenderNavMeshAgent.speed = 3.0f;
		slenderNavMeshAgent.acceleration = 8.0f;
		slendermanBasic.maxStoppingDistance = 32;
		
		defaultDecayRate = medDecayRate;
		exposureFactor = medExposureFactor;
		
		diffSetting = 2;
	}
	
	public void SetHardDifficulty()
	{
		slenderNavMeshAgent.angularSpeed = 360.0f;
		slenderNavMeshAgent.speed = 4.0f;
		slenderNavMeshAgent.acceleration = 8.0f;
		slendermanBasic.maxStoppingDistance = 30;
		
		defaultDecayRate = hardDecayRate;
		exposureFactor = hardExposureFactor;
		
		diffSetting = 3;
	}
	
	
	public void EasyButtonPressed()
	{		
		SetEasyDifficulty();		
		HideDiffPanel();
		
		ShowConditionsPanel();
	}
	
	public void MedButtonPressed()
	{
		SetMedDifficulty();
		HideDiffPanel();
		
		ShowConditionsPanel();
	}
	
	public void HardButtonPressed()
	{
		SetHardDifficulty();
		HideDiffPanel();
		
		ShowConditionsPanel();
	}
	
	public void DayButtonPressed()
	{
		conditions = Conditions.Day;
		HideConditionsPanel();
		StartNewGame();
	}
	
	public void NightButtonPressed()
	{
		conditions = Conditions.Night;
		HideConditionsPanel();
		StartNewGame();
	}
	
	public void StartNewGame()
	{
		ShowLoadingPanel();
		
		// For a new level this only starts the async load. Scene setup happens later in
		// OnLevelWasLoaded.
		LoadNewScene();
		
		HideDiffPanel();
		
		// Undoes the timeScale of 0 set by ShowMainPanel so physics and FixedUpdate resume.
		Time.timeScale = 1.0f;
		
		AudioController.Stop("Menu Music");
		
		currentMode = GameMode.Running;
	}
	
	public void ContinueButtonPressed()
	{
		Debug.Log("Continue Button Pressed!");
		
		// Resumes the current round without resetting exposure, pages or position.
		HideMainPanel();
		
		Time.timeScale = 1.0f;
		
		ShowScorePanel();
		UpdateScore();
		
		AudioController.Stop("Menu Music");
		
		PlayGameAudio();
		
		currentMode = GameMode.Running;
	}
	
	public void OptionsButtonPressed()
	{
		Debug.Log("Options Button Pressed");
		ShowOptionsPanel();
		HideMainPanel();
	}
	
	public void HelpButtonPressed()
	{
		Debug.Log("Help Button Pressed");
		ShowHelpPanel();
		HideMainPanel();
	}
	
	public void HelpOKButtonPressed()
	{
		ShowMainPanel();
		HideHelpPanel();
	}
	
	public void GameOverOKButtonPressed()
	{
		Debug.Log("GameOverOKButtonPressed");
		exposureLevel = 0.0f;
		staticNoise.volume = 0.0f;
		numberOfMcGuffinsFound = 0;
		
		HideGameOverPanel();
		HideGameOverWinPanel();
		
		// Shows the rate-me panel only when it is enabled in the inspector and the player has not
		// opted out. Otherwise the main menu is shown.
		if (GetShowRateMe())
		{
			ShowRateMePanel();	
		}
		else
		{
			ShowMainPanel();	
		}
	}
	
	public bool GetShowRateMe()
	{
		return !PlayerPrefsX.GetBool(PP_DONT_SHOW_RATE_ME, false) && enableRateMePanel;
	}
	
	public void OptionsOKButtonPressed()
	{
		ShowMainPanel();
		HideOptionsPanel();
		
		// Stores the language under the same key that LoadLanguage reads at the next start.
		PlayerPrefs.SetString("Language1", languagePopUpList.selection);
	}
	
	public void RateMeDontShowAgainButtonPressed()
	{
		Debug.Log("RateMeDontShowAgainButtonPressed");
		PlayerPrefsX.SetBool(PP_DONT_SHOW_RATE_ME, true);
		ShowMainPanel();
	}
	
	public void ShowMainPanel()
	{
		// Opening the main menu always stops game time.
		Time.timeScale = 0.0f;
		
		mainMenuPanel.gameObject.SetActiveRecursively(true);
		
		HideHelpPanel();
		HideOptionsPanel();
		
		HideGameOverPanel();
		HideGameOverWinPanel();
		
		HideScorePanel();
		
		HideQuitPanel();
		
		HideDiffPanel();
		
		HideRateMePanel();
		
		HideLevelSelectPanel();
		
		HideLoadingPanel();
		
		HideConditionsPanel();
		
		// The Continue button is visible only while a round is in progress. SetupLoadedScene sets
		// that flag, and the game-over panels clear it.
		continueButton.gameObject.SetActiveRecursively(isGameInProgress);
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			quitButton.gameObject.SetActiveRecursively(false);
		}
		
		// In the paid version, the free-version label and purchase button are hidden.
		if (version == Version.Paid)
		{
			freeLabel.gameObject.SetActiveRecursively(false);
			buyFullVersionButton.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void HideMainPanel()
	{
		mainMenuPanel.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowHelpPanel()
	{
		helpPanel.gameObject.SetActiveRecursively(true);
	}
	
	public void HideRateMePanel()
	{
		rateMePanel.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowRateMePanel()
	{
		rateMePanel.gameObject.SetActiveRecursively(true);
	}
	
	public void HideHelpPanel()
	{
		helpPanel.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowOptionsPanel()
	{
		optionsPanel.gameObject.SetActiveRecursively(true);
		
		// On platforms without image-effect support, the checkbox is hidden.
		if (!platformSupportsImageEffects)
		{
			useImageEffectsCheckbox.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void HideOptionsPanel()
	{
		optionsPanel.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowGameOverPanel()
	{
		gameOverPanel.gameObject.SetActiveRecursively(true);
		
		// Ends the round, so Continue is hidden the next time the main menu opens.
		isGameInProgress = false;
	}
	
	public void HideGameOverPanel()
	{
		gameOverPanel.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowGameOverWinPanel()
	{
		gameOverWinPanel.gameObject.SetActiveRecursively(true);
		
		isGameInProgress = false;
	}
	
	public void HideGameOverWinPanel()
	{
		gameOverWinPanel.gameObject.SetActiveRecursively(false);	
	}
	
	public void ShowScorePanel()
	{
		scorePanel.gameObject.SetActiveRecursively(true);
	}
	
	public void HideScorePanel()
	{
		scorePanel.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowQuitPanel()
	{
		quitPanel.gameObject.SetActiveRecursively(true);
	}
	
	public void HideQuitPanel()
	{
		quitPanel.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowDiffPanel()
	{
		diffPanel.gameObject.SetActiveRecursively(true);
	}
	
	public void HideDiffPanel()
	{
		diffPanel.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowLoadingPanel()
	{
		loadingPanel.gameObject.SetActiveRecursively(true);	
	}
	
	public void HideLoadingPanel()
	{
		loadingPanel.gameObject.SetActiveRecursively(false);	
	}
	
	public void ShowLevelSelectPanel()
	{
		levelSelectPanel.gameObject.SetActiveRecursively(true);
	}
	
	public void HideLevelSelectPanel()
	{
		levelSelectPanel.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowConditionsPanel()
	{
		conditionsPanel.gameObject.SetActiveRecursively(true);
	}
	
	public void HideConditionsPanel()
	{
		conditionsPanel.gameObject.SetActiveRecursively(false);
	}
	
	public void OnSensativitySliderChange(float value)
	{
		lookSensativity = value;
		// Saves on every slider change, so the value survives restarts without an explicit save
		// step.
		SaveGameSettings();
	}
	
	public void OnBloomActivate(bool value)
	{
		Debug.Log("OnBloomActive: " + value);
	}
	
	public void OnAntiAliasActivate(bool value)
	{
		Debug.Log("OnAntiAliasActivate: " + value);
		
		if (value)
		{
			// Turns on 2x multisampling when enabled and off otherwise.
			QualitySettings.antiAliasing = 2;
		}
		else
		{
			QualitySettings.antiAliasing = 0;	
		}
	}
	
	public void OnFogActivate(bool value)
	{
		Debug.Log("OnFogActive: " + value);
		
		useFog = value;
		PlayerPrefsX.SetBool(PP_USE_FOG, useFog);
		
		EnableFog(useFog);
	}
	
	public void EnableFog(bool value)
	{
		useFog = value;
		RenderSettings.fog = value;
		
		if (value)
		{
			// Fog shortens the far clip to 150 units, and without fog it is 500. The fog hides the
			// closer cutoff.
			cam.farClipPlane = 150;
		}
		else
		{
			cam.farClipPlane = 500;
		}
		
		if (nightSkyBox != null)
		{
			// The night skybox is drawn only at night with fog off. Fog or daylight hides it.
			if (!useFog && conditions == Conditions.Night)
			{
				nightSkyBox.renderer.active = true;
			}
			else
			{
				nightSkyBox.renderer.active = false;
			}
		}
	}
	
	public void UpdateScore()
	{
		// Shows found pages over the number of page prefabs. Three found with eight prefabs reads
		// "3 / 8".
		pagesFoundLabel.text = numberOfMcGuffinsFound.ToString() + " / " + pages.Length.ToString();	
	}
	
	public void QuitButtonPressed()
	{
		HideMainPanel();
		ShowQuitPanel();
	}
	
	public void QuitOKButtonPressed()
	{
		Application.Quit();
	}
	
	public void QuitCancelButtonPressed()
	{
		ShowMainPanel();
	}
	
	public void SendLoveButtonPressed()
	{
		Debug.Log("Send Love Button Pressed: " + GetReviewURLByStore());
		
		// For stores that have no review address, GetReviewURLByStore returns null.
		Application.OpenURL(GetReviewURLByStore());
	}
	
	public void FeedBackButtonPressed()
	{
		Debug.Log("Feed Back button pressed: " + GetMailToStringByStore());
		
		Application.OpenURL(GetMailToStringByStore());
	}
	
	public void RateMeOKButtonPressed()
	{
		Debug.Log("RateMe OK button pressed");
		
		ShowMainPanel();
	}
	
	public void OnUseImageEffectsCheckboxClicked(bool state)
	{
		Debug.Log("UseImageEffectsCheckBoxClicked = " + state);
		
		enableImageEffects = state;
		
		SetVignetting(Camera.main, state);
			
		PlayerPrefsX.SetBool(PP_ENABLE_IMAGE_EFFECTS, state);
			
		Debug.Log ("Setting enbleImageEffect " + state);
			
		Debug.Log(PlayerPrefsX.GetBool(PP_ENABLE_IMAGE_EFFECTS, state));
	}
	
	public void OnUseLowRezCheckboxClicked(bool state)
	{
		Debug.Log("UseLowRez = " + state);
		if (state)
		{
			// Halves the resolution captured at startup and stays fullscreen. 1920x1080 becomes
			// 960x540.
			Screen.SetResolution(orgScreenWidth / 2, orgScreenHeight / 2, true);
		}
		else
		{
			Screen.SetResolution(orgScreenWidth, orgScreenHeight, true);
		}
	}
	
	public void ShowUseImageEffectsCheckBox()
	{
		useImageEffectsCheckbox.gameObject.SetActiveRecursively(true);
	}
	
	public void HideUseImageEffectsCheckBox()
	{
		useImageEffectsCheckbox.gameObject.SetActiveRecursively(false);	
	}
	
	public void LevelSelect1ButtonPressed()
	{
		HideLevelSelectPanel();
		ShowDiffPanel();
		levelToLoad = level1Name;
	}
	
	public void LevelSelect2ButtonPressed()
	{
		HideLevelSelectPanel();
		ShowDiffPanel();
		levelToLoad = level2Name;
	}
	
	public void LevelSelect3ButtonPressed()
	{
		HideLevelSelectPanel();
		ShowDiffPanel();
		levelToLoad = level3Name;
	}
	
	public void BuyFullVersionButtonPressed()
	{
		// Only two store settings have a purchase page. For any other store, the button does
		// nothing.
		if (store == Store.iTunes)
		{
			Application.OpenURL("https://itunes.apple.com/us/app/slenderman-chapter-1-alone/id566919923?ls=1&mt=8");
		}
		else if (store == Store.GooglePlay)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.cyrotor.slenderman");
		}
	}
	
	public bool canPlayerSeeSlenderman()
	{
		// The cheap view-cone test runs first. The raycast is made only when the head is inside
		// that cone.
		if (TALVOLIOUtils.isPointInSimpleFrustum90(Camera.main.transform, headXform.position))
		{
			Vector3 rayDir = headXform.position - Camera.main.transform.position;
			float dist = Vector3.Distance(headXform.position, Camera.main.transform.position);
			
			RaycastHit hit;
			
			// The ray is limited to the exact distance to the head. If the first hit is any other
			// collider, such as a tree, the line of sight is blocked.
			if (Physics.Raycast(Camera.main.transform.position, rayDir, out hit, dist))
			{
				if (hit.collider.gameObject.name == "Slenderman Collider")
				{
					return true;					
				}
			}
		}
		else
		{
			
		}

		return false;
	}
	
	public void SetVignetting(Camera cam, bool state)
	{
		if (platformSupportsImageEffects)
		{ 	
			if (state)
			{			
				// The component is added lazily, only once. Its shaders are looked up by name at
				// runtime and the blur and aberration defaults are applied.
				if (vignetting == null)
				{
					Debug.Log("Adding vignetting");
					vignetting = cam.gameObject.AddComponent<Vignetting>();
					Debug.Log("vignetting = " + vignetting);
					
					if (vignetting != null)
					{
						vignetting.vignetteShader = Shader.Find("Hidden/VignettingShader");
						vignetting.separableBlurShader = Shader.Find("Hidden/SeparableBlur");
						vignetting.chromAberrationShader = Shader.Find("Hidden/ChromaticAberrationShader");						
						
						Debug.Log("vignetteShader = " + vignetting.vignetteShader);
						Debug.Log("separableBlurShader = " + vignetting.separableBlurShader);
						Debug.Log("chromAberrationShader = " + vignetting.chromAberrationShader);
						
						vignetting.blurSpread = 1.0f;
						vignetting.blur = 1.0f;
						vignetting.chromaticAberration = 10.0f;
					}
				}
				Debug.Log("Done adding vignetting");
			}
			else if (vignetting != null)
			{
				Debug.Log("Destroying vignetting");
				// Removes the component when effects are turned off. Update skips the vignette
				// while the reference is null.
				Destroy(vignetting);
				vignetting = null;
			}
			else
			{
				Debug.Log("Vignetting was already null");
			}
		}
	}
	
	public void UpdateFootsteps()
	{
		// Adds up camera travel since the last call. With 1.5 units per call, the third call
		// reaches 4.5, crosses the 4-unit threshold and plays one step.
		camDelta += Vector3.Distance(cam.transform.position, lastCamPosition);
		
		lastCamPosition = cam.transform.position;
				
		if (camDelta > 4.0f)
		{
			// The remainder past 4 units is discarded, so steps are spaced at least 4 units apart.
			camDelta = 0.0f;
			
			RaycastHit hit;
			
			if (Physics.Raycast(cam.transform.position, -Vector3.up, out hit))
			{				
				Debug.Log("walking on " + hit.collider.gameObject.name);

				// Asks the ground object under the camera to play its own footstep, passing the
				// RaycastHit. SendMessage requires a receiver by default, so ground without a
				// PlayFootstep handler logs an error.
				hit.collider.gameObject.SendMessage("PlayFootstep", hit);	
			}
		}
	}
	
	private void PlayGameAudio()
	{
		Debug.Log("PlayGameAudio");
		
		AudioController.SetCategoryVolume("SFX", 1.0f);
		
		PlayAmbientAudio(true);
		
		// Resuming continues paused music. Otherwise the playlist starts from the beginning.
		if (AudioController.IsMusicPaused())
		{
			Debug.Log("Unpausing music");
			AudioController.UnpauseMusic();
		}
		else
		{
			Debug.Log("Starting playlist");
			AudioController.PlayMusicPlaylist();
		}
	}
	
	private void PauseGameAudio()
	{
		Debug.Log("PauseGameAudio");
		
		AudioController.PauseMusic();
		
		// Sound effects are turned down to 0.01 rather than 0 while the menu is open.
		AudioController.SetCategoryVolume("SFX", 0.01f);	
		
		PlayAmbientAudio(false);
	}
	
	private void PlayAmbientAudio(bool state)
	{
		GameObject[] ambient = GameObject.FindGameObjectsWithTag("AmbientAudio");
		
		foreach (GameObject amb in ambient)
		{
			if (state)
			{
				amb.audio.Play();
			}
			else
			{
				amb.audio.Pause();	
			}
		}
	}
	
	private string GetMailToStringByStore()
	{
		return "mailto:feedback@studio.example?subject=Slenderman";

	}
	
	private string GetReviewURLByStore()
	{
		// Stays null for store settings whose case assigns nothing.
		string reviewURL = null;
		
		switch (store)
		{
			case Store.AmazonAppStore:
				reviewURL = "http://www.amazon.com/gp/product/B00AE9UYJ4/ref=cm_cr_rev_prod_img";
				break;
			case Store.AndroidPit:
				break;
			case Store.GooglePlay:
				// The Google Play store gets a different review page for the paid and free
				// versions.
				if (version == Version.Paid)
				{
					reviewURL = "https://play.google.com/store/apps/details?id=com.cyrotor.slenderman";
				}
				else if (version == Version.Free)
				{
					reviewURL = "https://play.google.com/store/apps/details?id=com.cyrotor.slendermanfree";
				}
				break;
			case Store.iTunes:
				reviewURL = "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=612363457";
				break;
			case Store.Nook:
				break;
			case Store.Other:
				break;
		}
		
		return reviewURL;
	}
	
	void OnLevelWasLoaded(int level)
    {
        Debug.Log("OnLevelWasLoaded");
		
		// Found before SetupLoadedScene so the EnableFog call inside it can set the night skybox
		// for the new scene.
		nightSkyBox = GameObject.FindGameObjectWithTag("Skybox");
		
		Debug.Log("NightSkyBox = " + nightSkyBox);
		
		// The new scene's spawn markers must be hidden and set up again, because the markers from
		// the previous scene were unloaded with it.
		HideAllPageSpawns();
		SetupLoadedScene();
		UpdateScore();
		
		PlayGameAudio();
    }
	
	private void PlacePlayerOnPlayerSpawn()
	{
		GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("Respawn");
		
		// If the scene has no Respawn objects, the previous playerSpawnPoint is kept.
		if (spawnPoints.Length > 0)
		{
			int index = Random.Range(0, spawnPoints.Length);
			
			Debug.Log("------------------------- index = " + index);
			
			playerSpawnPoint = spawnPoints[index];
				
		}
	}
	
	public void OnLanguageSelectionChange(string selectedItem)
	{
		Debug.Log("Selected item = " + selectedItem);
		// Changes the language immediately. It is saved only when Options OK is pressed.
		Localization.instance.currentLanguage = selectedItem;
	}
}
