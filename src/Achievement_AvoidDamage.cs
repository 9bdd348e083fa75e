/*
 * Counts avoided-damage events from the ship whose reason or source tag equals damageReason,
 * listening only between activation and deactivation.
 */
using UnityEngine;

public class Achievement_AvoidDamage : Achievement_Count {

    public string damageReason = "electricity";

    void OnAvoidDamage(string reason, GameObject sourceObject) {
        // Either the reason string or the source object's tag may match; a missing source object
        // skips the tag check, so only the reason is compared.
        if (reason == damageReason || (sourceObject && sourceObject.tag == damageReason)) {
            Increment();
        }
    }

    protected override void OnActivate() {
        base.OnActivate();
        if (Ship.Instance) {
            Ship.Instance.OnAvoidDamage += OnAvoidDamage;
        }
    }

    protected override void OnDeactivate() {
        base.OnDeactivate();
        if (Ship.Instance) {
            Ship.Instance.OnAvoidDamage -= OnAvoidDamage;
        }
    }

}
