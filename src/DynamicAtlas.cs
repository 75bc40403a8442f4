/*
 * Packs many small card textures loaded from asset bundles into a few shared atlas textures and
 * points UITexture components at their regions. CreateAtlas skips names already packed and reloads
 * evicted atlases from cache when most of their names are requested again. It packs the rest into
 * new atlases sized from the texture dimensions. The atlas list is static and outlives each
 * component. OnDestroy frees every texture, but first saves large atlases as PNG in memory or in a
 * temporary file so a later CreateAtlas can restore them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text.RegularExpressions;
using Zenrilin.Support;
using Zenrilin.Util;

[AddComponentMenu("Zenrilin/Common/DynamicAtlas")]
public class DynamicAtlas : MonoBehaviour
{
    /// <summary>
    /// Holds one packed texture and a map from file name to its UV rectangle. The map survives
    /// Clear, so Files still lists an evicted atlas's names for a cache reload.
    /// </summary>
    protected class Atlas
    {
        private string cacheFile;
        private byte[] cache;

        private Material material;
        private Texture2D texture;
        private Dictionary<string, Rect> uvRects = new Dictionary<string, Rect>();

        /// <summary>
        /// The 1x1 texture makes Loaded true, so EmptyAtlas can answer Contains for names whose
        /// textures failed to load.
        /// </summary>
        public Atlas()
        {
            SetTexture(new Texture2D(1, 1, TextureFormat.ARGB32, false));
        }

        /// <summary>
        /// PackTextures returns rects in the order of the textures, so files[i] must name
        /// textures[i]; a repeated name makes Dictionary.Add throw.
        /// </summary>
        public Atlas(List<string> files, List<Texture2D> textures)
        {
            Texture2D atlas = new Texture2D(1, 1, TextureFormat.ARGB32, false);

            Rect[] rects = atlas.PackTextures(textures.ToArray(), DynamicAtlas.padding, DynamicAtlas.maximumAtlasSize);

            int count = files.Count;
            for (int i = 0; i < count; i++)
            {
                Rect uvRect = rects[i];
                uvRects.Add(files[i], uvRect);
            }

        	SetTexture(atlas);

            UnityEngine.Debug.Log(
				string.Format("CreateAtlas : width={0}, height={1}, files={2}", 
				    atlas.width, atlas.height, count));
        }

        public bool Loaded
        {
            get { return texture != null; }
        }

        public Texture2D Texture
        {
            get { return texture; }
        }

        public List<string> Files
        {
            get { return new List<string>(uvRects.Keys); }
        }

        private void SetTexture(Texture2D tex)
        {
            // In the packing constructor this runs after uvRects is filled, so the name carries
            // the sprite count.
            tex.name = string.Format("DynamicAtlas-{0}", uvRects.Count);
            texture = tex;

            material = new Material(DynamicAtlas.Shader);
            material.name = tex.name;
            material.hideFlags = HideFlags.DontSave;
            material.mainTexture = texture;
        }

        public void AddEmptySprite(string file)
        {
            if (!uvRects.ContainsKey(file))
            {
                uvRects.Add(file, new Rect(0, 0, 0, 0));
            }
        }

        /// <summary>
        /// Drops the texture and material so Loaded turns false, while the names and cache data
        /// stay.
        /// </summary>
        public void Clear()
        {
            if (material != null)
            {
                material.mainTexture = null;
            }

            GameObject.Destroy(texture);
            GameObject.Destroy(material);

            texture = null;
            material = null;
        }

        public bool LoadSprite(UITexture tex, string file)
        {
            if (Contains(file))
            {
                tex.material = material;
				tex.mainTexture = texture;	// need for refresh
	            tex.uvRect = uvRects[file];
	            return true;
            }

            return false;
        }

        public bool Contains(string file)
        {
            return Loaded && uvRects.ContainsKey(file);
        }

        /// <summary>
        /// Returns true when the atlas can be restored later. Only atlases of at least 1024 x 1024
        /// pixels are stored: 1024 x 1024 qualifies, while 1024 x 512 returns false and ClearAtlas
        /// discards it. A PNG of at least 1 MB goes to a file named by the hash code, and a smaller
        /// one stays in memory.
        /// </summary>
        public bool StoreToCache()
        {
            if (cacheFile != null)
            {
                return true;
            }

            if (cache != null)
            {
                return true;
            }

            if (texture.width * texture.height >= DynamicAtlas.fileCacheThreshold)
            {
                byte[] png = texture.EncodeToPNG();
                if (png.Length >= DynamicAtlas.fileCacheThreshold)
                {
                    string cache = string.Format("{0}/atlas", Application.temporaryCachePath);
                    if (!Directory.Exists(cache))
                    {
                        Directory.CreateDirectory(cache);
                    }

                    cacheFile = string.Format("{0}/{1:X}.png", cache, GetHashCode());
                    File.WriteAllBytes(cacheFile, png);

					UnityEngine.Debug.Log(
						string.Format("StoreAtlas(file) : width={0}, height={1}, files={2}", 
		    			    texture.width, texture.height, uvRects.Count));
                }
                else
                {
                    this.cache = png;

					UnityEngine.Debug.Log(
						string.Format("StoreAtlas(mem) : width={0}, height={1}, files={2}", 
		    			    texture.width, texture.height, uvRects.Count));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The memory copy is tried before the file. A read that throws clears cacheFile, so that
        /// file is not tried again and false is returned.
        /// </summary>
        public bool LoadCache()
        {
            if (cache != null)
            {
                Texture2D atlas = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                atlas.LoadImage(cache);

                SetTexture(atlas);

				UnityEngine.Debug.Log(
					string.Format("LoadAtlas(mem) : width={0}, height={1}, files={2}", 
					    texture.width, texture.height, uvRects.Count));

                return true;
            }

            if (cacheFile != null)
            {
                try
                {
                    Texture2D atlas = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    atlas.LoadImage(File.ReadAllBytes(cacheFile));

                    SetTexture(atlas);

					UnityEngine.Debug.Log(
						string.Format("LoadAtlas(file) : width={0}, height={1}, files={2}", 
						    texture.width, texture.height, uvRects.Count));

                    return true;
                }
                catch (Exception)
                {
                    cacheFile = null;
                }
            }

            return false;
        }
    }

    private const int padding = 2;
    private const int maximumAtlasSize = 2048;
    private const float cacheLoadThreshold = 0.8f;
    private const int fileCacheThreshold = 1024 * 1024;

    private static Shader shader = null;
    protected static Atlas emptyAtlas = null;
    protected static List<Atlas> atlases = new List<Atlas>();

    protected static Atlas EmptyAtlas
    {
        get
        {
            if (emptyAtlas == null)
            {
                emptyAtlas = new Atlas();
            }
            return emptyAtlas;
        }
    }

    public static Shader Shader
    {
        get
        {
            if (shader == null)
            {
                shader = Shader.Find("Unlit/Premultiplied Colored");
            }
            return shader;
        }
    }

    void OnDestroy()
    {
        ClearAtlas();
    }

    /// <summary>
    /// Atlases that StoreToCache accepts are kept, unloaded, for reloading; the rest are forgotten.
    /// </summary>
    private void ClearAtlas()
    {
        List<Atlas> list = new List<Atlas>();
        foreach (Atlas atlas in atlases)
        {
            if (atlas.StoreToCache())
            {
                list.Add(atlas);
            }
            atlas.Clear();
        }

        atlases.Clear();
        atlases = list;
    }

    /// <summary>
    /// Card numbers from 155 up come from the "smallCard2" bundle and lower ones from "smallCard".
    /// Returns null when the bundle is missing.
    /// </summary>
    protected virtual Texture2D LoadTexture(int monsterNum, string file)
    {
        AssetBundle bundle = null;
        if (monsterNum >= 155) {
            bundle = AssetBundleManager.getAssetBundle("smallCard2");
        } else {
            bundle = AssetBundleManager.getAssetBundle("smallCard");
        }
        
        if (bundle != null) {
            Texture2D tex = bundle.Load(file) as Texture2D;
            return tex;
        } else {
            UnityEngine.Debug.LogWarning ("no-bundle");
        }

        return null;
    }

    protected virtual void UnloadTexture(Texture2D tex)
    {
        Resources.UnloadAsset(tex);
    }

    private bool SpriteContains(string file)
    {
        if (EmptyAtlas.Contains(file))
        {
            return true;
        }

        foreach (Atlas atlas in atlases)
        {
            if (atlas.Contains(file))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Deletes every .png in the atlas cache folder. CreateAtlas calls it only when no atlas exists
    /// that could still point at one.
    /// </summary>
    private void CleanupCacheFiles()
    {
        string cache = string.Format("{0}/atlas", 
			Application.temporaryCachePath);
        if (Directory.Exists(cache))
        {
            string[] list = Directory.GetFiles(cache);
            foreach (string file in list)
            {
                if (Path.GetExtension(file) == ".png")
                {
                    File.Delete(file);
                }
            }
        }
    }

    /// <summary>
    /// Mutates the caller's list: names already present are removed and the rest are sorted.
    /// </summary>
    public void CreateAtlas(List<string> files)
    {
        UnityEngine.Debug.Log("CreateAtlas start " + files.Count);

        if (files.TrueForAll(SpriteContains))
        {
            return;
        }

        if (atlases.Count == 0)
        {
            CleanupCacheFiles();
        }

        files.RemoveAll(SpriteContains);
        if (files.Count == 0)
        {
            return;
        }

        foreach (Atlas atlas in atlases)
        {
            if (!atlas.Loaded)
            {
                List<string> list = atlas.Files;
                // An evicted atlas is reloaded when at least 80 percent of its names are
                // requested. With 10 names, 8 requests reach 8 >= 8.0 and reload it, and all 10
                // names then drop from the request.
                if (list.FindAll(files.Contains).Count >= cacheLoadThreshold * list.Count)
                {
                    if (atlas.LoadCache())
                    {
                        files.RemoveAll(list.Contains);
                    }
                }
            }
        }

        if (files.Count == 0)
        {
            return;
        }

        // Sorting keeps neighbouring names together in the same atlas.
        files.Sort();

        int width = -1, height = -1;
        bool keepRatio = true;
        List<Texture2D> textures = new List<Texture2D>();
        List<string> targets = new List<string>();
        string pattern = @"S_([0-9]+)([A|B])";
        foreach (string file in files)
        {
            Texture2D tex = null;
            int monsterNum = 1;
            // The number after "S_" picks the bundle; without a match, or when the digits do not
            // parse, 1 is used. For example, "S_160A" gives 160.
            Match m = Regex.Match(file, pattern);
            if (m.Success && !int.TryParse(m.Groups[1].Value, out monsterNum)) {
                monsterNum = 1;
            }
            tex = LoadTexture(monsterNum, file);
          
            if (tex == null)
            {
				UnityEngine.Debug.LogWarning ("null texture");
                // A missing texture maps to an empty rect in EmptyAtlas, so later calls treat the
                // name as loaded and do not retry it.
                EmptyAtlas.AddEmptySprite(file);
            }
            else
            {
                textures.Add(tex);
                targets.Add(file);

                if (width == -1)
                {
                    width = tex.width;
                    height = tex.height;
                }
                else if (keepRatio)
                {
                    // keepRatio stays true only while every loaded texture matches the first one's
                    // width and height.
                    keepRatio = width == tex.width && height == tex.height;
                }
            }
        }

        int numOfFiles = targets.Count;
        int numOfAtlases = 1;
        int size = numOfFiles;
        // With equal sizes, each chunk holds as many cells as a 1024 square, a 2048 by 1024 strip
        // or a 2048 square. For 128 x 128 cards these hold 64, 128 and 256. For example, 90 files
        // fit within 64 x 1.5 = 96, so size is 64 and two atlases of 64 and 26 are built. 150
        // files give size 128, and 300 give 256. Mixed sizes pack everything into one atlas.
        if (keepRatio)
        {
            int fullXCnt = Mathf.FloorToInt(maximumAtlasSize / width);
            int fullYCnt = Mathf.FloorToInt(maximumAtlasSize / height);
            int halfXCnt = Mathf.FloorToInt((maximumAtlasSize / 2) / width);
            int halfYCnt = Mathf.FloorToInt((maximumAtlasSize / 2) / height);

            int fullCapacity = fullXCnt * fullYCnt;
            int halfCapacity = halfXCnt * halfYCnt;
            int choice = Mathf.Min(fullXCnt * halfYCnt, halfXCnt * fullYCnt);

            if (numOfFiles <= halfCapacity * 1.5f)
            {
                size = halfCapacity;
            }
            else if (numOfFiles <= choice * 1.5f)
            {
                size = choice;
            }
            else
            {
                size = fullCapacity;
            }
        }

        numOfAtlases = Mathf.CeilToInt((float)numOfFiles / (float)size);

        for (int i = 0; i < numOfAtlases; i++)
        {
            int s = i * size;
            int l = size;
            if (s + l > numOfFiles)
            {
                l = numOfFiles - s;
            }

            atlases.Add(new Atlas(targets.GetRange(s, l), textures.GetRange(s, l)));
        }

        // The source textures are released once they have been copied into atlases.
        textures.ForEach(UnloadTexture);
        textures.Clear();

        Resources.UnloadUnusedAssets();
    }
}
