using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test begins from a fresh start of the example, with "Game" loaded, and types its input.
/// </summary>
public abstract class Play {
	readonly StringWriter output = new StringWriter();
	int read;

	protected Play() {
		Console.SetOut(output);
		Program.Start();
	}

	// Types the lines and gives back what has been printed since the last call.
	protected string Type(params string[] lines) {
		foreach (var line in lines)
			Program.Command(line);
		var text = output.ToString().Substring(read);
		read += text.Length;
		Assert.DoesNotContain("Exception", text);
		return text;
	}

	// The networks whose interstitials showed, in order.
	protected static string Shows(string text) => string.Join(", ", Regex.Matches(text, @"\[ads\] (.*) interstitial shown").Select(m => m.Groups[1].Value));

	// The numbers that the last screen line shows after the label.
	protected static float[] Shown(string text, string label) {
		var m = Regex.Matches(text, label + @" \(?(-?[\d.]+),? (-?[\d.]+)?").Last();
		return new[] { 1, 2 }.Where(i => m.Groups[i].Success).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
	}

	protected static float Angle(Vector3 a, Vector3 b) => (float)(Math.Acos(Math.Min(1, (a.x * b.x + a.y * b.y + a.z * b.z) / a.magnitude / b.magnitude)) * 180 / Math.PI);

	protected static T[] All<T>() where T : UnityEngine.Object => (T[])UnityEngine.Object.FindObjectsOfType(typeof(T));

	// Lands, pitches the camera down half a degree, and swings on a rope to the ground far ahead.
	protected string Swing() => Type("frames 75", "axis Vertical -0.5", "frames 1", "axis Vertical 0", "frames 1", "press space", "frames 6");

	// Lets go of the swing high and fast: the body falls back faster than 300.
	protected string Die() => Swing() + Type("frames 20", "release space", "frames 250");
}
