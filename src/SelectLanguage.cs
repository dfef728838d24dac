/*
 * A language button. On Start it shows its SelectableText as active when its language is the
 * current one. When pressed, it switches the language, refreshes every SyncronizeOverText in the
 * scene (inactive ones included), rebuilds their resizeText rects, and sends setupNotifications
 * upward.
 */
using UnityEngine;

[RequireComponent(typeof(SelectableText))]
public class SelectLanguage : MonoBehaviour {
    public string language;
    protected LanguageSelector i18n;
    protected SelectableText selectableText;
    protected SwapScene scene;
    
    protected void Start () {
        scene = SwapScene.GetScene(transform);
        i18n = scene.internationalization as LanguageSelector;
        selectableText = GetComponent<SelectableText>();
        selectableText.activated = i18n.currentLanguage().lang == language;
        selectableText.setup();
    }
    
    protected void ActionSelected () {
        i18n.setupLanguage(language);
        foreach (SyncronizeOverText s in scene.GetComponentsInChildren<SyncronizeOverText>(true)) {
            // Texts that were never updated are skipped.
            if (s.updated) {
                s.update();
                resizeText r = s.GetComponent<resizeText>();
                if (r != null) {
                    r.generateRect();
                }
            }
        }
        SendMessageUpwards("setupNotifications", SendMessageOptions.DontRequireReceiver);
    }
}
