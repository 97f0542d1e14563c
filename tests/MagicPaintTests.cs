using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's scene is static, as in Unity's process: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test opens a 64x64 white canvas as the example does, one screen pixel a canvas pixel, and
// closes it after.
public class MagicPaintTests : IDisposable
{
    static readonly Color32 White = new Color32(255, 255, 255, 255), Red = new Color32(255, 0, 0, 255);
    static readonly Color32 Green = new Color32(0, 255, 0, 255), Blue = new Color32(0, 0, 255, 255);
    /// <summary>
    /// Field initialisers run before the constructor body, so the texture exists when Open attaches
    /// MagicPaint to it.
    /// </summary>
    readonly Texture2D m_Texture = Filled(64, 64, White);
    readonly MagicPaint m_Paint;

    public MagicPaintTests()
    {
        // Clears a held button and touches left by the previous test, and undoes the Android
        // platform that the touch tests set; mousePosition is not reset here and keeps its last
        // value.
        Input.ResetInputAxes();
        Application.platform = RuntimePlatform.WindowsEditor;
        m_Paint = Program.Open(m_Texture);
    }

    public void Dispose()
    {
        // Both objects must go: Camera.main takes the first Camera on an active object, so a
        // survivor would serve the next test, and destroying the canvas also destroys objects
        // parented under it, such as the audio and particle children.
        Object.DestroyImmediate(Camera.main.gameObject);
        Object.DestroyImmediate(m_Paint.gameObject);
    }

    static Texture2D Filled(int width, int height, Color32 color)
    {
        Texture2D texture = new Texture2D(width, height);
        texture.SetPixels32(Enumerable.Repeat(color, width * height).ToArray());
        return texture;
    }

    Color32 At(int x, int y)
    {
        // Reads the texture MagicPaint currently paints, which differs from m_Texture after
        // SetPaintTexture.
        return m_Paint.GetPaintTexture().GetPixel(x, y);
    }

    // The pixels that differ from white, as (x, y, colour).
    List<(int x, int y, Color32 c)> Painted()
    {
        // Index i maps to x = i % 64 and y = i / 64, row 0 at the bottom, so this assumes the
        // 64-wide canvas; Equals compares all four bytes, so white with alpha 0 counts as painted.
        Color32[] pixels = m_Paint.GetPaintTexture().GetPixels32();
        return Enumerable.Range(0, pixels.Length).Where(i => !pixels[i].Equals(White))
            .Select(i => (i % 64, i / 64, pixels[i])).ToList();
    }

    static void Stroke(params (int x, int y)[] points)
    {
        // One frame per point with the button held, then a release frame, as in the example.
        Program.Stroke(points.Select(p => new Vector2(p.x, p.y)).ToArray());
    }

    static void Aim(int x, int y)
    {
        Input.mousePosition = new Vector3(x + 0.5f, y + 0.5f, 0);
    }

    void PasteAt(int x, int y)
    {
        // A screen z of 10 puts the point 10 units in front of the camera at z -10, which is z 0,
        // the canvas plane.
        m_Paint.Paster(Camera.main.ScreenToWorldPoint(new Vector3(x + 0.5f, y + 0.5f, 10)));
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Frame.Run();
    }

    static void Touch(int finger, TouchPhase phase, int x, int y)
    {
        // Replaces all touches with this one and leaves it set after the frame.
        Input.touches = new[] { new Touch { fingerId = finger, phase = phase, position = new Vector2(x + 0.5f, y + 0.5f) } };
        Frame.Run();
    }

    AudioSource Audio()
    {
        return m_Paint.gameObject.GetComponentInChildren<AudioSource>();
    }

    static GameObject ParticlePrefab()
    {
        GameObject prefab = new GameObject("Sparks");
        // A rate of 10 lets the tests see MagicPaint change it while painting and set it to 0 on
        // release.
        prefab.AddComponent<ParticleSystem>().emissionRate = 10;
        return prefab;
    }

