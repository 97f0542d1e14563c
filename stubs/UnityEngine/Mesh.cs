// A plain stand-in for the Unity engine, not Unity: meshes, the components that hold them, the
// material and the shader. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class Mesh : Object
    {
        /// <summary>
        /// Unity copies mesh arrays on get and set; this stub stores and hands back the same
        /// arrays, so changing an element changes the mesh.
        /// </summary>
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public Vector4[] tangents { get; set; }
        public Vector3[] normals { get; private set; }

        // Each vertex's normal is the sum of its triangles' face normals, normalised.
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[vertices.Length];
            for (int t = 0; t < triangles.Length; t += 3)
            {
                Vector3 face = Vector3.Cross(vertices[triangles[t + 1]] - vertices[triangles[t]], vertices[triangles[t + 2]] - vertices[triangles[t]]);
                for (int k = 0; k < 3; k++) sums[triangles[t + k]] = sums[triangles[t + k]] + face;
            }
            for (int v = 0; v < sums.Length; v++)
            {
                float length = (float)Math.Sqrt(Vector3.Dot(sums[v], sums[v]));
                if (length > 0) sums[v] = sums[v] * (1 / length);
            }
            normals = sums;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        // The shader whose .shader file beside the built assemblies declares Shader "name".
        public static Shader Find(string name)
        {
            // Unity finds shaders included in the build; this stub scans the .shader files in the
            // output folder for a matching declared name.
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.shader"))
            {
                Match declared = Regex.Match(File.ReadAllText(file), "Shader\\s+\"([^\"]*)\"");
                if (declared.Success && declared.Groups[1].Value == name) return new Shader { name = name };
            }
            return null;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture2D> m_Textures = new Dictionary<string, Texture2D>();

        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException(nameof(shader), "Material needs a shader.");
            this.shader = shader;
        }

        public Shader shader { get; }

        public void SetTexture(string name, Texture2D value)
        {
            m_Textures[name] = value;
        }

        public Texture2D GetTexture(string name)
        {
            return m_Textures.TryGetValue(name, out Texture2D value) ? value : null;
        }
    }
}
