/*
 * Awards points and coins when something collides with this coin, then hides the coin and marks
 * the optional objective done. dynamicCollision hands the colliding DynamicCollider's monitors to
 * trigger, which falls back to the default monitors for any that are null.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectCoin: MonoBehaviour
{
    public Objective setupObjective;
    public AudioSource coinAudio;

    public TextMonitor defaultCoins;
    public TextMonitor defaultPoints;

    public int points= 100;
    public int coins= 1;

    protected void dynamicCollision(DynamicCollider dynCollider)
    {
        // A hidden coin is ignored, so a repeat collision after trigger adds nothing.
        if (!gameObject.activeSelf)
        {
            return;
        }

        trigger(dynCollider.points, dynCollider.coins);
        if (coinAudio != null)
        {
            coinAudio.Play();
        }
    }

    public void trigger(TextMonitor textMonitorPoints= null, TextMonitor textMonitorCoins= null)
    {
        TextMonitor pointsComponent= textMonitorPoints ?? defaultPoints;
        TextMonitor coinsComponent= textMonitorCoins ?? defaultCoins;

        pointsComponent.extraPoints += points;
        coinsComponent.extraPoints += coins;

        gameObject.SetActive (false);

        if (setupObjective != null)
        {
            setupObjective.done= true;
        }
    }
}
