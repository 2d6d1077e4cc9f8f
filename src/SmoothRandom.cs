/*
 * Supplies slowly wandering values by sampling one shared fractal noise, built on first use, at a
 * time-scaled input. Each vector axis uses different constants.
 */
using UnityEngine;

//=========================================================
//FLOAT SMOOTHRANDOM
//used to join the sprites, a random curve with no large
//chaotic shifts, by using Time.time against the
//Fractal noise. Pass in the amount and the speed
//=========================================================
public class SmoothRandom
{
    private static FractalNoise s_Noise;
	
    public static Vector3 GetVector3(float speed)
    {
        float t = Time.time * 0.01f * speed;
        return new Vector3(Get().HybridMultifractal(t, 15.73f, 0.58f)
                           , Get().HybridMultifractal(t, 63.94f, 0.58f)
                           , Get().HybridMultifractal(t, 0.2f, 0.58f));
    }
	
    public static float Get(float speed)
    {
        float t = Time.time * 0.01f * speed;
        // Time is scaled by another 0.01, so speed 1 at 10 seconds gives an input of 0.001, a
        // hundredth of GetVector3's.
        return Get().HybridMultifractal(t * 0.01f, 15.7f, 0.65f);
    }
	
    private static FractalNoise Get()
    {
        if (s_Noise == null)
            s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);
        return s_Noise;
    }
}
