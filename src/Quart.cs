internal class Quart : Ease {

    /**
    * Easing equation function for a quartic (t^4) easing in: accelerating from zero velocity.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseIn(double t, double b, double c, double d) {
        // t is normalised once, and the four reads all use t/d, giving (t/d)^4.
        return c * (t /= d) * t * t * t + b;
    }

    /**
    * Easing equation function for a quartic (t^4) easing out: decelerating from zero velocity.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseOut(double t, double b, double c, double d) {
        // t becomes t/d − 1, in −1..0. t^4 then falls from 1 to 0, so the result runs from b to b
        // + c.
        return -c * ((t = t / d - 1) * t * t * t - 1) + b;
    }

    /**
    * Easing equation function for a quartic (t^4) easing in/out: acceleration until halfway, then deceleration.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseInOut(double t, double b, double c, double d) {
        // t is rescaled to 0..2, and the first half is c/2 * t^4.
        if ((t /= d / 2) < 1) return c / 2 * t * t * t * t + b;
        // t -= 2 maps the second half to −1..0. At t = d: −c/2 * (0 − 2) = c.
        return -c / 2 * ((t -= 2) * t * t * t - 2) + b;
    }

}
