/*
 * Shapes of the easing functions in Equations: time t, duration d, start value b and change c give the
 * value at t (b at t = 0, b + c at t = d). The turn-back shape takes the part of the change it reaches.
 */
namespace Alsanor.Utils
{
    public delegate float EquationDelegate(float t, float d, float b, float c);

    public delegate float LinearTurnBackDelegate(float t, float d, float b, float c, float part);
}
