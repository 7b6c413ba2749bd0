/*
 * Lays out decoration slots across a tree piece sprite. Init grows a pool of slot objects, spaces
 * jittered positions across the sprite's width, shuffles them and turns on a random number of
 * slots. CheckActive reports whether a good, active slot has dropped below the camera, and if so
 * it hides every slot. The slot limit rises with each Init call up to DecorationCntMax, and Reset
 * starts that rise over.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreePiece : MonoBehaviour
{
	public int DecorationCntInit;
	public float DecorationCntRate;
	public int DecorationCntMax;

	public GameObject DecorationPlacePrefab;
	public float YDispersion;
	public float XDispersionPercent;
	public float BorderWidth = 4;
	public float SpacingPercent = 1;
	public float BorderShift;
	private float actualSize_;

	public float DecorationHolderSize;

	public Transform ParentForDecorations;
	public readonly List<GameObject> _decorationPlaces = new List<GameObject>();


	private int _countInit = 0;
	/// <summary>
	/// This counter is shared by all pieces, so the minimum slot count switches between 0 and 1 on
	/// each Init call, whichever piece makes it.
	/// </summary>
	private static int _countInitGlobal = 0;

	public void Reset()
	{
		this._countInit = 0;
	}

	public void InitFirst()
	{
		this.AddDecorationPlace(1);
		for (var i = 1; i < this._decorationPlaces.Count; i++)
			this._decorationPlaces[i].SetActive(false);
		this._decorationPlaces[0].SetActive(true);
		this._decorationPlaces[0].transform.localPosition = Vector3.zero;
	}

	public void Init()
	{
		// For example, an init of 2 and a rate of 0.5 on the fourth call (_countInit 3) give 2 + 1
		// = 3 before the clamp to the max.
		var cnt = this.DecorationCntInit + (int)(this.DecorationCntRate * this._countInit);
		if (cnt >= this.DecorationCntMax)
			cnt =  this.DecorationCntMax;
		this._countInit++;

		var startCnt = _countInitGlobal % 2;
		_countInitGlobal++;
		// The int overload excludes its upper bound, so cnt + 1 lets cnt itself be drawn.
		var actualCnt = Random.Range(startCnt, cnt + 1);

		this.AddDecorationPlace(actualCnt);
		var border = this.GetComponent<SpriteRenderer>().bounds;
		// AddDecorationPlace must run first because it sets actualSize_, which CalcPlaces divides
		// by.
		var arr = this.CalcPlaces(border.size.x - this.BorderWidth);
		// Each entry is swapped with a random index at or before it, so slots receive shuffled
		// positions.
		for (var i = 0; i < arr.Length; i++)
		{
			var index = Random.Range(0, i + 1);
			var temp = arr[index];
			arr[index] = arr[i];
			arr[i] = temp;
		}
		for (var i = 0; i < this._decorationPlaces.Count; i++)
		{
			// A slot with no computed position stays hidden and keeps its old position.
			this._decorationPlaces[i].SetActive(i < arr.Length && i < actualCnt);
			if (i < arr.Length)
				this._decorationPlaces[i].transform.localPosition = arr[i];
		}
	}

	public bool CheckActive(Vector3 posCam)
	{
		bool returnVal = false;
		for (int i = 0; i < this._decorationPlaces.Count; i++)
		{
			if (this._decorationPlaces[i].activeSelf)
			{
				if (this._decorationPlaces[i].transform.position.y < posCam.y)
				{
					var decorationHolder = _decorationPlaces[i].GetComponent<DecorationHolder>();
					if (!decorationHolder.isGood)
						continue;
					returnVal = true;
					break;
				}
			}
		}
		if (returnVal)
		{
			for (var i = 0; i < this._decorationPlaces.Count; i++)
			{
				this._decorationPlaces[i].SetActive(false);
			}
		}
		return returnVal;
	}

	private Vector3[] CalcPlaces(float widthBorder)
	{
		// actualSize_ stays 0 until some slot has been instantiated, and until then no positions
		// are produced.
		if (this.actualSize_ == 0)
			return new Vector3[0];
		var spacing = this.SpacingPercent * this.actualSize_;
		var delta = this.XDispersionPercent * this.actualSize_;
		var cnt = Mathf.FloorToInt(widthBorder / (this.actualSize_ + spacing));
		if (cnt == 0)
			return new Vector3[cnt];
		var arr = new Vector3[cnt];
		if (cnt == 1)
		{
			arr[0] = this.transform.localPosition;
			return arr;
		}

		// This centres the row: with size 2 and spacing 2 (pitch 4), three slots give start 4, so
		// the x offsets are -4, 0 and 4 before jitter.
		var start = cnt * (this.actualSize_ + spacing) * 0.5f - (this.actualSize_ + spacing) * 0.5f + this.BorderShift;
		for (int i = 0; i < cnt; i++)
		{
			// The offset is uniform within plus or minus YDispersion, and dx works the same way
			// within the X share of the slot size.
			var dy = Random.Range(0f, 2f * this.YDispersion) - this.YDispersion;
			var dx = Random.Range(0f, 2 * delta) - delta;
			arr[i] = this.transform.localPosition +
			         new Vector3(-start + i * (this.actualSize_ + spacing) + dx, dy, 0);
		}
		return arr;
	}

	private void AddDecorationPlace(int cnt)
	{
		if (this._decorationPlaces.Count >= cnt)
			return;
		var deltaCnt = cnt - this._decorationPlaces.Count;
		for (int i = 0; i < deltaCnt; i++)
		{
			var newDecorPlace = GameObject.Instantiate(this.DecorationPlacePrefab) as GameObject;
			newDecorPlace.transform.SetParent(this.ParentForDecorations);
			newDecorPlace.transform.localPosition = this.transform.localPosition;
			this.actualSize_ = newDecorPlace.GetComponent<SpriteRenderer>().bounds.size.x;
			this._decorationPlaces.Add(newDecorPlace.gameObject);
		}
	}
}
