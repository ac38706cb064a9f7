/*
 * Coroutine that yields once and never calls either callback.
 */
using System;
using System.Collections;

public class NativeReviewRequest
{
    private const float RETRY_OFFSET = 0.5f;

    public static IEnumerator RequestReview(Action failedCallback, Action showedCallback)
    {
        yield return null;
    }
}
