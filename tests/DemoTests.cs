/*
 * Runs the DemoTest scene with a 0.004 s frame step and checks when the waiting screen and the
 * corporations screen open and close. The finally block puts the 1/30 s step back.
 */
using UnityEngine;
using Xunit;

public class DemoTests : HostFixture {
	[Fact]
	public void DemoTestShowsTheWaitingThenTheCorporationsThenTheWaitingScreen() {
		// At 0.004 s a frame, the final 0.02 s wait spans 5 frames.
		EngineLoop.frameStep = 0.004f;
		try {
			Start("DemoTest");
			WaitingScreen waiting = Object.FindObjectOfType<WaitingScreen>();
			CorporationsScreen corporations = Object.FindObjectOfType<CorporationsScreen>();
			Wait(0.9f);
			Assert.False(waiting.show);
			Wait(0.2f);
			Assert.True(waiting.show);
			Wait(0.906f);
			Assert.True(corporations.show);
			Assert.False(waiting.show);
			Wait(0.02f);
			Assert.True(waiting.show);
			Assert.False(corporations.show);
		} finally {
			EngineLoop.frameStep = 1f / 30f;
		}
	}
}
