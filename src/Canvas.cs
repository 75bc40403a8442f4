/*
 * Composites textures onto an in-memory RGBA pixel buffer. Changes reach the GPU only after Apply
 * copies the buffer into the texture.
 */
using UnityEngine;

public class Canvas {
	/// <summary>
	/// The new texture starts the same size as the source and gets the source's pixels only when
	/// Apply runs.
	/// </summary>
	public Canvas(Texture2D tex) {
		this.pixels = tex.GetPixels32();
		this.texture = new Texture2D(tex.width, tex.height, TextureFormat.ARGB32, false);
	}

	public Canvas(TextAsset bin) {
		this.texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		this.texture.LoadImage(bin.bytes);
		this.pixels = this.texture.GetPixels32();
	}

	private Texture2D texture;
	public Texture2D Texture {
		get {
			return this.texture;
		}
	}

	private Color32[] pixels;
	public void Draw(Texture2D src, int x, int y) {
		this.Draw(src.GetPixels32(), src.width, src.height, x, y);
	}

	public void Draw(TexturePixels src, int x, int y) {
		this.Draw(src.pixels, src.width, src.height, x, y);
	}

	/// <summary>
	/// Pixel arrays run bottom row first, while left and top are measured from the canvas's
	/// top-left. With a 100-row canvas, a 10-row source and top 5, source row 0 lands in canvas row
	/// 85. Opaque pixels overwrite, transparent ones are skipped, and partial ones blend while
	/// keeping the destination alpha. For example, alpha 128 blends red 0 toward 200 to give 100.
	/// </summary>
	public void Draw(Color32[] srcPixels, int width, int height, int left, int top, Color? color = null) {
		int textureWidth = this.texture.width;
		int textureHeight = this.texture.height;
		for (int i = height - 1; i >= 0; i--) {
			int srcIndex = (height - 1 - i) * width;
			int thisIndex = (textureHeight - 1 - (i + top)) * textureWidth + left;
			for (int j = 0; j < width; j++) {
				var dest = this.pixels[thisIndex];
				var src = srcPixels[srcIndex];
				if (color != null) {
					// The tint multiplies every channel, alpha included.
					src = (Color32)(color.Value * src);
				}
				if (src.a == 255) {
					dest = src;
				} else if (src.a > 0) {
					float r = src.a / 255.0f;
					dest = new Color32((byte)Mathf.Lerp(dest.r, src.r, r), (byte)Mathf.Lerp(dest.g, src.g, r), (byte)Mathf.Lerp(dest.b, src.b, r), dest.a);
				}
				this.pixels[thisIndex] = dest;

				srcIndex++;
				thisIndex++;
			}
		}
	}

	public void Apply()
	{
		this.texture.SetPixels32(this.pixels);
		this.texture.Apply();
	}

	public class TexturePixels {
		public TexturePixels(Texture2D tex) {
			this.width = tex.width;
			this.height = tex.height;
			this.pixels = tex.GetPixels32();
		}
		
		public int width { get; private set;}
		public int height { get; private set;}
		public Color32[] pixels { get; private set;}
	}

}
