// Stand-in for the tk2d (2D Toolkit) sprite collection size: the toolkit is not on this machine.
public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter;

	public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter)
	{
		return new tk2dSpriteCollectionSize { pixelsPerMeter = pixelsPerMeter };
	}
}
