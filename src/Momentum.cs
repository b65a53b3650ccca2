/*
 * Holds a decaying 3D velocity. AddMove folds new movement in, and Update multiplies the velocity
 * by momentumBreak. IsMomentumLeft reports whether any axis still exceeds 0.01 in magnitude.
 */
using UnityEngine;

public class Momentum {

    private const float MINIMAL_MOVEMENT = 0.01f;

    public Vector3 val = Vector3.zero;
    public float momentumBreak;

    public Momentum(float momentumBreak = 0.8f) {
        this.momentumBreak = momentumBreak;
    }

    public void AddMove(Vector3 move) {
        for (int i = 0; i < 3; i++) {
            // An axis near zero takes the new move as it is. Otherwise the old and new values are
            // summed and damped, so 1 plus 1 with a break of 0.8 gives 1.6.
            if (val[i] < MINIMAL_MOVEMENT && val[i] > -MINIMAL_MOVEMENT) {
                val[i] = move[i];
            } else {
                val[i] = (val[i] + move[i]) * momentumBreak;
            }
        }
    }

    public bool IsMomentumLeft() {
        for (int i = 0; i < 3; i++) {
            if (val[i] > MINIMAL_MOVEMENT || val[i] < -MINIMAL_MOVEMENT) {
                return true;
            }
        }
        return false;
    }

    public void Reset() {
        val = Vector3.zero;
    }

    public void Update(float deltaTime = 0f) {
        val *= momentumBreak;
    }
}
