// One short test for each thing the game does, then the rules they rest on. Each starts from a fresh load
// of the example's level 0 and gives input as the example does; the engine's and the game's state is static, so
// the tests of this one class run one at a time.
using System;
using System.IO;
using System.Reflection;
using Holoville.HOTween;
using UnityEngine;
using Xunit;
using States = GrannyGrowSick.GameStates;

public class GameTests {
	/// <summary>
	/// Read anew on each use, so it follows whatever Level0.granny holds after the latest load
	/// rather than an instance taken earlier.
	/// </summary>
	static GrannyGrowSick game { get { return Level0.granny; } }

	// As at the program's start: no tweens, time running, the intro shown before or not.
	static void Reset(bool introShown) {
		HOTween.Kill();
		// A test that shows an ad leaves this at 0. Host.Step multiplies each frame's time by it,
		// so a leftover 0 would stop Time.time in every later test.
		Time.timeScale = 1;
		AudioListener.pause = false;
		// The flag is private and static, so it outlives level loads and can only be set by
		// reflection; the null target is how a static field is set.
		typeof(GrannyGrowSick).GetField("showedIntro", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, introShown);
	}

	static void Load(bool introShown) {
		Reset(introShown);
		// Host.levels is static and LoadLevel looks the level up by index, so registering again on
		// each load just overwrites the same entry.
		Host.RegisterLevel(0, Level0.Build);
		Application.LoadLevel(0);
	}

	// The example loads level 0 itself.
	static string Play(params string[] input) {
		// No Load here: Program.Play registers and loads level 0 itself.
		Reset(false);
		StringWriter output = new StringWriter();
		Program.Play(input, output);
		return output.ToString();
	}

	// The simulated times of the lines that hold the text.
	static float[] Times(string output, string text) {
		// Each line starts with the clock padded to six characters and then "s", as in "  12.3s
		// pick 1: Fire". Trimming and cutting at the first 's' leaves "12.3".
		return Array.ConvertAll(Array.FindAll(output.Split('\n'), line => line.Contains(text)), line => float.Parse(line.Trim().Split('s')[0]));
	}

	static void StepUntil(Func<bool> done) {
		// At most 3600 frames, which is 60 simulated seconds. The assert below then fails the test
		// instead of letting it loop forever when the condition never comes true.
		for (int frame = 0; frame < 60 * 60 && !done(); frame++)
			Host.Step(Program.frameTime);
		Assert.True(done());
	}

	static void StepFor(float seconds) {
		// Time is added up one frame at a time, so one second is about 60 frames.
		for (float time = 0; time < seconds; time += Program.frameTime)
			Host.Step(Program.frameTime);
	}

	static void StartPlay() {
		Load(true);
		StepUntil(() => game.gameState == States.PLAY);
	}

	// Clicks the item's button each frame until the game takes the pick, and lets that turn resolve.
	static void Pick(params string[] names) {
		foreach (string name in names) {
			StepUntil(() => {
				// Host.Step consumes the pending click, so a click lasts one frame and must be set
				// again before every frame. The final check in StepUntil sets one more click,
				// which the first frame of StepFor consumes.
				Program.ClickItem(name);
				return Item(name).isUsed;
			});
			StepFor(1);
		}
	}

	static GrannyGrowSick.Item Item(string name) {
		return Array.Find(game.growItems, item => item.name == name);
	}

	[Fact]
	public void IntroPlaysFromTheFirstLoadToPlay() {
		Load(false);
		// Start runs only inside Host.Step, for behaviours not yet started, so the level is not
		// set up until this frame.
		Host.Step(Program.frameTime);
		Assert.StartsWith("bg", game.BillBoard.renderer.material.mainTexture.name);
		Assert.NotNull(GameObject.Find("FloorGrid"));
		Assert.Null(GameObject.Find("Spotlight"));
		float start = Time.time;
		StepUntil(() => game.gameState == States.PLAY);
		Assert.True(Time.time - start > 15);
		Assert.Null(GameObject.Find("FloorGrid"));
		Assert.NotNull(GameObject.Find("Spotlight"));
		Assert.True(game.healthRenderer.enabled);
		Assert.Equal(0.09f, game.healthRenderer.size.y);
		Assert.Equal("StaySit", game.Granny.GetComponent<Animator>().state);
	}

	[Fact]
	public void SpaceInTheIntroStartsPlayAtOnce() {
		Load(false);
		Host.Step(Program.frameTime);
		Host.PressKey(KeyCode.Space);
		// The key queued by PressKey counts as down only during this frame.
		Host.Step(Program.frameTime);
		Assert.Equal(States.PLAY, game.gameState);
		StepFor(2);
		Assert.Equal(GameObject.Find("center").transform.position + Vector3.up * 0.178f, game.Granny.position);
	}

