internal class Quad : Ease {

    /**
    * Easing equation function for a quadratic (t^2) easing in: accelerating from zero velocity.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseIn(double t, double b, double c, double d) {
        // t /= d runs before the second read of t, so both factors use the normalised 0..1 value.
        return c * (t /= d) * t + b;
    }

    /**
    * Easing equation function for a quadratic (t^2) easing out: decelerating from zero velocity.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseOut(double t, double b, double c, double d) {
        // Example: t/d = 0.5 gives −c * 0.5 * (−1.5) = 0.75c.
        return -c * (t /= d) * (t - 2) + b;
    }

    /**
    * Easing equation function for a quadratic (t^2) easing in/out: acceleration until halfway, then deceleration.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseInOut(double t, double b, double c, double d) {
        // t is rescaled to 0..2, and the first half is c/2 * t².
        if ((t /= d / 2) < 1) return c / 2 * t * t + b;
        // --t maps the second half to 0..1. At t = d: −c/2 * (1 * (−1) − 1) = c.
        return -c / 2 * ((--t) * (t - 2) - 1) + b;
    }
}
