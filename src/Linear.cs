/// <summary>
/// All four methods compute the same straight line, so choosing EaseIn, EaseOut or EaseInOut here
/// changes nothing.
/// </summary>
internal class Linear : Ease {

    /**
    * Easing equation function for a simple linear tweening, with no easing
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseNone(double t, double b, double c, double d) {
        // Example: t = 1, d = 4, b = 10, c = 8 gives 12. d must be non-zero; with doubles, d = 0
        // yields infinity or NaN rather than an exception.
        return c * t / d + b;
    }

    /**
    * Easing equation function for a simple linear tweening, with no easing
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseIn(double t, double b, double c, double d) {
        return c * t / d + b;
    }
    /**
    * Easing equation function for a simple linear tweening, with no easing
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseOut(double t, double b, double c, double d) {
        return c * t / d + b;
    }

    /**
    * Easing equation function for a simple linear tweening, with no easing
    *
    * @param t		Current time (in frames or seconds).
    * @param b		Starting value.
    * @param c		Change needed in value.
    * @param d		Expected easing duration (in frames or seconds).
    * @return		The correct value.
    */
    public static double EaseInOut(double t, double b, double c, double d) {
        return c * t / d + b;
    }


}
