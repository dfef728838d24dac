using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// classe de texto cuja a informa??o ? interna do jogo
/// tipicamente usado para indicar moedas e pontos
/// </summary>
public class TextMonitor : MonoBehaviour {
    /// <summary>
    /// tipo de informa??o que os textos disponiveis podem monitorar
    /// </summary>
	public enum MonitorType {
		Coins,
		ParentPoints,
		HappinessPoints
	}

    /// <summary>
    /// tipo de informa??o que esse texto monitora
    /// </summary>
    /// 
	public MonitorType monitorType;
    /// <summary>
    /// cor do texto em condi??o regular
    /// </summary>
    /// 
	public Color startColor;
    /// <summary>
    /// cor do texto em condi??o de hiper uso
    /// </summary>
    /// 
	public Color endColor;
    /// <summary>
    /// tamanho do texto em condi??o regular
    /// </summary>
    /// 
	public float startSize;
    /// <summary>
    /// tamanho do texto em condi??o de hiper uso
    /// </summary>
    /// 
	public float endSize;
    /// <summary>
    /// string da bridge que cont?m as moedas do player
    /// </summary>
    /// 
	public string objectsDataString = "objects";
    /// <summary>
    /// string da bridge que cont?m o estado do passarinho
    /// </summary>
    /// 
	public string babyStatusDataString = "babyStatus";

    /// <summary>
    /// esse npumero indica o escalamento para as variaveis tens?es do textmesh
    /// isso ? feito pois o textmesh tem duas calculadoras de tens?o que s?o acionados conforme a dimens?o da textura. 
    /// portanto, ? uma medida pra n?o dar pau.
    /// </summary>
    /// 
	public float sizeMultiplier = 0.01f;

    /// <summary>
    /// a behavior que atribui os padr?es de tens?o para cor e escala de texto para anima??es.
    /// </summary>
    /// 
    public EaserEase easerTypeForColors;
    public EaserEase easerTypeForSize;

    /// <summary>
    /// tempo de anima??o do texto na mudan?a de estado
    /// </summary>
    /// 
    public float animationTime;

    /// <summary>
    /// espa?o de tempo entre uma anima??o e outra. 
    /// Serve pra controlar o maximo de anima??es por segundo.
    /// </summary>
    /// 
	public float waitBetweenAnimations = 1;

    /// <summary>
    /// fator de pontos extras
    /// </summary>
    /// 
	public int extraPoints;

    /// <summary>
    /// boolean que controla se o texto mostra o valor normal
    /// ou usa a forma alternativa onde mostra outro numero ao lado. 
    /// </summary>
    /// 
	public bool withNormalValues = true;

    /// <summary>
    /// boolean que controla se o texto possui valores alternativos dentro dele
    /// Esses valores entram ao lado do normal e atualmente o jogo s? usa pra comida.
    /// padr?o ? false
    /// </summary>
    /// 
    public bool alternativeMode;

    /// <summary>
    /// string do font final do monitor
    /// </summary>
    /// 
	public string baseString = "<quad material=1 size={1} x=0 y=0 width=1 height=1 />  {0}";
    /// <summary>
    /// deslocamento de pontos
    /// </summary>
	public int shift;

    /// <summary>
    /// string do font final alternativo
    /// </summary>
    /// 
	public string alternativeString = "<quad material=1 size={1} x=0 y=0 width=1 height=1 />  {0} / {2}";

    /// <summary>
    /// valor auxiliar de valor alternativo
    /// </summary>
    /// 
	public int alternativeTotal = 15;

    /// <summary>
    /// valor auxiliar de valor antigo
    /// </summary>
    /// 
	protected int oldValue;

    /// <summary>
    /// referencia ao texto 3d
    /// </summary>
    /// 
	protected TextMesh text;
    /// <summary>
    /// referencia ao texto de ui
    /// </summary>
    /// 
	protected TextMeshProUGUI textUI;
    /// <summary>
    /// referencia a bridge de conte?do de objects do jogo
    /// </summary>
    /// 
	protected ObjectsData objectsData;
    /// <summary>
    /// referencia a bridge de conte?do de babyStatus do jogo
    /// </summary>
    /// 
	protected BabyStatusData babyStatusData;

    /// <summary>
    /// boolean que controla se ja esta obrigatoriamente em anima??o
    /// </summary>
    /// 
	protected bool inAnimation;

    /// <summary>
    /// auxiliar que calcula o valor de escala do textmesh com base no fonte
    /// </summary>
    /// 
	protected float size {
		get {
			if (textUI != null)
				return textUI.fontSize * sizeMultiplier;
			// Only one of textUI or text is assigned in Awake, so this relies on the object having
			// one of the two components.
			return text.fontSize * sizeMultiplier;
		}
	}

    /// <summary>
    /// resizer opcional do texto de ui
    /// </summary>
    /// 
	protected ResizeTextPro resizer;

    /// <summary>
    /// pegar as referencias na awake
    /// </summary>
    /// 
	protected void Awake() {
		textUI = GetComponent<TextMeshProUGUI>();
		if (textUI == null)
			text = GetComponent<TextMesh>();

		resizer = GetComponent<ResizeTextPro>();

		// Both data objects are taken in Awake, so Start and the first update can already read
		// them.
		var bridge = SwapScene.GetScene(transform).data;
		objectsData = bridge [ objectsDataString ].data as ObjectsData;
		babyStatusData = bridge [ babyStatusDataString ].data as BabyStatusData;
	}

    /// <summary>
    /// inicializar o texto no jogo
    /// </summary>
    /// 
	protected void Start() {
		// Rescales the configured sizes so startSize matches the font size set in the editor;
		// endSize keeps its ratio. Example: font 36, startSize 18, endSize 27 gives scale 2, so 36
		// and 54. startSize must not be zero.
		float scale = (textUI != null ? textUI.fontSize : text.fontSize) / startSize;
		startSize *= scale;
		endSize *= scale;

		// Passing true writes the text once without starting the grow and shrink animation.
		update(true);
	}

