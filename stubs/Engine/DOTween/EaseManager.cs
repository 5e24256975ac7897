// Stand-in for DOTween's easing functions (DG.Tweening.Core.Easing): maps a linear 0..1 progress to the eased one.
using System;
using DG.Tweening;

namespace DG.Tweening.Core.Easing
{
	public static class EaseManager
	{
		const float HalfPi = (float)(Math.PI / 2), Pi = (float)Math.PI, TwoPi = (float)(Math.PI * 2);

		/// <summary>Eased value of t (0..1); the overshoot is the Back overshoot or the Elastic amplitude. 0 and 1 map to themselves.</summary>
		public static float Evaluate(Ease ease, float t, float overshootOrAmplitude = 1.70158f, float period = 0f)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			float s = overshootOrAmplitude;
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
				case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Pi * t) - 1f);
				case Ease.InQuad: return In(t, 2);
				case Ease.OutQuad: return Out(t, 2);
				case Ease.InOutQuad: return InOut(t, 2);
				case Ease.InCubic: return In(t, 3);
				case Ease.OutCubic: return Out(t, 3);
				case Ease.InOutCubic: return InOut(t, 3);
				case Ease.InQuart: return In(t, 4);
				case Ease.OutQuart: return Out(t, 4);
				case Ease.InOutQuart: return InOut(t, 4);
				case Ease.InQuint: return In(t, 5);
				case Ease.OutQuint: return Out(t, 5);
				case Ease.InOutQuint: return InOut(t, 5);
				case Ease.InExpo: return (float)Math.Pow(2, 10 * (t - 1));
				case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
				case Ease.InOutExpo: return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
				case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
				case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
				case Ease.InOutCirc: return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(1 - 4 * t * t)) : 0.5f * ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1f);
				case Ease.InBack: return t * t * ((s + 1) * t - s);
				case Ease.OutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
				case Ease.InOutBack:
				{
					float k = s * 1.525f, u = 2 * t;
					if (u < 1) return 0.5f * u * u * ((k + 1) * u - k);
					u -= 2; return 0.5f * (u * u * ((k + 1) * u + k) + 2);
				}
				case Ease.InElastic: return 1f - Elastic(1f - t, s, period == 0 ? 0.3f : period);
				case Ease.OutElastic: return Elastic(t, s, period == 0 ? 0.3f : period);
				case Ease.InOutElastic:
				{
					float p = period == 0 ? 0.45f : period;
					return t < 0.5f ? 0.5f * (1f - Elastic(1f - 2 * t, s, p)) : 0.5f * (1f + Elastic(2 * t - 1, s, p));
				}
				case Ease.InBounce: return 1f - Bounce(1f - t);
				case Ease.OutBounce: return Bounce(t);
				case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2 * t)) : 0.5f * (1f + Bounce(2 * t - 1));
				// Any ease not listed falls back to OutQuad in this stub, while DOTween gives the
				// Flash eases their own curve.
				default: return Out(t, 2);
			}
		}

		static float In(float t, int p) => (float)Math.Pow(t, p);
		static float Out(float t, int p) => 1f - (float)Math.Pow(1 - t, p);
		static float InOut(float t, int p) => t < 0.5f ? (float)Math.Pow(2, p - 1) * (float)Math.Pow(t, p) : 1f - (float)Math.Pow(-2 * t + 2, p) / 2;

		// Out-elastic: an amplitude below 1 counts as 1.
		static float Elastic(float t, float amplitude, float period)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			float a = Math.Max(1f, amplitude);
			float s = period / TwoPi * (float)Math.Asin(1f / a);
			return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / period) + 1f;
		}

		static float Bounce(float t)
		{
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
		}
	}
}
