/*
 * Maps a progress value, normally from 0 to 1, to an eased progress value along one of a fixed set
 * of curves. Each curve is a static readonly Tweener.Easer delegate, and FromType picks one by its
 * EaseType value. Most OUT curves mirror their IN curve as 1 - IN(1 - p). The IN_OUT and OUT_IN
 * curves each join two curves, each squeezed into half of the input range and half of the output
 * range. Delegates call one another through their static fields when they run, so no call may be
 * made during static initialization.
 */
using UnityEngine;


public static class Ease
{
	/// <summary>
	/// Lets a curve be chosen as a plain value; FromType turns it into the matching delegate.
	/// </summary>
	public enum EaseType
	{
		LINEAR,
		QUAD_IN,
		QUAD_OUT,
		QUAD_IN_OUT,
		QUAD_OUT_IN,
		CUBIC_IN,
		CUBIC_OUT,
		CUBIC_IN_OUT,
		CUBIC_OUT_IN,
		QUART_IN,
		QUART_OUT,
		QUART_IN_OUT,
		QUART_OUT_IN,
		QUINT_IN,
		QUINT_OUT,
		QUINT_IN_OUT,
		QUINT_OUT_IN,
		BACK_IN,
		BACK_OUT,
		BACK_IN_OUT,
		BACK_OUT_IN,
		EXPO_IN,
		EXPO_OUT,
		EXPO_IN_OUT,
		EXPO_OUT_IN,
		SINE_IN,
		SINE_OUT,
		SINE_IN_OUT,
		SINE_OUT_IN,
		CIRC_IN,
		CIRC_OUT,
		CIRC_IN_OUT,
		CIRC_OUT_IN,
		ELASTIC_IN,
		ELASTIC_OUT,
		ELASTIC_IN_OUT,
		ELASTIC_OUT_IN,
		BOUNCE_IN,
		BOUNCE_OUT,
		BOUNCE_IN_OUT,
		BOUNCE_OUT_IN
	}

	// Linear

	public static readonly Tweener.Easer LINEAR = delegate(float p) {
		// Identity: the output equals the progress.
		return p;
	};

	// Quadratic

	public static readonly Tweener.Easer QUAD_IN = delegate(float p) {
		return p * p;
	};
	public static readonly Tweener.Easer QUAD_OUT = delegate(float p) {
		// Mirrors QUAD_IN, so it starts fast and slows down; p = 0.25 gives 1 - 0.75 * 0.75 =
		// 0.4375.
		return 1 - QUAD_IN(1 - p);
	};
	public static readonly Tweener.Easer QUAD_IN_OUT = delegate(float p) {
		// The first half runs IN on p * 2, scaled into 0 to 0.5, and the second runs OUT on p * 2
		// - 1, shifted into 0.5 to 1. Both halves give 0.5 at p = 0.5 because IN(1) = 1 and OUT(0)
		// = 0. For p = 0.75, QUAD_OUT(0.5) = 0.75, so the result is 0.375 + 0.5 = 0.875.
		if (p <= 0.5f) {
			return QUAD_IN(p * 2) / 2;
		} else {
			return QUAD_OUT(p * 2 - 1) / 2 + 0.5f;
		}
	};
	public static readonly Tweener.Easer QUAD_OUT_IN = delegate(float p) {
		// Same split with the order swapped, so it goes fast, then slow, then fast; p = 0.25 gives
		// QUAD_OUT(0.5) / 2 = 0.375.
		if (p <= 0.5f) {
			return QUAD_OUT(p * 2) / 2;
		} else {
			return QUAD_IN(p * 2 - 1) / 2 + 0.5f;
		}
	};

	// Cubic

	public static readonly Tweener.Easer CUBIC_IN = delegate(float p) {
		// The cubic, quartic and quintic groups repeat the quadratic pattern; only the power of p
		// changes.
		return p * p * p;
	};
	public static readonly Tweener.Easer CUBIC_OUT = delegate(float p) {
		return 1 - CUBIC_IN(1 - p);
	};
	public static readonly Tweener.Easer CUBIC_IN_OUT = delegate(float p) {
		if (p <= 0.5f) {
			return CUBIC_IN(p * 2) / 2;
		} else {
			return CUBIC_OUT(p * 2 - 1) / 2 + 0.5f;
		}
	};
	public static readonly Tweener.Easer CUBIC_OUT_IN = delegate(float p) {
		if (p <= 0.5f) {
			return CUBIC_OUT(p * 2) / 2;
		} else {
			return CUBIC_IN(p * 2 - 1) / 2 + 0.5f;
		}
	};

