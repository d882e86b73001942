// Starts Granny Grow Sick as Unity would: loads level 0 on the stand-in engine and steps frames at 60 a
// simulated second, passing the player's input and printing what the player sees. The README tells the arguments.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program {
	public const float frameTime = 1 / 60f;

	public static void Main(string[] args) {
		Play(args, Console.Out);
	}

	// An item's name clicks its button each frame until the game takes the pick; "space" presses that key at once,
	// "a" once the game is in PLAY. Stops when the input is used up and the state has not changed for 60 seconds.
	public static void Play(IEnumerable<string> input, TextWriter output) {
		Queue<string> moves = new Queue<string>(input);
		GrannyGrowSick game = null;
		GrannyGrowSick.GameStates state = GrannyGrowSick.GameStates.INTRO;
		float clock = 0, lastChange = 0;
		int turn = 0, heals = 0, levelUps = 0;
		bool healthShown = true;
		string label = "";

		void Print(string text) {
			output.WriteLine($"{clock,6:0.0}s  {text}");
		}
		void ShowHealth() {
			if (!healthShown) Print("health after turn " + turn + ": " + game.health.valueCurrent);
			healthShown = true;
		}
		int ShowImages(Texture image, int before, string text) {
			int now = Host.textures.FindAll(texture => texture == image).Count;
			for (int i = before; i < now; i++) Print(text);
			return now;
		}

		Host.RegisterLevel(0, Level0.Build);
		Application.LoadLevel(0);
		while (clock < 600 && (moves.Count > 0 || clock - lastChange < 60)) {
			if (game != Level0.granny) {
				game = Level0.granny;
				turn = 0;
				Print("level 0 loaded, state " + (state = game.gameState));
			}
			string move = moves.Count > 0 ? moves.Peek() : null;
			bool isItem = move != null && move != "space" && move != "a", wasUsed = isItem && Item(move).isUsed;
			if (move == "space" || (move == "a" && game.gameState == GrannyGrowSick.GameStates.PLAY)) {
				Host.PressKey(move == "a" ? KeyCode.A : KeyCode.Space);
				moves.Dequeue();
			}
			if (isItem) ClickItem(move);
			Host.Step(frameTime);
			clock += frameTime;

			if (game.gameState != state) {
				lastChange = clock;
				if ((state = game.gameState) == GrannyGrowSick.GameStates.END) ShowHealth();
				Print("state " + state);
			}
			if (isItem && !wasUsed && Item(move).isUsed) {
				ShowHealth();
				moves.Dequeue();
				Print("pick " + ++turn + ": " + move);
				healthShown = false;
			}
			heals = ShowImages(game.healupImage, heals, "heal-up image");
			levelUps = ShowImages(game.levelupImage, levelUps, "level-up image");
			string shown = Host.labels.Count > 0 ? Host.labels[0] : "";
			if (shown != label && shown != "") Print(shown.Replace("\n", "\n         "));
			label = shown;
		}
		ShowHealth();
	}

	// Clicks the middle of the item's button; the screen is 840 x 480, as the buttons' rects are.
	public static void ClickItem(string name) {
		Rect button = Item(name).buttonRect;
		Host.Click(button.x + button.width / 2, button.y + button.height / 2);
	}

	static GrannyGrowSick.Item Item(string name) {
		return Array.Find(Level0.granny.growItems, item => item.name == name);
	}
}
