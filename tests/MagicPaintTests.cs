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
    readonly Texture2D m_Texture = Filled(64, 64, White);
    readonly MagicPaint m_Paint;

    public MagicPaintTests()
    {
        Input.ResetInputAxes();
        Application.platform = RuntimePlatform.WindowsEditor;
        m_Paint = Program.Open(m_Texture);
    }

    public void Dispose()
    {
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
        return m_Paint.GetPaintTexture().GetPixel(x, y);
    }

    // The pixels that differ from white, as (x, y, colour).
    List<(int x, int y, Color32 c)> Painted()
    {
        Color32[] pixels = m_Paint.GetPaintTexture().GetPixels32();
        return Enumerable.Range(0, pixels.Length).Where(i => !pixels[i].Equals(White))
            .Select(i => (i % 64, i / 64, pixels[i])).ToList();
    }

    static void Stroke(params (int x, int y)[] points)
    {
        Program.Stroke(points.Select(p => new Vector2(p.x, p.y)).ToArray());
    }

    static void Aim(int x, int y)
    {
        Input.mousePosition = new Vector3(x + 0.5f, y + 0.5f, 0);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Frame.Run();
    }

    static void Touch(int finger, TouchPhase phase, int x, int y)
    {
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
        Assert.Equal(0.32f, mesh.vertices[2].x, 4);
        Assert.Equal(DrawMode.Pencil, m_Paint._DrawMode);

        Stroke((10, 10), (50, 40));

        Assert.Equal(Red, At(10, 10));
        Assert.Equal(Red, At(30, 25));
        Assert.Equal(Red, At(50, 40));
        Assert.Equal(White, At(10, 50));
        Assert.Equal(White, At(55, 5));
    }
}
