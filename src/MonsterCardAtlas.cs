/*
 * Produces the textures that card views display. Small cards are composited by drawing a rarity
 * star and cost digits onto a card image taken from an asset bundle. Large cards are loaded
 * straight from bundles. Each small card is keyed as "sprite|rarity|cost", or as the empty-card
 * name, and CreateMonsterAtlas collects the distinct keys for the DynamicAtlas base to pack
 * through LoadTexture. LoadSmallMonsterCard tries each atlas and the empty atlas before building a
 * standalone texture, and UnloadSmallMonsterCard destroys a texture only when no atlas owns it.
 * The star and digit pixels are loaded once and shared statically.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrilin.Model;


[AddComponentMenu("Zenrilin/Common/MonsterCardAtlas")]
public class MonsterCardAtlas : DynamicAtlas {
    /// <summary>
    /// Keeps the pixel data for five rarity stars and the digits '0' to '9', which DrawFrame stamps
    /// onto small card canvases.
    /// </summary>
    private class FramePixels {
        const int fontSize = 18;
        readonly Color fontColor = new Color(169 / 255.0f, 171 / 255.0f, 178 / 255.0f, 1);
        public Canvas.TexturePixels[] rarities = new Canvas.TexturePixels[5];
        public Dictionary<char, Canvas.TexturePixels> digits = new Dictionary<char, Canvas.TexturePixels>();

        public void Load() {
            // Star files are numbered 1 to 5 and stored at indices 0 to 4. Each source asset is
            // unloaded once its pixels have been taken.
            for (var i = 1; i <= rarities.Length; i++) {
                var tex = Resources.Load(string.Format("MonsterCard/FrameSmall/icon_card_s_star_{0}", i)) as Texture2D;
                rarities[i - 1] = new Canvas.TexturePixels(tex);
                Resources.UnloadAsset(tex);
            }
            var font = Resources.Load("MonsterCard/FrameSmall/NANUMGOTHICEXTRABOLD_18_DIGIT") as Font;
            var texture = font.material.mainTexture as Texture2D;
            // For each digit, the glyph rectangle is located in the font texture from its uv data.
            // The glyph is then placed into a transparent buffer sized by its advance width and by
            // the height from the vertical offset down to the glyph's bottom edge.
            for (var ch = '0'; ch <= '9'; ch++) {
                CharacterInfo info;
                font.GetCharacterInfo(ch, out info, fontSize);
                var x = Mathf.RoundToInt(info.uv.x * texture.width);
                var y = Mathf.RoundToInt(info.uv.y * texture.height);
                var srcWidth = Mathf.RoundToInt(info.uv.width * texture.width);
                var srcHeight = -Mathf.RoundToInt(info.uv.height * texture.height);
                var destWidth = Mathf.RoundToInt(info.width);
                var destHeight = Mathf.CeilToInt(-(info.vert.y + info.vert.height));
                var pixelCount = destWidth * destHeight;
                var destX = Mathf.RoundToInt(info.vert.x);
                var destY = Mathf.RoundToInt(-info.vert.y);
                var srcColors = texture.GetPixels(x, y - srcHeight, srcWidth, srcHeight);
                var destColors = new Color32[pixelCount];
                for (var i = 0; i < pixelCount;++i)
                    destColors[i] = new Color32(0, 0, 0, 0);
                for (var ty = 0; ty < srcHeight;++ty) {
                    var si = ty * srcWidth;
                    // Destination rows are written bottom-up, shifted by the glyph's vertical
                    // offset, and each row starts at destX. This keeps the digits aligned on a
                    // common baseline.
                    var di = (destHeight - 1 - ty - destY) * destWidth + destX;
                    for (var tx = 0; tx < srcWidth;++tx)
                        destColors[di++] = srcColors[si++];
                }
                var texture2d = new Texture2D(destWidth, destHeight, TextureFormat.ARGB32, false);
                texture2d.SetPixels32(destColors);
                texture2d.Apply();
                digits.Add(ch, new Canvas.TexturePixels(texture2d));
                // The temporary texture exists only to build the TexturePixels and is destroyed
                // right after it is wrapped.
                NGUITools.DestroyImmediate(texture2d);
            }
            Resources.UnloadAsset(texture);
            Resources.UnloadAsset(font);
        }

        /// <summary>
        /// The rarity enum value is 1-based, so value 1 uses index 0. The star is drawn at (65, 1).
        /// Cost digits run left to right from (6, 6), each advancing by its own width; for cost 12,
        /// '2' starts at 6 plus the width of '1'. Only digits have entries, so cost must not be
        /// negative.
        /// </summary>
        public void DrawFrame(Canvas canvas, MonsterRarity rarity, int cost) {
            canvas.Draw(rarities[(int)rarity - 1], 65, 1);
            var cardCost = cost.ToString();
            var x = 6;
            var y = 6;
            foreach (var ch in cardCost.ToCharArray()) {
                var pixels = digits[ch];
                canvas.Draw(pixels, x, y);
                x += pixels.width;
            }
        }
    }


    /// <summary>
    /// Created and loaded on the first framed small card, then shared by all later ones.
    /// </summary>
    static FramePixels framePixels = null;

    /// <summary>
    /// Builds the atlas key. Rarity is written as its enum name so CreateTexture can parse it back
    /// with Enum.Parse.
    /// </summary>
    private static string GetMonsterFilename(Monster monster) {
        if (monster == null) {
            return SpriteName.SmallMonsterEmptyCard;
        }
        return string.Format( "{0}|{1}|{2}", SpriteName.SmallMonsterCard(monster) , monster.rarity, monster.deckCost);
    }

    private static string GetMonsterFilename(SimpleMonster monster) {
        if (monster == null || monster.visible == false ) {
            return SpriteName.SmallMonsterEmptyCard;
        }
        return string.Format( "{0}|{1}|{2}",SpriteName.SmallMonsterCard(monster), monster.rarity, monster.deckCost);
    }


    protected override Texture2D LoadTexture(int monsterNum ,string file) {
		return CreateTexture(monsterNum , file);
    }

    protected override void UnloadTexture(Texture2D tex) {
        NGUITools.DestroyImmediate(tex);
    }

    /// <summary>
    /// The empty card always comes first. Duplicate keys are skipped, so monsters that share
    /// sprite, rarity and cost share one atlas entry.
    /// </summary>
    public void CreateMonsterAtlas(List<Monster> monsters) {
        var files = new List<string>();
        files.Add(SpriteName.SmallMonsterEmptyCard);
        foreach (var monster in monsters) {
            var file = GetMonsterFilename(monster);
            if (!files.Contains(file)) {
                files.Add(file);
            }
        }
        CreateAtlas(files);
    }

    public void CreateMonsterAtlas(List<MonsterCollectionData> monsters)
    {
        var files = new List<string>();
        files.Add(SpriteName.SmallMonsterEmptyCard);
        foreach (var monster in monsters)
        {
            var sm = monster.ToSimpleMonster();
            var file = GetMonsterFilename(sm);
            if (!files.Contains(file))
            {
                files.Add(file);
            }
        }
        CreateAtlas(files);
    }

    /// <summary>
    /// A non-dynamic material is cleared first so the new mainTexture takes effect. The UV rect is
    /// reset to cover the whole texture.
    /// </summary>
    public static void SetTexture(UITexture tex, Texture texture) {
        if (tex.material != null && !tex.hasDynamicMaterial) {
            tex.mainTexture = null;
            tex.material = null;
        }
        tex.mainTexture = texture;
        tex.uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    /// <summary>
    /// The first key part names the bundle asset. If the bundle or asset is missing, the empty card
    /// resource is used. The source is unloaded once the Canvas is built from it, and only keys
    /// that carry rarity and cost get a frame drawn.
    /// </summary>
    private static Texture2D CreateTexture(int monsterNum ,string file)
    {
		var items = file.Split('|');
		var assetBundleName =  items[0];

		Texture2D loadedTexture = null;

		AssetBundle bundle;

		// The small card bundle is chosen by monster number, with 155 and above reading from the
		// second bundle.
		if(monsterNum >= 155){
			bundle = AssetBundleManager.getAssetBundle("smallCard2", true);
		}else{
			bundle = AssetBundleManager.getAssetBundle("smallCard", true);
		}

		if(bundle != null){
			loadedTexture = bundle.Load(assetBundleName, typeof(Texture2D)) as Texture2D;
		}else{
			Debug.LogWarning("no-bundle");
		}

		if(loadedTexture == null){
			loadedTexture = Resources.Load(SpriteName.SmallMonsterEmptyCard, typeof(Texture2D)) as Texture2D;
		}

        var canvas = new Canvas(loadedTexture);

        Resources.UnloadAsset(loadedTexture);
        if (bundle != null) bundle.Unload(false);

        if (items.Length > 1) {
            if (framePixels == null) {
                framePixels = new FramePixels();
                framePixels.Load();
            }
            framePixels.DrawFrame(canvas, (MonsterRarity)System.Enum.Parse(typeof(MonsterRarity), items[1]), int.Parse(items[2]));
        }

        canvas.Apply();
        return canvas.Texture;

    }

    /// <summary>
    /// monster may be null, in which case it maps to the empty card key and number 0. A texture
    /// built here belongs to no atlas, so UnloadSmallMonsterCard will destroy it.
    /// </summary>
    public static void LoadSmallMonsterCard(UITexture tex, SimpleMonster monster) {
        var file = GetMonsterFilename(monster);
        foreach(var atlas in atlases) {
            if(atlas.LoadSprite(tex, file)) {
                return;
            }
        }
        if( EmptyAtlas.LoadSprite(tex, file) ) {
            return;
        }
        var texture = CreateTexture( monster != null ? monster.monsterNum : 0 ,file);
        texture.name = file;
        SetTexture(tex, texture);
    }

    /// <summary>
    /// Textures owned by an atlas or by the empty atlas are left alone, because other cards may
    /// share them. Any other texture is detached and destroyed.
    /// </summary>
    public static void UnloadSmallMonsterCard(UITexture tex) {
        if (tex != null && tex.mainTexture != null) {
            var texture2d = tex.mainTexture as Texture2D;
            foreach(var atlas in atlases) {
                if(atlas.Texture == texture2d){
                    return;
                }
            }
            if(EmptyAtlas.Texture == texture2d){
                return;
            }
            tex.mainTexture = null;
            NGUITools.DestroyImmediate(texture2d);
        }
    }

    /// <summary>
    /// A null monster loads nothing and leaves the current texture in place.
    /// </summary>
    public static void LoadLargeMonsterCard(UITexture tex, SimpleMonster monster) {
        var file = SpriteName.LargeMonsterCard(monster);
		string assetBundleName;
		AssetBundle bundle = null;
        if (monster != null) {
			if(monster.monsterNum >= 155){
				assetBundleName = "largeCard5" ;
				bundle = AssetBundleManager.getAssetBundle(assetBundleName, true);
			}else if (monster.monsterNum > 0) {
				// For numbers 1 to 154, the bundle index is monsterNum / 100 + 1, plus 2 when
				// awakened. For example, 42 gives largeCard1, and an awakened 120 gives
				// largeCard4.
				var seq = monster.monsterNum / 100 + (monster.awaken ? 2 : 0) + 1;
				assetBundleName = string.Format("largeCard{0}" , seq);
				bundle = AssetBundleManager.getAssetBundle(assetBundleName, true);
			}

			// A monster number of 0 or less leaves bundle null and reaches this exception, as does
			// a bundle that fails to load.
			if(bundle == null){
				throw new UnityException("no-bundle");
			}


			Texture2D texture = bundle.Load(file) as Texture2D;
			SetTexture(tex, texture);

			bundle.Unload(false);
        }
    }

    /// <summary>
    /// Large textures come from bundles rather than being created here, so unloading only clears
    /// the reference.
    /// </summary>
    public static void UnloadLargeMonsterCard(UITexture tex) {
        tex.mainTexture = null;
    }
}