    [Fact]
    public void Start_BuildsTheCanvasAndAStrokePaintsThePencilsRed()
    {
        Assert.Equal("Magic Paint", m_Paint.GetComponent<Renderer>().sharedMaterial.shader.name);
        Assert.Same(m_Texture, m_Paint.GetComponent<Renderer>().sharedMaterial.GetTexture("_PaintTex"));
        Mesh mesh = m_Paint.GetComponent<MeshFilter>().sharedMesh;
        Assert.Same(mesh, m_Paint.GetComponent<MeshCollider>().sharedMesh);
        // Half of 64 pixels at 0.01 units a pixel: 64 * 0.01 / 2 = 0.32.
        Assert.Equal(0.32f, mesh.vertices[2].x, 4);
        Assert.Equal(DrawMode.Pencil, m_Paint._DrawMode);

        Stroke((10, 10), (50, 40));

        Assert.Equal(Red, At(10, 10));
        // (30, 25) lies midway between the two points, so a single-frame move is joined by a line
        // rather than leaving two dots.
        Assert.Equal(Red, At(30, 25));
        Assert.Equal(Red, At(50, 40));
        Assert.Equal(White, At(10, 50));
        Assert.Equal(White, At(55, 5));
    }

    [Fact]
    public void Mouse_PressStampsHoldingStampsEachFrameReleaseStops()
    {
        Input.mouseHeld = true;
        Aim(10, 10);
        Frame.Run();
        Assert.Equal(Red, At(10, 10));
        m_Paint.Clear();
        // The canvas was cleared after the press, so red here shows that holding without moving
        // stamps again on the next frame.
        Frame.Run();
        Assert.Equal(Red, At(10, 10));
        Input.mouseHeld = false;
        Frame.Run();
        m_Paint.Clear();
        // After the release frame, a further frame paints nothing.
        Frame.Run();
        Assert.Empty(Painted());
    }

    [Fact]
    public void Mouse_WideMovesAreJoined_LeavingTheCanvasStartsANewSegment()
    {
        // Screen x -10 falls left of the canvas, so the move to (50, 50) is not joined to (10,
        // 30): the midpoint (30, 40) stays white while (50, 50) to (50, 20) is joined through (50,
        // 35).
        Stroke((10, 30), (-10, 30), (50, 50), (50, 20));
        Assert.Equal(Red, At(10, 30));
        Assert.Equal(White, At(30, 40));
        Assert.Equal(Red, At(50, 50));
        Assert.Equal(Red, At(50, 35));
    }

    [Fact]
    public void Touch_FingerZeroBeganMovedEndedPaintAndStopTheAudio()
    {
        // The touch path is taken only off the editor platforms.
        Application.platform = RuntimePlatform.Android;
        Touch(0, TouchPhase.Began, 10, 10);
        Assert.Equal(Red, At(10, 10));
        Touch(0, TouchPhase.Moved, 40, 10);
        Assert.Equal(Red, At(25, 10));
        Assert.Equal(Red, At(40, 10));
        Assert.True(Audio().isPlaying);
        Touch(0, TouchPhase.Ended, 40, 10);
        Assert.False(Audio().isPlaying);
    }

    [Fact]
    public void Touch_AStrokeBegunOffTheCanvasIsNotJoinedToTheLast_OneBegunOnItAfterLeavingIs()
    {
        Application.platform = RuntimePlatform.Android;
        Touch(0, TouchPhase.Began, 10, 10);
        Touch(0, TouchPhase.Ended, 10, 10);
        // Began at y -5 is below the canvas; the move to (50, 10) paints there but not at (30,
        // 10), which a line from the last stroke's end at (10, 10) would cross.
        Touch(0, TouchPhase.Began, 30, -5);
        Touch(0, TouchPhase.Moved, 50, 10);
        Assert.Equal(White, At(30, 10));
        Assert.Equal(Red, At(50, 10));

        Touch(0, TouchPhase.Moved, 60, -5);
        Touch(0, TouchPhase.Ended, 60, -5);
        // The previous touch left the canvas and ended off it; a touch begun on it is still joined
        // to its own next move, filling (25, 40).
        Touch(0, TouchPhase.Began, 10, 40);
        Touch(0, TouchPhase.Moved, 40, 40);
        Assert.Equal(Red, At(25, 40));
    }

    [Fact]
    public void Touch_OtherFingersPaintNothing()
    {
        Application.platform = RuntimePlatform.Android;
        Touch(1, TouchPhase.Began, 30, 30);
        Touch(1, TouchPhase.Moved, 30, 40);
        Assert.Empty(Painted());
    }

