/*
 * Counts ship direction changes that happen while the ship's orbit state equals inOrbit, listening
 * only between activation and deactivation.
 */
using UnityEngine;

public class Achievement_Reverse : Achievement_Count {

    public bool inOrbit = true;

    protected void OnChangeDirection() {
        // With inOrbit true only reversals made in orbit count; with it false only those made
        // outside orbit count.
        if (Ship.Instance.InOrbit == inOrbit) {
            Increment();
        }
    }

    protected override void OnActivate() {
        base.OnActivate();
        if (Ship.Instance) {
            Ship.Instance.OnChangeDirection += OnChangeDirection;
        }
    }

    protected override void OnDeactivate() {
        base.OnDeactivate();
        if (Ship.Instance) {
            Ship.Instance.OnChangeDirection -= OnChangeDirection;
        }
    }

}
