// The host's part that a Unity scene plays: a camera, a canvas with MagicPaint, one mouse stroke
// through the screen points given, and the canvas written as a binary PPM.
// Usage: dotnet run --project example -- canvas.ppm 30,30 220,200
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: example OUT.ppm X,Y [X,Y ...]");
            return 2;
        }
        Texture2D texture = new Texture2D(256, 256);
        Color32[] white = new Color32[256 * 256];
        Array.Fill(white, new Color32(255, 255, 255, 255));
        texture.SetPixels32(white);
        Open(texture);

        Vector2[] points = new Vector2[args.Length - 1];
        for (int i = 1; i < args.Length; i++)
        {
            string[] xy = args[i].Split(',');
            points[i - 1] = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        }
        Stroke(points);

        // Binary PPM, top row first; the texture's row 0 is at the bottom.
        using (BinaryWriter ppm = new BinaryWriter(File.Create(args[0])))
        {
            ppm.Write(System.Text.Encoding.ASCII.GetBytes($"P6\n{texture.width} {texture.height}\n255\n"));
            for (int y = texture.height - 1; y >= 0; y--)
                for (int x = 0; x < texture.width; x++)
                {
                    Color32 pixel = texture.GetPixel(x, y);
                    ppm.Write(new[] { pixel.r, pixel.g, pixel.b });
                }
        }
        Console.WriteLine($"wrote {args[0]}");
        return 0;
    }

    // A camera on which a screen pixel is a canvas pixel (the canvas mesh is 0.01 units a pixel),
    // and a canvas GameObject with MagicPaint on the texture, activated so that Awake runs.
    public static MagicPaint Open(Texture2D texture)
    {
        GameObject eye = new GameObject("Main Camera");
        eye.transform.position = new Vector3(0, 0, -10);
        Camera camera = eye.AddComponent<Camera>();
        camera.pixelWidth = texture.width;
        camera.pixelHeight = texture.height;
        camera.orthographicSize = texture.height * 0.01f / 2;

        GameObject canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        canvas.AddComponent<MeshRenderer>();
        canvas.AddComponent<MeshFilter>();
        canvas.AddComponent<MeshCollider>();
        MagicPaint paint = canvas.AddComponent<MagicPaint>();
        paint._PaintTexture = texture;
        canvas.SetActive(true);
        return paint;
    }

    // Presses at the first screen point, moves one frame a point, and releases after the last;
    // each point aims at the centre of its screen pixel.
    public static void Stroke(params Vector2[] points)
    {
        Input.mouseHeld = true;
        foreach (Vector2 point in points)
        {
            Input.mousePosition = new Vector3(point.x + 0.5f, point.y + 0.5f, 0);
            Frame.Run();
        }
        Input.mouseHeld = false;
        Frame.Run();
    }
}
