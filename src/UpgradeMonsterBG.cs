/*
 * Tints the upgrade background in one of two colour sets. Assigning Mode stores it and immediately
 * copies the Normal or Premium colours onto the sprites. Until Mode is assigned, none of these
 * colours is applied.
 */
using System;
using UnityEngine;

[AddComponentMenu("Zenrilin/Panel/UpgradeMonsterBG")]
public class UpgradeMonsterBG : MonoBehaviour {
    public UISprite BgLight1Sprite;
    public UISprite BgLight2Sprite;
    public TweenColor MonsterEnhance1;
    public UISprite MonsterEnhance2;
    public UISprite MonsterEnhance3;
    public UISprite MonsterEnhance4;

    public BgColors NormalColors;
    public BgColors PremiumColors;

    public enum BgMode
    {
        NORMAL, PREMIUM
    }

    [Serializable]
    public class BgColors
    {
        public Color BgLight1;
        public Color BgLight2;
        public Color MonsterEnhance1;
        public Color MonsterEnhance2;
        public Color MonsterEnhance3;
        public Color MonsterEnhance4;
    }

    private BgMode mode;
    public BgMode Mode
    {
        get { return this.mode; }
        set
        {
            this.mode = value;
            this.UpdateColors();
        }
    }

    void UpdateColors()
    {
        BgColors colors = this.mode == BgMode.NORMAL ? this.NormalColors : this.PremiumColors;
        this.BgLight1Sprite.color = colors.BgLight1;
        this.BgLight2Sprite.color = colors.BgLight2;
        // MonsterEnhance1 is a tween, so only its start colour is set; the tween itself produces
        // the displayed colour.
        this.MonsterEnhance1.from = colors.MonsterEnhance1;
        this.MonsterEnhance2.color = colors.MonsterEnhance2;
        this.MonsterEnhance3.color = colors.MonsterEnhance3;
        this.MonsterEnhance4.color = colors.MonsterEnhance4;
    }
}
