// Stand-in for UnityEngine.Texture and Texture2D (Unity 4.x). A Texture2D holds its pixels on the
// CPU (Color32, bottom row first, like Unity). LoadImage decodes PNG (non-interlaced; JPEG is not
// decoded and answers false), EncodeToPNG writes RGBA PNG, PackTextures packs rows of textures.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } set { } }
		public virtual int height { get { return 0; } set { } }
	}

	public sealed class Texture2D : Texture
	{
		int m_Width;
		int m_Height;
		Color32[] m_Pixels;

		/// <summary>
		/// The mipmap argument is ignored and only the full-size level is kept, whereas Unity also
		/// allocates the mipmap chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color32[width * height];
			this.format = format;
			name = "";
		}

		internal override Object InstantiateCopy()
		{
			Texture2D copy = (Texture2D)ShallowCopy();
			copy.m_Pixels = (Color32[])m_Pixels.Clone();
			return copy;
		}

		public override int width { get { return m_Width; } set { } }
		public override int height { get { return m_Height; } set { } }
		public TextureFormat format { get; private set; }

		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

		public void SetPixels32(Color32[] colors)
		{
			// An array of the wrong length is copied as far as both arrays reach; Unity rejects a
			// length that does not match the texture's pixel count.
			Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			// There is no bounds check: a block past the right edge reads on into the next row,
			// and one past the top throws IndexOutOfRangeException. Unity refuses a block outside
			// the texture with an error.
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
				for (int col = 0; col < blockWidth; col++)
					block[row * blockWidth + col] = m_Pixels[(y + row) * m_Width + x + col];
			return block;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = color;
		}

		// The pixels held here are the texture; there is no GPU copy to upload.
		public void Apply() { }

		public bool Resize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color32[width * height];
			return true;
		}

		// Shelf packing, tallest first, into the smallest power-of-two square (up to maximumAtlasSize)
		// that holds them. The texture becomes the atlas; the rects are in UV space (0..1).
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int[] order = new int[textures.Length];
			for (int i = 0; i < order.Length; i++) order[i] = i;
			Array.Sort(order, (a, b) => textures[b].height.CompareTo(textures[a].height));

			int[] px = new int[textures.Length], py = new int[textures.Length];
			int size = 1;
			while (true)
			{
				if (Place(textures, order, padding, size, px, py) || size >= maximumAtlasSize) break;
				size *= 2;
			}
			int atlasHeight = size;
			for (int i = 0; i < textures.Length; i++) atlasHeight = Math.Max(atlasHeight, py[i] + textures[i].height);
			// Textures that do not fit are only warned about: the atlas grows taller than
			// maximumAtlasSize and rows past the right edge are cut off. Unity instead scales the
			// textures down to fit.
			if (atlasHeight > size) Debug.LogWarning("PackTextures: the textures do not fit in " + maximumAtlasSize + "x" + maximumAtlasSize);

			Resize(size, atlasHeight);
			Rect[] rects = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				Texture2D t = textures[i];
				for (int row = 0; row < t.m_Height; row++)
					Array.Copy(t.m_Pixels, row * t.m_Width, m_Pixels, (py[i] + row) * m_Width + px[i], Math.Min(t.m_Width, m_Width - px[i]));
				rects[i] = new Rect((float)px[i] / m_Width, (float)py[i] / m_Height, (float)t.m_Width / m_Width, (float)t.m_Height / m_Height);
			}
			return rects;
		}

		static bool Place(Texture2D[] textures, int[] order, int padding, int size, int[] px, int[] py)
		{
			int x = 0, y = 0, rowHeight = 0;
			foreach (int i in order)
			{
				Texture2D t = textures[i];
				if (x > 0 && x + t.width > size)
				{
					x = 0;
					y += rowHeight + padding;
					rowHeight = 0;
				}
				px[i] = x;
				py[i] = y;
				x += t.width + padding;
				rowHeight = Math.Max(rowHeight, t.height);
			}
			for (int i = 0; i < textures.Length; i++)
				if (px[i] + textures[i].width > size || py[i] + textures[i].height > size) return false;
			return true;
		}

		// ---------------- PNG ----------------

		static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[(m_Width * 4 + 1) * m_Height];
			int o = 0;
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw[o++] = 0;
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = m_Pixels[y * m_Width + x];
					raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; raw[o++] = c.a;
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(PngSignature, 0, PngSignature.Length);
			byte[] header = new byte[13];
			WriteInt(header, 0, m_Width);
			WriteInt(header, 4, m_Height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 8) return false;
			for (int i = 0; i < 8; i++)
				if (data[i] != PngSignature[i]) return false;
			try
			{
				return DecodePng(data);
			}
			catch (Exception)
			{
				// On failure the texture is left as it was, whereas Unity replaces its contents
				// with a small question-mark image.
				return false;
			}
		}

		bool DecodePng(byte[] data)
		{
			int w = 0, h = 0, depth = 0, colorType = 0, interlace = 0;
			byte[] palette = null, paletteAlpha = null;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length)
			{
				int length = ReadInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (type == "IHDR")
				{
					w = ReadInt(data, body);
					h = ReadInt(data, body + 4);
					depth = data[body + 8];
					colorType = data[body + 9];
					interlace = data[body + 12];
				}
				else if (type == "PLTE") { palette = new byte[length]; Array.Copy(data, body, palette, 0, length); }
				else if (type == "tRNS") { paletteAlpha = new byte[length]; Array.Copy(data, body, paletteAlpha, 0, length); }
				else if (type == "IDAT") idat.Write(data, body, length);
				else if (type == "IEND") break;
				pos = body + length + 4;
			}
			if (w <= 0 || h <= 0 || interlace != 0) return false;
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
			if (channels == 0 || (colorType == 3 && palette == null)) return false;

			int bitsPerPixel = channels * depth;
			int stride = (w * bitsPerPixel + 7) / 8;
			int bpp = Math.Max(1, bitsPerPixel / 8);
			byte[] raw;
			idat.Position = 0;
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
			using (MemoryStream outStream = new MemoryStream())
			{
				z.CopyTo(outStream);
				raw = outStream.ToArray();
			}
			if (raw.Length < (stride + 1) * h) return false;

			Color32[] pixels = new Color32[w * h];
			byte[] prev = new byte[stride], cur = new byte[stride];
			for (int y = 0; y < h; y++)
			{
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
				Unfilter(filter, cur, prev, bpp);
				for (int x = 0; x < w; x++)
					pixels[(h - 1 - y) * w + x] = ReadPixel(cur, x, depth, colorType, palette, paletteAlpha);
				byte[] t = prev; prev = cur; cur = t;
			}

			m_Width = w;
			m_Height = h;
			m_Pixels = pixels;
			format = TextureFormat.ARGB32;
			return true;
		}

		static void Unfilter(int filter, byte[] cur, byte[] prev, int bpp)
		{
			for (int i = 0; i < cur.Length; i++)
			{
				int a = i >= bpp ? cur[i - bpp] : 0;
				int b = prev[i];
				int c = i >= bpp ? prev[i - bpp] : 0;
				int add;
				switch (filter)
				{
					case 1: add = a; break;
					case 2: add = b; break;
					case 3: add = (a + b) / 2; break;
					case 4:
						int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
						add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
						break;
					default: add = 0; break;
				}
				cur[i] = (byte)(cur[i] + add);
			}
		}

		static int Sample(byte[] row, int index, int depth)
		{
			if (depth == 8) return row[index];
			if (depth == 16) return row[index * 2];
			int perByte = 8 / depth;
			int shift = 8 - depth * (index % perByte + 1);
			int value = (row[index / perByte] >> shift) & ((1 << depth) - 1);
			return value;
		}

		static Color32 ReadPixel(byte[] row, int x, int depth, int colorType, byte[] palette, byte[] paletteAlpha)
		{
			switch (colorType)
			{
				case 0:
					{
						int v = Sample(row, x, depth);
						byte g = (byte)(depth < 8 ? v * 255 / ((1 << depth) - 1) : v);
						return new Color32(g, g, g, 255);
					}
				case 2:
					return new Color32((byte)Sample(row, x * 3, depth), (byte)Sample(row, x * 3 + 1, depth), (byte)Sample(row, x * 3 + 2, depth), 255);
				case 3:
					{
						int i = Sample(row, x, depth);
						byte alpha = paletteAlpha != null && i < paletteAlpha.Length ? paletteAlpha[i] : (byte)255;
						return new Color32(palette[i * 3], palette[i * 3 + 1], palette[i * 3 + 2], alpha);
					}
				case 4:
					{
						byte g = (byte)Sample(row, x * 2, depth);
						return new Color32(g, g, g, (byte)Sample(row, x * 2 + 1, depth));
					}
				default:
					return new Color32((byte)Sample(row, x * 4, depth), (byte)Sample(row, x * 4 + 1, depth), (byte)Sample(row, x * 4 + 2, depth), (byte)Sample(row, x * 4 + 3, depth));
			}
		}

		static int ReadInt(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		static void WriteInt(byte[] b, int i, int v)
		{
			b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] body)
		{
			byte[] head = new byte[8];
			WriteInt(head, 0, body.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(body, 0, body.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), body, 0, body.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			WriteInt(tail, 0, (int)crc);
			s.Write(tail, 0, 4);
		}

		static uint[] s_CrcTable;

		static uint Crc(uint crc, byte[] data, int offset, int count)
		{
			if (s_CrcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				s_CrcTable = table;
			}
			for (int i = offset; i < offset + count; i++) crc = s_CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}
}