	[Fact]
	public void APickTakesTheItemAndIgnoresClicksWhileAnimatingOrOnAUsedItem() {
		StartPlay();
		Program.ClickItem("Fire");
		Host.Step(Program.frameTime);
		Assert.True(Item("Fire").isUsed);
		Assert.False(Item("Fire").buttonEnabled);
		Assert.NotNull(GameObject.Find("Fire"));
		StepFor(2);
		Program.ClickItem("Food");
		Host.Step(Program.frameTime);
		Assert.True(Item("Food").isUsed);
		StepFor(0.7f);
		Program.ClickItem("Herb");
		Host.Step(Program.frameTime);
		// Food was taken 0.7 seconds earlier, and this click must not be taken.
		Assert.False(Item("Herb").isUsed);
		StepFor(5);
		// Fire is already used, so this click must not start a new pick.
		Program.ClickItem("Fire");
		StepFor(5);
		Assert.Equal(2, Item("Fire").level);
	}

	[Fact]
	public void EachTurnLevelsUpAndHealsTheUsedItems() {
		string output = Play("Fire", "Food", "Family");
		Assert.Contains("health after turn 1: 0", output);
		Assert.Contains("health after turn 2: 5", output);
		Assert.Contains("health after turn 3: 27", output);
		Assert.Equal(4, Times(output, "heal-up image").Length);
		Assert.Single(Times(output, "level-up image"));
	}

	[Fact]
	public void TheSixthTurnEndsOnTheWinOrTheLoseScreen() {
		string won = Play("Fire", "Food", "Family", "Blanket", "Ice", "Herb");
		Assert.Contains("Congratulations!, you healed your grandma!", won);
		Assert.Contains("health after turn 6: 94", won);
		string lost = Play("Ice", "Herb", "Blanket", "Food", "Family", "Fire");
		Assert.Contains("Granny stay sick, try again.", lost);
		Assert.Contains("Fire - level: 1", lost);
		Assert.Contains("Herb - level: 5", lost);
		Assert.Contains("Granny stay sick, try again.", Play("Blanket", "Food", "Herb", "Ice", "Family", "Fire"));
	}

	[Fact]
	public void AInPlayEndsTheGame() {
		StartPlay();
		Host.PressKey(KeyCode.A);
		Host.Step(Program.frameTime);
		Assert.Equal(States.END, game.gameState);
		Host.Step(Program.frameTime);
		Assert.StartsWith("Granny stay sick, try again.\nFire - level: 0", Host.labels[0]);
		Assert.Null(GameObject.Find("HealthBar"));
	}

	[Fact]
	public void AnAdPausesTheGameUntilItHides() {
		StartPlay();
		HZVideoAd.displayListener("show", "");
		// The state is sent twice, and the single hide below must still bring back both time and
		// sound.
		HZVideoAd.displayListener("show", "");
		Assert.Equal(States.SHOWING_AD, game.gameState);
		Assert.Equal(0, Time.timeScale);
		Assert.True(AudioListener.pause);
		Program.ClickItem("Fire");
		// With timeScale at 0, this frame adds no time, yet OnGUI still runs and sees the click.
		Host.Step(Program.frameTime);
		Assert.False(Item("Fire").isUsed);
		HZVideoAd.displayListener("hide", "");
		Assert.Equal(States.PLAY, game.gameState);
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
	}

	[Fact]
	public void TheGameRestartsWithoutTheIntro24SecondsAfterTheEnd() {
		string output = Play("a");
		// Index 1 is the second load, the restart after the end.
		float end = Times(output, "state END")[0], loaded = Times(output, "level 0 loaded")[1];
		// The range allows a few frames of stepping on top of the 24 seconds.
		Assert.InRange(loaded - end, 24, 24.1f);
		// The intro took more than 15 seconds in the first test, so reaching PLAY within 10
		// seconds shows it was skipped.
		Assert.InRange(Times(output, "state PLAY")[1] - loaded, 0, 10);
		Assert.NotNull(GameObject.Find("FloorGrid"));
	}

	[Fact]
	public void FoodIsCookedOnlyWithFireAboveLevel3AndFamilyAbove2() {
		StartPlay();
		Pick("Food", "Family", "Herb", "Ice", "Blanket", "Fire");
		// Fire and Family come after Food here and before it below, which is the only difference
		// between the two runs.
		Assert.Equal(6, Item("Food").level);
		StartPlay();
		Pick("Fire", "Family", "Food", "Herb", "Ice", "Blanket");
		Assert.Equal(10, Item("Food").level);
	}

	[Fact]
	public void TheBlanketTurnUsesTheIceBagOnlyOnceTheIceIsABag() {
		StartPlay();
		Pick("Blanket", "Fire", "Food", "Herb");
		Transform iceBag = Item("Ice").prefabs[1].transform;
		Assert.Same(GameObject.Find("Items").transform, iceBag.parent);
		StartPlay();
		Pick("Ice", "Blanket", "Fire", "Food");
		iceBag = Item("Ice").prefabs[1].transform;
		Assert.Equal(10, Item("Ice").level);
		// Ten more simulated seconds pass before the bag's parent is checked.
		StepFor(10);
		Assert.Same(game.Granny, iceBag.parent);
		Assert.Null(GameObject.Find("IceBag"));
	}
}
