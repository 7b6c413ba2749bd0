using UnityEngine;


namespace Utilities{
	/// <summary>
	/// Easing types.
	/// Enumeration of allowable easing methods.
	/// </summary>
	public enum EasingType
	{
		/// <summary>
		/// Values are ordered; polynomial members rise in exponent from Quadratic.
		/// </summary>
		Step,
		Linear,
		Sine,
		Quadratic,
		Cubic,
		Quartic,
		Quintic
	}
}
