/*
 * Each time the object is enabled, it waits two seconds, shows the wish writer, moves it through
 * _positions 0 to 10, pauses, moves it from 10 straight to 13, and then hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SnowFlakeTutorial : BaseTutorial  {

    public void OnEnable()
    {
        StartCoroutine(Tutorial());
    }

    IEnumerator Tutorial()
    {
        yield return new WaitForSeconds(2);


        yield return StartCoroutine(ShowWishWriter());

        // The first leg takes 0.4 s, legs from 1 to 6 take 0.2 s each, and legs from 6 to 10 take
        // 0.3 s each; _positions needs at least 14 entries.
        for (int i = 0; i < 1; i++)
        {
            yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[i], _positions[i + 1], 0.4f, null));
        }

        for (int i = 1; i < 6; i++)
        {
            yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[i], _positions[i + 1], 0.2f, null));
        }

        for (int i = 6; i < 10; i++)
        {
            yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[i], _positions[i + 1], 0.3f, null));
        }

        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(_tween.Translation(_wishWriter, _positions[10], _positions[13], 0.8f, null));

        yield return StartCoroutine(HideWishWriter());
    }
}
