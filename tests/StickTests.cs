/*
 * Checks how the on-screen sticks map keys and touches to the shown stick value. A touch is read
 * as its offset from the rest point divided by the radius, and the result is clamped to one.
 */
using Xunit;

// The sticks rest at (160, 120) on the 800 x 480 screen, with a radius of 100 pixels.
public class StickTests : Play {
	[Fact]
	public void DzJoystickFollowsKeysThenTheGrabbingFinger() {
		Assert.Equal(new[] { -1f, 0 }, Shown(Type("axis Horizontal -1", "frames 1"), "stick"));
		Type("axis Horizontal 0");
		// (210 − 160) / 100 gives 0.5 on x.
		Assert.Equal(new[] { 0.5f, 0 }, Shown(Type("touch 1 210 120", "frames 1"), "stick"));
		// The first finger stays grabbed even 280 pixels away, clamped to 1, while the second
		// finger is ignored.
		Assert.Equal(new[] { 0, 1f }, Shown(Type("touch 1 160 400", "touch 2 170 130", "frames 1"), "stick"));
		Assert.Equal(new[] { 0f, 0 }, Shown(Type("lift 1", "frames 1"), "stick"));
		// The second finger is only picked up a frame after the first lifts: (170 − 160) / 100 and
		// (130 − 120) / 100 give 0.1 on each axis.
		Assert.Equal(new[] { 0.1f, 0.1f }, Shown(Type("frames 1"), "stick"));
		Assert.Equal(new[] { 0f, 0 }, Shown(Type("lift 2", "frames 1"), "stick"));
	}

	[Fact]
	public void ATouchOutsideTheGrabAreaIsLeftAlone() {
		// This touch is 200 pixels from rest, outside the grab area, yet the same finger is taken
		// once it moves inside.
		Assert.Equal(new[] { 0f, 0 }, Shown(Type("touch 1 360 120", "frames 1"), "stick"));
		Assert.Equal(new[] { 0.5f, 0 }, Shown(Type("touch 1 210 120", "frames 1"), "stick"));
	}

	[Fact]
	public void JoystickFollowsKeysAndTouch() {
		Type("frames 1", "load Levels");
		Assert.Equal(new[] { 0, -1f }, Shown(Type("axis Vertical -1", "frames 1"), "stick"));
		Type("axis Vertical 0");
		Assert.Equal(new[] { 0.9f, 0 }, Shown(Type("touch 3 250 120", "frames 1"), "stick"));
		// A touch 440 pixels out is clamped to 1, and 190 gives (190 − 160) / 100 = 0.3.
		Assert.Equal(new[] { 1f, 0 }, Shown(Type("touch 3 600 120", "frames 1"), "stick"));
		Assert.Equal(new[] { 0.3f, 0 }, Shown(Type("touch 3 190 120", "frames 1"), "stick"));
		Assert.Equal(new[] { 0f, 0 }, Shown(Type("lift 3", "frames 1"), "stick"));
	}
}
