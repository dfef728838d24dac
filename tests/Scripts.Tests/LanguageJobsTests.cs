/*
 * Boots the loader scene with English and Italian texts, then checks language switching, text
 * formatting with parameters, weekly reminders, a branch common to every language and slow text
 * reveal. Settled builds the loader, adds the Italian entry and the shared keys, and lets a caller
 * add English texts. It then steps until the next scene is running. Each test builds its own
 * objects in that scene with EngineLoop.Build, then checks text meshes, scheduled notifications or
 * the save file. Settled sets the shared selector field, and tests read it afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Switch language, localised text with parameters, reminders: the loader's
/// languages (English and Italian texts) and objects of the scene it goes on to.</summary>
public class LanguageJobsTests : GameTest {
	LanguageSelector selector;

	static T Make<T>(Transform parent, string name) where T : Component {
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The key is both the object's name and its propertyName, and value is the text for that
	/// branch.
	/// </summary>
	static InternationalizationValue Text(InternationalizationBase node, string key, string value) {
		var text = Make<InternationalizationValue>(node.transform, key);
		text.propertyName = key;
		text.propertyValue = value;
		return text;
	}

	/// <summary>The loader with an Italian entry beside the English one, gone on to its next scene.</summary>
	SwapScene Settled(Action<InternationalizationBase> moreEnglish = null) {
		Scenes.Register();
		EngineLoop.Build(Scenes.BuildLoader);
		// GameObject.Find returns null when no object has that name, and GetComponent on null
		// throws, so the loader must contain an Internationalization object.
		selector = GameObject.Find("Internationalization").GetComponent<LanguageSelector>();
		var english = selector.GetComponent<LanguageEntry>().branch;
		var italian = selector.gameObject.AddComponent<LanguageEntry>();
		italian.language = Make<Language>(selector.transform, "Italiano");
		italian.language.lang = SystemLanguage.Italian.ToString();
		italian.branch = Make<InternationalizationNode>(selector.transform, "Testi");
		// Each key gets an English and an Italian value, so either language resolves the same
		// three keys.
		foreach (var (key, en, it) in new[] { ("hello", "Hello", "Ciao"), ("title", "Come back", "Torna"), ("text", "Your baby waits", "Il bimbo aspetta") }) {
			Text(english, key, en);
			Text(italian.branch, key, it);
		}
		// Extra English texts go in before the loader is stepped, so they exist when it moves on.
		if (moreEnglish != null)
			moreEnglish(english);
		// Waits until the current scene is the new game and enabled, so tests build into a running
		// scene.
		StepUntil(() => MySceneManager.getCurrent() != null && MySceneManager.getCurrent().sceneName == Scenes.NewGame && MySceneManager.getCurrent().enabled);
		return MySceneManager.getCurrent();
	}

	static AddDailyNotification Reminders(GameObject go) {
		var reminders = go.AddComponent<AddDailyNotification>();
		// 72000 seconds; the reminder test expects each one to fire at 20:00 local time.
		reminders.seconds = 20 * 3600;
		reminders.id = 5;
		reminders.titles = new[] { "title" };
		reminders.texts = new[] { "text" };
		return reminders;
	}

	static System.Collections.Generic.IReadOnlyList<UTNotifications.ScheduledNotification> Scheduled {
		get { return UTNotifications.Manager.Instance.ScheduledNotifications; }
	}

	[Fact]
	public void SelectingALanguageSavesItRefreshesTheTextsAndReschedulesTheReminders() {
		var scene = Settled();
		TextMesh label = null;
		SelectLanguage choice = null;
		EngineLoop.Build(() => {
			var menu = new GameObject("Options");
			menu.transform.parent = scene.transform;
			Reminders(menu);
			label = Make<TextMesh>(menu.transform, "Label");
			label.gameObject.AddComponent<SyncronizeOverText>().baseString = "hello";
			choice = Make<MeshRenderer>(menu.transform, "Italiano").gameObject.AddComponent<SelectLanguage>();
			choice.language = "Italian";
		});
		Step(3);
		Assert.Equal("Hello", label.text);
		Assert.False(choice.GetComponent<SelectableText>().activated);
		// Seven reminders, one per day of the week, each titled through the title key in the
		// current language.
		Assert.Equal(7, Scheduled.Count);
		Assert.All(Scheduled, n => Assert.Equal("Come back", n.ContentTitle));

		choice.SendMessage("ActionSelected");
		Assert.Equal("Italian", selector.currentLanguage().lang);
		Assert.Equal("Ciao", label.text);
		Assert.Equal(7, Scheduled.Count);
		Assert.All(Scheduled, n => Assert.Equal("Torna", n.ContentTitle));
		Assert.All(Scheduled, n => Assert.Equal("Il bimbo aspetta", n.ContentText));
		// The save file is decoded through Data.getData before parsing, and the language sits
		// under language.language.
		var saved = new JSONObject(Data.getData(File.ReadAllText(Path.Combine(folder, "save0"))));
		Assert.Equal("Italian", saved["language"]["language"].str);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ATextKeyIsFilledWithItsParametersAndFormattedOntoItsTextMesh() {
		InternationalizationNamedParameter price = null;
		var scene = Settled(english => {
			var line = Text(english, "points_line", "{0} points, {1} <image 2/>");
			var points = line.gameObject.AddComponent<InternationalizationStringParameterFromBabyStatus>();
			points.entry = BabyStatusData.Entry.ParentPoints;
			price = line.gameObject.AddComponent<InternationalizationNamedParameter>();
			price.parameterName = "store_price";
			line.parameters = new InternationalizationStringParameter[] { points, price };
		});
		var status = scene.data["babyStatus"].data as BabyStatusData;
		status.parentPoints = 12;
		// The instance setupValue fills the parameter before the label exists; the static overload
		// later changes it by name.
		price.setupValue("0.99 EUR");
		Updater updater = null;
		TextMesh label = null;
		EngineLoop.Build(() => {
			updater = Make<Updater>(scene.transform, "Panel");
			label = Make<TextMesh>(updater.transform, "Label");
			label.fontSize = 40;
			label.GetComponent<MeshRenderer>().sharedMaterial = new Material("_Color");
			label.gameObject.AddComponent<FontFormatter>();
			label.gameObject.AddComponent<SyncronizeText>().baseString = "points_line";
		});
		Step();
		// The twelve parent points and the price replace {0} and {1}, and the image tag becomes a
		// quad of material 2.
		Assert.Equal("<material=0><material=1></material><color=white>12 points, 0.99 EUR <quad material=2 size=20 x=0 y=0 width=1 height=1/>" +
			"<quad material=1 size=20 x=0 y=0 width=0 height=0/></color></material>", label.text);

		status.parentPoints = 30;
		InternationalizationNamedParameter.setupValue("store_price", "1.99 EUR");
		// Updating the panel's Updater re-reads the parameters, so the label shows 30 points and
		// the new price.
		updater.update();
		Step();
		Assert.StartsWith("<material=0><material=1></material><color=white>30 points, 1.99 EUR <quad", label.text);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void SevenWeeklyRemindersAreScheduledOnePerDayAndTheToggleTurnsThemOff() {
		var scene = Settled();
		ChangeNotificationState off = null, on = null;
		EngineLoop.Build(() => {
			var menu = new GameObject("Options");
			menu.transform.parent = scene.transform;
			Reminders(menu);
			off = Make<ChangeNotificationState>(menu.transform, "Off");
			on = Make<ChangeNotificationState>(menu.transform, "On");
			on.activateNotifications = true;
		});
		// Ids step by 1000000 from 5, so 5, 1000005 and so on up to 6000005, one per day.
		Assert.Equal(Enumerable.Range(0, 7).Select(i => 5 + i * 1000000), Scheduled.Select(n => n.NotifyId));
		var first = Scheduled[0].FireDate;
		Assert.Equal(TimeSpan.FromHours(20), first.TimeOfDay);
		Assert.InRange(first, DateTime.Now, DateTime.Now.AddDays(1));
		// The fire dates are the first one plus 0 to 6 days, each repeating every 604800 s, which
		// is one week.
		Assert.Equal(Enumerable.Range(0, 7).Select(i => first.AddDays(i)), Scheduled.Select(n => n.FireDate));
		Assert.All(Scheduled, n => Assert.Equal(7 * 24 * 3600, n.RepeatInterval));
		Assert.All(Scheduled, n => Assert.Equal("Your baby waits", n.ContentText));

		off.SendMessage("ActionSelected");
		Assert.False(UTNotifications.Manager.Instance.NotificationsEnabled);
		on.SendMessage("ActionSelected");
		Assert.True(UTNotifications.Manager.Instance.NotificationsEnabled);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ATextCommonToEveryLanguageShowsWithASelectorThatKeepsNoLanguage() {
		var scene = Settled(english => {
			selector.languageDataString = "";
			// This entry skips the language choice, so its branch is read whatever language is
			// selected.
			var common = selector.gameObject.AddComponent<LanguageEntry>();
			common.skipLanguage = true;
			common.branch = Make<InternationalizationNode>(selector.transform, "Common");
			Text(common.branch, "brand", "Baby Care");
		});
		TextMesh label = null;
		EngineLoop.Build(() => {
			label = Make<TextMesh>(scene.transform, "Label");
			label.gameObject.AddComponent<SyncronizeOverText>().baseString = "brand";
		});
		Step();
		Assert.Equal("Baby Care", label.text);
		Assert.Empty(Debug.errors);
	}

	/// <summary>A text shown a character at a time at its tagged speed, broken at 3.2 units, on a
	/// device whose decimal mark is a comma.</summary>
	[Fact]
	public void ASlowTextRevealsAtItsTaggedSpeedAndBreaksItsLongLineAtASpace() {
		var culture = CultureInfo.CurrentCulture;
		// A culture with a comma as decimal mark checks that the 0.2 speed tag still reads the
		// same; finally restores the culture for later tests.
		CultureInfo.CurrentCulture = new CultureInfo("it-IT");
		try {
			var scene = Settled(english => Text(english, "story", "<speed=0.2>aaa bbb ccc</speed>"));
			TextMesh label = null;
			EngineLoop.Build(() => {
				label = Make<TextMesh>(scene.transform, "Label");
				label.fontSize = 10;
				label.GetComponent<MeshRenderer>().sharedMaterial = new Material("_Color");
				var slow = label.gameObject.AddComponent<SlowShowFontFormatter>();
				slow.utilityText = Make<TextMesh>(scene.transform, "Measure");
				// maxWidth is 3.2 units scaled by the screen height over the formatter's base
				// height.
				slow.maxWidth = 3.2f * Screen.height / slow.baseHeight;
				label.gameObject.AddComponent<SyncronizeText>().baseString = "story";
			});
			// Ninety frames let the reveal finish at the tagged speed before the line break is
			// checked.
			Step(90);
			Assert.Contains(">aaa bbb\nccc<", label.text);
			Assert.Empty(Debug.errors);
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}
}