    [Fact]
    public void Pencil_PaintsARoundBrushOfTheRadius()
    {
        // Radius 3 paints offsets whose distance is under 3: (2, 2) at 2.83 is red, (3, 0) and
        // (-3, 0) are white.
        m_Paint.UsePencil(3);
        Stroke((20, 20));
        Assert.Equal(Red, At(22, 20));
        Assert.Equal(Red, At(22, 22));
        Assert.Equal(White, At(23, 20));
        Assert.Equal(White, At(23, 22));
        Assert.Equal(White, At(17, 20));

        m_Paint.UsePencil(Blue, 4);
        Stroke((40, 40));
        Assert.Equal(Blue, At(43, 40));
        Assert.Equal(White, At(44, 40));
        Assert.Equal(Blue, m_Paint.GetColor());
    }

    [Fact]
    public void Brush_TheTexturesAlphaIsTheShape()
    {
        Texture2D plus = Filled(3, 3, new Color32(0, 0, 0, 255));
        // Indices 0, 2, 6 and 8 are the corners; making them transparent leaves an opaque plus of
        // five pixels.
        plus.SetPixels32(plus.GetPixels32().Select((c, i) => i % 2 == 0 && i != 4 ? new Color32(0, 0, 0, 0) : c).ToArray());
        m_Paint.UseBrush(plus);
        Stroke((20, 20));
        Assert.Equal(new[] { (19, 20), (20, 19), (20, 20), (20, 21), (21, 20) }, Painted().Select(p => (p.x, p.y)).OrderBy(p => p));
        // The brush's black colour is not used: only its alpha shape, in the paint colour.
        Assert.All(Painted(), p => Assert.Equal(Red, p.c));

        m_Paint.UseBrush(plus, Blue);
        Stroke((40, 40));
        Assert.Equal(Blue, At(40, 40));
    }

    [Fact]
    public void Rainbow_TheColourWalksPerStampAndTheChosenColourIsKept()
    {
        m_Paint.UseRainbow(3);
        Stroke((5, 10), (58, 10));
        m_Paint.UseRainbow(Filled(3, 3, White));
        Stroke((5, 40), (58, 40));

        // Rainbow strokes change the stamped colours but leave the chosen colour red.
        Assert.Equal(Red, m_Paint.GetColor());
        Assert.All(Painted(), p => Assert.All(new[] { p.c.r, p.c.g, p.c.b }, v => Assert.InRange(v, 50, 254)));
        Assert.True(Painted().Where(p => p.y == 10).Select(p => p.c).Distinct().Count() > 1);
        Assert.True(Painted().Where(p => p.y == 40).Select(p => p.c).Distinct().Count() > 1);
    }

    [Fact]
    public void Spray_StampsJitteredWithinThreePixels()
    {
        m_Paint.UseSpray(Filled(1, 1, White));
        Stroke((10, 20), (50, 20));
        Assert.Equal(Red, At(10, 20));
        Assert.All(Painted(), p =>
        {
            // The first stamp lands exactly on (10, 20); the others stay within these bounds
            // around the line from (10, 20) to (50, 20).
            Assert.InRange(p.x, 7, 52);
            Assert.InRange(p.y, 17, 22);
            Assert.Equal(Red, p.c);
        });

        m_Paint.UseSpray(Filled(1, 1, White), Blue);
        Stroke((30, 50));
        Assert.Equal(Blue, At(30, 50));
    }

    [Fact]
    public void SprayAndScatter_WhileStillWaitTheirTime_AFarMoveStampsAtOnce()
    {
        // Spray: 0.2 s (10 frames) within 50 pixels; Scatter: 0.15 s (8 frames) within 20.
        Texture2D dot = Filled(3, 3, White);
        foreach (var (use, wait, from, to) in new (Action, int, int, int)[]
        {
            (() => m_Paint.UseSpray(dot), 10, 5, 57),
            (() => m_Paint.UseScatter(dot), 8, 22, 43),
        })
        {
            use();
            Frames(15);
            Input.mouseHeld = true;
            Aim(from, 32);
            Frame.Run();
            m_Paint.Clear();
            // After the press frame, wait - 2 frames paint nothing and three more do, so the next
            // stamp falls within a frame either side of wait.
            Frames(wait - 2);
            Assert.Empty(Painted());
            Frames(3);
            Assert.NotEmpty(Painted());

            m_Paint.Clear();
            // From 5 to 57 is 52 pixels, past 50; from 22 to 43 is 21, past 20; either move stamps
            // on its own frame without waiting.
            Aim(to, 32);
            Frame.Run();
            Assert.NotEmpty(Painted());
            Input.mouseHeld = false;
            Frame.Run();
        }
    }

