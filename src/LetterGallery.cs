/*
 * Gallery for letter images that keeps the card sizes set in the scene. It only collects their
 * RawImage components. Each card's parent is pinned to anchored position (0, 139) on every open
 * and before every move.
 */
using UnityEngine;
using UnityEngine.UI;

public class LetterGallery : Gallery
{
    protected override void SetCards()
    {
        _cardImages = new RawImage[_cards.Length];

        for (var i = 0; i < _cards.Length; i++)
        {
            _cardImages[i] = _cards[i].GetComponent<RawImage>();
        }
    }
    protected override void Init()
    {
        base.Init();
        for (int i = 0; i < _cards.Length; i++)
        {
            _cards[i].parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 139);
        }

    }
    protected override void BeginMove()
    {
        for(int i = 0; i < _cards.Length;i++)
            _cards[i].parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 139);

        base.BeginMove();
    }

}
