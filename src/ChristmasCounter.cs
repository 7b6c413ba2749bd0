using System;
using UnityEngine;

public class ChristmasCounter : MonoBehaviour
{
    #region MonoBehaviour

    private void Start()
    {
		var today = DateTime.Today;
		var counter = 0;

        // .Days truncates: at 14:00 on 23 December, 10 hours remain, showing 0.
        if (today.Month != 12 || today.Day < 24)
        {
            var christmasToday = new DateTime(today.Year, 12, 24);
			counter = (christmasToday - System.DateTime.Now).Days;
        }

		GetComponentInChildren<ImageNumber>().Value = counter;
    }

    #endregion
}
