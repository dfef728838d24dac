/*
 * Checks the leaderboard and Facebook features: scores submitted at start and ranked on a book
 * page, a refused submission sent again, the Play Games sign-in choice kept across starts, the
 * social prompt scene shown once, and the Facebook button, post, invite, request and option
 * switches. Each test first sets up the service test doubles (testSetPlayer, testSubmitError),
 * then builds a scene with Room or Loader, steps the engine loop, and checks both the live data
 * and the save file. FirstSessionEarnsPoints saves points in one session and resets the loop, so
 * the following start is the one that submits them.
 */
using System.Linq;
using Prime31;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The leaderboard and Facebook.</summary>
public class SocialJobsTests : ShopAreaTest {
	static void Score(string player, string name, long general) {
		// The current player is switched before each submit, so the score is recorded under that
		// player.
		PlayGameServices.testSetPlayer(player, name);
		PlayGameServices.submitScore("general", general);
	}

	/// <summary>A first session that ends with 300 parent and 200 happiness points saved.</summary>
	void FirstSessionEarnsPoints() {
		Loader();
		var status = Data<BabyStatusData>("babyStatus");
		status.parentPoints = 300;
		status.happyPoints = 200;
		// change() is called so the points are saved before Reset ends the session; the next
		// Loader start reads them.
		status.change();
		EngineLoop.Reset();
	}

	[Fact]
	public void TheStartSubmitsTheScoresAndTheBookShowsTheRankedList() {
		// Two other players on the service.
		PlayGameServices.authenticate();
		EngineLoop.Step();
		Score("ann", "Ann", 900);
		Score("bob", "Bob", 50);
		// The local player is set and then signed out, so the start must sign in again before it
		// submits.
		PlayGameServices.testSetPlayer("me", "Me");
		PlayGameServices.signOut();
		// A first session earns points; the next start submits them.
		FirstSessionEarnsPoints();

		BookText page = null;
		SyncronizeTextWithLeaderboard[] rows = null;
		// signIn sits outside the scene. The rows switch it through enableWhenDisconnected, and
		// here it must end inactive because the player is signed in.
		GameObject error = null, signIn = new GameObject("SignIn");
		UpdaterWaiterLeaderboard waiter = null;
		var scene = Room(root => {
			Make<Leaderboard>("Board", root).scene = root.GetComponent<SwapScene>();
			page = Make<BookText>("Leaderboard", root);
			page.pageCamera = Make<Camera>("PageCamera", page.transform);
			page.page = page.gameObject.AddComponent<MeshRenderer>();
			var updater = Make<Updater>("Rows", page.transform);
			waiter = updater.gameObject.AddComponent<UpdaterWaiterLeaderboard>();
			updater.waiter = waiter;
			waiter.scene = root.GetComponent<SwapScene>();
			waiter.bookText = page;
			error = new GameObject("Error");
			error.transform.parent = page.transform;
			// A page section not shown: its Updater is on, under an object that is off.
			var friends = new GameObject("Friends");
			friends.transform.parent = page.transform;
			Make<Updater>("Rows", friends.transform);
			friends.SetActive(false);
			// Three rows for ranks 1 to 3, each with rank, name and points formatters; Row joins
			// their raw text with spaces.
			rows = Enumerable.Range(1, 3).Select(i => {
				var row = Make<SyncronizeTextWithLeaderboard>("Row" + i, updater.transform);
				row.waiter = waiter;
				row.position = i;
				row.baseColor = Color.black;
				row.highlightedColor = Color.red;
				row.enableInError = new[] { error };
				row.enableWhenDisconnected = new[] { signIn };
				row.formatters = new[] { "Rank", "Name", "Points" }.Select(n => (FontFormatterBase)Make<TextMeshPro>(n, row.transform).gameObject.AddComponent<FontFormatterTextPro>()).ToArray();
				return row;
			}).ToArray();
		});
		Assert.True(PlayGameServices.isSignedIn());

		page.updateAll(); // as the book's viewer opens
		Step(10);
		string Row(int i) { return string.Join(" ", rows[i].formatters.Select(f => f.rawText)); }
		Assert.Equal("1 Ann 900", Row(0));
		// 500 is the 300 parent points plus the 200 happiness points, which ranks between 900 and
		// 50.
		Assert.Equal("2 Me 500", Row(1));
		Assert.Equal("3 Bob 50", Row(2));
		Assert.Equal(2, scene.playGames.playerPosition);
		// Only the player's own row takes the highlighted colour.
		Assert.Equal(Color.red, rows[1].formatters[0].textColor);
		Assert.Equal(Color.black, rows[0].formatters[0].textColor);
		Assert.False(error.activeSelf);
		Assert.False(signIn.activeSelf);
		Assert.True(waiter.finished);
		Assert.True(page.updated);

		// Bob does better; the board refreshes it within a minute, the book on its next update.
		Score("bob", "Bob", 1000);
		// Score changed the current player, so it is set back to the local one.
		PlayGameServices.testSetPlayer("me", "Me");
		// 61 seconds is just past the minute the board waits before refreshing.
		EngineLoop.RunFor(61);
		// The leaderboard is keyed by rank from 1. The new 1000 beats 900 and 500, so the player
		// falls to 3.
		Assert.Equal("Bob", scene.playGames.leaderboard[1].name);
		Assert.Equal(3, scene.playGames.playerPosition);
		page.updateAll();
		Step(10);
		// The book shows the new order only after updateAll runs.
		Assert.Equal("3 Me 500", Row(2));
		NoErrors();
	}

