/// <summary>
/// The formulas are the same as Quint's, so the two give identical values. Editing one does not
/// change the other.
/// </summary>
internal class Strong : Ease {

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
        // t is normalised before the five reads, giving c * (t/d)^5.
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
        // Example: t/d = 0.5 gives c * 0.96875 + b.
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
        // The halves meet at t = 1 with the value b + c/2.
        if ((t /= d / 2) < 1) return c / 2 * t * t * t * t * t + b;
        return c / 2 * ((t -= 2) * t * t * t * t + 2) + b;
    }


}