    [Fact]
    public void Scatter_ShadedStampsAroundThePointerOrOneColourOfTheList()
    {
        Texture2D dot = Filled(3, 3, White);
        foreach (var (use, allowed) in new (Action, Func<Color32, bool>)[]
        {
            (() => m_Paint.UseScatter(dot), c => c.r >= 197 && c.g == 0 && c.b == 0),
            (() => m_Paint.UseScatter(dot, Blue), c => c.r == 0 && c.g == 0 && c.b >= 197),
            (() => m_Paint.UseScatter(dot, new[] { Green, Blue }), c => c.Equals(Green) || c.Equals(Blue)),
        })
        {
            m_Paint.Clear();
            use();
            Frames(8);
            // The move from x 20 to 44 is 24 pixels, farther than Scatter's 20, so stamps come
            // without waiting; the bounds allow 21 below and 20 above y 32.
            Stroke((20, 32), (44, 32));
            Assert.NotEmpty(Painted());
            Assert.All(Painted(), p =>
            {
                Assert.InRange(p.y, 32 - 21, 32 + 20);
                Assert.True(allowed(p.c), p.c.ToString());
            });
        }
    }

    // A blend of white and the colour c (all of whose channels are 0 or 255).
    static bool Tint(Color32 p, Color32 c)
    {
        // Example with c blue (0, 0, 255): (128, 128, 255) passes, (100, 128, 255) fails because
        // its two mixed channels differ, and (128, 128, 200) fails because blue is not 255.
        byte[] pixel = { p.r, p.g, p.b }, colour = { c.r, c.g, c.b };
        var mixed = pixel.Where((v, i) => colour[i] == 0).Distinct();
        return pixel.Where((v, i) => colour[i] == 255).All(v => v == 255) && mixed.Count() <= 1;
    }

    [Fact]
    public void ScatterPro_RotatedScaledStampsFromOneOrSeveralTexturesInOneColourOrFromAList()
    {
        // Unrotated and unscaled, a stamp from the several small textures covers at most 2x2.
        Texture2D square = Filled(6, 6, White);
        Texture2D[] smalls = { Filled(3, 3, White), Filled(2, 4, White) };
        Color32[] list = { Green, Red };
        foreach (var (use, colours, most) in new (Action, Color32[], int)[]
        {
            (() => m_Paint.UseScatterPro(square, Blue, 1, 1), new[] { Blue }, 81),
            (() => m_Paint.UseScatterPro(square, list, 1, 1), list, 81),
            (() => m_Paint.UseScatterPro(smalls, Blue, 0, 0), new[] { Blue }, 4),
            (() => m_Paint.UseScatterPro(smalls, list, 0, 0), list, 4),
        })
        {
            m_Paint.Clear();
            use();
            Frames(8);
            Stroke((32, 32));
            Assert.InRange(Painted().Count, 1, most);
            Assert.All(Painted(), p =>
            {
                Assert.InRange(p.x, 32 - 26, 32 + 26);
                Assert.InRange(p.y, 32 - 26, 32 + 26);
                Assert.Contains(colours, c => Tint(p.c, c));
            });
        }
    }

    [Fact]
    public void Paster_PlacesTheStickerInItsOwnColoursOnPress()
    {
        m_Paint.UsePaster(Filled(3, 3, Green));
        m_Paint.SetColor(Blue);
        // Both SetColor calls are ignored in Paster mode, so the colour stays red.
        m_Paint.SetColor(Blue, new[] { Blue });
        Assert.Equal(Red, m_Paint.GetColor());
        Stroke((20, 20));
        // A 3x3 sticker gives exactly 9 pixels, all in the sticker's green.
        Assert.Equal(9, Painted().Count);
        Assert.All(Painted(), p => Assert.Equal(Green, p.c));
    }