	[Fact]
	public void TheFacebookPromptSceneIsOfferedOnceAtTheFirstStart() {
		// Two starts: the first must go to the prompt scene, and the second straight to the new
		// game because showedConnection was saved.
		for (int run = 0; run < 2; ++run) {
			EngineLoop.Reset();
			Loader();
			// Set again on each run, since Reset discards the previous scene.
			GameObject.Find(Scenes.Loader).GetComponent<SwapSceneAfterTime>().socialSceneName = "Facebook";
			SceneManager.Register("Facebook", () => Scenes.SceneRoot("Facebook"));
			StepUntil(() => MySceneManager.getCurrent() is SwapScene s && s.enabled && s.sceneName != Scenes.Loader);
			Assert.Equal(run == 0 ? "Facebook" : Scenes.NewGame, MySceneManager.getCurrent().sceneName);
			Assert.True(Saved("social")["showedConnection"].b);
		}
		NoErrors();
	}

	static bool Granted(string permission) {
		// && skips reading the token when the user is logged out.
		return Facebook.Unity.FB.IsLoggedIn && Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.Contains(permission);
	}

	[Fact]
	public void TheFacebookButtonConnectsAndDisconnectsSavesThePromptAndShowsTheLoginState() {
		FacebookSimpleAction button = null;
		Texture loggedIn = new Texture2D(1, 1), loggedOut = new Texture2D(1, 1);
		Room(root => {
			button = Make<MeshRenderer>("Facebook", root).gameObject.AddComponent<FacebookSimpleAction>();
			button.connect = button.disconnectWhenConnected = true;
			button.languages = new[] { "English" };
			button.images = new[] { loggedIn };
			button.loggedOutImages = new[] { loggedOut };
			button.defaultImage = button.loggedOutDefaultImage = new Texture2D(1, 1);
		});
		var picture = button.GetComponent<Renderer>().material;
		// Before any press, the button shows the logged-out image and no prompt has been recorded.
		Assert.Same(loggedOut, picture.mainTexture);
		Assert.False(Data<Social.SocialData>("social").showedConnection);

		// The first press connects and saves the prompt flag.
		button.ActionSelected();
		Step(3);
		Assert.True(Granted("user_friends"));
		Assert.Same(loggedIn, picture.mainTexture);
		Assert.True(Saved("social")["showedConnection"].b);

		// disconnectWhenConnected makes the second press log out.
		button.ActionSelected();
		Step();
		Assert.False(Social.instance.isConnected());
		Assert.Same(loggedOut, picture.mainTexture);
		NoErrors();
	}

