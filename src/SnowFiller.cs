/*
 * Fills the screen with UI snowflake images one at a time. Once SnowFlake has a texture, it builds
 * a sprite and scatters hidden images in rows. It then reveals them in creation order, one every
 * _stepTime seconds. InitAndIncreaseRate activates it and, from the second call on, shortens the
 * step by IncreaseRateBy. SnowMaker.OnGameEnd is called once, on the frame the last image appears.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnowFiller : MonoBehaviour
{
    public SnowFlakeRenderer SnowFlake;
    public float TimeShow;
    public float IncreaseRateBy;
    public SnowMaker SnowMaker;

    public float YStep = 10;

    public Vector2 CountvsY = new Vector2(10, 2);

    public Vector2 Scale = new Vector2(0.8f, 2.0f);
    private float _curTime;
    private readonly List<UnityEngine.UI.Image> _flakes = new List<UnityEngine.UI.Image>();
    private Sprite _sprite;
    private bool _added;

    private int _currentIndex;

    private bool _needInscrease;

    private float _stepTime;

    public void InitAndIncreaseRate()
    {
        gameObject.SetActive(true);
        
        if (_needInscrease)
        {
            _stepTime -= IncreaseRateBy;
            if (_stepTime <= 0)
            {
                _stepTime = 0;
            }
        }
        _needInscrease = true;
    }

    void Update()
    {
        UpdateOnce();
        UpdateTime();
    }

    private void UpdateOnce()
    {
        if (SnowFlake.SnowFlakeTexture == null)
        {
            return;
        }
        if (_added)
        {
            return;
        }

        _added = true;
        if (_sprite == null)
        {
            _sprite = new Sprite();
            _sprite = Sprite.Create(SnowFlake.SnowFlakeTexture, new Rect(0f, 0f, SnowFlake.SnowFlakeTexture.width, SnowFlake.SnowFlakeTexture.height), Vector2.zero, 100f);
        }

        GenerateImages();
    }

    private void UpdateTime()
    {
        if (_flakes.Count == 0 || _currentIndex >= _flakes.Count)
        {
            return;
        }

        // A _curTime of 0 means nothing has been shown yet, so the first image appears at once.
        if (_curTime == 0 || Time.time - _curTime >= _stepTime) 
        {
            _flakes[_currentIndex++].color = Color.white;
            _curTime = Time.time;
        }
        if (_currentIndex > _flakes.Count-1)
        {
            SnowMaker.OnGameEnd();
        }
    }

    private void GenerateImages()
    {
        float y = 0;
        while (y < Screen.height)
        {
            // Rows thin out going up. Example: with CountvsY (10, 2) and a 1000-pixel screen, y =
            // 0 gives 8·1000/1000 = 8 images and y = 500 gives 4.
            var countByY = (int)((CountvsY.x - CountvsY.y) * (Screen.height - y)/Screen.height);
            for (var i = 0; i < countByY; i++)
            {
                var x = UnityEngine.Random.Range(0f, Screen.width / 10f);
                AddImage(new Vector3(x * 10, y, 0.0f));
            }
            y += YStep;
        }
        // Spreads TimeShow over all the images; for example, 5 seconds and 100 images gives 0.05 s
        // each. This overwrites any reduction InitAndIncreaseRate made before the images existed.
        _stepTime = TimeShow / _flakes.Count;
    }

    private void AddImage(Vector3 pos)
    {
        var go = new GameObject();
        var image = go.AddComponent<UnityEngine.UI.Image>();
        image.sprite = _sprite;
        image.color = Color.clear;
        go.transform.SetParent(transform);
        go.transform.localScale = Vector3.one;

        go.transform.position = pos;
        
        go.transform.localScale = Vector3.one * UnityEngine.Random.Range(Scale.x, Scale.y);
        go.transform.Rotate(Vector3.forward, Random.Range(0f, 360f));
        _flakes.Add(image);
    }
}
