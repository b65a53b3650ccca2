using System;

internal class Sine : Ease {

    /**
    * Easing equation function for a sinusoidal (sin(t)) easing in: accelerating from zero velocity.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseIn(double t, double b, double c, double d) {
        // cos goes from 1 to 0 as t goes from 0 to d, so the result goes from b to b + c.
        return -c * Math.Cos(t / d * HALF_PI) + c + b;
    }

    /**
    * Easing equation function for a sinusoidal (sin(t)) easing out: decelerating from zero velocity.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseOut(double t, double b, double c, double d) {
        // Example: t = d/2 gives c * sin(π/4) ≈ 0.707c.
        return c * Math.Sin(t / d * HALF_PI) + b;
    }

    /**
    * Easing equation function for a sinusoidal (sin(t)) easing in/out: acceleration until halfway, then deceleration.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseInOut(double t, double b, double c, double d) {
        // cos(πt/d) runs from 1 to −1, so −(cos − 1)/2 runs from 0 to 1. At t = d/2 the result is
        // exactly b + c/2.
        return -c / 2 * (Math.Cos(Math.PI * t / d) - 1) + b;
    }

}