    [Fact]
    public void Paster_WithoutAutoPasterOnlyPasterPlacesTheSticker()
    {
        m_Paint.UsePaster(Filled(3, 3, Green), false);
        Stroke((40, 40));
        Assert.Empty(Painted());
        PasteAt(40, 40);
        // The sticker appears after the frame that follows the Paster call; (41, 41) shows the 3x3
        // sticker spans 39 to 41 around 40.
        Frame.Run();
        Assert.Equal(9, Painted().Count);
        Assert.Equal(Green, At(41, 41));

        // Another collider nearer than the canvas takes the ray: no sticker.
        GameObject board = new GameObject("Board");
        // z -1 is nearer the camera at z -10 than the canvas at z 0, and Raycast keeps the nearest
        // hit.
        board.transform.position = new Vector3(0, 0, -1);
        board.AddComponent<MeshCollider>().sharedMesh = m_Paint.GetComponent<MeshFilter>().sharedMesh;
        m_Paint.Clear();
        PasteAt(10, 10);
        Frame.Run();
        Object.DestroyImmediate(board);
        Assert.Empty(Painted());
    }

    // A 2x2 wipe texture, tiled across the canvas: red channel, colour and alpha differ per pixel.
    static readonly Texture2D Wipe = MakeWipe();

    static Texture2D MakeWipe()
    {
        Texture2D wipe = new Texture2D(2, 2);
        // Pixel order is (0,0), (1,0), (0,1), (1,1); (1,0) has alpha 0, and the red channel
        // alternates 100 and 200.
        wipe.SetPixels32(new[] { new Color32(100, 10, 20, 255), new Color32(200, 30, 40, 0), new Color32(200, 50, 60, 255), new Color32(100, 70, 80, 255) });
        return wipe;
    }

    // Each use stamps once at (21, 21), radius 4; each pixel in the disc shows the reveal of the
    // wipe pixel at its canvas position.
    void AssertWipe(Func<Color32, Color32> reveal, params Action[] uses)
    {
        foreach (Action use in uses)
        {
            m_Paint.Clear();
            use();
            Stroke((21, 21));
            // The disc test uses squared distance under 16, radius 4; (21, 26) is 5 above the
            // centre and must stay white.
            for (int x = 17; x <= 25; x++)
                for (int y = 17; y <= 25; y++)
                    if ((x - 21) * (x - 21) + (y - 21) * (y - 21) < 16)
                        Assert.Equal(reveal(Wipe.GetPixel(x % 2, y % 2)), At(x, y));
            Assert.Equal(White, At(21, 26));
        }
    }

    [Fact]
    public void Rail_RevealsThePaintColourWithTheWipeAlpha()
    {
        // The uses run in order: the colour-less calls expect blue because the first call set it
        // and it is kept.
        AssertWipe(w => w.a == 0 ? White : Blue,
            () => m_Paint.UseRail(Wipe, 4, Blue),
            () => m_Paint.UseRail(Wipe, 4),
            () => m_Paint.UseRail(m_Paint.PreReadTex(Wipe), 4, Blue),
            () => m_Paint.UseRail(m_Paint.PreReadTex(Wipe), 4));
    }

    [Fact]
    public void Sand_ScalesThePaintColourByTheWipeRed()
    {
        // Integer arithmetic: red 100 gives 255 * 100 / 200 = 127, red 200 gives 255.
        AssertWipe(w => w.a == 0 ? White : new Color32(0, 0, (byte)Math.Min(255, 255 * w.r / 200), 255),
            () => m_Paint.UseSand(Wipe, 4, Blue),
            () => m_Paint.UseSand(Wipe, 4),
            () => m_Paint.UseSand(m_Paint.PreReadTex(Wipe), 4, Blue),
            () => m_Paint.UseSand(m_Paint.PreReadTex(Wipe), 4));
    }

    [Fact]
    public void Pattern_RevealsThePatternImage()
    {
        AssertWipe(w => w.a == 0 ? White : new Color32(w.r, w.g, w.b, 255),
            () => m_Paint.UsePattern(Wipe, 4, Blue),
            () => m_Paint.UsePattern(Wipe, 4),
            () => m_Paint.UsePattern(m_Paint.PreReadTex(Wipe), 4, Blue),
            () => m_Paint.UsePattern(m_Paint.PreReadTex(Wipe), 4));
    }

