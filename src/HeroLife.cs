/*
 * Shows a health bar for the player's hero or, in PVP modes, the enemy hero. Start takes the hero
 * from the UnitManager on GameCore and sets the name by game mode, hiding the enemy bar outside
 * PVP. Update sets the fill from the hero's HP ratio, and on each drop it tweens a trailing bar
 * down to the new value over one second. For the player, the alert sprites show at or below
 * hpAlertPoint, where a looping tween started in Start pulses their alpha and scale.
 */
using System;
using UnityEngine;
using static Manager;

public class HeroLife : MonoBehaviour
{
    private Hero hero;

    [SerializeField]
    private UIFilledSprite lifeSprite;

    /// <summary>
    /// Chooses whether this bar tracks the summoned hero or the summoned enemy hero.
    /// </summary>
    [SerializeField]
    private bool IsPlayer = true;
    /// <summary>
    /// Fill from the previous frame, used to detect a drop in health.
    /// </summary>
    private float lifeAmount = 1f;

    [SerializeField]
    private UILabel name;
    [SerializeField]
    private UISprite[] lifeAlertSprite;
    [SerializeField]
    private UISprite lifeAlertIcon;

    [SerializeField]
    private UIFilledSprite lifeEffect;
    private TweenScale lifeEffectTween;

    /// <summary>
    /// Fraction of max HP compared with the fill; at 0.3, a hero with 30 of 100 HP shows the
    /// alerts.
    /// </summary>
    public float hpAlertPoint = 0.3f;

    /// <summary>
    /// Base scale of the first alert sprite, which the pulse multiplies; it is set only when alert
    /// sprites exist.
    /// </summary>
    private Vector3 alertScale;

    public void Start()
    {
        UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();

        this.lifeEffectTween = this.lifeEffect.GetComponent<TweenScale>();
        // Needs a scene object named GameCore that carries a UnitManager.
        UnitManager gameCore = GameObject.Find("GameCore").GetComponent<UnitManager>();

        if (this.IsPlayer)
        {
            this.hero = gameCore.SummonedHero;
            if (userProfile.GameMode == GamePlayMode.PVP || userProfile.GameMode == GamePlayMode.FakePVP)
            {
                name.text = Manager.NetworkEventManager.PlayerName;
            }
            else
            {
                name.text = string.Empty;
            }
        }
        else
        {
            // The enemy bar only gets a hero in PVP modes; otherwise it has none to show and turns
            // itself off (Update needs the hero).
            if (userProfile.GameMode == GamePlayMode.PVP || userProfile.GameMode == GamePlayMode.FakePVP)
            {
                this.name.text = Manager.UserProfileManager.EnemyProfile.PlayerName;
                this.hero = gameCore.SummonedEnemyHero;
                this.gameObject.SetActive(true);
            }
            else
            {
                name.text = string.Empty;
                this.gameObject.SetActive(false);
            }
        }

        if (this.lifeAlertSprite.Length > 0)
        {
            this.alertScale = this.lifeAlertSprite[0].transform.localScale;
        }

        // The pulse loops from here on, but SetSpriteColor acts only while the alerts are showing.
        this.FlashSprite();
       
    }

    public void Update()
    {
        this.lifeAmount = this.lifeSprite.fillAmount;
        // For example, 45 of 60 HP gives 0.75, and any value above max HP is held at 1.
        this.lifeSprite.fillAmount = System.Math.Min(this.hero.Hp / this.hero.MaxHp, 1f);
        
        // Only a drop triggers the trailing effect; a rise just moves the fill. Each frame with a
        // drop starts another one-second tween from the trailing bar's current fill.
        if ((this.lifeAmount - this.lifeSprite.fillAmount) > 0)
        {
            this.lifeEffect.enabled = true;
            iTween.ValueTo(this.gameObject, iTween.Hash("from", this.lifeEffect.fillAmount, "to", this.lifeSprite.fillAmount, "time", 1f, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear, "onupdate", "SetLifeEffectDuration"));
        }

        if (this.IsPlayer)
        {
            if (this.lifeSprite.fillAmount > this.hpAlertPoint)
            {
                for (int i = 0; i < this.lifeAlertSprite.Length; i++)
                {
                    this.lifeAlertSprite[i].enabled = false;
                }
            }
            else
            {
                for (int i = 0; i < this.lifeAlertSprite.Length; i++)
                {
                    this.lifeAlertSprite[i].enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// iTween calls this by name each update with the interpolated fill for the trailing bar.
    /// </summary>
    private void SetLifeEffectDuration(float value)
    {
        this.lifeEffect.fillAmount = value;
    }

    private void FlashSprite()
    {
        // Ping-pongs a value between 0.5 and 1 every half second, with no end.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", .5, "to", 1, "time", 0.5f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.linear, "onupdate", "SetSpriteColor"));
    }

    private void SetSpriteColor(float value)
    {
        // Sets the alpha to the value and scales from the base by 1 plus the value, so the sprites
        // swing between 1.5 and 2 times their base size.
        if (this.IsPlayer && this.lifeAlertSprite.Length > 0 && this.lifeAlertSprite[0].enabled)
        {
            if (this.lifeAlertSprite != null)
            {
                for (int i = 0; i < this.lifeAlertSprite.Length; i++)
                {
                    this.lifeAlertSprite[i].color = new Color(this.lifeAlertSprite[i].color.r, this.lifeAlertSprite[i].color.g, this.lifeAlertSprite[i].color.b, value);
                    this.lifeAlertSprite[i].transform.localScale = new Vector3(this.alertScale.x * (1 + value), this.alertScale.y * (1 + value), 1);
                }
            }
            
        }
    }
}
