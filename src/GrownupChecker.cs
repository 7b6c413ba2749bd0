/*
 * Gates an action behind an arithmetic question written in words: the player dials a three-digit
 * answer, and OnCodeCorrect fires when it matches. Awake builds twenty parallel question and
 * answer arrays and wires each child button to a digit. OnEnable picks a question different from
 * the last one and resets the entry. DialButtonClick adds up digits and lights one star per digit,
 * CheckSolution compares the total, and FadeColors flashes the stars green or red before clearing
 * them.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Serializable lets OnCodeCorrect be set up in the inspector.
/// </summary>
[Serializable]
public class OnActionComplete : UnityEngine.Events.UnityEvent
{
}

public class GrownupChecker : MonoBehaviour
{
    [Tooltip("Text component where the question endsup")]
    public Text QuestionText;
    [Tooltip("The three lock stars")]
    public Text[] Locks;
    [Tooltip("The ten dial buttons")]
    public Button[] DialButtons;

   /// <summary>
   /// FormerlySerializedAs keeps listeners that were saved under the name OnHidePanel.
   /// </summary>
   [SerializeField] [FormerlySerializedAs("OnHidePanel")]
    public OnActionComplete OnCodeCorrect;

    private Button[] _dialButtons;
    /// <summary>
    /// It starts at -1, so the first GetRandom call excludes no real index.
    /// </summary>
    private int _questionId = -1;
    /// <summary>
    /// This is the digit the next press fills: 1 for hundreds, 2 for tens, 3 for ones.
    /// </summary>
    private int _select = 1;
    private string[] _questions;
    private int[] _anwsers;
    private int _unlockNumber;
    private Color _activeColor;
    private Color _falseColor = Color.red;
    private bool _runningFalseShow;
    private void Awake()
    {
        // The color is captured before DisableLocks, which resets every star to it, so the first
        // star's inspector color becomes the lit color for all stars.
        _activeColor = Locks[0].color;
        DisableLocks();
        GenerateQuestions();
        GetDialButtons();
    }

    void OnEnable()
    {
        _questionId = GetRandom(0, _questions.Length, _questionId);
        QuestionText.text = _questions[_questionId];
        // A new question starts from the first digit, with no star lit.
        _select = 1;
        _unlockNumber = 0;
        DisableLocks();
    }

    private void GetDialButtons()
    {
        // Every Button under this object is wired. Its position in hierarchy order is the digit it
        // enters, so the fourth button found sends 3.
        _dialButtons = GetComponentsInChildren<Button>();
        for (var i = 0; i < _dialButtons.Length; i++)
        {
            var id = i;
            _dialButtons[i].onClick.AddListener(() => DialButtonClick(id));
        }
    }

    private void DialButtonClick(int nr)
    {
        // A press during a flash stops the flash and clears the stars. StopCoroutine with a string
        // only matches coroutines started by name, which is why FadeColors is always started with
        // its name.
        if (_runningFalseShow)
        {
            _runningFalseShow = false;
            StopCoroutine("FadeColors");
            DisableLocks();
        }

        // Digits add by position: pressing 7, 5, 0 gives 700 + 50 + 0 = 750, the answer to
        // question 2.
        switch (_select)
        {
            case 1:
                _unlockNumber += 100*nr;
                Locks[0].enabled = true;
                _select++;
                break;
            case 2:
                _unlockNumber += 10*nr;
                Locks[1].enabled = true;
                _select++;
                break;
            case 3:
                _unlockNumber += nr;
                Locks[2].enabled = true;
                // _select is not advanced here; FalseNumber or HidePanel sets it back to 1.
                CheckSolution();
                break;
        }
    }

    private void CheckSolution()
    {
        if (_unlockNumber == _anwsers[_questionId])
        {
            CorrectNumber();
        }
        else
        {
            FalseNumber();
        }
    }

    private void CorrectNumber()
    {
        StartCoroutine("FadeColors", Color.green );
        // HidePanel runs 0.6 s later, which is about when the two 0.3 s fade phases end.
        Invoke("HidePanel", 0.6f);
    }

    private void HidePanel()
    {
        _select = 1;
        _unlockNumber = 0;
        if (OnCodeCorrect != null)
        {
            OnCodeCorrect.Invoke();
        }
    }

    private int GetRandom(int lower, int upper, int exclude)
    {
        // Unity's integer Range excludes upper, so the index stays inside the array. The draw
        // repeats until it differs from exclude.
        var r = Random.Range(lower, upper);
        while (r == exclude)
        {
            r = Random.Range(lower, upper);
        }
        return r;
    }

    private void FalseNumber()
    {
        _select = 1;
        _unlockNumber = 0;
        StartCoroutine("FadeColors", _falseColor);
    }

    /// <summary>
    /// The flash has two 0.3 s phases driven by Time.deltaTime. The stars blend from the lit color
    /// to gotoColor, then to a fully transparent copy of it, and are then disabled. Progress can
    /// pass 1 on the last frame, and Color.Lerp clamps it.
    /// </summary>
    private IEnumerator FadeColors(Color gotoColor)
    {
        _runningFalseShow = true;
        const float time = 0.3f;
        float timer = 0;
        var progress = 0f;
        Color hiddenColor = gotoColor;
        hiddenColor.a = 0;
        while (progress < 1)
        {
            timer += Time.deltaTime;
            progress = timer/time;
            for (var i = 0; i < Locks.Length; i++)
            {
                Locks[i].color = Color.Lerp(_activeColor, gotoColor, progress);
            }
            yield return null;
        }
        timer = 0;
        progress = 0f;
        while (progress < 1)
        {
            timer += Time.deltaTime;
            progress = timer / time;
            for (var i = 0; i < Locks.Length; i++)
            {

                Locks[i].color = Color.Lerp(gotoColor, hiddenColor, progress);
            }
            yield return null;
        }
        DisableLocks();
        _runningFalseShow = false;
    }


    private void DisableLocks()
    {
        for (var i = 0; i < Locks.Length; i++)
        {
            Locks[i].color = _activeColor;
            Locks[i].enabled = false;
        }
    }

    private void GenerateQuestions()
    {
        // Index i of _questions pairs with index i of _anwsers, and the size tags are rich-text
        // markup for QuestionText. Every answer lies between 100 and 900, so it fits the
        // three-digit dial.
        _questions = new string[20];
        _anwsers = new int[20];
        _questions[0] = "<size=75>ONE THOUSAND</size>\n<size=54>MINUS FIVE HUNDRED?</size>";
        _anwsers[0] = 500;
        _questions[1] = "<size=75>ONE THOUSAND</size>\n<size=54>MINUS FOUR HUNDRED?</size>";
        _anwsers[1] = 600;
        _questions[2] = "<size=48>TWO HUNDRED AND FIFTY</size>\n<size=85>TIMES THREE?</size>";
        _anwsers[2] = 750;
        _questions[3] = "<size=43>THREE HUNDRED SIXTY NINE</size>\n<size=67>DIVIDED BY THREE</size>";
        _anwsers[3] = 123;
        _questions[4] = "<size=56>SEVEN HUNDRED FIFTY</size>\n<size=67>DIVIDED BY THREE</size>";
        _anwsers[4] = 250;
        _questions[5] = "<size=50>TWO HUNDRED AND FIFTY</size>\n<size=67>PLUS SIX HUNDRED</size>";
        _anwsers[5] = 850;
        _questions[6] = "<size=80>SEVEN HUNDRED</size>\n<size=67>MINUS SIX HUNDRED</size>";
        _anwsers[6] = 100;
        _questions[7] = "<size=60>EIGHT HUNDRED MINUS</size>\n<size=60> THREE HUNDRED FIFTY</size>";
        _anwsers[7] = 450;
        _questions[8] = "<size=60>NINE HUNDRED MINUS</size>\n<size=60> FOUR HUNDRED FIFTY</size>";
        _anwsers[8] = 450;
        _questions[9] = "<size=60>THREE HUNDRED PLUS</size>\n<size=60> FOUR HUNDRED THIRTY</size>";
        _anwsers[9] = 730;
        _questions[10] = "<size=60>SEVEN HUNDRED FIFTY</size>\n<size=50>PLUS ONE HUNDRED THIRTY</size>";
        _anwsers[10] = 880;
        _questions[11] = "<size=70>ONE THOUSAND</size>\n<size=60>DIVIDED BY FOUR</size>";
        _anwsers[11] = 250;
        _questions[12] = "<size=70>ONE THOUSAND</size>\n<size=60>DIVIDED BY TWO</size>";
        _anwsers[12] = 500;
        _questions[13] = "<size=60>THREE HUNDRED PLUS</size>\n<size=55>TWO HUNDRED AND FIFTY</size>";
        _anwsers[13] = 550;
        _questions[14] = "<size=80>SIX HUNDRED</size>\n<size=55>MINUS FIVE HUNDRED</size>";
        _anwsers[14] = 100;
        _questions[15] = "<size=60>THREE HUNDRED</size>\n<size=80>TIMES THREE</size>";
        _anwsers[15] = 900;
        _questions[16] = "<size=70>NINE HUNDRED</size>\n<size=60>DIVIDED BY THREE</size>";
        _anwsers[16] = 300;
        _questions[17] = "<size=52>SEVEN HUNDRED MINUS</size>\n<size=70>THREE HUNDRED</size>";
        _anwsers[17] = 400;
        _questions[18] = "<size=70>SEVEN HUNDRED</size>\n<size=70>DIVIDED BY TWO</size>";
        _anwsers[18] = 350;
        _questions[19] = "<size=50>EIGHT HUNDRED AND EIGHTY</size>\n<size=75>DIVIDED BY FOUR</size>";
        _anwsers[19] = 220;

    }
}