    [Fact]
    public void PreReadTex_GivesTheTextureTiledAcrossTheCanvas()
    {
        byte[] bytes = m_Paint.PreReadTex(Wipe);
        // Four bytes a pixel for the whole 64x64 canvas, not for the 2x2 source.
        Assert.Equal(64 * 64 * 4, bytes.Length);
        for (int i = 0; i < 64 * 64; i++)
        {
            Color32 w = Wipe.GetPixel(i % 64 % 2, i / 64 % 2);
            Assert.Equal(new[] { w.r, w.g, w.b, w.a }, bytes.Skip(i * 4).Take(4));
        }
    }

    [Fact]
    public void OutsideArea_TheAreaJoinedToTheEdgeIsUnpaintable_InsideAndClearAsBefore()
    {
        m_Paint.SetOutAreaFromTex(Filled(32, 32, new Color32(0, 0, 0, 0)));
        // A wholly transparent mask leaves (5, 32) paintable.
        Stroke((5, 32));
        Assert.Equal(Red, At(5, 32));

        // An opaque square outline from 16 to 47, two pixels thick, on a transparent mask.
        Texture2D mask = Filled(64, 64, new Color32(0, 0, 0, 0));
        mask.SetPixels32(mask.GetPixels32().Select((c, i) =>
        {
            int x = i % 64, y = i / 64;
            bool onOutline = x >= 16 && x <= 47 && y >= 16 && y <= 47 && (x < 18 || x > 45 || y < 18 || y > 45);
            return onOutline ? new Color32(0, 0, 0, 255) : c;
        }).ToArray());
        m_Paint.SetOutAreaFromTex(mask);
        Stroke((2, 40), (61, 40));
        Color32 outside = new Color32(255, 255, 255, 0);
        // Pixels in the transparent region joined to the edge stay white with alpha 0, while (32,
        // 40) inside the outline takes red.
        Assert.Equal(outside, At(5, 40));
        Assert.Equal(outside, At(58, 40));
        Assert.Equal(Red, At(32, 40));

        m_Paint.Clear(Blue);
        // Neither Clear touches that region: the red painted at (5, 32) before the outline mask
        // keeps its colour with alpha 0, while the outline at (16, 16) and the inside are cleared.
        Assert.Equal(new Color32(255, 0, 0, 0), At(5, 32));
        Assert.Equal(outside, At(5, 40));
        Assert.Equal(Blue, At(32, 32));
        Assert.Equal(Blue, At(16, 16));
        m_Paint.Clear();
        Assert.Equal(new Color32(255, 0, 0, 0), At(5, 32));
        Assert.Equal(White, At(32, 32));
    }

    [Fact]
    public void OutsideArea_ANotchFromTheEdgeIsUnpaintableWhicheverWayItTurns()
    {
        // Two channels down from the top edge, at x 20 and 40, that turn right and left at y 30.
        Texture2D mask = Filled(64, 64, White);
        mask.SetPixels32(mask.GetPixels32().Select((c, i) =>
        {
            int x = i % 64, y = i / 64;
            // Transparent pixels: x 20 and x 40 from y 30 upward, and y 30 from 21 to 28 and 32 to
            // 39, leaving a gap at 29 to 31.
            bool notch = (x == 20 || x == 40) && y >= 30 || y == 30 && (x > 20 && x < 29 || x > 31 && x < 40);
            return notch ? new Color32(0, 0, 0, 0) : c;
        }).ToArray());
        m_Paint.SetOutAreaFromTex(mask);
        Frame.Run();
        for (int x = 21; x < 40; x++)
            Assert.Equal(x > 28 && x < 32 ? 255 : 0, At(x, 30).a);
        Stroke((25, 30), (36, 30));
        Assert.Equal(new Color32(255, 255, 255, 0), At(34, 30));
        Assert.Equal(Red, At(30, 30));
    }

    [Fact]
    public void Clear_FillsWithAColourOrRestoresTheStartingImage()
    {
        Stroke((20, 20));
        m_Paint.Clear(Blue);
        Assert.All(m_Paint.GetPaintTexture().GetPixels32(), c => Assert.Equal(Blue, c));
        m_Paint.Clear();
        Assert.Empty(Painted());
    }

