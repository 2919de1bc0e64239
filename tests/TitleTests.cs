using Xunit;

[Collection("Game")]
public class TitleTests
{
	readonly GameFixture mGame;
	public TitleTests(GameFixture game) { mGame = game; }

	[Fact]
	public void KeyPressFadesInPlaysDecideAndLoadsGameMain()
	{
		Assert.True(mGame.TitleShown);
		// The fader starts fully black and fades out by 0.1 a frame; one frame already ran it.
		Assert.Equal(0.9f, mGame.FaderAlphaAfterPress, 3);
		Assert.Equal(-0.1f, mGame.FaderDiffAfterPress, 3);
		Assert.True(mGame.DecidePlayedOnPress);
		Assert.True(mGame.GameMainLoaded);
	}
}