	// Quartic

	public static readonly Tweener.Easer QUART_IN = delegate(float p) {
		return p * p * p * p;
	};
	public static readonly Tweener.Easer QUART_OUT = delegate(float p) {
		return 1 - QUART_IN(1 - p);
	};
	public static readonly Tweener.Easer QUART_IN_OUT = delegate(float p) {
		if (p <= 0.5f) {
			return QUART_IN(p * 2) / 2;
		} else {
			return QUART_OUT(p * 2 - 1) / 2 + 0.5f;
		}
	};
	public static readonly Tweener.Easer QUART_OUT_IN = delegate(float p) {
		if (p <= 0.5f) {
			return QUART_OUT(p * 2) / 2;
		} else {
			return QUART_IN(p * 2 - 1) / 2 + 0.5f;
		}
	};

	// Quintic

	public static readonly Tweener.Easer QUINT_IN = delegate(float p) {
		return p * p * p * p * p;
	};
	public static readonly Tweener.Easer QUINT_OUT = delegate(float p) {
		return 1 - QUINT_IN(1 - p);
	};
	public static readonly Tweener.Easer QUINT_IN_OUT = delegate(float p) {
		if (p <= 0.5f) {
			return QUINT_IN(p * 2) / 2;
		} else {
			return QUINT_OUT(p * 2 - 1) / 2 + 0.5f;
		}
	};
	public static readonly Tweener.Easer QUINT_OUT_IN = delegate(float p) {
		if (p <= 0.5f) {
			return QUINT_OUT(p * 2) / 2;
		} else {
			return QUINT_IN(p * 2 - 1) / 2 + 0.5f;
		}
	};

	// Back

	public static readonly Tweener.Easer BACK_IN = delegate(float p) {
		// Equals 2.70158 p^3 - 1.70158 p^2, which is negative for p below about 0.63, so the
		// output first dips below 0 and then reaches 1 at p = 1. For p = 0.5 it gives 0.25 *
		// (1.35079 - 1.70158), about -0.088.
		return p * p * (2.70158f * p - 1.70158f);
	};
	public static readonly Tweener.Easer BACK_OUT = delegate(float p) {
		return 1 - BACK_IN(1 - p);
	};
	public static readonly Tweener.Easer BACK_IN_OUT = delegate(float p) {
		if (p <= 0.5f) {
			return BACK_IN(p * 2) / 2;
		} else {
			return BACK_OUT(p * 2 - 1) / 2 + 0.5f;
		}
	};
	public static readonly Tweener.Easer BACK_OUT_IN = delegate(float p) {
		if (p <= 0.5f) {
			return BACK_OUT(p * 2) / 2;
		} else {
			return BACK_IN(p * 2 - 1) / 2 + 0.5f;
		}
	};

	// Exponential

	public static readonly Tweener.Easer EXPO_IN = delegate(float p) {
		// Never exactly 0: p = 0 gives 2^-10, about 0.001, while p = 1 gives 1. Through the
		// mirror, EXPO_OUT(1) is 1 - 2^-10.
		return Mathf.Pow(2, 10 * (p - 1));
	};
	public static readonly Tweener.Easer EXPO_OUT = delegate(float p) {
		return 1 - EXPO_IN(1 - p);
	};
	public static readonly Tweener.Easer EXPO_IN_OUT = delegate(float p) {
		if (p <= 0.5f) {
			return EXPO_IN(p * 2) / 2;
		} else {
			return EXPO_OUT(p * 2 - 1) / 2 + 0.5f;
		}
	};
	public static readonly Tweener.Easer EXPO_OUT_IN = delegate(float p) {
		if (p <= 0.5f) {
			return EXPO_OUT(p * 2) / 2;
		} else {
			return EXPO_IN(p * 2 - 1) / 2 + 0.5f;
		}
	};

	// Sinusoidal