    [Fact]
    public void Canvas_SetPaintTextureSwapsInANewCanvasAndMesh()
    {
        Assert.Same(m_Texture, m_Paint.GetPaintTexture());
        Texture2D small = Filled(32, 16, Green);
        m_Paint.SetPaintTexture(small);
        Assert.Same(small, m_Paint.GetPaintTexture());
        // 16 pixels high at 0.01 units: 16 * 0.01 / 2 = 0.08.
        Assert.Equal(0.08f, m_Paint.GetComponent<MeshCollider>().sharedMesh.vertices[2].y, 4);

        // Screen (38, 34) is 6 and 2 pixels off the screen's centre, where the new canvas's is.
        Stroke((38, 34));
        // Centre of screen (32, 32) meets the canvas centre (16, 8): 38 - 32 + 16 = 22 and 34 - 32
        // + 8 = 10.
        Assert.Equal(Red, At(22, 10));
        m_Paint.Clear();
        // Clear restores the new texture's starting green, not white.
        Assert.All(small.GetPixels32(), c => Assert.Equal(Green, c));
    }

    [Fact]
    public void Colour_SetAndGetTheColourThatPaints()
    {
        m_Paint.SetColor(Blue);
        Assert.Equal(Blue, m_Paint.GetColor());
        Stroke((20, 20));
        Assert.Equal(Blue, At(20, 20));

        m_Paint.SetColor(Green, new[] { Red, Blue });
        Assert.Equal(Green, m_Paint.GetColor());
        Stroke((40, 40));
        Assert.Equal(Green, At(40, 40));
    }

    [Fact]
    public void Blend_AnOpaqueBrushReplacesTheColour_AHalfTransparentOneMixes()
    {
        m_Paint.UsePencil(Blue, 3);
        Stroke((20, 20));
        Assert.Equal(Blue, At(20, 20));

        m_Paint.UsePaster(Filled(3, 3, new Color32(0, 0, 255, 128)), false);
        PasteAt(40, 40);
        Frame.Run();
        Color32 mixed = At(40, 40);
        // Blue at alpha 128 over white leaves red and green near 255 * (1 - 128 / 255), about 127.
        Assert.InRange(mixed.r, 115, 135);
        Assert.Equal(mixed.r, mixed.g);
        Assert.Equal(255, mixed.b);
    }

    [Fact]
    public void Edge_TheBrushIsClippedAndDoesNotWrap()
    {
        Stroke((62, 30));
        Assert.Equal(Red, At(63, 30));
        // Texture2D.GetPixel wraps, but the brush must not: nothing from x 62 or 63 appears at x 0
        // or 1.
        Assert.Equal(White, At(0, 30));
        Assert.Equal(White, At(0, 31));
        Assert.Equal(White, At(1, 31));

        Stroke((1, 62));
        Assert.Equal(Red, At(0, 62));
        Assert.Equal(Red, At(0, 63));
        Assert.Equal(White, At(63, 61));
        Assert.Equal(White, At(63, 62));
        // Near the top-left corner the brush is clipped on both axes: nothing wraps to x 63 or to
        // the bottom row.
        Assert.Equal(White, At(1, 0));
    }

