/*
 * Adds one to the count each time the gobble manager raises its increment event, subscribing on
 * activation and unsubscribing on deactivation.
 */
using UnityEngine;

public class Achievement_FeedCount : Achievement_Count {

    protected override void OnActivate() {
        base.OnActivate();
        if (GobbleManager.Instance) {
            GobbleManager.Instance.OnIncrement += Increment;
        }
    }

    protected override void OnDeactivate() {
        base.OnDeactivate();
        if (GobbleManager.Instance) {
            GobbleManager.Instance.OnIncrement -= Increment;
        }
    }

}
