// Stand-in for Unity's Texture2D, TextureFormat, TextAsset and Resources (the engine is not on this machine).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		internal byte[] data;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		// keeps the bytes; a PNG gives the texture its own size, as Unity does
		public bool LoadImage(byte[] data)
		{
			this.data = data;
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			return true;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; private set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		internal TextAsset(byte[] bytes) { this.bytes = bytes; }
	}

	public static class Resources
	{
		// the file under Host.resourcesPath whose path without extension is the given one ("a/b" for a/b.png)
		public static Object Load(string path)
		{
			string root = Host.resourcesPath;
			if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(path) || !Directory.Exists(root)) return null;
			string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			// Every file, an image too, comes back as a TextAsset, unlike Unity, which gives an
			// imported image as a Texture2D.
			foreach (string file in files)
			{
				string relative = Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/');
				if (string.Equals(relative, path, StringComparison.OrdinalIgnoreCase))
					return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			return null;
		}
	}
}