	public static readonly Tweener.Easer SINE_IN = delegate(float p) {
		// Quarter cosine wave: 0 at p = 0 and 1 at p = 1.
		return -Mathf.Cos(p * Mathf.PI / 2) + 1;
	};
	public static readonly Tweener.Easer SINE_OUT = delegate(float p) {
		return Mathf.Sin(p * Mathf.PI / 2);
	};
	public static readonly Tweener.Easer SINE_IN_OUT = delegate(float p) {
		// Worked out directly as half a cosine wave instead of joining two halves; p = 0.5 gives
		// -cos(π/2) / 2 + 0.5 = 0.5.
		return - Mathf.Cos(p * Mathf.PI) / 2 + 0.5f;
	};
	public static readonly Tweener.Easer SINE_OUT_IN = delegate(float p) {
		// There is no single formula here, so it joins SINE_OUT and SINE_IN the same way as the
		// other OUT_IN curves.
		if (p <= 0.5f) {
			return SINE_OUT(p * 2) / 2;
		} else {
			return SINE_IN(p * 2 - 1) / 2 + 0.5f;
		}
	};

	// Circular

	public static readonly Tweener.Easer CIRC_IN = delegate(float p) {
		// Quarter circle. For inputs outside -1 to 1 the value under the square root becomes
		// negative.
		return -Mathf.Sqrt(1 - p * p) + 1;
	};
	public static readonly Tweener.Easer CIRC_OUT = delegate(float p) {
		// Written out in full, but equal to 1 - CIRC_IN(1 - p).
		return Mathf.Sqrt(1 - (p - 1) * (p - 1));
	};
	public static readonly Tweener.Easer CIRC_IN_OUT = delegate(float p) {
		if (p <= 0.5f) {
			return CIRC_IN(p * 2) / 2;
		} else {
			return CIRC_OUT(p * 2 - 1) / 2 + 0.5f;
		}
	};
	public static readonly Tweener.Easer CIRC_OUT_IN = delegate(float p) {
		if (p <= 0.5f) {
			return CIRC_OUT(p * 2) / 2;
		} else {
			return CIRC_IN(p * 2 - 1) / 2 + 0.5f;
		}
	};

	// Elastic

	public static readonly Tweener.Easer ELASTIC_IN = delegate(float p) {
		// Mirrors ELASTIC_OUT, which is declared below it. This works because the field is only
		// read when the delegate runs.
		return 1 - ELASTIC_OUT(1 - p);
	};
	public static readonly Tweener.Easer ELASTIC_OUT = delegate(float p) {
		// A sine wave with period 0.3, scaled by the decaying factor 2^(-10p), then offset by 1.
		// The 0.075 shift makes the sine -1 at p = 0, so the output starts at 0. It overshoots,
		// reaching about 1.354 at p = 0.15. At p = 1 it gives 1 + 2^-10 * 0.5, about 1.0005.
		return Mathf.Pow(2, -10 * p) * Mathf.Sin((p - 0.075f) * 2 * Mathf.PI / 0.3f) + 1;
	};
	public static readonly Tweener.Easer ELASTIC_IN_OUT = delegate(float p) {
		if (p <= 0.5f) {
			return ELASTIC_IN(p * 2) / 2;
		} else {
			return ELASTIC_OUT(p * 2 - 1) / 2 + 0.5f;
		}
	};
	public static readonly Tweener.Easer ELASTIC_OUT_IN = delegate(float p) {
		if (p <= 0.5f) {
			return ELASTIC_OUT(p * 2) / 2;
		} else {
			return ELASTIC_IN(p * 2 - 1) / 2 + 0.5f;
		}
	};

	// Bounce

	public static readonly Tweener.Easer BOUNCE_IN = delegate(float p) {
		// Mirrors BOUNCE_OUT, so the bounces come before the rise.
		return 1 - BOUNCE_OUT(1 - p);
	};
	public static readonly Tweener.Easer BOUNCE_OUT = delegate(float p) {
		// Four parabolas, each with coefficient 121/16. They break at 4/11, 8/11 and 10/11, and
		// every piece equals 1 at its ends. The lows are 0.75 at 6/11, 0.9375 at 9/11 and 0.984375
		// at 21/22. For example, at p = 8/11 the middle piece gives (1/11)^2 * 121/16 + 0.9375 =
		// 1.
		if (p < 4/ 11.0f) {
			return 121 * p * p / 16;
		} else if (p < 8 / 11.0f) {
			return 121 / 16.0f * (p - 6 / 11.0f) * (p - 6 / 11.0f) + 0.75f;
		} else if (p < 10 / 11.0f) {
			return 121 / 16.0f * (p - 9 / 11.0f) * (p - 9 / 11.0f) + 0.9375f;
		} else {
			return 121 / 16.0f * (p - 21 / 22.0f) * (p - 21 / 22.0f) + 0.984375f;
		}
	};
	public static readonly Tweener.Easer BOUNCE_IN_OUT = delegate(float p) {
		if (p <= 0.5f) {
			return BOUNCE_IN(p * 2) / 2;
		} else {
			return BOUNCE_OUT(p * 2 - 1) / 2 + 0.5f;
		}
	};
	public static readonly Tweener.Easer BOUNCE_OUT_IN = delegate(float p) {
		if (p <= 0.5f) {
			return BOUNCE_OUT(p * 2) / 2;
		} else {
			return BOUNCE_IN(p * 2 - 1) / 2 + 0.5f;
		}
	};

