/*
 * Builds scenes with Program.BuildScene, drives frames through Program.Act or the stub engine
 * directly, and checks positions, velocities, panel texts and the captured console. Console output
 * goes to a StringWriter so Logged can count lines such as sound names, which the stub AudioSource
 * prints. Parallel runs are turned off because the engine, the level list and the Instance fields
 * are static and shared. LevelsInfo's open levels also survive a rebuild, since Engine.Clear
 * leaves them alone.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	private StringWriter _log = new StringWriter();

	private static GameManagerScript Manager => GameManagerScript.Instance;

	private static Vector3 Hero => CharacterScript.Instance.transform.position;

	private static Vector2 HeroVelocity => CharacterScript.Instance.rigidbody2D.velocity;

	private static int Lit => CoinsIndicatorScript.Instance.CoinsImg.Count(i => i.enabled);

	private static bool Over => GameMenu.Instance.state == GameMenu.State.Complete;

	/// <summary>
	/// Win(2) expands to 30 right 29 tap 186 right 29 tap 60: 61 frames up to the first tap, 217
	/// for each further run, then 60 idle frames.
	/// </summary>
	private static string Win(int checkpoints) => "30 right 29 tap" + string.Concat(Enumerable.Repeat(" 186 right 29 tap", checkpoints - 1)) + " 60";

	/// <summary>
	/// The console is redirected before the build, so output from the very first frame is caught;
	/// the log is not cleared between Plays in one test.
	/// </summary>
	private void Play(string level, string actions = "")
	{
		Console.SetOut(_log);
		Program.BuildScene(level);
		Act(actions);
	}

	private static void Act(string actions)
	{
		foreach (string action in actions.Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			Program.Act(action);
		}
	}

	/// <summary>
	/// Gives up silently after 3600 frames, so callers assert the outcome afterwards.
	/// </summary>
	private static void Until(Func<bool> done)
	{
		for (int i = 0; i < 3600 && !done(); i++)
		{
			Program.Act("1");
		}
	}

	private int Logged(string line) => _log.ToString().Split(Environment.NewLine).Count(l => l == line);

	/// <summary>
	/// Only objects active in the hierarchy, which leaves out the templates under the inactive
	/// Prefabs object.
	/// </summary>
	private static GameObject[] Named(string name) => GameObject._all.Where(g => g.name == name && g.activeInHierarchy).ToArray();

	private static float[] Parts() => Named("LevelPart").Select(p => p.transform.position.x).ToArray();

	[Fact]
	public void LevelHasOnePartMoreThanItsNumberLaidFlushAndTheHeroRunsAtSix()
	{
		Play("2", "30");
		Assert.Equal(new[] { 4f, 28f, 52f }, Parts());
		// Physics steps before Update in Engine.Frame, so the first frame moves nothing: 29 frames
		// at 6/60 give 2.9.
		Assert.Equal(2.9f, Hero.x, 3);
		Assert.Equal(6f, HeroVelocity.x);
	}

	[Fact]
	public void CameraKeepsTheHeroLeftOfCentre()
	{
		Play("1", "2");
		Assert.Equal(7.8f, Camera.main.rigidbody2D.velocity.x, 3);
		Play("1", "80");
		Assert.Equal(4.2f, Camera.main.rigidbody2D.velocity.x, 3);
		Play("1", "30 right 29 tap 150");
		Assert.Equal(6f, Camera.main.rigidbody2D.velocity.x, 3);
		// The camera is expected to sit 3.2 to the right of the hero, within 0.1.
		Assert.InRange(Camera.main.transform.position.x - 3.2f - Hero.x, -0.1f, 0.1f);
	}

	[Fact]
	public void TapJumpsOnceMoreInTheAirAndLandingResetsTheCount()
	{
		Play("1", "tap 5 tap 5 tap");
		// Of the three taps, only the ground jump and one air jump play JumpSnd.
		Assert.Equal(2, Logged("JumpSnd"));
		Assert.True(Hero.y > 0.5f);
		Act("60 tap");
		Assert.Equal(3, Logged("JumpSnd"));
	}

	[Theory]
	[InlineData("right", 12f, 0f, 0f)]
	[InlineData("up", 6f, 6f, 0f)]
	[InlineData("down", 6f, -6f, 1f)]
	[InlineData("left", 0f, 0f, 1f)]
	public void SwipeDashesForOneCoin(string swipe, float x, float y, float gravityScale)
	{
		Play("1", swipe);
		Assert.Equal(new Vector2(x, y), HeroVelocity);
		Assert.Equal(gravityScale, CharacterScript.Instance.rigidbody2D.gravityScale);
		Assert.Equal(1, Logged("DashSnd"));
		Assert.Equal(4, Lit);
	}

	[Fact]
	public void DashRules()
	{
		Play("1", "tap left");
		Assert.Equal(0, Logged("DashSnd"));
		Play("1", "right up 10 down");
		Assert.Equal(2, Logged("DashSnd"));
		Play("1", "up 10 up 10 up 10 up 10 up 10 up");
		// The log keeps earlier Plays of this test: 2 were counted before, so this run adds 5
		// dashes, its sixth up adds none, and Lit ends at 0.
		Assert.Equal(7, Logged("DashSnd"));
		Assert.Equal(0, Lit);
		Play("1");
		// Set straight on the stub Input: a diagonal delta of 10 and 10 still gives a right dash.
		Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(10f, 10f) } };
		Engine.Frame();
		Assert.Equal(12f, HeroVelocity.x);
	}

	[Fact]
	public void IndicatorLightsOneImagePerCoinUpToFive()
	{
		Play("1", "1");
		Assert.Equal(5, Lit);
		Play("1", "40");
		Assert.Equal(5, Lit);
		Assert.Equal("x 3", Manager.CoinsText.text);
	}

	[Fact]
	public void CollectedCoinFliesToTheIndicatorShrinksAndGoes()
	{
		Play("1", "right");
		GameObject coin = Named("Coin")[0];
		Act("20");
		Assert.Equal(3, Logged("CoinsSnd"));
		Assert.Equal(5, Lit);
		Assert.Equal("x 3", Manager.CoinsText.text);
		Assert.True(coin && coin.transform.position.y > 0.5f && coin.transform.localScale.x < 1f);
		Act("40");
		Assert.False(coin);
	}

	[Fact]
	public void BlockStopsTheHeroUnlessADashBreaksIt()
	{
		Play("1", "60");
		GameObject block = Named("Block")[0];
		// The template block sits at 2 in a part at 4, so its left face is at 6 - 0.5 = 5.5, and
		// the hero's 1-wide box stops with its centre at 5.
		Assert.Equal(5f, Hero.x, 3);
		Assert.False(block.collider2D.isTrigger);
		Act("right 1");
		Assert.Equal(1, Logged("BlockSnd"));
		Assert.False(block);
	}

	[Fact]
	public void CheckpointLightsOnceAndBecomesTheRespawnPoint()
	{
		Play("1", "30 right 29 tap 60");
		Assert.Equal(1, Logged("CheckSnd"));
		Assert.Equal("Activate", Named("Checkpoint")[0].GetComponent<Animator>().clip);
		Until(() => Over);
		Assert.Equal(1, Logged("CheckSnd"));
		Assert.Equal("x 1", Manager.GameoverPanel.CheckpointsText.text);
	}

	[Fact]
	public void DeathZoneCostsALifeAndLaysAllAnewAtTheLastCheckpoint()
	{
		Play("1", "30 right 29 tap 186 right 29 down 5");
		Assert.Equal(4, Lit);
		Until(() => Manager.LivesText.text == "x 2");
		Assert.Equal(1, Logged("DeathSnd"));
		// Respawn is at the first part's checkpoint, 4 + 10 = 14.
		Assert.Equal(14f, Hero.x, 3);
		Assert.Equal(3.5f, Hero.y, 3);
		Assert.Equal(5, Lit);
		Assert.Equal(14.2f, Camera.main.transform.position.x, 3);
		Transform[] backs = Named("Back").Select(b => b.transform).ToArray();
		Assert.Equal(32f, backs[1].position.x - backs[0].position.x, 3);
	}

	[Fact]
	public void TriggerDeathZoneKillsWithoutTheDeathSound()
	{
		Play("1", "1");
		foreach (GameObject death in Named("Death"))
		{
			death.collider2D.isTrigger = true;
		}
		Act("30 right");
		Until(() => Manager.LivesText.text == "x 2");
		Assert.Equal("x 2", Manager.LivesText.text);
		Assert.Equal(0, Logged("DeathSnd"));
		// With no checkpoint lit, the respawn point is the origin.
		Assert.Equal(new Vector3(0f, 0f, 0f), Hero);
	}

	[Fact]
	public void LastLifeEndsTheGameLost()
	{
		Play("1", "1");
		Until(() => Over);
		GameoverPanelScript panel = Manager.GameoverPanel;
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal("Lose", panel.GetComponent<Animator>().clip);
		Assert.Equal(new[] { "Game over", "x 0", "x 3", "x 3" }, new[] { panel.ResultText.text, panel.CheckpointsText.text, panel.CoinsText.text, panel.DeathsText.text });
		Assert.Matches("^0:0[0-9]$", panel.TimeText.text);
		Assert.False(GameMenu.Instance.gamePanel.activeSelf || GameMenu.Instance.pausePanel.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1, Logged("Ad: interstitial requested (stand-in, no ad shown)"));
		// A timeScale of 0 makes the stub deltaTime 0, so the two frames after game over leave the
		// hero where it was.
		Vector3 hero = Hero;
		Act("2");
		Assert.Equal("x 0", Manager.LivesText.text);
		Assert.Equal(hero, Hero);
	}

	[Fact]
	public void LightingEveryCheckpointWinsAndOpensTheNextLevelButNoneAfterTheLast()
	{
		Play("1", Win(2));
		Assert.True(Over);
		Assert.Equal("Level complete", Manager.GameoverPanel.ResultText.text);
		Assert.True(LevelsInfo.IsOpen(2));
		// Level 3 has four parts and needs Win(4); no level opens past it.
		Play(LevelsInfo.LevelsCount.ToString(), Win(LevelsInfo.LevelsCount + 1));
		Assert.Equal("Level complete", Manager.GameoverPanel.ResultText.text);
		Assert.False(LevelsInfo.IsOpen(LevelsInfo.LevelsCount + 1));
	}

	[Fact]
	public void InfinitePlayKeepsThreePartsAndIsNeverWon()
	{
		Play("infinite", "1");
		Assert.Equal(new[] { 4f, 28f, 52f }, Parts());
		Play("infinite", Win(4));
		// Still three parts, moved on by 72, which is three widths of 24.
		Assert.Equal(new[] { 76f, 100f, 124f }, Parts());
		Assert.False(Over);
		Until(() => Over);
		Assert.Equal("Game over", Manager.GameoverPanel.ResultText.text);
	}

	[Fact]
	public void BackgroundCoversTheViewMovesAgainstTheCameraAndLeapfrogs()
	{
		Play("1", "2");
		Transform[] backs = Named("Back").Select(b => b.transform).ToArray();
		Assert.Equal(new Vector3(32f, 10f, 1f), backs[0].localScale);
		// Matches the Speed of 0.2 set in BuildScene, moving against the camera's x.
		Assert.Equal(-0.2f * Camera.main.transform.position.x, backs[0].position.x, 3);
		Assert.Equal(32f, backs[1].position.x - backs[0].position.x, 3);
		Act(Win(2));
		// After the run the pair has swapped order, so the difference is now taken the other way
		// round.
		Assert.Equal(31.99f, backs[0].position.x - backs[1].position.x, 3);
	}

	[Fact]
	public void LeftShiftSavesAScreenshotInThePersistentDataFolder()
	{
		// The folder lasts between runs, so only the file added by this test is counted.
		int before = Directory.GetFiles(Application.persistentDataPath, "screen*.png").Length;
		Play("1", "shot");
		Assert.Equal(1, Logged("Screen"));
		Assert.Equal(before + 1, Directory.GetFiles(Application.persistentDataPath, "screen*.png").Length);
	}

	[Fact]
	public void UnknownWordPrintsTheUsage()
	{
		Assert.NotEqual(0, Program.Main(new[] { "1", "jump" }));
	}
}
