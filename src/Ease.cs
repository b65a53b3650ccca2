using System;

/// <summary>Base of the easing equations.</summary>
internal class Ease {

    protected const double HALF_PI = Math.PI / 2;
}
