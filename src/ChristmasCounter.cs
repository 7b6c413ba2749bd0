using System;
using UnityEngine;

public class ChristmasCounter : MonoBehaviour
{
    #region MonoBehaviour

    private void Start()
    {
		var today = DateTime.Today;
		var counter = 0;

        // Counted from midnight today, so the count holds all day: on 23 December it shows 1.
        if (today.Month != 12 || today.Day < 24)
        {
            var christmasToday = new DateTime(today.Year, 12, 24);
			counter = (christmasToday - today).Days;
        }

		GetComponentInChildren<ImageNumber>().Value = counter;
    }

    #endregion
}
