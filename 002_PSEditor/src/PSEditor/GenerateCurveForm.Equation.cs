/*
 * Samples a typed equation into a curve with a small recursive-descent parser. UpdateCurve
 * evaluates the equation at evenly spaced fractions of the curve's domain, and it replaces the
 * curve's points only when every sample parses. Evaluate keeps the text, a read position and t in
 * fields. ParseSum, ParseProduct and ParseFactor then read the text in order of precedence, each
 * using Peek to skip blanks, so only one evaluation can run at a time.
 */
using System;
using GAME;

namespace PSEditor
{
	// The equation over t (0..domain): numbers, t, pi, sin( ), cos( ), noise( ), + - * / and parentheses.
	public partial class GenerateCurveForm
	{
		/// <summary>
		/// With 101 samples, x goes from 0 to 1 in steps of 0.01.
		/// </summary>
		private const int curvePoints = 101;
		private string equation;
		private int position;
		private double time;

		unsafe private void UpdateCurve()
		{
			Vec2* points = stackalloc Vec2[curvePoints];
			try
			{
				for (int i = 0; i < curvePoints; i++)
				{
					points[i].x = i / (float) (curvePoints - 1);
					// x is a fraction from 0 to 1, while t runs over the whole domain: with domain
					// 4, sample 50 has x 0.5 and t 2.
					points[i].y = (float) Evaluate(equationTextBox.Text, points[i].x * curveData->domain);
				}
			}
			catch (FormatException)
			{	// Not a whole equation (yet): keep the last curve.
				return;
			}
			curveData->SetPoints(points, curvePoints);
			curveDisplay.Invalidate();
		}

		internal double Evaluate(string text, double t)
		{
			equation = text;
			position = 0;
			time = t;
			// Only blanks may follow a complete sum; otherwise "2 3" would give 2 without any
			// error.
			double value = ParseSum();
			if (Peek() != '\0')
				throw new FormatException("Unexpected '" + Peek() + "'");
			return value;
		}

		private char Peek()
		{
			while (position < equation.Length && char.IsWhiteSpace(equation[position]))
				position++;
			return position < equation.Length ? equation[position] : '\0';
		}

		private double ParseSum()
		{
			double value = ParseProduct();
			for (char c = Peek(); c == '+' || c == '-'; c = Peek())
			{
				position++;
				// Terms are combined left to right, so "5-2-1" is 2. Products bind tighter, so
				// "2+3*t" at t 2 is 8.
				value = c == '+' ? value + ParseProduct() : value - ParseProduct();
			}
			return value;
		}

		private double ParseProduct()
		{
			double value = ParseFactor();
			for (char c = Peek(); c == '*' || c == '/'; c = Peek())
			{
				position++;
				value = c == '*' ? value * ParseFactor() : value / ParseFactor();
			}
			return value;
		}

		private double ParseFactor()
		{
			char c = Peek();
			int start = position;
			if (c == '-' || c == '+')
			{
				position++;
				// Signs recurse, so "--2" is 2, and "-t*2" is (-t)*2.
				return c == '-' ? -ParseFactor() : ParseFactor();
			}
			if (c == '(')
			{
				position++;
				double value = ParseSum();
				if (Peek() != ')')
					throw new FormatException("Missing ')'");
				position++;
				return value;
			}
			if (char.IsDigit(c) || c == '.')
			{
				while (position < equation.Length && (char.IsDigit(equation[position]) || equation[position] == '.'))
					position++;
				return double.Parse(equation.Substring(start, position - start), System.Globalization.CultureInfo.InvariantCulture);
			}
			// Any other start reads a run of letters. A name that comes out empty, such as at "*",
			// fails as unknown.
			while (position < equation.Length && char.IsLetter(equation[position]))
				position++;
			string name = equation.Substring(start, position - start);
			if (name == "t")
				return time;
			if (name == "pi")
				return Math.PI;
			if (name != "sin" && name != "cos" && name != "noise")
				throw new FormatException("Unknown name '" + name + "'");
			if (Peek() != '(')
				throw new FormatException("Missing '('");
			// The argument is read as a factor that starts with '(', so the whole parenthesised
			// sum is the argument.
			double argument = ParseFactor();
			return name == "sin" ? Math.Sin(argument) : name == "cos" ? Math.Cos(argument) : Noise(argument);
		}

		// Smooth value noise in -1..1: fixed random values at whole numbers, eased between them.
		private static double Noise(double x)
		{
			double floor = Math.Floor(x);
			double f = x - floor;
			// The fraction is eased with 3f²-2f³, so the slope is zero at whole numbers. At x 2.5
			// the result is the mean of the lattice values at 2 and 3.
			f = f * f * (3 - 2 * f);
			return Lattice((int) floor) * (1 - f) + Lattice((int) floor + 1) * f;
		}

		private static double Lattice(int n)
		{
			n = (n << 13) ^ n;
			// The masked sum lies in 0..2^31-1. Dividing it by 2^30 and subtracting from 1 puts
			// the result in -1..1.
			return 1.0 - ((n * (n * n * 15731 + 789221) + 1376312589) & 0x7fffffff) / 1073741824.0;
		}
	}
}