    [Fact]
    public void Particles_PlayedAtThePointerWhilePaintingAndStoppedOnRelease()
    {
        GameObject prefab = ParticlePrefab();
        m_Paint.SetParticle(prefab);
        ParticleSystem particle = m_Paint.gameObject.GetComponentInChildren<ParticleSystem>();
        Assert.False(particle.isPlaying);

        Input.mouseHeld = true;
        Aim(20, 30);
        Frame.Run();
        Assert.True(particle.isPlaying);
        // The particle sits at the pointer on the canvas plane, screen z 10 as in PasteAt.
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(20.5f, 30.5f, 10)), particle.transform.position);
        Assert.InRange(particle.emissionRate, 1, 11);

        Input.mouseHeld = false;
        Frame.Run();
        Assert.False(particle.isPlaying);
        Assert.Equal(0, particle.emissionRate);
        Object.DestroyImmediate(prefab);
    }

    [Fact]
    public void Particles_NoneWithoutCanParticle_NoneAfterASwitchToAModeWithout()
    {
        GameObject prefab = ParticlePrefab();
        m_Paint.UseBrush(Filled(3, 3, White), Red, prefab);
        ParticleSystem particle = m_Paint.gameObject.GetComponentInChildren<ParticleSystem>();
        m_Paint._CanParticle = false;
        Input.mouseHeld = true;
        // No Aim here: the press uses the mouse position left by the previous test, since
        // ResetInputAxes keeps it.
        Frame.Run();
        Assert.False(particle.isPlaying);

        m_Paint._CanParticle = true;
        m_Paint.UsePattern(Wipe, 4);

        Frame.Run();
        Assert.False(particle.isPlaying);
        // Switching to a mode without a particle removes the particle object from the canvas.
        Assert.Null(m_Paint.gameObject.GetComponentInChildren<ParticleSystem>());
        Input.mouseHeld = false;
        Frame.Run();
        Object.DestroyImmediate(prefab);
    }

    [Fact]
    public void Audio_TheModesClipLoopsWhilePaintingAndStopsOnRelease()
    {
        AudioSource audio = Audio();
        // Resources.Load returns a clip only when Resources/pencil.wav (and spray.wav below)
        // exists beside the built assemblies.
        Assert.Equal("pencil", audio.clip.name);
        Input.mouseHeld = true;
        Aim(20, 20);
        Frame.Run();
        Assert.True(audio.isPlaying);
        Assert.True(audio.loop);
        Input.mouseHeld = false;
        Frame.Run();
        Assert.False(audio.isPlaying);

        m_Paint.UseSpray(Filled(1, 1, White));
        Assert.Equal("spray", audio.clip.name);
        AudioClip own = new AudioClip();
        m_Paint.SetAudio(own);
        Assert.Same(own, audio.clip);
    }

    [Fact]
    public void Audio_SilentWithoutCanAudio()
    {
        m_Paint._CanAudio = false;
        Input.mouseHeld = true;
        Aim(20, 20);
        Frame.Run();
        Assert.False(Audio().isPlaying);
    }

    [Fact]
    public void Pause_InputPaintsNothingWhileClearAndPasterStillWork()
    {
        m_Paint.Pause();
        Assert.False(m_Paint._CanPaint);
        Stroke((20, 20));
        Assert.Empty(Painted());
        m_Paint.Clear(Blue);
        Assert.Equal(Blue, At(20, 20));
        m_Paint.UsePaster(Filled(3, 3, Green), false);
        PasteAt(40, 40);
        Frame.Run();
        Assert.Equal(Green, At(40, 40));

        m_Paint.Resume();
        Assert.True(m_Paint._CanPaint);
        m_Paint.UsePencil(Red, 3);
        Stroke((10, 10));
        Assert.Equal(Red, At(10, 10));

        // A release while paused is not read: the effects stop at Pause and stay stopped.
        GameObject prefab = ParticlePrefab();
        m_Paint.SetParticle(prefab);
        ParticleSystem particle = m_Paint.gameObject.GetComponentInChildren<ParticleSystem>();
        Input.mouseHeld = true;
        Frame.Run();
        Assert.True(Audio().isPlaying && particle.isPlaying);
        m_Paint.Pause();
        Input.mouseHeld = false;
        Frame.Run();
        m_Paint.Resume();
        // The release happened while paused, so after Resume the effects stay stopped until the
        // next press.
        Frame.Run();
        Assert.False(Audio().isPlaying || particle.isPlaying);
        Input.mouseHeld = true;
        Frame.Run();
        Assert.True(Audio().isPlaying && particle.isPlaying);
        Input.mouseHeld = false;
        Frame.Run();
        Object.DestroyImmediate(prefab);
    }

    [Fact]
    public void Mode_ReadsAndSetsTheCurrentMode()
    {
        m_Paint.UseSpray(Filled(3, 3, White));
        Assert.Equal(DrawMode.Spray, m_Paint._DrawMode);
        // Setting the field directly puts MagicPaint in Paster mode, where SetColor is ignored.
        m_Paint._DrawMode = DrawMode.Paster;
        m_Paint.SetColor(Blue);
        Assert.Equal(Red, m_Paint.GetColor());
    }
}
