// A plain stand-in for the Unity engine, not Unity: an orthographic camera looking along +z, and
// rays cast against the triangles of the scene's mesh colliders.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The scene's camera.
        public static Camera main
        {
            // Unity returns the first enabled camera tagged MainCamera; this stub takes the first
            // Camera on any active object, with no tag check.
            get { return GameObject.FindAll<Camera>().FirstOrDefault(); }
        }

        public float orthographicSize { get; set; } = 5;
        public int pixelWidth { get; set; }
        public int pixelHeight { get; set; }

        private float UnitsPerPixel
        {
            get { return 2 * orthographicSize / pixelHeight; }
        }

        // z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - pixelWidth / 2f) * UnitsPerPixel, eye.y + (position.y - pixelHeight / 2f) * UnitsPerPixel, eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) / UnitsPerPixel + pixelWidth / 2f, (position.y - eye.y) / UnitsPerPixel + pixelHeight / 2f, position.z - eye.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The ray always points along +z from the camera's own z, whatever its rotation;
            // Unity's orthographic ray follows the camera's forward from the near clip plane.
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), new Vector3(0, 0, 1));
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        // The nearest hit on the triangles of the active mesh colliders, its texture coordinate
        // interpolated from the mesh's uv.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            bool found = false;
            foreach (MeshCollider collider in GameObject.FindAll<MeshCollider>())
            {
                Mesh mesh = collider.sharedMesh;
                if (mesh == null) continue;
                // Only the collider's position moves the vertices; Unity also applies its rotation
                // and scale.
                Vector3 offset = collider.transform.position;
                for (int t = 0; t < mesh.triangles.Length; t += 3)
                {
                    int i0 = mesh.triangles[t], i1 = mesh.triangles[t + 1], i2 = mesh.triangles[t + 2];
                    Vector3 p0 = mesh.vertices[i0] + offset;
                    Vector3 e1 = mesh.vertices[i1] + offset - p0, e2 = mesh.vertices[i2] + offset - p0;
                    // Moller-Trumbore: solve origin + d * direction = p0 + u * e1 + v * e2.
                    Vector3 p = Vector3.Cross(ray.direction, e2);
                    float det = Vector3.Dot(e1, p);
                    if (Mathf.Abs(det) < 1e-9f) continue;
                    Vector3 s = ray.origin - p0;
                    float u = Vector3.Dot(s, p) / det;
                    Vector3 q = Vector3.Cross(s, e1);
                    float v = Vector3.Dot(ray.direction, q) / det;
                    float d = Vector3.Dot(e2, q) / det;
                    if (u < 0 || v < 0 || u + v > 1 || d < 0 || d > hitInfo.distance) continue;
                    Vector2 uv0 = mesh.uv[i0], uv1 = mesh.uv[i1], uv2 = mesh.uv[i2];
                    float w = 1 - u - v;
                    hitInfo = new RaycastHit
                    {
                        transform = collider.transform,
                        textureCoord = new Vector2(w * uv0.x + u * uv1.x + v * uv2.x, w * uv0.y + u * uv1.y + v * uv2.y),
                        distance = d,
                    };
                    found = true;
                }
            }
            return found;
        }
    }
}
