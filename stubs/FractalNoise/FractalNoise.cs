// Stands in for FractalNoise from Unity's procedural examples (Perlin.cs): Musgrave's hybrid multifractal built on
// 2D gradient (Perlin) noise, written from the published algorithms. The gradient table comes from a fixed seed, so
// the same inputs always give the same value.
using System;

public class FractalNoise
{
    readonly float lacunarity;
    readonly float octaves;
    readonly float[] exponents;
    readonly int[] permutation = new int[512];

    // h is the fractal increment (roughness), lacunarity the frequency step between octaves, octaves how many there are.
    public FractalNoise(float h, float lacunarity, float octaves)
    {
        this.lacunarity = lacunarity;
        this.octaves = octaves;
        exponents = new float[(int)octaves + 1];
        float frequency = 1f;
        for (int i = 0; i < exponents.Length; i++)
        {
            exponents[i] = (float)Math.Pow(frequency, -h);
            frequency *= lacunarity;
        }
        var random = new Random(0);
        var p = new int[256];
        for (int i = 0; i < 256; i++)
        {
            p[i] = i;
        }
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1);
            int t = p[i];
            p[i] = p[j];
            p[j] = t;
        }
        for (int i = 0; i < 512; i++)
        {
            permutation[i] = p[i & 255];
        }
    }

    public float HybridMultifractal(float x, float y, float offset)
    {
        float result = (Noise(x, y) + offset) * exponents[0];
        float weight = result;
        x *= lacunarity;
        y *= lacunarity;
        int i;
        for (i = 1; weight > 0.001f && i < (int)octaves; i++)
        {
            if (weight > 1f)
            {
                weight = 1f;
            }
            float signal = (Noise(x, y) + offset) * exponents[i];
            result += weight * signal;
            weight *= signal;
            x *= lacunarity;
            y *= lacunarity;
        }
        float remainder = octaves - (int)octaves;
        result += remainder * Noise(x, y) * exponents[i];
        return result;
    }

    // Gradient noise in about [-1, 1], 0 on integer lattice points.
    float Noise(float x, float y)
    {
        int xi = (int)Math.Floor(x);
        int yi = (int)Math.Floor(y);
        float xf = x - xi;
        float yf = y - yi;
        xi &= 255;
        yi &= 255;
        float u = Fade(xf);
        float v = Fade(yf);
        int aa = permutation[permutation[xi] + yi];
        int ab = permutation[permutation[xi] + yi + 1];
        int ba = permutation[permutation[xi + 1] + yi];
        int bb = permutation[permutation[xi + 1] + yi + 1];
        float x1 = Lerp(Grad(aa, xf, yf), Grad(ba, xf - 1f, yf), u);
        float x2 = Lerp(Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f), u);
        return Lerp(x1, x2, v);
    }

    static float Fade(float t)
    {
        return t * t * t * (t * (t * 6f - 15f) + 10f);
    }

    static float Lerp(float a, float b, float t)
    {
        return a + t * (b - a);
    }

    static float Grad(int hash, float x, float y)
    {
        switch (hash & 7)
        {
            case 0: return x + y;
            case 1: return -x + y;
            case 2: return x - y;
            case 3: return -x - y;
            case 4: return x;
            case 5: return -x;
            case 6: return y;
            default: return -y;
        }
    }
}
