using System;

internal class Expo : Ease {

    /**
    * Easing equation function for an exponential (2^t) easing in: accelerating from zero velocity.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseIn(double t, double b, double c, double d) {
        // The t == 0 branch returns b exactly. Otherwise 2^(10(t/d−1)) is 2^-10 ≈ 0.001 at the
        // start, and subtracting c * 0.001 pulls that toward b. At t = d the result is b + 0.999c.
        return (t == 0) ? b : c * Math.Pow(2, 10 * (t / d - 1)) + b - c * 0.001;
    }

    /**
    * Easing equation function for an exponential (2^t) easing out: decelerating from zero velocity.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseOut(double t, double b, double c, double d) {
        // t == d is tested so the end lands exactly on b + c. The formula alone gives b + c(1 −
        // 2^-10) there.
        return (t == d) ? b + c : c * (-Math.Pow(2, -10 * t / d) + 1) + b;
    }

    /**
    * Easing equation function for an exponential (2^t) easing in/out: acceleration until halfway, then deceleration.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseInOut(double t, double b, double c, double d) {
        if (t == 0) return b;
        if (t == d) return b + c;
        // t is rescaled so 0..d maps to 0..2. Values below 1 are the accelerating first half.
        if ((t = t / (d / 2)) < 1) return c / 2 * Math.Pow(2, 10 * (t - 1)) + b;
        // --t shifts the second half to 0..1. At t = 1 this gives b + c/2, matching the first
        // half.
        return c / 2 * (-Math.Pow(2, -10 * --t) + 2) + b;
    }


}