	[Fact]
	public void APostEarnsACoinInvitesAndRequestsGoThroughAndOptionsSwitchTheLogin() {
		FacebookSimpleAction share = null, invite = null;
		ChangeOptions connect = null, disconnect = null;
		Room(root => {
			var swap = root.GetComponent<SwapScene>();
			share = Make<FacebookSimpleAction>("Share", root);
			share.post = true;
			share.link = "https://example.org/app";
			share.image = "https://example.org/app.png";
			share.coins = Make<TextMeshProUGUI>("Coins", root).gameObject.AddComponent<TextMonitor>();
			share.coins.startSize = 36;
			invite = Make<FacebookSimpleAction>("Invite", root);
			invite.invite = true;
			invite.link = share.link;
			invite.image = share.image;
			connect = Make<ChangeOptions>("Connect", root);
			connect.changeFacebook = connect.connectFacebook = true;
			disconnect = Make<ChangeOptions>("Disconnect", root);
			disconnect.changeFacebook = true;
			foreach (var o in new[] { connect, disconnect })
				o.scene = swap;
		});

		share.ActionSelected();
		Step(5);
		// A post earns one coin, which is saved as winCoins.
		Assert.Equal(1, Data<ObjectsData>("objects").winCoins);
		Assert.Equal(1, (int)Saved("objects")["winCoins"].n);
		Assert.True(Saved("social")["showedConnection"].b);

		disconnect.SendMessage("ActionSelected");
		Assert.False(Social.instance.isConnected());
		invite.ActionSelected(); // logs in with the friends permission first
		Step(5);
		Assert.True(Granted("user_friends"));
		bool requested = false;
		// The result callback is the only thing that sets requested.
		Social.instance.appRequest("Come", "Play with my baby", result: r => requested = r);
		Step(3);
		Assert.True(requested);

		// An option with changeFacebook but without connectFacebook logs out; connectFacebook logs
		// back in with the friends permission.
		disconnect.SendMessage("ActionSelected");
		Assert.False(Social.instance.isConnected());
		connect.SendMessage("ActionSelected");
		Step(3);
		Assert.True(Granted("user_friends"));
		NoErrors();
	}

	[Fact]
	public void ScoresTheServiceRefusedAreSentAgainOnItsNextTry() {
		PlayGameServices.testSetPlayer("me", "Me");
		FirstSessionEarnsPoints();
		// While this error is set, the start's submission fails.
		PlayGameServices.testSubmitError = "network error";
		var scene = Room(root => Make<Leaderboard>("Board", root).scene = root.GetComponent<SwapScene>());
		Step(10);
		PlayGameServices.testSubmitError = null;
		// With the error cleared, the retry within the following minute succeeds, and the player's
		// score is ranked 1 as the only one submitted here.
		EngineLoop.RunFor(61);
		Assert.Equal("Me", scene.playGames.leaderboard[1].name);
		Assert.Equal(1, scene.playGames.playerPosition);
		NoErrors();
	}

	[Fact]
	public void ANewInstallSignsInToPlayGamesAndALaterStartKeepsTheChoiceNotTo() {
		Loader();
		var choice = Data<PlayGames.PlayGamesData>("playGames");
		// A new install starts with connected set and is signed in within five steps.
		Assert.True(choice.connected);
		Step(5);
		Assert.True(PlayGameServices.isSignedIn());
		// The choice is saved and the player signed out, so the next start must honour it and stay
		// signed out.
		choice.connected = false;
		choice.change();
		EngineLoop.Reset();
		PlayGameServices.signOut();
		Loader();
		Step(5);
		Assert.False(Data<PlayGames.PlayGamesData>("playGames").connected);
		Assert.False(PlayGameServices.isSignedIn());
		NoErrors();
	}
}