    /// <summary>
    /// verificar se ocorreu alguma mudan?a em isso monitora
    /// caso tenha mudado, atualizar o texto
    /// </summary>
    /// 
	protected void Update() {
		update();
	}

    /// <summary>
    /// tentar atualizar o texto com base no monitor
    /// </summary>
    /// <param name="firstTime">usado internamente. n?o deve usar.</param>
	protected void update(bool firstTime = false) {
		// extraPoints and shift are always shown on top of the stored value, even when the stored
		// value is left out.
		int value = extraPoints + shift;
		if (withNormalValues && !alternativeMode) {
			switch (monitorType) {
			case MonitorType.Coins:
				value += objectsData.unusedCoins;
				break;
			case MonitorType.ParentPoints:
				value += babyStatusData.parentPoints;
				break;
			case MonitorType.HappinessPoints:
				value += babyStatusData.happyPoints;
				break;
				}
		}
		// Only a change in the shown number reformats the text, so Update costs little while the
		// values stay the same.
		if (firstTime || value != oldValue) {
			if (!firstTime) {
				// animate returns at once while another run is in progress, so fast changes update
				// the number without stacking animations.
				StartCoroutine(animate());
			}
			oldValue = value;	

			// The quad in the format string is sized from the current font size, so it follows the
			// text while the font animates.
			float newSize = size;

			string target;
			if (alternativeMode) {
				target = string.Format(
					alternativeString,
					value,
					newSize,
					alternativeTotal
				);
			}
			else {
				target = string.Format(
					baseString,
					value,
					newSize
				);
			}

			if (textUI != null) {
				textUI.text = target;
			} else {
				text.text = target;
				// A 3D TextMesh needs the size on its second material as well; this assumes the
				// renderer has at least two materials.
				GetComponent<Renderer>().materials[1].SetFloat("_TextSize", newSize);
			}
		}
	}

    /// <summary>
    /// atualizar o texto, sem que mande anima??o.
    /// </summary>
    /// 
    public void refreshFast() {
		update(true);
		// With fast set, animate only takes and releases the animation flag, so no scaling plays.
		StartCoroutine(animate(true));
	}

    /// <summary>
    /// anima??o de parte de aparecer ou desaparecer em escala do texto.
    /// </summary>
    /// <param name="first">boolean que controla se ? a parte de aparecer ou de desaparecer</param>
    /// 
	protected IEnumerator animationPart(bool first) {
		float startTime = Time.time;

		do {
			yield return null;
			// t goes from 0 to 1 over animationTime; the second part runs it backwards so the text
			// returns to its regular look.
			float t = (Time.time - startTime) / animationTime;
			float rt = first ? t : 1 - t;
			// Pins the end of the shrink part to exactly the regular state, because t can go past
			// 1 by up to one frame.
			if (!first && t >= 1) {
				rt = 0;
			}

			if (textUI != null) {
				textUI.color = Easer.EaseColor(easerTypeForColors, startColor, endColor, rt);
				if (resizer) {
					resizer.resize(rt);
				} else {
					// Sizes are rounded before easing so both ends are whole font sizes.
					textUI.fontSize = Easer.Ease(
						easerTypeForSize, 
						Mathf.Round(startSize), 
						Mathf.Round(endSize),
						rt
					);
				}
			} else {
				text.color = Easer.EaseColor(easerTypeForColors, startColor, endColor, rt);
				text.fontSize = (int)Mathf.Round(Easer.Ease(
					easerTypeForSize, 
					Mathf.Round(startSize), 
					Mathf.Round(endSize),
					rt
				));
			}

			string target;
			if (alternativeMode) {
				target = string.Format(
					alternativeString,
					oldValue,
					size,
					alternativeTotal
				);
			}
			else {
				target = string.Format(
					baseString,
					oldValue,
					size
				);
			}

			if (textUI != null) {
				textUI.text = target;
			} else {
				text.text = target;
				GetComponent<Renderer>().materials[1].SetFloat("_TextSize", size);
			}

			// The break comes after the last frame is drawn, so the final eased state is always
			// applied before the part ends.
			if (t >= 1) {
				break;
			}
		} while (true);
	}

    /// <summary>
    /// anima??o do texto mudando de escala e de cores.
    /// </summary>
    /// <param name="fast">parametro que indica se ? anima??o r?pida ou lenta</param>
    /// 
	protected IEnumerator animate(bool fast = false) {
		if (inAnimation)
			yield break;
		inAnimation = true;

        if (!fast)
        {
            yield return StartCoroutine(animationPart(true));
            yield return StartCoroutine(animationPart(false));

            // The flag stays set through this wait, which limits how many animations can start
            // each second.
            yield return new WaitForSeconds(waitBetweenAnimations);
        }

        inAnimation = false;
	}

    /// <summary>
    /// ap?s o jogo roubar as moedas no estado world, essa fun??o deixa permanente.
    /// </summary>
	public void finalize() {
		// Adds the temporary extra points to the stored data and clears them, so the shown total
		// stays the same while the source changes.
		switch (monitorType) {
		case MonitorType.Coins:
			objectsData.winCoins += extraPoints;
			objectsData.change ();
			break;
		case MonitorType.ParentPoints:
			babyStatusData.parentPoints += extraPoints;
			babyStatusData.change ();
			break;
		case MonitorType.HappinessPoints:
			babyStatusData.happyPoints += extraPoints;
			babyStatusData.change ();
			break;
		}

		shift = 0;
		extraPoints = 0;
	}
}
