/// <summary>
/// Pairs a raw pixel byte array with its width and height; the parameterless constructor gives an
/// empty zero-by-zero image.
/// </summary>
public class PixelsData {
	public byte[] Pixels;
	public int Width;
	public int Height;

	public PixelsData(byte[] pixels, int width, int height) {
		Pixels = pixels;
		Width = width;
		Height = height;
	}

	public PixelsData() {
		this.Pixels = new byte[0];
		this.Width = 0;
		this.Height = 0;
	}
}
