/*
 * Creates FlakeAmount inactive flake objects up front. Once StartSpawning is called, it snapshots
 * RenderTex into a sprite and activates one flake every WaitTime seconds until the pool is used
 * up. Each flake gets a random horizontal place, speed, spin and lifetime, takes CopySystem as its
 * system, and shows the snapshot in all its UI Images. _index is not reset here, so a later
 * StartSpawning call only rebuilds the sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SnowLine : MonoBehaviour 
{
    public GameObject FlakePrefab;
    public SnowFlakeSystem CopySystem;
    public int FlakeAmount = 20;
    public float WaitTime = 0.5f;
    public RenderTexture RenderTex;

    GameObject[] _flakes;
    int _index = 0;


    void Awake()
    {
        // The pool is built in Awake, before StartSpawning can use it; each slot is used at most
        // once.
        _flakes = new GameObject[FlakeAmount];
        for(int i = 0; i < FlakeAmount; ++i)
        {
            _flakes[i] = Instantiate(FlakePrefab);
            _flakes[i].transform.SetParent(transform, false);
            _flakes[i].SetActive(false);
        }
        
    }
    float ScreenWidth;
    Sprite _sprite;
    public void StartSpawning()
    {
        int _renderWidth = RenderTex.width;
        int _renderHeight = RenderTex.height;
        Texture2D image = new Texture2D(_renderWidth, _renderHeight, TextureFormat.ARGB32, false);
        // ReadPixels copies from the active render texture, so RenderTex is made active for the
        // copy and the active target is cleared afterwards.
        RenderTexture.active = RenderTex;
        image.ReadPixels(new Rect(0, 0, _renderWidth, _renderHeight), 0, 0);
        image.Apply();
        RenderTexture.active = null;

        _sprite = Sprite.Create(image, new Rect(0, 0, _renderWidth, _renderHeight), Vector2.zero, 100);
        StartCoroutine(RunSpawner());
    }

    IEnumerator RunSpawner()
    {
        var wait = new WaitForSeconds(WaitTime);
        while(_index < FlakeAmount)
        {
            Spawn();
            yield return wait;
        }
    }

    void Spawn()
    {
        SnowFlake f = _flakes[_index].GetComponent<SnowFlake>();
        f.gameObject.SetActive(true);
        
        // The integer Range excludes its maximum: speed runs from 40 to 59, x from −1000 to 999,
        // spin from 10 to 29 and lifetime from 10 to 19.
        f.Velocity = UnityEngine.Random.Range(40, 60);

        int sign = UnityEngine.Random.Range(0, 2);
        f.gameObject.transform.localPosition = new Vector3(UnityEngine.Random.Range(-1000, 1000), 0);
        f.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        f.RotationVelocity = UnityEngine.Random.Range(10, 30) * (sign == 0 ? -1 : 1);

        f.System = CopySystem;

        f.LifeTime = UnityEngine.Random.Range(10, 20);

        UnityEngine.UI.Image[] imgs = f.GetComponentsInChildren<UnityEngine.UI.Image>();
        for (int i = 0; i < imgs.Length; ++i)
        {
            imgs[i].sprite = _sprite;
        }
        _index++;
    }

   

}