	/// <summary>
	/// Returns the shared delegate instance stored in the field. Any value with no case, such as an
	/// integer cast to EaseType, falls back to LINEAR.
	/// </summary>
	public static Tweener.Easer FromType(EaseType type) {
		switch (type) {
		case EaseType.LINEAR:
			return Ease.LINEAR;
		case EaseType.QUAD_IN:
			return Ease.QUAD_IN;
		case EaseType.QUAD_OUT:
			return Ease.QUAD_OUT;
		case EaseType.QUAD_IN_OUT:
			return Ease.QUAD_IN_OUT;
		case EaseType.QUAD_OUT_IN:
			return Ease.QUAD_OUT_IN;
		case EaseType.CUBIC_IN:
			return Ease.CUBIC_IN;
		case EaseType.CUBIC_OUT:
			return Ease.CUBIC_OUT;
		case EaseType.CUBIC_IN_OUT:
			return Ease.CUBIC_IN_OUT;
		case EaseType.CUBIC_OUT_IN:
			return Ease.CUBIC_OUT_IN;
		case EaseType.QUART_IN:
			return Ease.QUART_IN;
		case EaseType.QUART_OUT:
			return Ease.QUART_OUT;
		case EaseType.QUART_IN_OUT:
			return Ease.QUART_IN_OUT;
		case EaseType.QUART_OUT_IN:
			return Ease.QUART_OUT_IN;
		case EaseType.QUINT_IN:
			return Ease.QUINT_IN;
		case EaseType.QUINT_OUT:
			return Ease.QUINT_OUT;
		case EaseType.QUINT_IN_OUT:
			return Ease.QUINT_IN_OUT;
		case EaseType.QUINT_OUT_IN:
			return Ease.QUINT_OUT_IN;
		case EaseType.BACK_IN:
			return Ease.BACK_IN;
		case EaseType.BACK_OUT:
			return Ease.BACK_OUT;
		case EaseType.BACK_IN_OUT:
			return Ease.BACK_IN_OUT;
		case EaseType.BACK_OUT_IN:
			return Ease.BACK_OUT_IN;
		case EaseType.EXPO_IN:
			return Ease.EXPO_IN;
		case EaseType.EXPO_OUT:
			return Ease.EXPO_OUT;
		case EaseType.EXPO_IN_OUT:
			return Ease.EXPO_IN_OUT;
		case EaseType.EXPO_OUT_IN:
			return Ease.EXPO_OUT_IN;
		case EaseType.SINE_IN:
			return Ease.SINE_IN;
		case EaseType.SINE_OUT:
			return Ease.SINE_OUT;
		case EaseType.SINE_IN_OUT:
			return Ease.SINE_IN_OUT;
		case EaseType.SINE_OUT_IN:
			return Ease.SINE_OUT_IN;
		case EaseType.CIRC_IN:
			return Ease.CIRC_IN;
		case EaseType.CIRC_OUT:
			return Ease.CIRC_OUT;
		case EaseType.CIRC_IN_OUT:
			return Ease.CIRC_IN_OUT;
		case EaseType.CIRC_OUT_IN:
			return Ease.CIRC_OUT_IN;
		case EaseType.ELASTIC_IN:
			return Ease.ELASTIC_IN;
		case EaseType.ELASTIC_OUT:
			return Ease.ELASTIC_OUT;
		case EaseType.ELASTIC_IN_OUT:
			return Ease.ELASTIC_IN_OUT;
		case EaseType.ELASTIC_OUT_IN:
			return Ease.ELASTIC_OUT_IN;
		case EaseType.BOUNCE_IN:
			return Ease.BOUNCE_IN;
		case EaseType.BOUNCE_OUT:
			return Ease.BOUNCE_OUT;
		case EaseType.BOUNCE_IN_OUT:
			return Ease.BOUNCE_IN_OUT;
		case EaseType.BOUNCE_OUT_IN:
			return Ease.BOUNCE_OUT_IN;
		default:
			return Ease.LINEAR;
		}
	}
}
