// Stand-in for the Perlin noise class the game's scripts came with: own gradient noise, values about -1..1.
using System;

public class Perlin
{
	const int Size = 256;
	static readonly int[] perm = MakePermutation();
	static readonly float[] grad1 = MakeGradients1();
	static readonly float[,] grad2 = MakeGradients2();
	static readonly int[,] grad3 = { {1,1,0}, {-1,1,0}, {1,-1,0}, {-1,-1,0}, {1,0,1}, {-1,0,1}, {1,0,-1}, {-1,0,-1}, {0,1,1}, {0,-1,1}, {0,1,-1}, {0,-1,-1} };

	// a fixed shuffle of 0..255 (seeded), written twice so that lookups need no wrapping
	static int[] MakePermutation()
	{
		var rng = new Random(1234);
		int[] p = new int[Size];
		for (int i = 0; i < Size; i++) p[i] = i;
		for (int i = Size - 1; i > 0; i--) { int j = rng.Next(i + 1); int t = p[i]; p[i] = p[j]; p[j] = t; }
		int[] pp = new int[Size * 2];
		for (int i = 0; i < Size * 2; i++) pp[i] = p[i % Size];
		return pp;
	}
	static float[] MakeGradients1()
	{
		var rng = new Random(5678);
		float[] g = new float[Size];
		for (int i = 0; i < Size; i++) g[i] = (float)(rng.NextDouble() * 2.0 - 1.0);
		return g;
	}
	static float[,] MakeGradients2()
	{
		var rng = new Random(9012);
		float[,] g = new float[Size, 2];
		for (int i = 0; i < Size; i++) { double a = rng.NextDouble() * Math.PI * 2.0; g[i, 0] = (float)Math.Cos(a); g[i, 1] = (float)Math.Sin(a); }
		return g;
	}

	static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }
	static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
	static int Cell(float v, out float frac) { int i = (int)Math.Floor(v); frac = v - i; return i & (Size - 1); }

	public float Noise(float x)
	{
		int i = Cell(x, out float fx);
		float a = grad1[perm[i]] * fx;
		float b = grad1[perm[i + 1]] * (fx - 1f);
		return Lerp(a, b, Fade(fx)) * 2f;
	}

	float Dot2(int h, float x, float y) { return grad2[h, 0] * x + grad2[h, 1] * y; }
	public float Noise(float x, float y)
	{
		int i = Cell(x, out float fx), j = Cell(y, out float fy);
		int a = perm[i] + j, b = perm[i + 1] + j;
		float u = Fade(fx), v = Fade(fy);
		float n0 = Lerp(Dot2(perm[a], fx, fy), Dot2(perm[b], fx - 1f, fy), u);
		float n1 = Lerp(Dot2(perm[a + 1], fx, fy - 1f), Dot2(perm[b + 1], fx - 1f, fy - 1f), u);
		return Lerp(n0, n1, v) * 1.41421356f;
	}

	float Dot3(int h, float x, float y, float z) { h %= 12; return grad3[h, 0] * x + grad3[h, 1] * y + grad3[h, 2] * z; }
	public float Noise(float x, float y, float z)
	{
		int i = Cell(x, out float fx), j = Cell(y, out float fy), k = Cell(z, out float fz);
		int a = perm[i] + j, b = perm[i + 1] + j;
		int aa = perm[a] + k, ab = perm[a + 1] + k, ba = perm[b] + k, bb = perm[b + 1] + k;
		float u = Fade(fx), v = Fade(fy), w = Fade(fz);
		float x00 = Lerp(Dot3(perm[aa], fx, fy, fz), Dot3(perm[ba], fx - 1f, fy, fz), u);
		float x10 = Lerp(Dot3(perm[ab], fx, fy - 1f, fz), Dot3(perm[bb], fx - 1f, fy - 1f, fz), u);
		float x01 = Lerp(Dot3(perm[aa + 1], fx, fy, fz - 1f), Dot3(perm[ba + 1], fx - 1f, fy, fz - 1f), u);
		float x11 = Lerp(Dot3(perm[ab + 1], fx, fy - 1f, fz - 1f), Dot3(perm[bb + 1], fx - 1f, fy - 1f, fz - 1f), u);
		return Lerp(Lerp(x00, x10, v), Lerp(x01, x11, v), w);
	}
}
