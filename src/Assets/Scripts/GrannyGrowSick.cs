/*
 * Runs a short turn-based care game for one character. Start plays an intro cutscene the first
 * time, or goes straight to the run-and-sit animation on later loads, because `showedIntro` is
 * static and survives scene reloads. Once `GameStartNow` sets PLAY, `OnGUI` draws one button per
 * `growItems` entry. A click activates that item, counts a turn and pulses the button; when the
 * pulse ends, `updateUsedItems` builds one HOTween `Sequence` from `LevelUpAndAnimateItem` and
 * `HealUpAndAnimateItem` for every used item. After turn 6, `GameOver` judges the health value and
 * reloads the scene, while ad callbacks pause and restore `gameState` through SHOWING_AD.
 */
using UnityEngine;
using System;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class GrannyGrowSick : MonoBehaviour {
	
	/// <summary>
	/// `setGrannyColor` reads materials 0–2 of `Granny`'s first child, and `Start` takes its
	/// `Animator`, so both must exist.
	/// </summary>
	public Transform 	Granny;
	public Transform	GrannyRightHand;
	
	/// <summary>
	/// Clips are picked by fixed index: `grannySounds` up to 6 and `ambientSounds` up to 11, so the
	/// arrays need at least 7 and 12 entries.
	/// </summary>
	public AudioClip 	[] grannySounds;
	public AudioClip 	[] ambientSounds;
	
	public Transform 	Spotlight;
	public Transform	Room;
	public Transform	BillBoard;

	/// <summary>
	/// Its current value is capped at 100 by heals in `updateUsedItems`, though some item
	/// animations add to it directly, and `GameOver` compares it with 60.
	/// </summary>
	public EnergyBar health;
	public EnergyBarToolkit.EnergyBarRenderer healthRenderer;

	/// <summary>
	/// INTRO until `GameStartNow` sets PLAY, END after `GameOver`, SHOWING_AD while an ad has
	/// paused the game; `Update` and `OnGUI` branch on it.
	/// </summary>
	[NonSerialized] public GameStates	gameState = GameStates.INTRO;
	/// <summary>
	/// Public so HOTween can tween them by name; they drive the health bar grow-in and the clicked
	/// button's width pulse.
	/// </summary>
	[NonSerialized] public float		nValue1;
	[NonSerialized] public float		nValue2;		
	/// <summary>
	/// Tweened by name in `GameStartAnimation`, and each update copies it onto the character's
	/// materials.
	/// </summary>
	[NonSerialized] public Color		auxColor = Color.white;
	
	/// <summary>
	/// Filled in by `GameOver` and drawn by `OnGUI` only in the END state.
	/// </summary>
	private string GameResult = string.Empty;
	public enum GameStates { INTRO, PLAY, END, SHOWING_AD }

	public Texture2D buttonTexture;
	public AnimationCurve elasticCurve;
	/// <summary>
	/// Floating labels added by `createHealUp` and `createLevelUp` and removed when their tween
	/// completes; `OnGUI` draws whatever is in the list during PLAY.
	/// </summary>
	[NonSerialized] ArrayList guiImages = new ArrayList ();
	/// <summary>
	/// A class rather than a struct, so the tween moving `y` and the list drawn by `OnGUI` share
	/// one instance. `rect` is in 840x480 reference units.
	/// </summary>
	public class GUI_Image {
		public string name;
		public Rect rect;
		public Texture2D texture;
		
		public GUI_Image(string _name, Rect _rect, Texture2D _texture) {
			name = _name;
			rect = _rect;
			texture = _texture;
		}
		
		/// <summary>
		/// Properties that write through to `rect` give HOTween a named member to tween;
		/// `createHealUp` and `createLevelUp` tween `y`.
		/// </summary>
		public float x { get { return rect.x; } set { rect.x = value; } }
		public float y { get { return rect.y; } set { rect.y = value; } }
	}

	/// <summary>
	/// Because `Item` is a value type, each change is made on a copy that is then written back to
	/// `growItems[x]`; the animation methods take it by `ref` so their edits reach that copy.
	/// </summary>
	[Serializable]
	public struct Item {
		public string 		name;
		public GameObject 	[] prefabs;
		/// <summary>
		/// The global turn on which this item last healed; `updateUsedItems` compares it with
		/// `nTurn` so an item heals at most once per turn.
		/// </summary>
		public short  		nTurn;
		/// <summary>
		/// Reset to 0 on activation and raised by one on every later turn; 9 also marks an item
		/// that has been consumed by another item's animation.
		/// </summary>
		public short  		level;
		/// <summary>
		/// Indexed by `level`; only a positive entry leads to a heal attempt, and levels past the
		/// end never heal.
		/// </summary>
		public int    		[] healthPoints;
		public Texture2D 	buttonTexture;
		/// <summary>
		/// In 840x480 reference units; `OnGUI` multiplies by `wr` and `hr` before drawing.
		/// </summary>
		public Rect			buttonRect;
		public bool			buttonEnabled;
		public bool			isUsed;
		
		[NonSerialized]
		public GameObject 	currentModel;
	}
	
	/// <summary>
	/// `HealUpAndAnimateItem` reads `growItems[0]`, `[2]` and `[4]` directly, so the order of
	/// entries matters.
	/// </summary>
	public Item [] growItems;
	public Texture2D healupImage, levelupImage;
	
	/// <summary>
	/// Limits listener-triggered ads to one per game; `GameOver` clears it.
	/// </summary>
	private bool showedAd = false;

	private Animator aGranny;
	private AudioSource grannySfx;
	private AudioSource ambientalSfx;
	private AudioSource healUpSfx;
	private AudioSource levelUpSfx;
	private AudioSource buttonSfx;

	/// <summary>
	/// Reused for every scaled rectangle that `OnGUI` draws.
	/// </summary>
	private Rect auxRect;
	/// <summary>
	/// Non-null while a clicked button is pulsing; `OnGUI` ignores clicks during that time.
	/// </summary>
	private Tweener buttonTween;
	/// <summary>
	/// True from the moment a turn sequence is built until its `OnComplete` runs; it blocks clicks
	/// and swaps every button to `buttonTexture`.
	/// </summary>
	private bool isAnimating;
	/// <summary>
	/// Counts activated items; reaching 6 ends the game.
	/// </summary>
	private short nTurn;
	/// <summary>
	/// `Time.time` when the last turn sequence finished; for 0.4 s after that `OnGUI` tints the
	/// buttons red and refuses clicks, then resets it to 0.
	/// </summary>
	private float timeFlashing;
	
	/// <summary>
	/// Both listeners map "show" and "audio_starting" to a pause and most other states to a resume.
	/// On "available" they may show an ad, at most once per game because of `showedAd`.
	/// </summary>
	void adsStart() {
		HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", 
		                HeyzapAds.FLAG_NO_OPTIONS);
		
		HZInterstitialAd.AdDisplayListener interstitialListener = delegate(string adState, string adTag) {
			if (adState.Equals("show")) {
				pauseGameForAds();// the ad is starting. Stop your game engine.
			}
			if (adState.Equals("hide")) {
				resumeGameFromAds();// the ad stopped.  You should unpause here!
			}
			if (adState.Equals("click")) {
				resumeGameFromAds();// the user clicked the ad and will be taken away from your app
			}
			if (adState.Equals("failed")) {
				resumeGameFromAds();// no ad to show. You should unpause here!
			}
			// `Random.Range(0, 100)` on ints returns 0..99, so `> 80` passes for 81..99, about 19%
			// of the time, and only when no video ad is ready.
			if (adState.Equals("available") && !showedAd && !HZVideoAd.isAvailable() && UnityEngine.Random.Range(0, 100) > 80) {
				HZInterstitialAd.show();// the ad or video is fetched and ready to be shown.
				showedAd = true;
			}
			if (adState.Equals("fetched_failed")) {
				resumeGameFromAds();// the ad or video could not be fetched
			}
			if (adState.Equals("audio_starting")) {
				pauseGameForAds();// the ad is about to play audio.  Mute any background music.
			}
			if (adState.Equals("audio_finished")) {
				resumeGameFromAds();// the ad finished playing audio.  Unmute background music.
			}
			
		};
		
		HZInterstitialAd.setDisplayListener(interstitialListener);
		
		
		HZVideoAd.AdDisplayListener videoListener = delegate(string adState, string adTag) {
			if (adState.Equals("show")) {
				pauseGameForAds();// the ad is starting. Stop your game engine.
			}
			if (adState.Equals("hide")) {
				resumeGameFromAds();// the ad stopped.  You should unpause here!
			}
			if (adState.Equals("click")) {
				resumeGameFromAds();// the user clicked the ad and will be taken way from your app
			}
			if (adState.Equals("failed")) {
				resumeGameFromAds();// no ad to show. You should unpause here!
			}
			// Here `> 30` passes for 31..99, about 69%.
			if (adState.Equals("available") && !showedAd && UnityEngine.Random.Range(0, 100) > 30) {
				HZVideoAd.show();// the ad or video is fetched and ready to be shown.
				showedAd = true;
			}
			if (adState.Equals("fetched_failed")) {
				resumeGameFromAds();// the ad or video could not be fetched
			}
			if (adState.Equals("audio_starting")) {
				pauseGameForAds();// the ad is about to play audio.  Mute any background music.
			}
			if (adState.Equals("audio_finished")) {
				resumeGameFromAds();// the ad finished playing audio.  Unmute background music.
			}
			
		};
		
		HZVideoAd.setDisplayListener(videoListener);
	}
	
	/// <summary>
	/// The guard stops a second pause from saving SHOWING_AD as `lastGameState`, which would leave
	/// the game unable to resume. Setting `timeScale` to 0 also stalls `Invoke` timers such as the
	/// `GameReset` delay.
	/// </summary>
	void pauseGameForAds() {
		if (gameState == GameStates.SHOWING_AD) {
			return; // already paused
		}
		HOTween.Pause();
		lastGameState = gameState;
		Time.timeScale = 0;
		AudioListener.pause = true;
		gameState = GameStates.SHOWING_AD; // break update logic
	}
	
	void resumeGameFromAds() {
		// Resumes only a pause made by `pauseGameForAds`, restoring the state saved there.
		if (gameState != GameStates.SHOWING_AD) {
			return; // already unpaused, or paused for other reasons
		}
		/* your game should unpause here */
		Time.timeScale = 1;
		HOTween.Play();
		gameState = lastGameState; // back to play
		AudioListener.pause = false;
	}
	
	/// <summary>
	/// Runs on every scene load, including the reload done by `GameReset`; the static `showedIntro`
	/// chooses between the intro and the direct run.
	/// </summary>
	void Start () {
		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 0;
		
		/* Initialize Audio: some sounds will be replaced duraing the game, so lets load them all */
		grannySfx = gameObject.AddComponent<AudioSource>();
		// Five separate sources let a character voice, ambient sound, heal sting, level sting and
		// button click overlap without cutting each other off.
		ambientalSfx = gameObject.AddComponent<AudioSource>();
		healUpSfx = gameObject.AddComponent<AudioSource>();
		levelUpSfx = gameObject.AddComponent<AudioSource>();
		buttonSfx = gameObject.AddComponent<AudioSource>();
		
		grannySfx.playOnAwake = ambientalSfx.playOnAwake = healUpSfx.playOnAwake = levelUpSfx.playOnAwake = buttonSfx.playOnAwake = false;

		grannySfx.volume = healUpSfx.volume = levelUpSfx.volume = buttonSfx.volume =0.6f;
		
		levelUpSfx.clip = ambientSounds[3];
		healUpSfx.clip = ambientSounds[4];
		buttonSfx.clip = ambientSounds[11];
		
		grannySfx.clip = grannySounds[0];
		
		ambientalSfx.volume = 0.42f;
		ambientalSfx.clip = ambientSounds[0];

		// `Random.Range(1, 8)` on ints gives 1..7, so resources `Backgrounds/bg1` to `bg7` are
		// expected.
		BillBoard.renderer.material.mainTexture = Resources.Load<Texture> ("Backgrounds/bg"+UnityEngine.Random.Range (1, 8).ToString ());
		aGranny = Granny.GetComponent<Animator>();

		if (!showedIntro) {
			Intro ();
		} else {
			GameStartAnimation();
		}

		auxRect = new Rect();
		
		// Listeners are registered again on each load, so the ad pause and resume keep working
		// after a reload.
		adsStart (); // display ads
	}
	
	[SerializeField] private GUIStyle nostyle;
	[SerializeField] private GUIStyle gameOverStyle;
	
	/// <summary>
	/// Applies the same color to the first three materials of the character's first child.
	/// </summary>
	void setGrannyColor (Color color) {
		for (int i = 0; i < 3; i++) {
			Granny.GetChild(0).renderer.materials[i].color = color;
		}
	}

	/// <summary>
	/// Static, so it keeps its value across `Application.LoadLevel` and the intro plays once per
	/// app run.
	/// </summary>
	static bool showedIntro = false;
	/// <summary>
	/// A chain of nested `OnComplete` callbacks: a 3.3 s walk from z=4 to the origin, then the
	/// spotlight and an 8 s camera zoom, then a 1 s pause, the room bouncing into place, two room
	/// children sliding aside, and finally `GameStartAnimation` after 1 s. Pressing Space during
	/// INTRO kills these tweens in `Update`.
	/// </summary>
	void Intro () {
		Room.position = new Vector3 (0, -0.41F, 28);
		
		aGranny.CrossFade("Walk", 0.1f);
		
		setGrannyColor(Color.black);
		
		
		/* And make her walk at the target */
		Granny.position = new Vector3(0, 0, 4);
		grannySfx.loop = true;
		grannySfx.Play();
		
		HOTween.To(	Granny, 
					3.3F,
					new TweenParms()
					.Prop("position", Vector3.zero)
					.OnComplete(()=> {
						/* She's there, do small greet animation, then begin to look around */
						aGranny.CrossFade("idle_01", 0.1f);
						ambientalSfx.Play();
						
						/* Turn on her spotlight */
						Spotlight.gameObject.SetActive (true);
						
						setGrannyColor(Color.white);
						
						/* Make the camera zoom in, I want to focus on granny */
						HOTween.To(Camera.main.transform, 8, 
								   new TweenParms()
						  		   .Prop("position", new Vector3(0, 0.9F, -1.81F)));
						
						/* For a second, she's going to be thinking about her life.. too lame?  Cool */
						HOTween.To(Granny, 1, new TweenParms()
						           .Prop("position", Vector3.zero)
						           .OnComplete(
									delegate() {
											grannySfx.Stop();
											grannySfx.loop = false;
											grannySfx.clip = grannySounds[1];
											ambientalSfx.clip = ambientSounds[1];
											ambientalSfx.Play();
											
											// Brings `Room` from its intro offset at z=28 back to
											// z=0 while keeping y at -0.41.
											HOTween.To (Room, 1.48F, new TweenParms()
													 .Prop ("position", Vector3.up*-0.41F)
													 .Ease (EaseType.EaseInBounce)
											         .OnComplete (delegate() {
												       /* Now she's back! */
												       aGranny.CrossFade ("GreetAndIdle", 0.8f);
												       grannySfx.PlayDelayed (0.8f);
												       ambientalSfx.clip = ambientSounds[2];
												       ambientalSfx.PlayDelayed(0.1f);
											           // Needs an active object named FloorGrid;
											           // `GameObject.Find` does not return inactive
											           // objects.
											           GameObject.Find("FloorGrid").SetActive(false);
											           HOTween.To(Room.GetChild(2), 1.4f, new TweenParms()
											     			.Prop ("localPosition", new Vector3 (-2.42f, 0.24f, 5.89f))
											           		.Delay(0.3f));
											           HOTween.To (Room.GetChild(3).transform, 1.4f, new TweenParms()
											     			.Prop ("localPosition", new Vector3 (2.42f, 0.24f, 5.89f))
											           		.Delay(0.3f)
															.OnComplete(delegate() {
									 											// Set before the delayed call, so any later reload
									 											// skips the intro.
									 											showedIntro = true;
 																				Invoke ("GameStartAnimation", 1.0f);
									 									}));
									 									   
														}));
											                                                                     
									}));
								})
					);
	}
	
	/* Game begin, lets initalize everything all at the start! */
	void GameStartAnimation () {
		// The room is marked static and combined for static batching only after the intro tweens
		// that move it and its children have ended.
		for (int i = 0; i < Room.childCount; i++)
			Room.GetChild(i).gameObject.isStatic = true;
		Room.gameObject.isStatic = true;
		StaticBatchingUtility.Combine(Room.gameObject);
		
		Camera.main.transform.position = new Vector3 (0, 0.9F, -1.81F);
		Spotlight.gameObject.SetActive(true);
		aGranny.CrossFade("run_00", 0.4f);

		grannySfx.clip = grannySounds [2];
		grannySfx.loop = true;
		grannySfx.Play();
		
		/* I'm taking the path from the editor and putting it on an array, thanks to arrays, we can change the second parameter
		   that actually sets the speed... only we want to make sure to use the same number of wayPoints... */
		Transform spline = GameObject.Find ("RunPath").transform;
		Vector3[] splinePoints = new Vector3[spline.childCount];
		for (int i = 0; i < spline.childCount; i++) {
			splinePoints[i] = spline.GetChild(i).position;
		}
		
		// A closed curved path with EaseInQuad and orientation along the path; one lap when
		// `showedIntro` is set, otherwise two.
		HOTween.To(	Granny.transform,
			spline.childCount*1.2f,
		   	new TweenParms()
			.Prop("position", new PlugVector3Path(splinePoints, EaseType.EaseInQuad, true, PathType.Curved).ClosePath().OrientToPath(true))
		   	.Loops(showedIntro ? 1 : 2, LoopType.Restart)
		   	.OnComplete(
					   delegate() {	       
										// After the lap she sits, turns 180° and moves to "center"
										// over 2 s. Meanwhile her tint fades to blue over 4 s and
										// then calls `GameStartNow`, and the health bar grows in.
										grannySfx.Stop();
										grannySfx.clip = grannySounds[3];
										grannySfx.loop = false;
										grannySfx.Play();
									
										/* She will sit, now we can start to work, lets boot our GUI, and rotate her so we are seeing her from the front. */
									aGranny.CrossFade("StopRunningAndSit", 0.3f);
									HOTween.To(	Granny.transform,
											   	2.0f,
											   	new TweenParms()
											   	.Prop ("rotation", Vector3.up*180)
											   	.Prop ("position", GameObject.Find ("center").transform.position));

									auxColor = Color.white;
									// HOTween finds `auxColor` by name through reflection, so the
									// field must keep that name and stay public.
									HOTween.To (this, 4.0f,
									            new TweenParms()
									            .Prop ("auxColor", new Color(0.375f, 0.63f, 0.95f))
									            .OnUpdate (delegate () {
														setGrannyColor (auxColor);
												})
									            .OnComplete (delegate() {
														GameStartNow ();
									}));

									healthRenderer.enabled = true;
									// The bar starts with height 0 at y=250 and reaches 0.09 at
									// y=10 over 3 s, the same values `GameStartNow` sets directly.
									healthRenderer.size.y = nValue1 = 0;
									healthRenderer.screenPosition.y = nValue2 = 250;

									HOTween.To (this, 3, new TweenParms()
									            .Prop ("nValue1", 0.09F)
									            .Prop ("nValue2", 10)
									            .OnUpdate (delegate () {
													healthRenderer.size.y = nValue1;
													healthRenderer.screenPosition.y = nValue2;
												})
									            .OnComplete (delegate () {
													  	health.SetValueCurrent(0);
														// Needs an `AudioSource` on the main camera.
														Camera.main.GetComponent<AudioSource>().Play();
									}));
								})
		           );
	}
	
	/// <summary>
	/// Sets the end state of the run animation outright, so it serves both as the normal finish and
	/// as the target of the Space skip in `Update`, when the tweens were killed midway.
	/// </summary>
	void GameStartNow() {
		health.SetValueCurrent (0);
		healthRenderer.enabled = true;
		healthRenderer.size.y = 0.09F;
		healthRenderer.screenPosition.y = 10;
		
		setGrannyColor (new Color(0.375f, 0.63f, 0.95f));
		
		// `center` plus 0.178 up; `createHealUp` and the item animations work from this seated
		// pose.
		Granny.transform.position = GameObject.Find ("center").transform.position + (Vector3.up*0.178f);
		Granny.transform.rotation = Quaternion.Euler (Vector3.up*180);
	
		aGranny.CrossFade("StaySit" , 0.1f);
		
		grannySfx.Stop();
		grannySfx.loop = false;
		
		/* With thid we start the game! */
		gameState = GameStates.PLAY;
	}
	
	/// <summary>
	/// `WorldToScreenPoint` gives pixels with y counting from the bottom, so `h - point.y` flips it
	/// to the top-down GUI space and dividing by `wr` and `hr` gives reference units. For example,
	/// h=960, hr=2 and point.y=600 give y=(960-600)/2=180.
	/// </summary>
	void createHealUp (Vector3 objPosition) {
		Vector3 point = Camera.main.WorldToScreenPoint(objPosition);
		GUI_Image guiImage = new GUI_Image("healupone", new Rect(point.x/wr, (h - point.y)/hr, 167, 46), healupImage);
		guiImages.Add(guiImage);
		
		// Rises 100 reference units relative to its start over 2 s on the elastic curve, then
		// removes itself from `guiImages`.
		HOTween.To (guiImage, 2.0F, 
		     new TweenParms()
		     .Ease(elasticCurve)
		     .Prop ("y",-100, true)
		     .OnComplete(delegate(){
				guiImages.Remove(guiImage);
		}));
		healUpSfx.Play();
	}

	/// <summary>
	/// Same as `createHealUp`, but the label is 30 units tall and rises over 4 s with the default
	/// ease.
	/// </summary>
	void createLevelUp (Vector3 objPosition) {
		Vector3 point = Camera.main.WorldToScreenPoint(objPosition);
		GUI_Image guiImage = new GUI_Image("levelupone", new Rect(point.x/wr, (h - point.y)/hr, 167, 30), levelupImage);
		guiImages.Add(guiImage);
		
		HOTween.To (guiImage, 4.0F, 
		     new TweenParms()
		     .Prop ("y",-100, true)
		     .OnComplete(delegate(){
				guiImages.Remove(guiImage);
		}));
		levelUpSfx.Play();
	}
	
    void Update() {
		// Runs every frame in every state, so the camera always aims at a point 1 unit above the
		// character.
		Camera.main.transform.LookAt(Granny.transform.position + Vector3.up);

        switch (gameState) {
		case GameStates.INTRO: 
				if (Input.GetKeyDown(KeyCode.Space)) {
					// Kills every running tween, including the intro and run chains, before
					// jumping straight to the seated PLAY state.
					HOTween.Kill();
					GameStartNow();
				}
			break;

		case GameStates.PLAY:
			break;
		}
	}

	/// <summary>
	/// Called once per turn after the button pulse. The first pass gives each used item its
	/// level-up animation, and the second gives each its heal and then raises its level, all
	/// appended to one sequence so they play one after another. An item activated this turn has
	/// `nTurn` equal to the global turn, so it doesn't heal on that turn; Family keeps its old
	/// value and can heal at level 0.
	/// </summary>
	void updateUsedItems () {
		Sequence sequence = new Sequence (new SequenceParms ()
		                                  .OnComplete (delegate() { 
											// Runs only if the sequence was played; it unlocks
											// input, starts the red flash and, on turn 6,
											// schedules `GameOver` 1 s later.
											isAnimating = false;
											timeFlashing = Time.time;

											if (nTurn == 6) {
												Invoke("GameOver",1);
											}
		}));
		
		// Health before this turn's heals, plus each heal's points below, used only for the final
		// tint.
		float healthValue = health.valueCurrent;
		for (int x = 0; x < growItems.Length; x++) {
			Item item = growItems[x];
			if (!item.isUsed)
				continue;
			
			// The OR keeps `isAnimating` true once any item has appended a tween.
			isAnimating = LevelUpAndAnimateItem (ref item, ref sequence) || isAnimating;
			
			growItems[x] = item;
		}
		
		for (int x = 0; x < growItems.Length; x++) {
			Item item = growItems[x];
			if (!item.isUsed)
				continue;
			// Gives each item at most one heal per turn.
			if (item.nTurn != nTurn) {
				item.nTurn = nTurn;
			
				// Guards the index before reading, so levels past `healthPoints.Length` or entries
				// of 0 or less never heal.
				if (item.level < item.healthPoints.Length && item.healthPoints[item.level] > 0) {
					int healPoints = item.healthPoints[item.level];
					if (HealUpAndAnimateItem (ref item, ref sequence)) {
						// The points come from the level before the animation method ran; the
						// health value is capped at 100.
						health.SetValueCurrent (Mathf.Min (health.valueCurrent + healPoints, 100));
						// `HealUpAndAnimateItem` may have changed `item.level`, for example to 9,
						// so the bounds are checked again before reading.
						if (item.level < item.healthPoints.Length) {
							healthValue += item.healthPoints[item.level];
						}
						isAnimating = true;
					}
				}
			}

			// Every used item levels up every turn, whether or not it healed.
			item.level++;
			growItems[x] = item;
		}
		
		// An empty sequence is never played, so its `OnComplete` would not fire; turn 6 then has
		// to call `GameOver` directly here.
		if (isAnimating) {
			sequence.Play();
		} else if (nTurn == 6) {
			Invoke("GameOver",1);
		}

		// Each channel is base + healthValue/100, capped at 0.8. For example, healthValue 30 gives
		// (0.675, 0.8, 0.8), since 0.93 and 1.25 are both capped.
		setGrannyColor (new Color(Mathf.Min(0.375f + healthValue/100.0f, 0.8f), Mathf.Min(0.63F + healthValue/100.0f, 0.8f), Mathf.Min(0.95F + healthValue/100.0f, 0.8f)));
	}
	
	/// <summary>
	/// Chooses a heal animation by item name and current level. It returns true only when it
	/// appended to the sequence, which lets the caller add `healthPoints`; some branches act
	/// immediately and return false.
	/// </summary>
	bool HealUpAndAnimateItem (ref Item item, ref Sequence sequence) {
		Transform tItem = item.currentModel.transform;
		
		switch (item.name) {
		// At every level, Fire squashes to 0.88 scale, spawns a heal label and snaps back to full
		// size.
		case "Fire":
			sequence.Append (HOTween.To (tItem, 1, new TweenParms()
			                             .Prop("localScale", Vector3.one*0.88F)
			                             .Ease(elasticCurve)
			                             .OnComplete(delegate() {
													createHealUp (tItem.position);
													tItem.localScale = Vector3.one;
			                             })));
			return true;
			
		case "Family":
			switch (item.level) {
			case 0:
				// The camera pose is saved while the sequence is built, so the third step returns
				// the camera to where it was before the swing.
				Vector3 POSITION = Camera.main.transform.position;
				Quaternion ROTATION =  Camera.main.transform.rotation;
				sequence.Append (HOTween.To (Camera.main.transform, 1, new TweenParms ()
				                             .Prop ("position", new Vector3 (0, 1.12F, 0.26F))
				                             .Prop ("rotation", new Vector3 (1, 177.35F, 0))
				                             .OnComplete (delegate() {
					ambientalSfx.loop = false;
					ambientalSfx.clip = ambientSounds[9];
					ambientalSfx.Play();
				})));
				sequence.Append (HOTween.To (tItem, 3, new TweenParms ()
				                             .Prop ("position", new Vector3 (-1.18F, 0.12F, 0.81F))
				                             .OnUpdate (delegate() {
					tItem.LookAt(Granny);
					Camera.main.transform.LookAt (tItem.position + Vector3.up);
				})
				                             .OnComplete (delegate() {
					// The int overload of `Random.Range(0, 5)` gives 0..4, so clips greet_00 to
					// greet_04 are needed.
					tItem.GetComponent<Animator>().CrossFade ("greet_0"+UnityEngine.Random.Range(0, 5), 0.1f);
					BillBoard.gameObject.SetActive(false);
				})));
				sequence.Append (HOTween.To (Camera.main.transform, 0.56F, new TweenParms ()
				                             .Prop ("position", POSITION)
				                             .Prop ("rotation", ROTATION)
				                             .OnComplete (delegate () {
					createHealUp (tItem.position);
				})));
				return true;
				
			// Plays and shows the label at once and returns false through the outer `break`, so no
			// `healthPoints` heal is applied.
			case 2:
				item.currentModel.GetComponent<Animator> ().CrossFade ("nod_01", 0.1f);
				createHealUp (item.currentModel.transform.position);
				break;
				
			case 3: {
				// Spawn the baby now:
				Transform grandSon1 = item.prefabs[0].transform;
				Transform grandSon2 = item.prefabs[1].transform;
				tItem.GetComponent<Animator>().CrossFade ("nod_01", 0.1f);

				sequence.Append(HOTween.To (grandSon1, 1.2F,
				      new TweenParms()
				      .Prop("rotation", Vector3.up*360, true)
				      .OnComplete(delegate() {
						grandSon1.gameObject.SetActive (false);
						grandSon2.gameObject.SetActive (true);
						grandSon2.transform.position = new Vector3 (-1.187856F, 0.1196222F, 0.8071707F);
						grandSon2.transform.LookAt (Granny);
						grandSon2.GetComponent<Animator>().Play ("idle_00");
						createLevelUp (grandSon2.transform.position);
				})));
				return true;
			}
			// Adds 5 straight to the health value, which skips the cap of 100, and returns false,
			// so no `healthPoints` heal follows.
			case 4:
				item.prefabs[2].SetActive (true);
				item.prefabs[2].animation.Play ("walk");
				health.valueCurrent += 5;
				break;
				
			// `prefabs[2]` walks in over 4 s playing its own sound, adds 5 health on arrival, then
			// turns over 2.4 s.
			case 5: {
				Transform tCat = item.prefabs[2].transform;
				
				sequence.Append(HOTween.To (tCat, 4.0F,
				            new TweenParms()
				            .OnStart (delegate() {
					tCat.GetComponent<AudioSource>().Play();
				})
				            .Prop ("position", new Vector3 (0.071F, 0.066F, -0.491F))
				            .Prop ("rotation", new Vector3 (0, 29.1F, 0))
				            .OnComplete (delegate () {
					createHealUp (tCat.position);
					health.valueCurrent += 5;
					tCat.animation.CrossFade ("butting_heads", 0.1f);
					tCat.GetComponent<AudioSource>().clip = ambientSounds[10];
					tCat.GetComponent<AudioSource>().Play();
					
				})));
				sequence.Append (HOTween.To (tCat, 2.4F, new TweenParms ()
				                             .Prop ("rotation", Vector3.up*347.6F)
				                             .OnComplete (delegate () {
					tCat.animation.CrossFade ("idle_02", 0.1f);
				})));
				return true;
			}
			}
			break;

		case "Food":
			switch (item.level) {
			case 1: {
				// Moves `prefabs[0]` to the character, then shrinks and hides it;
				// `health.valueCurrent++` adds 1 on top of the caller's heal.
				Transform tRice = item.prefabs[0].transform;
				sequence.Append (HOTween.To (tRice, 1.0F, new TweenParms ()
				                             .Prop ("position", new Vector3 (0, 0.394F, -0.385F))
				                             .Prop ("rotation", new Vector3 (0, 270, -58.29578F))
				                             .OnComplete (delegate() {
					createHealUp (tRice.position);
					aGranny.CrossFade ("EatAndSit", 0.1f);
					health.valueCurrent++;
					grannySfx.clip = grannySounds[5];
					grannySfx.Play();
				})));
				sequence.Append (HOTween.To (tRice, 0.6F, new TweenParms ()
				                             .Prop ("localScale", Vector3.zero)
				                             .OnComplete (delegate () {
					tRice.gameObject.SetActive(false);
					aGranny.CrossFade("StaySit", 0.1f);
				})));
				return true;
			}
			case 2: {
				// `prefabs[1]` needs at least 9 children: 0–5 fly one by one to the character, 7
				// and 8 are rotated and shrunk, and 6 is shrunk last.
				item.prefabs[1].SetActive (true);
				item.currentModel = item.prefabs[1];
				Transform tSushi = item.prefabs[1].transform;
				tSushi.gameObject.SetActive(true);
				sequence.Append (HOTween.To (tSushi.GetChild (7), 0.24F, new TweenParms ()
				                             .Prop ("rotation", new Vector3 (-69.3811F, -180, -180))));
				
				sequence.Append (HOTween.To (tSushi.GetChild (8), 0.24F, new TweenParms ()
				                             .Prop ("rotation", new Vector3 (-69.3811F, -180, -180))
				                             .OnComplete (delegate () {
					createHealUp (tSushi.position);
					aGranny.CrossFade ("EatAndSit", 0.1f);
					HOTween.To (tSushi, 1, new TweenParms ()
					            .Prop ("position", Vector3.up*0.4F, true));
				})));
				
				for (int i = 0; i < 6; i++) {
					Transform tSushiPiece = tSushi.GetChild (i);
					// The target is the character's position plus 1 up, taken while the sequence
					// is built; each piece's shrink runs as its own tween outside the sequence.
					sequence.Append (HOTween.To (tSushiPiece, 0.35F, new TweenParms ()
					                             .Prop ("position", Granny.position+Vector3.up)
					                             .Prop ("rotation", new Vector3 (UnityEngine.Random.Range (-3f, 3f), UnityEngine.Random.Range (40, 60), UnityEngine.Random.Range(-13, -32)))
					                             .OnComplete (delegate () {
						HOTween.To (tSushiPiece, 0.1F, new TweenParms ()
						            .Prop("localScale", Vector3.zero)
						            .OnComplete (delegate() {
							tSushiPiece.gameObject.SetActive (false);
						}));
					})));
				}
				
				sequence.Append (HOTween.To (tSushi.GetChild (7), 0.124F, new TweenParms ()
				                             .Prop ("localScale", Vector3.zero)));
				
				sequence.Append (HOTween.To (tSushi.GetChild (8), 0.124F, new TweenParms ()
				                             .Prop ("localScale", Vector3.zero)));
				
				sequence.Append (HOTween.To (tSushi.GetChild (6), 0.124F, new TweenParms ()
				                             .Prop ("localScale", Vector3.zero)
				                             .OnComplete (delegate () {
					aGranny.CrossFade("StaySit", 0.1f);
				})));
				return true;
			}
			case 3:
			case 4:
			case 5:
				// Runs only once `growItems[0]` is past level 3 and `growItems[2]` past level 2.
				if (growItems[0].level > 3 && growItems[2].level > 2) {
					// Writing 9 through `ref` means the caller's `level++` makes it 10, outside
					// cases 3–5, so this cutscene plays once.
					item.level = 9;	// do this once!!!!!!!!
					Transform tCooker = growItems[2].prefabs[1].transform;
					// Saved so the last step walks `prefabs[1]` of `growItems[2]` back to its
					// starting pose.
					Vector3 POSITION = tCooker.position;
					Quaternion ROTATION = tCooker.rotation;
					Transform tChef = growItems[0].prefabs[1].transform;
					
					sequence.Append (HOTween.To (tCooker, 4, new TweenParms ()
					                             .Prop ("position", tChef.position)
					                             .Prop ("rotation", Quaternion.LookRotation(tChef.position - tCooker.position))
					                             .OnStart (delegate () {
						tCooker.GetComponent<Animator>().CrossFade ("Walk", 0.1f);
						tCooker.GetComponent<AudioSource>().Play();
					})
					                             .OnComplete (delegate() {
						tCooker.GetComponent<Animator>().CrossFade("startCooking", 0.1f);
						grannySfx.clip = grannySounds[4];
						grannySfx.Play();
					})));
					sequence.Append (HOTween.To (tCooker, 3, new TweenParms ()
					                             .Prop ("position", Granny.position - Granny.forward/2)
					                             .OnStart (delegate () {
						tCooker.GetComponent<Animator>().CrossFade ("Walk", 0.1f);
						tCooker.GetComponent<AudioSource>().Play();
					})
					                             .OnUpdate (delegate() {
						tCooker.LookAt (Granny.position);
					})
					                             .OnComplete (delegate() {
						tCooker.GetComponent<Animator>().CrossFade ("greet_0"+UnityEngine.Random.Range (0, 5).ToString (), 0.1f);
						createHealUp (Granny.position);
						health.valueCurrent += 16;
					})));
					sequence.Append (HOTween.To (tCooker, 2, new TweenParms ()
					                             .Prop ("position", POSITION)
					                             .Prop ("rotation", ROTATION)));
					return true;
				}
				break;
			}
		break;

		case "Blanket":
			switch (item.level) {
			case 1:
				// Saves the character's pose so the last step can return her after she is lifted
				// and tilted onto the bed.
				Vector3 POSITION = Granny.position;
				Quaternion ROTATION = Granny.rotation;
				Transform blanket = item.prefabs[0].transform;
				sequence.Append (HOTween.To (blanket.renderer.material, 2.5F, new TweenParms ()
				                             .OnStart (delegate() {
					aGranny.CrossFade ("LittleNap", 0.21f);
				})
				                             .Prop ("color", Color.yellow)
				                             .Ease (EaseType.EaseInQuad)
				                             .OnComplete (delegate () {
					blanket.renderer.material.color = new Color (0.96f, 0.44f, 0.3f);
					createHealUp (blanket.position);
				})));
				sequence.Append (HOTween.To (Granny, 2, new TweenParms ()
				                             .Delay (0.2f)
				                             .Prop ("position", new Vector3 (0.026F, 0.166F, 0.498F))
				                             .Prop ("rotation", new Vector3 (7.4F, 180, 0))
				                             .OnStart (delegate () {
					grannySfx.clip = ambientSounds[8];
					grannySfx.Play();
					aGranny.CrossFade ("StaySit", 0.21f);
				})));
				sequence.Append (HOTween.To (Granny, 0.4F, new TweenParms ()
				                             .Prop ("position", POSITION)
				                             .Prop ("rotation", ROTATION)));
				
				return true;
				
			case 2:
			case 3:
			case 4:
				// IceBagBed?
				if (item.level > 2) {
					if (growItems[4].level < 1 || growItems[4].level >= 9)
						return false;
				}
				item.prefabs[1].SetActive (true);
				item.currentModel = item.prefabs[1];
				Transform tBigBed = item.prefabs[1].transform;
				// The new bed grows from scale 0 and the old one is hidden when it has fully
				// appeared.
				tBigBed.localScale = Vector3.zero;
				Transform tOldBed = item.prefabs[0].transform;

				sequence.Append (HOTween.To (tBigBed, 0.2F, new TweenParms ()
				                             .Prop ("localScale", Vector3.one)
				                             .Ease (EaseType.EaseInCubic)
				                             .OnStart (delegate () {
					createLevelUp (tBigBed.position);
					aGranny.CrossFade("LittleNap", 0.1f);
				})
							.OnComplete (delegate() {
								tOldBed.gameObject.SetActive(false);
							})));

				
				// These locals were declared in the `case 1` section; a C# switch shares one
				// scope, so they are assigned again here before use.
				POSITION = Granny.position;
				ROTATION = Granny.rotation;
				sequence.Append (HOTween.To (tBigBed.renderer.material, 2.5F, new TweenParms ()
				                             .Prop ("color", Color.yellow)
				                             .Ease (EaseType.EaseInQuad)
				                             .OnComplete (delegate () {
					tBigBed.renderer.material.color = new Color (0.96f, 0.44f, 0.3f);
					createHealUp (tBigBed.position);
				})));
				sequence.Append (HOTween.To (Granny, 2, new TweenParms ().Delay(0.2f)
											.Prop ("position", new Vector3 (0.026F, 0.166F, 0.498F))
				                             .Prop ("rotation", new Vector3 (7.4F, 180, 0))
				                             .OnStart (delegate () {
					ambientalSfx.clip = ambientSounds[8];
					ambientalSfx.Play();
					aGranny.CrossFade ("StaySit", 0.1f);
				})));
				
				// Consumes `growItems[4]` by setting it to 9; its `prefabs[1]` is parented to the
				// character, moved to a local spot 1.1441 up and then shrunk away.
				if (growItems[4].level >= 1) {
					growItems[4].level = 9;
					Transform tIceBagBed = growItems[4].prefabs[1].transform;
					tIceBagBed.parent = Granny;
					sequence.Append (HOTween.To (tIceBagBed, 2, new TweenParms()
					                             .Prop ("localPosition", Vector3.up*1.1441F)
					                             .Prop ("localRotation", Vector3.right*70)
					                             .OnStart (delegate () {
						createHealUp (tIceBagBed.position);
					})));
					sequence.Append (HOTween.To (tIceBagBed, 1, new TweenParms ()
					                             .Prop ("localScale", Vector3.zero)
					                             .Ease (EaseType.EaseInCirc)
					                             .OnComplete (delegate () {
						tIceBagBed.gameObject.SetActive (false);
					})));
				}
				
				sequence.Append (HOTween.To (Granny, 0.4F, new TweenParms ()
				                             .Prop ("position", POSITION)
				                             .Prop ("rotation", ROTATION)));
				
				return true;
			}
			break;
		case "Herb":
			switch (item.level) {
			case 2:
			case 4:
			{
				// Levels 2 and 4: the glass is parented to the right hand, held while she drinks
				// for 4 s, then returned to its saved pose and parented under "Items".
				Transform tGlass = item.prefabs[1].transform;
				Vector3 POSITION = tGlass.position;
				Quaternion ROTATION = tGlass.rotation;
				tGlass.parent = GrannyRightHand;
				sequence.Append (HOTween.To (tGlass, 1, new TweenParms()
																.Prop("localPosition", new Vector3(-0.1479865F, 0.01100333F, -0.04699654F))
																.Prop("localRotation", new Vector3(283.9475F, 336.1053F, 223.2008F))
																.Prop("localScale", Vector3.one*0.4F)
																.OnStart (delegate () {
					createHealUp (tGlass.position);
				})
																.OnComplete (delegate() {
					aGranny.CrossFade("Drink", 0.1f);
					grannySfx.clip = grannySounds[6];
					grannySfx.Play();
				})));
				
				sequence.Append (HOTween.To (tGlass, 4, new TweenParms()
																.Prop("localPosition", Vector3.zero)
																.OnComplete (delegate () {
					aGranny.CrossFade("StaySit", 0.4f);
				})));
				
				sequence.Append (HOTween.To (tGlass, 0.4F, new TweenParms()
																.Prop ("position", POSITION)
																.Prop ("rotation", ROTATION)
																.Prop ("localScale", Vector3.one)
																.OnComplete (delegate () {
					// Needs an object named Items in the scene.
					tGlass.parent = GameObject.Find("Items").transform;
			})));
				
				return true;
			}
			}
			break;

		case "Ice":
			break;
		}
		return false;
	}
	
	/// <summary>
	/// Runs before the heal pass for each used item and returns true when it appended tweens.
	/// Family, Food and Blanket do nothing here, Herb and Ice return inside their cases, and
	/// unknown names hit `default`, so only Fire reaches the level switch below.
	/// </summary>
	bool LevelUpAndAnimateItem (ref Item item, ref Sequence sequence) {
		Transform tItem = item.currentModel.transform;
		
		switch (item.name) {
		case "Fire":
			break;
			
		case "Family":
			return false;
				
		case "Food":
			return false;

		case "Blanket":
			return false;

		case "Herb":
			switch (item.level) {
			// Herb level 1: the plant moves up, `prefabs[1]` grows from 0, and the plant is
			// parented to it and fitted on top. `currentModel` becomes `prefabs[1]`, which later
			// heal steps use.
			case 1: {
				item.prefabs[1].SetActive (true);
				GameObject Glass = item.prefabs[1];
				Transform tPlant = item.prefabs[0].transform;
				
				sequence.Append (HOTween.To (tPlant, 1, new TweenParms ()
				                             .Prop ("position", new Vector3 (-0.664F, 0.79F, -0.335F))
				                             .OnStart (delegate() {
					// `tItem` was taken before `currentModel` changed, so the label appears at the
					// plant.
					createLevelUp (tItem.position);
				})));
				item.currentModel = Glass;
				Glass.transform.localScale = Vector3.zero;
				Glass.SetActive(true);
				sequence.Append (HOTween.To (Glass.transform, 1, new TweenParms().Prop("localScale", Vector3.one)
				                             .OnComplete (delegate () {
					tPlant.parent = Glass.transform;
				})));
				sequence.Append (HOTween.To (tPlant, 0.3F, new TweenParms ()
				                             .Prop ("localPosition", new Vector3(0.037F, 0.356F ,-0.026F))
				                             .Prop ("localRotation", new Vector3(-42.69177F,-157.1049F ,-10.47339F))
				                             .Prop ("localScale", Vector3.one*0.2380357F)
				                             .OnComplete (delegate () {
				})));
				
				return true;
			}
			case 3:
				createLevelUp (tItem.position);
				break;
			}
			return false;

		case "Ice":
			switch (item.level) {
			// Ice level 1: `prefabs[0]` shrinks and hides, then `prefabs[1]` appears from scale 0
			// with a bounce.
			case 1:
				Transform tIce = item.prefabs[0].transform;
				Transform tBag = item.prefabs[1].transform;
			
				sequence.Append (HOTween.To (tIce, 0.5F, new TweenParms ()
				                             .Prop ("localScale", Vector3.zero)
				                             .OnComplete (delegate () {
					tIce.gameObject.SetActive (false);
					createLevelUp (tBag.position);
					tBag.localScale = Vector3.zero;
					tBag.gameObject.SetActive (true);
				})));
			
				sequence.Append (HOTween.To (tBag, 0.4F, new TweenParms ()
				                             .Prop ("localScale", Vector3.one)
				                             .Ease (EaseType.EaseInOutBounce)));

				return true;
			}
			return false;

		default:
			return false;
		}
		
		// Fire's level-up: a yellow flash that turns on particle emitters at 1, a model swap at 3,
		// a double flash at 4 and a label only at 5.
		switch (item.level) {
		case 1:
		{
			ParticleEmitter[] fps = tItem.GetComponentsInChildren<ParticleEmitter>();
			sequence.Append (HOTween.To (tItem.renderer.material, 1, new TweenParms ()
			                             .Prop ("color", Color.yellow)
			                             .OnComplete (delegate () {
					foreach (ParticleEmitter part in fps) {
						part.emit = true;
					}
			tItem.renderer.material.color = Color.white;
		})
			                             .OnStart (delegate () {
				createLevelUp (tItem.position);
			})));
			return true;
		}
				
		case 3:
			// Swaps to `prefabs[1]`, but `tItem` still holds the old model, so the label uses its
			// position.
			item.prefabs[0].gameObject.SetActive (false);
			item.prefabs[1].gameObject.SetActive (true);
			item.currentModel = item.prefabs[1];
		createLevelUp (tItem.position);
		break;
		
		case 4:
		{
			GameObject fireplace = item.currentModel;
			ParticleEmitter[] fps = fireplace.GetComponentsInChildren<ParticleEmitter>();
			// Two `YoyoInverse` loops go to yellow and back; `OnStepComplete` fires after each
			// loop, turning the emitters on each time.
			sequence.Append (HOTween.To (fireplace.renderer.material, 1, new TweenParms ()
			                             .Prop ("color", Color.yellow)
			                             .Loops (2, LoopType.YoyoInverse)
			                             .OnStepComplete (delegate () {
					foreach (ParticleEmitter part in fps) {
						part.emit = true;
					}
			fireplace.renderer.material.color = Color.white;
		})
			                             .OnStart (delegate () {
				createLevelUp (tItem.position);
			})));
			return true;
		}
				
		case 5:
			createLevelUp (tItem.position);
			break;
		}
		
		return false;
	}

	/// <summary>
	/// Handles a button click. It counts the turn, activates the item's first prefab at level 0
	/// with a 0.5 s grow, then pulses the button; `updateUsedItems` runs when the pulse ends, and
	/// `buttonTween` blocks clicks in the meantime.
	/// </summary>
	void NextTurnActivateItem(int itemIndex) {
		HOTween.Play (true);

		nTurn++;

		Item item = growItems[itemIndex];
		// Seeds the tween source with the current width, so the pulse goes from width to width+10
		// and back.
		nValue1 = item.buttonRect.width;
		
		item.isUsed = true;
		item.buttonEnabled = false;
		item.prefabs[0].SetActive(true);
		item.currentModel = item.prefabs[0];
		// Family keeps its previous `nTurn`, so it differs from the new turn and Family heals on
		// its activation turn.
		if (!item.name.Equals ("Family"))
		item.nTurn = nTurn;
		item.level = 0;
		item.currentModel.transform.localScale = Vector3.zero;
		HOTween.To (item.currentModel.transform, 0.5f, new TweenParms ().Prop ("localScale", Vector3.one));
		growItems[itemIndex] = item;

		buttonTween = HOTween.To (this, 0.27f,new TweenParms() 
		                                        .Prop ("nValue1", nValue1+10) 
		                                        .OnUpdate(delegate() {
													// The item is read, changed and written back each
													// update because `Item` is a struct.
													Item auxItem = growItems[itemIndex];
													auxItem.buttonRect.width = nValue1;
													growItems[itemIndex] = auxItem;
		})
		                                        .Loops (2, LoopType.YoyoInverse)
		                                        .Ease(elasticCurve)
		                                        .OnStepComplete(delegate() {
													// After the first half of the pulse, the button
													// shows the shared `buttonTexture`.
													Item auxItem = growItems[itemIndex];
													auxItem.buttonTexture = buttonTexture;
													growItems[itemIndex] = auxItem;
		})
		          .OnComplete (delegate () {
						buttonTween = null;
						nValue1 = 0;
						updateUsedItems ();
		}));
	}
	
	/// <summary>
	/// Set at the start of each `OnGUI`; `wr` and `hr` scale the 840x480 layout to the screen, so
	/// 1680x960 gives 2 and 2.
	/// </summary>
	private float w, h;
	private float wr, hr;
	/// <summary>
	/// At 60 or more the game is won; otherwise the message lists each item's level. It sets END,
	/// which stops the buttons, hides the health bar and schedules a reload after 24 s of scaled
	/// time, so an ad's pause delays it.
	/// </summary>
	void GameOver() {
		if (health.valueCurrent >= 60) {
			GameResult = "Congratulations!, you healed your grandma!";
			aGranny.CrossFade("special_20", 0.1f);
			grannySfx.clip = ambientSounds[7];
			levelUpSfx.clip = ambientSounds[5];
			levelUpSfx.Play();
		} else {
			GameResult = "Granny stay sick, try again.";
			for (int i = 0; i < growItems.Length; i++) {
				GameResult += "\n"+growItems[i].name+" - level: "+growItems[i].level;
			}
			GameResult += "\nThanks For Playing, \nwait a few seconds \nfor game restart";
			aGranny.CrossFade("refuse_01", 0.1f);
			grannySfx.clip = ambientSounds[6];
		}

		grannySfx.Play();

		gameState = GameStates.END;
		health.gameObject.SetActive (false);

		// Cleared so the video listener may show one fetched ad for this result screen.
		showedAd = false;
		// Shows a ready video when the draw is 51..99, about 49%; otherwise it fetches one, which
		// may later show from the listener's "available" branch.
		if (HZVideoAd.isAvailable() && UnityEngine.Random.Range (0, 100) > 50) {
			HZVideoAd.show();
		} else {
			HZVideoAd.fetch();
		}

		Invoke ("GameReset", 24);
	}
	
	void GameReset () {
		// Reloads scene 0; the static `showedIntro` survives, so the next game skips the intro.
		Application.LoadLevel (0);	
	}
	
	/// <summary>
	/// Saved by `pauseGameForAds` and restored by `resumeGameFromAds`.
	/// </summary>
	private GameStates lastGameState;
	/// <summary>
	/// Computes the layout scale first, so `createHealUp` and `createLevelUp` use the values from
	/// the latest GUI pass.
	/// </summary>
	void OnGUI() {				
		w=Screen.width;
		h=Screen.height;
		wr = w/840.0f;
		hr = h/480.0f;

		switch (gameState) {
		case GameStates.PLAY:		
			Color guiColor = GUI.color;
			guiColor.a = 0.9f;
			
			// For 0.4 s after a turn, the buttons are red with a random alpha on each GUI call;
			// then the flag is cleared and alpha goes back to 0.9.
			if (timeFlashing > 0) {
				if ((Time.time - timeFlashing) > 0.4f)
					timeFlashing = 0;
				else
					GUI.color = new Color (0.8F, 0.2F, 0.2F, UnityEngine.Random.Range(0.4f, 0.9f));
			} else {
				GUI.color = guiColor;
			}
			
			// Items.
			for (int x = 0; x < growItems.Length; x++) {
				Item item = growItems[x];
				auxRect.Set(item.buttonRect.x*wr, item.buttonRect.y*hr, item.buttonRect.width*wr, item.buttonRect.height*hr);
				// `GUI.Button` is evaluated first, so every button is drawn each pass; the other
				// conditions only decide whether the click counts.
				if (GUI.Button(auxRect, isAnimating || timeFlashing > 0 ? buttonTexture : item.buttonTexture, nostyle) && timeFlashing == 0 && !item.isUsed && buttonTween == null && item.buttonEnabled && !isAnimating) {
					buttonSfx.Play();
					NextTurnActivateItem(x);
				}
			}
			// HealUp & LevelUp
			for (int i = 0; i < guiImages.Count; i ++) {
				GUI_Image guiImage = (GUI_Image) guiImages[i];
				auxRect.Set(guiImage.rect.x*wr, guiImage.rect.y*hr, guiImage.rect.width*wr, guiImage.rect.height*hr);
				GUI.DrawTexture (auxRect, guiImage.texture);
			}
			// Pressing A during play ends the game at once, whatever the turn.
			if (Input.GetKeyDown (KeyCode.A)) {
				GameOver();
			}
			break;

		case GameStates.END:
			// The black text sits 2 reference units right and below the yellow copy drawn after
			// it, so it appears as a shadow; the font scales with the width ratio.
			gameOverStyle.fontSize = (int)(27.0f*wr);
			auxRect.Set(w/2-218*wr, h/2+2*hr, 440*wr, 60*hr);
			gameOverStyle.normal.textColor = Color.black;
			GUI.Label(auxRect, GameResult, gameOverStyle);
			
			auxRect.Set(w/2-220*wr, h/2, 440*wr, 60*hr);
			gameOverStyle.normal.textColor = Color.yellow;
			GUI.Label(auxRect, GameResult, gameOverStyle);
			break;
		}
	}
}
