using UnityEngine;
using System;

// componente che fa effettuare un login a facebook
public class FacebookSimpleAction : MonoBehaviour, TouchGesture.ITouchGesture {
	// permette di connettersi
	public bool connect;
	// permette di postare
	public bool post;
	// permette di invitare
	public bool invite;
	// se disconnettersi se connessi
	public bool disconnectWhenConnected;
	//次のscena, se non vuota
	public string nextScene = string.Empty;
	// scena successiva se il giocatore ha già un account, se non vuota
	public string nextSceneContinue = string.Empty;
	// oggetto da aggiornare
	public GameObject postReceiver;
	// caption del post
	public string caption;
	// descrizione del post
	public string description;
	// nome del post
	public string name;
	// immagine del post
	public string image;
	// link dell'applicazione
	public string link;
	// link ios
	public string iOSLink;
	// immagini per ogni lingua
	public Texture[] images;
	// lingue corrispondenti
	public string[] languages;
	// immagine di default
	public Texture defaultImage;
	// immagine per ogni lingua senza il login
	public Texture[] loggedOutImages;
	// immagine di default senza il login
	public Texture loggedOutDefaultImage;
	// react on touch
	public bool reactOnTouchDirectly;
	// coins
	public TextMonitor coins;
	// inizio
	protected bool firstStart = true;
	// logged out
	protected bool loggedOut;
	// aggiunta di monete
	public int addCoinsInPost = 1;
	// canale di riferimento da cui prendere i dati di visualizzazione del login
	public string socialDataString = "social";
	// canale di riferimento da cui prendere i dati di gioco
	public string gameDataString = "game";
	
	/// <summary>
	/// Touches act only when reactOnTouchDirectly is set; otherwise ActionSelected must be called
	/// from elsewhere.
	/// </summary>
	void TouchGesture.ITouchGesture.act () {
		if (reactOnTouchDirectly) {
			ActionSelected();
		}
	}
	
	protected void Start () {
		// Without a default image this component never changes the renderer's texture.
		if (defaultImage == null) {
			return;
		}
		// When a logged-out image exists and the social instance is ready, Update chooses the
		// picture from the login state instead.
		if (loggedOutDefaultImage != null && Social.instance != null) {
			Update();
			return;
		}
		LanguageSelector internationalization = (LanguageSelector)MySceneManager.getCurrent().internationalization;
		string curLang = internationalization.currentLanguage().lang;
		Texture image = defaultImage;
		// languages and images are matched by index; a language with no image entry throws.
		for (int i = 0; i < languages.Length; i++) {
			if (languages[i] == curLang) {
				image = images[i];
				break;
			}
		}
		GetComponent<Renderer>().material.mainTexture = image;
	}
	
	// in ogni update, mostra una delle facce appropriate
	protected void Update() {
		// Nothing to switch when there is no logged-out variant or no social instance.
		if (loggedOutDefaultImage == null || Social.instance == null) {
			return;
		}
		bool isConnected = Social.instance.isConnected();
		// Redraws only when the connection state changed since the last frame, plus once at first
		// run.
		if (isConnected == loggedOut || firstStart) {
			firstStart = false;
			loggedOut = !isConnected;
			LanguageSelector internationalization = (LanguageSelector)MySceneManager.getCurrent().internationalization;
			string curLang = internationalization.currentLanguage().lang;
			Texture image = loggedOut ? loggedOutDefaultImage : defaultImage;
			for (int i = 0; i < languages.Length; i++) {
				if (languages[i] == curLang) {
					// loggedOutImages must be as long as languages for every matched index.
					image = loggedOut ? loggedOutImages[i] : images[i];
					break;
				}
			}
			GetComponent<Renderer>().material.mainTexture = image;
		}
	}
	
	// se il login è selezionato
	public void ActionSelected() {
		// loggedOut is only set by Update, so before the first state check this branch treats the
		// player as connected.
		if (disconnectWhenConnected && !loggedOut) {
			Social.instance.disconnect();
			return;
		}
		string theLink = link;
		if (post) {
			#pragma warning disable
			Action<bool> postAction = (success) => {
				if (postReceiver != null) {
					postReceiver.SendMessage("posted", SendMessageOptions.DontRequireReceiver);
				}
				// Coins are added only on a successful post, while the receiver is told either
				// way.
				if (success && coins != null) {
					coins.extraPoints += addCoinsInPost;
					coins.finalize();
				}
			};
			#pragma warning restore
			if (Social.instance != null) {
				// The post is skipped when no social instance exists, but invite and connect below
				// use the instance without that check.
				Social.instance.post(caption, description, name, image, theLink, postAction);
			}
		}
		if (invite) {
			// Invite ends the action: no connection flag and no scene change follow it.
			Social.instance.invite(theLink, image);
			return;
		}
		SwapScene scene = MySceneManager.getCurrent();
		Social.SocialData socialData = (Social.SocialData)scene.data[socialDataString].data;
		if (connect) {
			Social.instance.connect();
		}
		// Records that the connection prompt was shown, whether or not connect was requested, and
		// calls change on it.
		socialData.showedConnection = true;
		socialData.change();
		if (!string.IsNullOrEmpty(nextScene) && scene.manager != null) {
			if (!string.IsNullOrEmpty(nextSceneContinue)) {
				GameData gameData = (GameData)SwapScene.GetScene(transform).data[gameDataString].data;
				// Players that already have an account go to nextSceneContinue; this overwrites
				// nextScene for later presses too.
				if (gameData.withAccount) {
					nextScene = nextSceneContinue;
				}
			}
			scene.manager.loadScene(nextScene);
		}
	}
}
