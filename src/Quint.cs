internal class Quint : Ease {

    /**
    * Easing equation function for a quintic (t^5) easing in: accelerating from zero velocity.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseIn(double t, double b, double c, double d) {
        // t is normalised once before the five reads, giving c * (t/d)^5.
        return c * (t /= d) * t * t * t * t + b;
    }

    /**
    * Easing equation function for a quintic (t^5) easing out: decelerating from zero velocity.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseOut(double t, double b, double c, double d) {
        // t/d − 1 lies in −1..0, and the odd power keeps it negative. Example: t/d = 0.5 gives
        // (−0.5)^5 + 1 = 0.96875.
        return c * ((t = t / d - 1) * t * t * t * t + 1) + b;
    }

    /**
    * Easing equation function for a quintic (t^5) easing in/out: acceleration until halfway, then deceleration.
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseInOut(double t, double b, double c, double d) {
        if ((t /= d / 2) < 1) return c / 2 * t * t * t * t * t + b;
        // At the midpoint (t = 1) t -= 2 gives −1, so the result is c/2 * 1 + b, matching the
        // first half.
        return c / 2 * ((t -= 2) * t * t * t * t + 2) + b;
    }
}
