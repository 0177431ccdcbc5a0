/*
 * Drives the player with scripted input lines and checks turning, pitching, the rope's pull and
 * release, a missed grab, a fatal hit and the hand's aim. Values are read back from Shown, the
 * main camera and live components.
 */
using System;
using UnityEngine;
using Xunit;

public class PlayerTests : Play {
	[Fact]
	public void TheStickTurnsTheBodyAndPitchesTheCamera() {
		Type("frames 75", "axis Horizontal 1", "frames 50", "axis Horizontal 0");
		var heading = Camera.main.transform.forward;
		// After 50 frames at full stick, the yaw taken from the camera's forward must be about
		// 49.5 degrees, close to one degree per frame.
		Assert.InRange(Math.Atan2(heading.x, heading.z) * 180 / Math.PI, 48.5, 50.5);
		Type("axis Vertical -1", "frames 25");
		// Asin of the negated forward y is the downward pitch, so 25 frames of stick down must
		// give about 24.5 degrees.
		Assert.InRange(Math.Asin(-Camera.main.transform.forward.y) * 180 / Math.PI, 23.5, 25.5);
	}

	[Fact]
	public void TheRopePullsTowardWhatTheRayHitUntilSpaceIsReleased() {
		var text = Swing();
		var body = All<PlayerControl>()[0].transform;
		var rope = body.GetChild(1);
		Assert.InRange(Shown(text, "rope")[0], 100, 200);
		// The rope's far end is the body position plus the rope's forward times its z scale, and
		// it must lie near height zero.
		Assert.InRange((body.position + rope.forward * rope.localScale.z).y, -5, 5);
		Assert.InRange(Shown(Type("frames 20"), "speed")[0], 299, 300.5);
		// Once space is released, the shown rope value drops back to 1 within two frames.
		Assert.Equal(new[] { 1f }, Shown(Type("release space", "frames 2"), "rope"));
	}

	[Fact]
	public void SpaceIsTakenInFramesWithoutAPhysicsStep() {
		UnityStandIn.Engine.frameTime = 0.01f;
		Type("frames 150", "axis Vertical -0.5", "frames 2", "axis Vertical 0", "frames 2");
		Assert.InRange(Shown(Type("press space", "frames 10"), "rope")[0], 100, 200);
		Assert.Equal(new[] { 1f }, Shown(Type("release space", "frames 2"), "rope"));
	}

	[Fact]
	public void AMissAndASoftLandingChangeNothing() {
		var text = Type("frames 75", "press space", "frames 5");
		Assert.Contains("speed 0.0 rope 1.0 shows [UserPanel]", text);
	}

	[Fact]
	public void AHardHitKillsAndEndsTheRound() {
		Assert.Contains("rope 1.0 shows [death_red lose_panel]", Die());
		Assert.True(MApplication.instance.pause);
		var trup = GameObject.Find("death_trup").transform;
		Assert.Same(trup, trup.root);
		// A nonzero angle to the world forward shows that the body was turned by the hit.
		Assert.True(Angle(All<PlayerControl>()[0].transform.forward, new Vector3(0, 0, 1)) > 0);
	}

	[Fact]
	public void TheHandTurnsToTheRope() {
		Swing();
		var hand = All<HandToRope>()[0];
		Assert.True(Angle(hand.transform.forward, hand.rope.forward) < 0.1f);
		// This angle check stops the hand test from passing merely because the rope happens to
		// point where the camera does.
		Assert.True(Angle(hand.rope.forward, Camera.main.transform.forward) > 1);
	}
}
