/*
 * Provides a static AskForReview method whose call performs no work.
 */
using UnityEngine;

public class ReviewRequest {
    public static void AskForReview() {
    }
}
